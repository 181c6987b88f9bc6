/*
 * Admin-only page for adding a reseller through a wizard, available only when sub-resellers are
 * enabled. On the wizard's Submit event, the admin user data and reseller creation info go to the
 * provisioning engine's AddReseller, then the browser returns to list.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.reseller
{
	[SecRoleAccess(SecondaryLoginRole.ADMIN)]
	public class AddResellerPage : ISPAdminPage
	{
		private ResellerWizard _wizard;

		public override void RenderForm() 
		{
			HelpId = "add_reseller";
			Html html = new Html();
			
			if (ResellerAdminGlobals.SubResellersEnabled) 
			{
				_wizard = new ResellerWizard();
		
				_wizard.Submit += new EventHandler(WizardSubmit);
				_wizard.CancelUrl = "list.aspx";
				_wizard.DoneUrl = "list.aspx";

				html += _wizard;
			} 
			else 
			{
				// In this branch no wizard is created, so WizardSubmit is never wired. The page
				// renders empty apart from the session error.
				SetSessionErrorMessage(_("MSGID_475"), new Exception());
			}
			SetHtml(html);
		}

		private void WizardSubmit(object sender, EventArgs e) 
		{
			try 
			{
				UserData admin = _wizard.GetAdminData();
				CreateResellerInfo newInfo = _wizard.GetCreateResellerInfo();
				IProvEngineConn ipeconn = ConnectionManager.CurrentProvEngine();
				((IProvEngine) ipeconn).AddReseller(newInfo, admin);
				Response.Redirect("list.aspx", false);
			}
			catch (Exception ex) 
			{
				SetErrorMessage(_("MSGID_280"), ex);
				// The error message is set and the exception is then rethrown, so the failure
				// still reaches the caller.
				throw;
			}
		}
	}
}
