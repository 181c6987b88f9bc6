/*
 * Overview table for one service plan configuration inside an organization plan. The constructor
 * wires both form creators to this class's own methods and picks display names from the reseller
 * service list whose ServiceID matches the plan config. Forms come from virtual service plugins
 * looked up through ServiceManager; a missing plugin throws PluginMissingException, which the base
 * table catches to leave that row out.
 */
using System;
using System.Collections;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.common;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.site_plans
{
	class ServicePlanConfigOverviewTable : GenericServiceOptionsTable
	{
		private String _serviceDisplayName;
		private System.Collections.Hashtable _componentDisplayNames;

		/// <summary>
		/// When no ResellerServiceInfo matches the plan config's service, both name lookups stay
		/// unfilled.
		/// </summary>
		public ServicePlanConfigOverviewTable(ServicePlanConfigInfo spcinfo, ResellerServiceInfo[] services) : base(spcinfo)
		{
			ServiceFormCreator			= new ServiceOptionsFormCreator(CreateServiceOptionsForm);
			ServiceComponentFormCreator = new ServiceComponentOptionsFormCreator(CreateServiceComponentOptionsForm);

			//get display names
			_serviceDisplayName = "";
			_componentDisplayNames = new System.Collections.Hashtable();
			
			foreach (ResellerServiceInfo rsi in services) 
			{
				if(rsi.ServiceID.ID == spcinfo.ServiceID.ID) 
				{
					_serviceDisplayName = _(rsi.Service.ServiceDisplayName);
					
					foreach(ResellerServiceComponentData rscd in rsi.ServiceComponents) 
					{
						// Keyed by the integer ComponentID.ID, which GetServiceComponentName uses
						// for lookup.
						_componentDisplayNames[rscd.ComponentID.ID] = _(rscd.DisplayName);
					}
				}
			}
		}

		protected ServicePlanConfigInfo ServicePlanConfigInfo
		{
			get
			{
				return ComponentBundle as ServicePlanConfigInfo;
			}
		}

		/// <summary>
		/// Applies the bundle's service config and then every component plan config to the matching
		/// rows; rows must exist, which the base setters ensure.
		/// </summary>
		public void SetConfig(ServicePlanConfigInfo config)
		{
			SetServiceConfig(ServicePlanConfigInfo);

			foreach (ServiceComponentPlanConfigData scpcdata in ServicePlanConfigInfo.ServiceComponentPlanConfigs)
			{
				SetServiceComponentConfig(scpcdata);
			}
		}

		protected override string GetServiceName()
		{
			return _serviceDisplayName;
		}

		protected override string GetServiceVersion()
		{
			return ServicePlanConfigInfo.ServicePlanConfig.Version;
		}

		protected override string GetServiceComponentName(ComponentData svccomp)
		{
			ServiceComponentPlanConfigData scpcdata = svccomp as ServiceComponentPlanConfigData;
			// Returns null when the component ID had no display name in the reseller service list.
			return _componentDisplayNames[scpcdata.ComponentID.ID] as String;
		}
		
		private ServiceComponentForm CreateServiceOptionsForm(ComponentBundle service)
		{
			ServiceComponentID svccompid = new ServiceComponentID(
				ServicePlanConfigInfo.ServicePlanConfig.Name,
				ServicePlanConfigInfo.ServicePlanConfig.Version
				);


			// The plan config's name and version identify the virtual service plugin that supplies
			// the overview form.
			IOrganizationPlan orgplan = ServiceManager.GetVirtualService(svccompid);
			if (orgplan == null)
			{
				throw new PluginMissingException(svccompid.ToString());
			}
			return orgplan.OverviewSitePlan();
		}

		private ServiceComponentForm CreateServiceComponentOptionsForm(ComponentData svccomp)
		{
			ServiceComponentID svccompid = new ServiceComponentID(
				svccomp.ComponentName,
				svccomp.ComponentVersion
				);
			
			IVirtualServiceComponent orgplanmaker = ServiceManager.GetVirtualServiceComponent(svccompid);
			if (orgplanmaker == null)
			{
				throw new PluginMissingException(svccompid.ToString());
			}
			// The plugin is told which component it serves before it builds the form.
			orgplanmaker.ServiceComponentID = svccomp.ComponentID;

			return orgplanmaker.OverviewSitePlan();
		}
	}
}
