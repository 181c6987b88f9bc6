/*
 * Page on which the master admin changes their own password through a PasswordForm.
 * ReadQueryString pins the admin to Globals.MasterUsername, and InitializePageData fills the form
 * with the full name and user name. Action_Handler answers the form's cancel and save commands.
 * Save sends the new password together with the old one through the provisioning engine, then
 * redirects to ReturnUrl.
 */
namespace Minonex.CP.ispadmin.admins
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Collections;
	
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.Configuration;
	using Minonex.CP.Lib;
	using Connection = Minonex.CP.ConnectionManager;
	using Minonex.WVH;
	using Minonex.CP;
	using Minonex.CP.Setup;

	public class change_own_password : AdminBasePage
	{
		private PasswordForm m_password_form = null;

		protected override void RenderCanvas()
		{
			// The form is created only inside RenderCanvas, so InitializePageData has to check it
			// for null.
			m_password_form = new PasswordForm(true);
			m_password_form.Title = _("MSGID_53");
			m_password_form.Command += new CommandEventHandler(Action_Handler);
			Html html = new Html();
			html += m_password_form;
			SetHtml(html);
		}

		protected override void ReadQueryString()
		{
			// Always view self dialog
			Globals.LoginLevelData["AdminName"] = Globals.MasterUsername;
			AdminName = Globals.MasterUsername;
			Globals.LoginLevelData["AdminFullName"] = AdminInfo.User.FullName;

			base.ReadQueryString();
		}

		protected override void InitializePageData()
		{
			EnsureChildControls();

			if(m_password_form != null)
			{
				m_password_form.LoadForm(AdminFullName, AdminName);
			}
		}

		public override void Action_Handler(System.Object sender,System.Web.UI.WebControls.CommandEventArgs e)	
		{
			switch(e.CommandName)
			{
				case "cancel":
					Response.Redirect(ReturnUrl.ToString());
					return;

				case "save":
				{
					if (this.Page.IsValid)
					{
						try
						{
							Change_Password();
							Response.Redirect(ReturnUrl.ToString());
						}
						catch(Exception ex)
						{
							// The error text is matched literally, and only that exact message
							// gets the extra hint appended.
							if(ex.Message == "Could not set Administrator password.")
							{
								// old password is not correct.
								this.SetErrorMessage(_("MSGID_182") + _("MSGID_596"), ex);
							}
							else
							{
								this.SetErrorMessage(_("MSGID_182"), ex);
							}
						}
					} 
					break;
				}
			}
		}

		private void Change_Password()
		{
			UserInfo Ui = this.AdminInfo;
			IDictionary adminInfo = m_password_form.GetFormData();
		
			string Password = (string)adminInfo["password"];
			string OldPassword = (string)adminInfo["oldpassword"];
			// The new password is set on the cached user record, and the old password is passed
			// separately in the same call.
			Ui.User.Password = Password;
			
			((IProvEngine)this.ProvEngine).SetAdminUserData(Ui.User, OldPassword);
			// Unless the session was logged in automatically, the login password held by
			// ProvEngine is updated to the new one.
			if( Minonex.CP.ConnectionManager.IsAutoLoggedIn == false)
				((ILogin)this.ProvEngine).SetLoginPass(Ui.User.Password);
		}
	}
}
