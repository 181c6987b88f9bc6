using Minonex.CP.common.widgets.plans;
using Minonex.Lib.UI.Wizard;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.siteadmin.users
{
	/// <summary>
	/// Service selection step of the user wizard.
	/// </summary>
	public class SelectServicesPage : OLDBaseSelectServicesPage
	{
		public SelectServicesPage (ServiceSelectionWizard wizard) : base(wizard)
		{
			Title = _("MSGID_939");
			Description = _("MSGID_161");

			// As the second page this step can cancel services, so the navigation is limited to
			// Cancel.
			if(wizard.CurrentPageNumber == 2) {
				//
				// This is the services select page when canceling of services could happen
				//
				Navigation = WizardNavigation.Cancel;
			}
		}
		protected override void PrepareForm(FormTable Form)
		{
		
			Title =  _("MSGID_708");
			
			base.PrepareForm (Form);
		}
	}
}
