/*
 * Feeds the plan grid with user templates. It reads the template list for the search from the
 * provisioning engine and copies its count and plans into a PlanInfoList. Service icons are looked
 * up among virtual service user plugins instead of the virtual services used by the base class.
 */
using Minonex.CP.common.widgets.plans;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.CP.siteadmin.organizations;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.siteadmin.usertemplates
{
	/// <summary>
	/// UserTemplatesDataSource is to pass data to the fliplist for display
	/// </summary>
	public class UserTemplatesDataSource : PlansDataSource
	{
		public UserTemplatesDataSource()
		{

		}
		protected override PlanInfoList LoadPlanList(SearchObject search) 
		{
			IProvEngineConn ipe = ConnectionManager.CurrentProvEngine();
			UserPlanInfoList list = ipe.GetUserTemplateInfoList(search);
			
			
			PlanInfoList returnList = new PlanInfoList();

			returnList.totalCount = list.totalCount;
			returnList.plans = list.plans;
                        
			return returnList; 
		}

		protected override IPageNavigation getServicePlugin(ServiceComponentID pluginID)
		{
			return ServiceManager.GetVirtualServiceUser(pluginID);
		}
	}
}
