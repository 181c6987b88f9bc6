/*
 * Renders the user template list page: a PlanList linked to the template overview and edit pages,
 * filled by UserTemplatesDataSource and set to show all items, with a global action linking to the
 * add-template page.
 */
using Minonex.CP.services;
using Minonex.CP.userSummary;
using Minonex.CP.common;
using Minonex.CP.common.widgets.plans;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.usertemplates
{
	public class list_user_templates : SiteAdminPage
	{
		public override void RenderForm()
		{
			Html html = new Html();

			PlanList plans = new PlanList();
			plans.Title = _("MSGID_1126");
			plans.OverviewUrl = "overview_user_template.aspx";
			plans.EditUrl = "edit_user_template.aspx";
			plans.ShowAlwaysAllItems = true;

			HelpId = "list_user_templates";
			plans.DataSource = new UserTemplatesDataSource();
							
			plans.GlobalActions.Add(new ToolbarLink(_("MSGID_595"), "add_user_template.aspx"));
			
			html += plans;			
			SetHtml(html);
		}
	}
}
