/*
 * Page that hosts UserTemplateWizard for adding a user template. Logins without the web-admin role
 * are redirected to the ISP admin path. On submit, the name and description lengths are checked,
 * then the template is added through ProvEngine.
 */
using System;
using System.ComponentModel;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;

using Minonex.WVH;

namespace Minonex.CP.siteadmin.usertemplates
{
	public class add_user_template : SiteAdminPage
	{
		private UserTemplateWizard _wizard;

		public override void RenderForm()
		{
			if (!RequireRole(WebAdminRole))
			{
				Response.Redirect(Globals.ISPAdminPath);
				return;
			}
			HelpId = "adding_user_templates";

			Html html = new Html();

			_wizard = new UserTemplateWizard( this.SiteName );
			_wizard.Submit += new EventHandler( WizardSubmit );
			// Cancel and completion both return to the template list.
			_wizard.CancelUrl = "list_user_templates.aspx";
			_wizard.DoneUrl = "list_user_templates.aspx";

			html += _wizard;
			SetHtml( html );
		}

		private void WizardSubmit( object sender , EventArgs e )
		{
			try
			{
				// A name over 128 or a description over 512 characters raises a localized message,
				// which is handled by the catch like any other error.
				if ( _wizard.PlanInfo.Plan.Name.Length  > 128 )
					throw new Exception( _("MSGID_10720B2F") );

				if ( _wizard.PlanInfo.Plan.Description.Length > 512 )
					throw new Exception( _("MSGID_FBEC39C") );

                // The as-cast yields null when PlanInfo is not a UserPlanInfo.
                ProvEngine.AddUserTemplate(_wizard.PlanInfo as UserPlanInfo);
			}
			catch ( Exception ex )
			{
				SetErrorMessage( _("MSGID_624") , ex );
				// The error is shown on the page and also rethrown, so the code that raised Submit
				// sees the failure too.
				throw;
			}
		}
	}
}
