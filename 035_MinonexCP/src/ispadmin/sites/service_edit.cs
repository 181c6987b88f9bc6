/*
 * Lets an operations user edit one site's settings for a single service and its components, then
 * submits them as an asynchronous site update. RenderCanvas builds the options table from the
 * reseller's definition of the service and hooks up creators that fetch each plugin's edit form.
 * InitializePageData reads _options, so it relies on RenderCanvas having created it, and it fills
 * the table with the site's current configuration. On save, Options_Command checks quota lengths,
 * rebuilds the component list and sends the update.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.CP.common;

namespace Minonex.CP.ispadmin.sites
{
	/// <summary>
	/// Summary description for service_edit.
	/// </summary>
	[SecRoleAccess(SecondaryLoginRole.CLASSID)]
	public class service_edit : OrgServiceBasePage
	{
		private ResellerServiceInfoOptionsTable _options;
		/// <summary>
		/// Cached result of the ResellerServiceInfo lookup; it stays null, and the lookup repeats,
		/// if the working reseller has no matching service.
		/// </summary>
		private ResellerServiceInfo _serviceInfo = null;
		
		protected override void InitializePageData()
		{
			_options.SetServiceConfig(VirtualServiceInfo);
			foreach(VirtualServiceComponentData data in VirtualServiceInfo.VirtualServiceComponents)
			{
				_options.SetServiceComponentConfig(data);
			}
			// A snapshot of the site info at load time; on save it is read back, and the current
			// SiteInfo is used only if the cache entry is gone.
			AddToCache("orig_siteinfo",SiteInfo);
		}

		protected override void RenderCanvas()
		{
			// If we're not operations, we shouldn't see this
			if (!Globals.IsOperations)
			{
				// Users who are not operations get an error instead of the page.
				throw new InternalErrorException(_("MSGID_336"));
			}

			Html html = new Html();

			// Service options
			_options = new ResellerServiceInfoOptionsTable(ResellerServiceInfo, true);
			_options.HasButtons = true;
			_options.ID = "options";
			_options.Command += new CommandEventHandler(this.Options_Command);
			HelpId = "edit_service_settings";
			_options.ServiceFormCreator = new ServiceOptionsFormCreator(GetServiceOptionsForm);
			_options.ServiceComponentFormCreator = new ServiceComponentOptionsFormCreator(GetServiceComponentOptionsForm);
			html += _options;
			SetHtml(html);
		}

		private ServiceComponentForm GetServiceOptionsForm(ComponentBundle service)
		{
			// Plugin forms come from the service manager; a missing plugin throws
			// PluginMissingException.
			IVirtualService virtualService = ServiceManager.GetVirtualService(ResellerServiceInfo);
			if(virtualService == null)
			{
				throw new PluginMissingException(ResellerServiceInfo.Name);
			}
			// The plugin gets the site's current virtual service data before building its form.
			virtualService.VirtualServiceData = VirtualServiceInfo.VirtualService;
			return virtualService.EditForm();
		}
		private ServiceComponentForm GetServiceComponentOptionsForm(ComponentData svccomp)
		{
			ResellerServiceComponentData resComp = svccomp as ResellerServiceComponentData;
			IVirtualServiceComponent virtualServiceComponent = ServiceManager.GetVirtualServiceComponent(resComp);
			if(virtualServiceComponent == null)
			{
				throw new PluginMissingException(_(resComp.DisplayName));
			}
			// This may be null when the site has no configuration for this component yet.
			virtualServiceComponent.VirtualServiceComponentData = GetServiceComponentData(svccomp);
			virtualServiceComponent.ServiceComponentID = svccomp.ComponentID;
			return virtualServiceComponent.EditForm();
		}

		private VirtualServiceComponentData GetServiceComponentData(ComponentData svccomp)
		{
			foreach(VirtualServiceComponentData data in VirtualServiceInfo.VirtualServiceComponents)
			{
				if(data.ServiceComponentID.ID == svccomp.ComponentID.ID)
				{
					return data;
				}
			}
			return null;
		}

		private void Options_Command(object sender, CommandEventArgs e)
		{
			string cmd = e.CommandName;
			switch(cmd)
			{
				case "save":
					if(!Page.IsValid)
						break;
					// Update the virtual service and all of its service components.
					EDictionary serviceConfig = _options.GetServiceConfig(); 
					IDictionary serviceComponentConfigs = _options.GetServiceComponentConfigs();
					VirtualServiceInfo virtualService = VirtualServiceInfo;
					virtualService.VirtualService.config = serviceConfig;
					try
					{
						// String length over 10 is rejected; for example "12345678901" (11 digits)
						// fails while "1234567890" passes.
						if(serviceConfig.ContainsKey("DiskQuota") && 
							serviceConfig["DiskQuota"].ToString().Length > 10)
						{
							throw new Exception("Disk Space Allowed value is more " +
								"than manual limit, select unlimited option!"); 
						}
						if(serviceConfig.ContainsKey("BandwidthQuota") && 
							serviceConfig["BandwidthQuota"].ToString().Length > 10)
						{
							throw new Exception("Maximum Bandwidth value is more " +
								"than manual limit, select unlimited option!");
						}
						// Existing site components, keyed by component ID, so their data objects
						// are reused.
						IDictionary virtualServiceComponents = new Hashtable();
						foreach(VirtualServiceComponentData serviceComponentData 
							in VirtualServiceInfo.VirtualServiceComponents)
						{
							virtualServiceComponents[serviceComponentData.ComponentID.ID] 
								= serviceComponentData;
						}
						ArrayList componentConfigs = new ArrayList();
						foreach(ResellerServiceComponentData resellerComp 
							in ResellerServiceInfo.ServiceComponents)
						{
							int componentID = resellerComp.ComponentID.ID;
							// Reseller components without a submitted config are left out of the
							// list sent to the engine.
							if(!serviceComponentConfigs.Contains(componentID))
								continue;
							
							VirtualServiceComponentData comp = 
								virtualServiceComponents[componentID] 
								as VirtualServiceComponentData;
							if(comp == null)
							{
								// Components the site does not have yet get a new data object tied
								// to the reseller's component ID.
								comp = new VirtualServiceComponentData();
								comp.ServiceComponentID = resellerComp.ServiceComponentID;
							}
							comp.config = serviceComponentConfigs[componentID] as EDictionary;
							componentConfigs.Add(comp);
						}
						virtualService.VirtualServiceComponents = (VirtualServiceComponentData[])
							componentConfigs.ToArray(typeof(VirtualServiceComponentData));
								
						VirtualServiceInfo[] services = new VirtualServiceInfo[1];
						services[0] = virtualService;
						SiteInfo siteInfo = GetFromCache("orig_siteinfo") as SiteInfo;
						if(siteInfo == null)
						{
							siteInfo = SiteInfo;
						}
						// The call returns an ID that the status page uses to follow the
						// asynchronous update.
						string ueid = ProvEngine.AsyncSiteUpdateServices(siteInfo.Site.OUID, services);
						ISPAdminGlobals.RedirectToAsyncStatusPage(ueid, 
							"org_service_overview.aspx");
					}
					catch(Exception ex)
					{
						SetErrorMessage(_("MSGID_890"), ex);
						// After an error the user stays on the page with the message shown.
						break;
					}
					break;
				case "cancel":
					Response.Redirect("org_service_overview.aspx");
					break;
			}
		}
		private ResellerServiceInfo ResellerServiceInfo
		{
			get
			{
				if(_serviceInfo == null)
				{
					// The service is looked up in the working reseller's services by ID.
					ResellerInfo resellerInfo = ResellerAdminGlobals.WorkingOU();
					foreach(ResellerServiceInfo info in resellerInfo.Services)
					{
						if(ServiceID == info.ServiceID.ID)
						{
							_serviceInfo = info;
							break;
						}
					}
				}
				return _serviceInfo;
			}
		}
	}
}
