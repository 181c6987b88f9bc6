/*
 * Shows the add-user wizard for the current site. On submit it starts an asynchronous add-user
 * task and redirects to the task's status page, which then returns to list.aspx.
 */
namespace Minonex.CP.siteadmin.users
{
	using System;
	using Minonex.Lib.UI;
	using Minonex.CP.Lib;
	using Minonex.CP.Lib.Pages;
	using Minonex.Controls.SiteTree;
	using Minonex.CP.Lib.Controls;

	public class add_user : SiteAdminPage
	{
		#region Variables
		private UserWizard _wizard;
		#endregion Variables

		#region Inherited Functions

		public override void RenderForm()
		{
			HelpId = "add_user_step1";

			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();

			_wizard = new UserWizard(SiteName);
			_wizard.Title = _("MSGID_164");
			_wizard.Submit += new System.EventHandler(WizardSubmit);
			_wizard.CancelUrl = "list.aspx";
			_wizard.DoneUrl = "list.aspx";

			html += _wizard;

			SetHtml(html);
		}

		private void WizardSubmit(Object sender, EventArgs e)
		{
			try 
			{
				string taskID = ProvEngine.AsyncAddUser(_wizard.UserInfo);
				Minonex.CP.Lib.ISPAdminGlobals.RedirectToAsyncStatusPage(taskID, "list.aspx");
			}
			catch (Exception ex) 
			{
				SetErrorMessage(_("MSGID_1053"),ex);
				// The error message is set for the page and the exception is still rethrown, so
				// the redirect never runs and the wizard's caller sees the failure.
				throw;
			}
		}
		#endregion Inherited Functions
	}//class add_user
}//namespace Minonex.CP.siteadmin.users
