/*
 * Confirmation page for deleting a user. It renders removemsgForm and handles its "yes" and "no"
 * commands. "No" returns to the overview. "Yes" deletes the user and goes to the list. If the
 * engine reports that the user's services could not be reached, the page logs the detail and sends
 * the user to force_delete.aspx. Any other SDPException is shown as an error message.
 */
using System;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.WVH;
using Minonex.Lib.Debug;
using Minonex.Lib.Web;
using Minonex.Lib.UI;


namespace Minonex.CP.siteadmin.users
{
	#region removemsg
	
	public class removemsg : UserPage
	{
		private removemsgForm m_removemsgForm;

		protected override void InitializePageData()
		{
			// Child controls are only forced into existence on the first request.
			if (!Page.IsPostBack)
			{
				EnsureChildControls();
			}
		}

		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "no":
					// Passing false to Redirect leaves the response running instead of ending it
					// right away.
					Response.Redirect("overview.aspx", false);
					break;

				case "yes":
					try
					{
						ProvEngine.DeleteUser(UserInfo.User.UserID, false);
						Response.Redirect("list.aspx", false);
					}
					catch (SDPException exc)
					{
						// The check matches on the end of the exception type name. Only the first
						// suberror is logged.
						if ((exc != null) && (exc.ExcDetails.Type.EndsWith("CannotAccessServicesException") == true))
						{
							LocalLog.Error("Some user services unreachable. " + (exc.ExcDetails.suberrors[0] as ExceptionDetails).Format);
							Context.Response.Redirect("force_delete.aspx", false);
						}
						else
						{
							SetErrorMessage(_("MSGID_1190"), exc);
						}
					}
					break;
			}
		}

		protected override void RenderCanvas()
		{
			Html h = new Html();

			m_removemsgForm = new removemsgForm();
			HelpId = "removing_user";
			
			m_removemsgForm.Command += new System.Web.UI.WebControls.CommandEventHandler(Form_Action_Handler);
			h += m_removemsgForm;
			SetHtml(h);
		}
	}
	#endregion

}
