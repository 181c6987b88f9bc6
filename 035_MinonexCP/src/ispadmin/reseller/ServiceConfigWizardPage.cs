using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using ServiceFrontendPlugin = Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.Lib;
using Minonex.CP.common.widgets.plans;

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// One wizard step per selected service. Its settings live in the wizard data under
	/// "servicesSettings", a Hashtable keyed by service ID.
	/// </summary>
	public class ServiceConfigWizardPage : OLDBaseServiceConfigPage
	{
		protected FormTable Form;
		protected ispadmin.rm.EditResellerServiceQuotaTable m_QuotaTable;

		public ServiceConfigWizardPage(ResellerWizard wizard) : base(wizard) { }
		public new ResellerWizard Wizard {
			get { return (ResellerWizard)base.Wizard; }
		}
		
		/// <summary>
		/// Builds the first-visit data for the current service: "poolname" plus a "quotaData"
		/// dictionary merged from the plan's service config and each component override.
		/// </summary>
		protected virtual void SetDefaultPageData (IDictionary data)
		{
			IDictionary quota = new ListDictionary ();
			data["quotaData"] = quota;
			// use the pool of whatever service is use
			data["poolname"] = Wizard.DefaultPoolName;
			
			// for each service listed for this plan config
			// look for planconfigs
			//  - default pool
			//  - service quota configdata
			//  - service quota config overrides
			// and save this data in the data IDictionary
			
			ResellerPlanInfo plan = Wizard.CurrentPlanInfo;
			// With no plan, the data keeps the wizard default pool and an empty quota dictionary.
			if (plan == null) return;
			
			int currentServiceID = Wizard.CurrentService.ServiceID.ID;
			foreach (ServicePlanConfigInfo spci in plan.ServicePlanConfigs) {
				// find the relevant service plan config
				if (spci.ServiceID.ID != currentServiceID) continue;
				
				// Without pools the wizard default pool name is left in place.
				if (Globals.HasPools)
					data["poolname"] = spci.ServicePlanConfig.DefaultPoolName;
				
				// get quotas from the service itself
				Minonex.Lib.WVH.EDictionary ed = new Minonex.Lib.WVH.EDictionary (
					 spci.ServicePlanConfig.config);
				CopyConfigIntoDictionary (quota, ed);
				
				// get quotas from overrides for service components
				foreach (ServiceComponentPlanConfigData scpcd in spci.ServiceComponentPlanConfigs) {
					Minonex.Lib.WVH.EDictionary d = 
						new Minonex.Lib.WVH.EDictionary (scpcd.config);
					// Component configs are added after the service config. A key already present
					// from an earlier copy makes Add throw, so overrides must not repeat keys.
					CopyConfigIntoDictionary (quota, d);
					quota["C" + scpcd.ComponentID.ID] = true; // the quota table's tick of the component
				}
			}
		}
		/// <summary>
		/// Uses IDictionary.Add, so the target must not already hold any source key.
		/// </summary>
		protected static void CopyConfigIntoDictionary (IDictionary target, Minonex.Lib.WVH.EDictionary source) 
		{
			// avoid the type casting for the copy, use the underlying hash data directly
			Hashtable sourceHash = (Hashtable) source;
		    IDictionaryEnumerator ie = sourceHash.GetEnumerator ();
			while (ie.MoveNext ()) {
				target.Add (ie.Key, ie.Value);
			}
		}
		protected override void LoadPageData(IDictionary data)
		{
			ServiceInfo curService = Wizard.CurrentService as ServiceInfo;
			int curserviceid = curService.ServiceID.ID;
			
			// find the service data for the current service
			Hashtable ds = data["servicesSettings"] as Hashtable;
			// Must run after something has put a "servicesSettings" Hashtable in the data. A
			// missing table fails here.
			IDictionary serviceData = ds[curserviceid] as IDictionary;
			
			if (serviceData == null) {
				serviceData = new ListDictionary ();
				SetDefaultPageData (serviceData);
				// Stored back so a later visit reloads the saved values instead of rebuilding
				// defaults.
				ds[curserviceid] = serviceData; // save in backing store
			}
			// populate controls
			EnsureChildControls();
			
			if (Globals.HasPools)
				Form.SetFormProperties(serviceData);
			
			Title = String.Format(_("MSGID_1B5B8BB"),
							   _(curService.Service.DisplayName));
			Description = _("MSGID_2001");
			
			// load quotas
			m_QuotaTable.Data = serviceData["quotaData"] as IDictionary;
		}

		protected override void SavePageData(IDictionary data)
		{
			int curserviceid = Wizard.CurrentService.ServiceID.ID;
			
			EnsureChildControls();
			Hashtable ds = data["servicesSettings"] as Hashtable;
			IDictionary serviceData;
			// With pools, the form properties replace the stored dictionary, so only the form
			// fields and the quota keys set below are kept.
			if(Globals.HasPools)
				serviceData = Form.GetFormProperties();
			else
				serviceData = ds[curserviceid] as IDictionary;
			
			serviceData["quotaData"]=m_QuotaTable.Data;
			serviceData["serviceQuotas"]=m_QuotaTable.AsServiceQuotas;
			serviceData["serviceComponentQuotas"]=m_QuotaTable.AsServiceComponentQuotas;
			
			// The summary page reads "serviceQuotas", "serviceComponentQuotas" and, with pools,
			// "poolname" from this entry.
			ds[curserviceid] = serviceData;
		}
		
		protected override void CreateChildControls()
		{
			// Form is only created when pools exist. Every use of Form is guarded by the same
			// check.
			if(Globals.HasPools)
			{
				Form = new FormTable();
				Form.Mode=FormTableMode.Edit;
				Form.HasButtons=false;
				Form.Title=_("MSGID_308");
				Form.Help = new ContextHelp("add_reseller_step5", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);
				
				// special drop down with pool selection
				ResourceManager.PoolData[] pools = Wizard.GetPools();
				// setup drop down pools
				DropDownListRow poolList = new DropDownListRow("poolname", _("MSGID_617"),
					FormTableFlags.Required);
			
				foreach(ResourceManager.PoolData pool in pools)
					poolList.AddItem(pool.name,pool.name);

				Form.Rows.Add(poolList);
				Controls.Add(Form);
				Controls.Add(HtmlUtil.Br());
			}
			ServiceInfo curService = Wizard.CurrentService as ServiceInfo;
			m_QuotaTable = new rm.EditResellerServiceQuotaTable (curService);
			
			Controls.Add (m_QuotaTable);
		}
				
		/// <summary>
		/// Takes the first component that has a quota group ID. Otherwise it takes the group of the
		/// first quota object of the virtual service, or returns null when there is none.
		/// </summary>
		string FindGroupID () {
			ServiceInfo svc = Wizard.CurrentService as ServiceInfo;
			// first look for service components
			foreach (ServiceComponentData scd in svc.ServiceComponents) {
				if (scd.QuotaGroupID != null) {
					return scd.QuotaGroupID;
				}
			}
			// that didn't work, we are relying on the object quota instead
			ServiceComponentID sci = new ServiceComponentID (
				svc.Service.Name, svc.Service.Version);
			ServiceFrontendPlugin.IVirtualService vs = 
				services.ServiceManager.GetVirtualService (sci);
			
			ServiceFrontendPlugin.QuotaObject[] quo = 
				((ServiceFrontendPlugin.IOrganizationPlan)vs).QuotaObjects;
			if (quo != null && quo.Length > 0) {
				return quo[0].QuotaGroupID;
			}
			return null;
		}
	}
}
