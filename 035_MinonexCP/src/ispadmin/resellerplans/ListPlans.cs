/*
 * Lists reseller plans. Marketing users see every plan, with a status column, edit links and an
 * add action; other users see only enabled plans, with no status column or edit links.
 * ResellerPlanDataSource fetches plans from the engine, adding an Enabled filter when asked. It
 * then repackages them as the generic plan list that the base data source expects.
 */
using System;
using System.Web.UI.WebControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.DataBase;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.WVH;

using Minonex.CP.common.widgets.plans;

namespace Minonex.CP.ispadmin.resellerplans
{
	public class ListPlans : ISPAdminPage
    {
        public override void RenderForm()
        {
            Html output = new Html();

            PlanList list = new PlanList();
            list.Title = _("MSGID_870");
            HelpId = "list_reseller_plans";
            list.OverviewUrl = "overview.aspx";
            list.EditUrl = "edit_reseller_template.aspx";

            ResellerPlanDataSource source = new ResellerPlanDataSource();
            list.DataSource = source;
            if(Globals.IsMarketing)
			{
				// Must be set before the list loads its data, since LoadPlanList reads it.
				source.ShowOnlyActiveRecords = false;
                list.GlobalActions.Add(new ToolbarLink(_("MSGID_32"),"add_reseller_template.aspx"));
			}
			else
			{
                list.ShowStatusColumn = false;
				list.EditUrl = null;
                source.ShowOnlyActiveRecords = true;
			}

            output += list;

            SetHtml(output);
        }
    }

    public class ResellerPlanDataSource: PlansDataSource
    {
        public bool ShowOnlyActiveRecords;

        protected override PlanInfoList LoadPlanList(SearchObject search)
        {
            if (ShowOnlyActiveRecords)
            {
                // Enabled = 1 keeps disabled plans out of the result.
                search.AddComparison(new Comparison("Enabled", 1));
            }

    		IProvEngineConn pe = ConnectionManager.CurrentProvEngine();
            ResellerPlanInfoList resellerPlanList= pe.GetResellerTemplateInfoList(search); 
            PlanInfoList planList = new PlanInfoList();
            // totalCount and plans are carried over unchanged into the generic list.
            planList.totalCount = resellerPlanList.totalCount;
            planList.plans = resellerPlanList.plans;
            return planList;
        }

        protected override Minonex.WVH.ServiceFrontendPlugin.IPageNavigation getServicePlugin(ServiceComponentID pluginID)
        {
            // Plugins are resolved by service component ID through ServiceManager.
            return ServiceManager.GetVirtualService(pluginID);
        }
    }
}
