/*
 * Lets an Admin or Operator add a reseller plan through ResellerTemplateWizard, with both cancel
 * and done returning to list.aspx.
 */
using System;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.WVH;
namespace Minonex.CP.ispadmin.reseller_plans 
{
	[SecRoleAccess((SecondaryLoginRole)(SecondaryLoginRole.Admin | SecondaryLoginRole.Operator))]
	public class add_user_template : ISPAdminPage
	{
		ResellerTemplateWizard _wizard;

		public override void RenderForm()
		{
			HelpId = "add_reseller_plan";
			Html html=new Html();
			_wizard = new ResellerTemplateWizard();
			_wizard.Submit += new EventHandler(this.WizardSubmit);

			_wizard.CancelUrl = "list.aspx";
			_wizard.DoneUrl   = "list.aspx";
			
			html += _wizard;
			SetHtml(html);
		}
		
		private void WizardSubmit (object sender,EventArgs e)
		{
			try
			{
				ProvEngine.AddResellerTemplate(_wizard.PlanInfo as ResellerPlanInfo);
			}
			catch(Exception ef)
			{
				SetErrorMessage(_("MSGID_1051"),ef);
				// Rethrown after the error message is set, so the failure also reaches the code
				// that raised Submit.
				throw;
			}			
		}
	}

}
