/*
 * Reseller-only page that shows an organization plan wizard and, on submit, checks the plan's name
 * and description lengths before adding it as a site template. RenderForm builds the wizard and
 * wires its Submit event to WizardSubmit, which reads _wizard, so RenderForm must run first.
 */
using System;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.Validator;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.site_plans
{
	[SecRoleAccess(SecondaryLoginRole.Reseller)]
	public class add_org_template : ISPAdminPage
	{
		#region Declarations
		private OrgTemplateWizard _wizard;
		#endregion
		#region Rendering of page
		/// <summary>
		/// Render the main content of this page.  That is, everything between
		/// the title bar and footer (if applicable).
		/// </summary>
		public override void RenderForm()
		{
			HelpId = "add_organization_plan";
			Html _html = new Html();

			_wizard = new OrgTemplateWizard();
			_wizard.Submit += new EventHandler(this.WizardSubmit);
			_wizard.CancelUrl = "list_org_templates.aspx";
			_wizard.DoneUrl = "list_org_templates.aspx";
			_html += _wizard;
			SetHtml(_html);
		}
		#endregion
		#region Post Rendering Stuff
		private void WizardSubmit(object sender, EventArgs e)
		{
			try
			{
				// A name over 128 characters or a description over 512 throws into the catch
				// below, so nothing is added.
				if(_wizard.PlanInfo.Plan.Name.Length > 128)
				{
					throw new Exception(_("MSGID_10720B2F"));
				}
				if(_wizard.PlanInfo.Plan.Description.Length > 512)
				{
					throw new Exception(_("MSGID_FBEC39C"));
				}
				ProvEngine.AddSiteTemplate(_wizard.PlanInfo as SitePlanInfo);
				// Passing false keeps Redirect from aborting the thread, which the catch below
				// would otherwise see as an exception.
				Response.Redirect("list.aspx", false);
			}
			catch(Exception _e)
			{
				SetErrorMessage(_("MSGID_481"), _e);
				throw;
			}
		}
		#endregion
	}
}
