/*
 * Services page used when editing users: after the base preparation it sets the form title, and it
 * leaves only Back navigation when the wizard offers no services to choose.
 */
using Minonex.CP.common.widgets.plans;
using Minonex.Lib.UI.Wizard;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.siteadmin.users
{
	public class UserSelectServicesPage : SelectServicesPage
	{
		public UserSelectServicesPage (ServiceSelectionWizard wizard) 
			: base(wizard)
		{
		}


		protected override void PrepareForm(FormTable Form)
		{
			base.PrepareForm(Form);
			Form.Title = _("MSGID_708");
			if (Wizard.Services.Length == 0) 
			{
				Navigation = WizardNavigation.Back;
			}
		}
	}
}
