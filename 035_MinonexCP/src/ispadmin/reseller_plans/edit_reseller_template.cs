using System;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.reseller_plans
{
	/// <summary>
	/// Only admin secondary logins may open this page.
	/// </summary>
	[SecRoleAccess(SecondaryLoginRole.Admin)]
	public class edit_reseller_template : ResellerTemplatePage
	{
		// declare wizard
		private ResellerTemplateWizard _wizard;
		
		// override rendercanvas
		protected override void RenderCanvas()
		{
			// create a empty html object
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();		

			// Set the help topic id
			HelpId="changing_a_reseller_plan";
			
			// initialize reseller plan wizard object
			_wizard = new ResellerTemplateWizard( PlanID );
			
			// register a handler for the wizard submit event
			_wizard.Submit += new System.EventHandler( WizardSubmit );
			
			// Both cancelling and finishing return to the plan list.
			_wizard.CancelUrl="list.aspx";
			_wizard.DoneUrl="list.aspx";
			
			// add wizard object to the html object
			html += _wizard;
			
			// render the html object
			this.SetHtml( html );
		}
		private void WizardSubmit( object sender, EventArgs e )
		{
			try
			{
				// The cast yields null when PlanInfo is not a ResellerPlanInfo, and that null is
				// passed on.
				ProvEngine.SetResellerTemplateInfo( _wizard.PlanInfo as ResellerPlanInfo );
			}
			catch( Exception exc )
			{
				// The error message is shown, then the exception is rethrown so the wizard does
				// not treat the submit as completed.
				SetErrorMessage( _( "MSGID_1051" ), exc );
				throw;
			}
		}
	} 
} // end namespace
