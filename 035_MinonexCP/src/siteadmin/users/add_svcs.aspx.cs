/*
 * Shows a user wizard that adds services to an existing user. Cancel and Done both return to the
 * user's overview page. On submit, it starts an asynchronous add-services job and redirects to its
 * status page, which then leads to list.aspx.
 */
using System;
using Minonex.CP.Lib;
using Minonex.CP.Web.Wizard;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.users
{
	public class add_svcs : UserPage
	{
		private UserWizard _wizard;

		protected override void RenderCanvas()
		{
			string viewURI = string.Format("overview.aspx?userid={0}", UserID);
			HelpId = "add_user_step4";
			
			Html h = new Html();
			_wizard = new UserWizard(SiteName, UserID);
			_wizard.Title = _("MSGID_799");

			_wizard.Submit += new EventHandler(WizardSubmit);
			_wizard.CancelUrl = viewURI;
			_wizard.DoneUrl = viewURI;

			h += _wizard;
			SetHtml(h);
		}

		private void WizardSubmit(object sender, EventArgs e)
		{
			try
			{
				// The engine returns a job ID that the status page uses to track the asynchronous
				// operation.
				string id = ProvEngine.AsyncUserAddServices(UserInfo.User.UserID, _wizard.UserInfo.Services);
				ISPAdminGlobals.RedirectToAsyncStatusPage(id, "list.aspx");
			}
			catch(Exception exc)
			{
				// The error message is set, then the exception is rethrown so it still propagates.
				SetErrorMessage(_("MSGID_210"), exc);
				throw;
			}
		}
	}
}
