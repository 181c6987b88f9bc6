/*
 * Lists organization templates with PlanList. Marketing users see every template with its status
 * column, an add link and edit links. Other users see only enabled templates and get no edit link.
 * OrgTemplatesDataSource adapts the site-template query to the PlanInfoList shape that
 * PlansDataSource expects.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

using Minonex.Lib.DataBase;
using Minonex.Lib.UI;

using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;
using Minonex.CP.common.widgets.plans;
using Minonex.CP.common.widgets;

using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.ispadmin.site_plans
{
	public class list_org_templates : ISPAdminPage
	{
		public override void RenderForm()
		{
			Html html = new Html();

			PlanList list = new PlanList();
			list.Title = _("MSGID_40");
			list.OverviewUrl = "overview_org_template.aspx";
			list.EditUrl = "edit_org_template.aspx";
			HelpId = "list_org_templates";

			OrgTemplatesDataSource ds = new OrgTemplatesDataSource();
			list.DataSource = ds;

			if ( Globals.IsMarketing)
			{
				ds.ShowOnlyActiveRecords = false;
				list.GlobalActions.Add(new ToolbarLink(_("MSGID_42") , "add_org_template.aspx"));
			}
			else
			{
				ds.ShowOnlyActiveRecords = true;
				list.ShowStatusColumn = false;
				// A null EditUrl is set for read-only viewers, alongside hiding the status column.
				list.EditUrl = null;
			}

			html += list;
			SetHtml(html);
		}
	}

	public class OrgTemplatesDataSource : PlansDataSource
	{
		public bool ShowOnlyActiveRecords;


		protected override PlanInfoList LoadPlanList(SearchObject search)
		{
			if ( ShowOnlyActiveRecords )
			{
				// Adds Enabled = 1 to the search object passed in, so the caller's object is
				// changed too.
				search.AddComparison( new Comparison( "Enabled" , 1 ) );
			}

			IProvEngineConn provEngine = Minonex.CP.ConnectionManager.CurrentProvEngine();
			SitePlanInfoList siteplaninfolist = provEngine.GetSiteTemplateInfoList(search);

			// Copies only the total count and the plan array into the base class's result type.
			PlanInfoList planInfoList = new PlanInfoList();
			planInfoList.totalCount = siteplaninfolist.totalCount;
			planInfoList.plans = siteplaninfolist.plans;

			return planInfoList;
		}

		protected override IPageNavigation getServicePlugin(ServiceComponentID pluginID)
		{
			// Plugins are looked up as virtual services by their component id.
			return Minonex.CP.services.ServiceManager.GetVirtualService(pluginID);
		}
	}
}
