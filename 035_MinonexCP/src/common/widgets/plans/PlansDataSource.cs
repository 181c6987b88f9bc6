/*
 * Builds the table a plan grid displays: a subclass supplies the plan list through LoadPlanList,
 * and GetData turns each plan into one row holding its enabled flag, name, description, service
 * icons and key ID. Service icons are built only when Globals.HasServices is set. Each service's
 * plugin is looked up through getServicePlugin, which subclasses can override to search a
 * different set of plugins.
 */
using System;
using System.Data;
using System.Web.UI;
using Minonex.Lib;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.CP.common.widgets.servicesicons;
using Minonex.CP.useradmin.useres;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.CP.siteadmin.forms;
using Minonex.Lib.UI;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.common;

namespace Minonex.CP.common.widgets.plans
{
	public abstract class PlansDataSource : Minonex.Lib.DBDataSource
	{
		/// <summary>
		/// Return a PlanInfo or PlanTemplateInfo List
		/// </summary>
		protected abstract PlanInfoList LoadPlanList(SearchObject search);
		
		/// <summary>
		/// Load the Plan and return a DataView for PlanDataGrid
		/// </summary>
		protected override DataView GetData(SearchObject search)
		{
			DataTable dt = new DataTable("Fliplist Data Table");

			dt.Columns.Add(new DataColumn("Enabled",typeof(bool)));
			dt.Columns.Add(new DataColumn("Name",typeof(string)));
			dt.Columns.Add(new DataColumn("Description",typeof(string)));
			dt.Columns.Add(new DataColumn("Services",typeof(string)));
			dt.Columns.Add(new DataColumn("PlanDefID", typeof(string)));

			PlanInfoList planList = LoadPlanList(search);
			// itemCount takes the totalCount reported by the loaded list rather than counting the
			// rows added below.
			itemCount = planList.totalCount;

			ServiceBundle[] planInfoList = planList.plans;
			
			foreach(ServiceBundle planInfo in planInfoList)
			{
				PlanDefData planData = planInfo.Data as PlanDefData;
			
				DataRow dr = dt.NewRow();
				dr["Enabled"] = planData.Enabled;
				dr["Name"] = planData.Name;
				dr["Description"] = planData.Description;
				if (Globals.HasServices)
				{
					// When services are off, this column is never set and stays DBNull in every
					// row.
					dr["Services"] = generateServiceIcons((ServicePlanConfigInfo[])planInfo.ServiceList);
				}
				// The plan key is reduced to its numeric ID and stored as text, matching the
				// string column declared above.
				dr["PlanDefID"] = ((Key) planData.PlanDefID).ID.ToString();
				dt.Rows.Add(dr);
			}

			return dt.DefaultView;
		}

		protected virtual MinonexIconsList generateServiceIcons(ServicePlanConfigInfo[] services)
		{
			MinonexIconsList eic = new MinonexIconsList();

			foreach (ServicePlanConfigInfo info in services)
			{
				ServiceComponentID myID = new ServiceComponentID(info.ServicePlanConfig.Name, info.ServicePlanConfig.Version);

				// A service whose plugin lookup returns null gets no icon, so the icon list can be
				// shorter than the service list.
				IPageNavigation service = getServicePlugin(myID);

				if (service != null) {
					// The label joins the translated display name and the version with a hyphen,
					// for example a translated name X with version 2 gives "X-2".
					MinonexIcon icon = new MinonexIcon(service.IconURL, String.Format("{0}-{1}", _(info.ServicePlanConfig.DisplayName), info.ServicePlanConfig.Version));
					eic += icon;
				}
			}

			return eic;
		}

		/// <summary>
		/// The default lookup searches virtual services; an override changes which plugins supply
		/// the icons.
		/// </summary>
		protected virtual IPageNavigation getServicePlugin(ServiceComponentID pluginID)
		{
			return ServiceManager.GetVirtualService(pluginID);
		}
	}
}
