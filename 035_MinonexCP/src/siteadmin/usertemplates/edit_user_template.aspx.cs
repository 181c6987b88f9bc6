/*
 * Shows the user template wizard for the plan that UserTemplatePage resolved into PlanID. On
 * submit it saves the wizard's plan info back through the provisioning engine.
 */
namespace Minonex.CP.siteadmin.usertemplates
{
	using System;
	using Minonex.Lib.UI;
	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.CP.Lib.Pages;
	using Minonex.Controls.SiteTree;
	/// <summary>
	/// edit_user_template.
	/// </summary>
	public class edit_user_template : UserTemplatePage
	{
		#region Variables
		private UserTemplateWizard _wizard;

		#endregion Variables

		#region Inherited Functions

		protected override void RenderCanvas()
		{
			HelpId = "changing_user_templates";

			Minonex.Lib.UI.Html html;

			html = new Minonex.Lib.UI.Html();

			_wizard = new UserTemplateWizard(SiteName, PlanID);
			_wizard.Submit += new System.EventHandler(WizardSubmit);
			_wizard.CancelUrl = "list_user_templates.aspx";
			_wizard.DoneUrl = "list_user_templates.aspx";

			html += _wizard;

			SetHtml(html);
		}

		private void WizardSubmit(Object sender, EventArgs e)
		{
			try
			{
				// Because of the "as" cast, null is passed here if the wizard's PlanInfo is not a
				// UserPlanInfo.
				ProvEngine.SetUserTemplateInfo(_wizard.PlanInfo as UserPlanInfo);
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_882"), ex);
				// The message is shown and the exception is rethrown, so the wizard's submit does
				// not carry on as if the save had worked.
				throw;
			}
		}

		#endregion Inherited Functions
	}//class edit_user_template
}//namespace Minonex.CP.siteadmin.usertemplates
