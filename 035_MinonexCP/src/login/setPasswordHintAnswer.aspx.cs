/*
 * Login page where the user sets an alternate email, a secret question and its answer. RenderForm
 * builds a SetPasswordHint box next to a backend message summary and loads its data; the box's
 * buttons call PasswordHintBoxCommand. Save, when the page validates, writes the values onto the
 * current user's record through the provisioning engine and redirects to the grace period notice
 * or the default page; Cancel returns to the login page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.Lib.UI.PasswordHint;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.login
{
	public class SetPasswordHintAnswer : Minonex.Lib.UI.BaseWebForm
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		
		// Secret Question Controls
		private SetPasswordHint m_password_hint_box;

		public SetPasswordHintAnswer()
		{
			// Stylesheets are registered in the constructor, before any rendering.
			CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
			CssFiles.Add(Globals.CssPath + "/styles/" + Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");
		}

		public override void RenderForm()
		{
			Minonex.Lib.UI.Html form = new Html();

			form.Add(HtmlUtil.Br());
			form.Add(HtmlUtil.Br());
			form.Add(HtmlUtil.Br());
			form.Add(HtmlUtil.Br());

			Unit TABLE_WIDTH = Unit.Pixel(500);

			//create form table
			m_password_hint_box = new SetPasswordHint(TABLE_WIDTH);
			m_password_hint_box.Command += new System.Web.UI.WebControls.CommandEventHandler(this.PasswordHintBoxCommand);
			m_password_hint_box.Title = _("set password hint details");
			m_password_hint_box.Mode = FormTableMode.View;

			Panel compPanel = new Panel();
			compPanel.HorizontalAlign = HorizontalAlign.Center;
			//create summary table
			BackendMsgSummary backendMsgSummary = new BackendMsgSummary(TABLE_WIDTH);
			backendMsgSummary.Table.Attributes.Add("align", "center");
			compPanel.Controls.Add(backendMsgSummary);
			compPanel.Controls.Add(m_password_hint_box);
			form += compPanel;

			SetHtml(form);
			// LoadForm runs after the box is placed in the page's control tree.
			m_password_hint_box.LoadForm();
		}//end renderform

		//command for the form (buttons)
		public void PasswordHintBoxCommand(object sender, CommandEventArgs e)
		{
			// Command names are compared case-sensitively, so only "Cancel" and "Save" act.
			switch (e.CommandName)
			{
				case "Cancel":
					Response.Redirect("login.aspx");
					break;
				case "Save":

					// Nothing is saved or redirected when validation fails, so the page shows
					// again with its validators.
					if (Page.IsValid)
					{
						try
						{
							SavePasswordHintData();
						}
						catch (Exception ex1)
						{
							throw ex1;
						}
						// A non-empty GracePeriodTime in session sends the user to the grace
						// period notice; null or empty goes to the default page.
						if(Session["GracePeriodTime"]!=null)
						{
							if(Session["GracePeriodTime"].ToString()!="")
							{
								Response.Redirect("GraceperiodMsg.aspx");
							}
							else
						{
									Response.Redirect("../default.aspx");
							}
						}
						else
						{
							Response.Redirect("../default.aspx");
						}
					}//end if pass valid
					break;
			}
		}

		private void SavePasswordHintData()
		{
			try
			{
				string altEmail = m_password_hint_box.AlternateEMail;
				string secretQuestion = m_password_hint_box.SecretQuestion;
				string secretAnswer = m_password_hint_box.SecretAnswer;


				Minonex.WVH.IProvEngineConn provEngine = Minonex.CP.ConnectionManager.CurrentProvEngine();
				// The user to update is the one logged into the current provisioning engine
				// connection.
				string userName =  provEngine.Login.user;
				UserInfo userInfo = provEngine.GetUserInfo(new UserKey(userName));

				//fill in the rest user fields
				UserData thisUser = userInfo.User;
				thisUser.AlternateEMail = altEmail;
				thisUser.SecretQuestion = secretQuestion;
				// The answer is passed through SimpleEncrypt with USERPWD_KEY; the question and
				// email are stored as entered.
				string encryptedSecretAnswer = Minonex.Lib.Backend.Util.SimpleEncrypt(secretAnswer, Minonex.Lib.Backend.Util.USERPWD_KEY);
				thisUser.SecretAnswer = encryptedSecretAnswer;

				// Serialized after the new fields are set, so UserDetails carries the updated
				// values.
				string userDetails = Minonex.Lib.WVH.MinonexFormatter.Serialize(thisUser);
				thisUser.UserDetails = userDetails;

				// Writes the changed user record back through the provisioning engine, passing
				// null as the second argument.
				provEngine.SetUserData(thisUser, null);

			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}//end class
}//end namespace
