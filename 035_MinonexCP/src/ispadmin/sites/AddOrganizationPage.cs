using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.CP.common;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.sites
{
	/// <summary>
	/// Summary description for AddSitePage.
	/// </summary>
	[SecRoleAccess(SecondaryLoginRole.CLASSID)]
	public class AddOrganizationPage : ISPAdminPage
	{
		private OrgWizard _wizard;

		public override void RenderForm()
		{
			HelpId = "add_organization";
			Html html = new Html();
			_wizard = new OrgWizard();
			_wizard.Title = _("MSGID_881");
			_wizard.Submit += new EventHandler(WizardSubmit);
			_wizard.CancelUrl = "list.aspx";
			_wizard.DoneUrl = "list.aspx";
			html += _wizard;
			SetHtml(html);
		}
		private void WizardSubmit(object sender, EventArgs e)
		{
			try
			{
				UserData adminData = _wizard.AdminData;
				SiteInfo currentSite = _wizard.SiteInfo;
				// No UpdateReseller needs to be done, since the
				// available quota is the same as managed quota
				// and AddSite increased the managed quota.
				string ueid = ProvEngine.AsyncAddSite(currentSite, adminData);
				// A redirect ends the request with ThreadAbortException, which is rethrown below
				// so it is not reported as an error.
				ISPAdminGlobals.RedirectToAsyncStatusPage(ueid, "list.aspx");
			}
			catch (System.Threading.ThreadAbortException e2)
			{
				throw e2;
			}
			catch(Exception ex)
			{
				SetErrorMessage(_("MSGID_627"), ex);
				// The error is shown and then rethrown, so the request still fails.
				throw;
			}
		}
	}
}
