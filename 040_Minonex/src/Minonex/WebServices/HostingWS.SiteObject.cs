using System;
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.WebServices
{
	internal partial class HostingWS
	{
		/// <summary>
		/// A site being made from a site template or changed, through the engine connection of the
		/// web service call (host): its services' and components' configs are read and set here and
		/// sent to the engine by Save (a new site with AddSite, an existing one with SiteUpdateServices).
		/// </summary>
		internal class SiteObject
		{
			private HostingWS host;
			private SiteInfo info;
			private UserData admin;
			private bool isNew;

			/// <summary>An existing site, read from the engine by its short name.</summary>
			public SiteObject(string shortName, HostingWS host)
			{
				this.host = host;
				info = host.GetSiteInfo(new OUKey(shortName));
			}

			/// <summary>
			/// A new site with its administrator; it gets the services and components of the named
			/// site template, with the template's configs.
			/// </summary>
			public SiteObject(string templateName, SiteData site, UserData admin, HostingWS host)
			{
				this.host = host;
				this.admin = admin;
				isNew = true;
				SitePlanInfo plan = host.GetSiteTemplateInfo(new PlanDefKey(templateName, "Site"));
				info = new SiteInfo();
				info.Site = site;
				info.Services = new VirtualServiceInfo[plan.ServicePlanConfigs.Length];
				for (int i = 0; i < plan.ServicePlanConfigs.Length; i++)
				{
					ServicePlanConfigData sp = plan.ServicePlanConfigs[i].ServicePlanConfig;
					VirtualServiceInfo vs = new VirtualServiceInfo();
					vs.VirtualService = new VirtualServiceData();
					vs.VirtualService.ServiceID = sp.ServiceID;
					vs.VirtualService.ServiceName = sp.ServiceName;
					vs.VirtualService.ServiceVersion = sp.ServiceVersion;
					vs.VirtualService.Status = true;
					vs.VirtualService.config = sp.config;
					ServiceComponentPlanConfigData[] comps = plan.ServicePlanConfigs[i].ServiceComponentPlanConfigs;
					vs.VirtualServiceComponents = new VirtualServiceComponentData[comps.Length];
					for (int j = 0; j < comps.Length; j++)
					{
						vs.VirtualServiceComponents[j] = NewComponent(vs, comps[j].Name, comps[j].Version, comps[j].config);
						vs.VirtualServiceComponents[j].ServiceComponentID = comps[j].ServiceComponentID;
					}
					info.Services[i] = vs;
				}
			}

			public Hashtable GetServiceConfig(string serviceName, string serviceVersion)
			{
				VirtualServiceData vs = FindService(serviceName, serviceVersion).VirtualService;
				return (vs.config != null) ? vs.config : new EDictionary();
			}

			public void SetServiceConfig(string serviceName, string serviceVersion, Hashtable config)
			{
				FindService(serviceName, serviceVersion).VirtualService.config = new EDictionary(config);
			}

			/// <summary>The component's config; empty when the site's service has no such component.</summary>
			public Hashtable GetServiceComponentConfig(string serviceName, string serviceVersion, string componentName, string componentVersion)
			{
				VirtualServiceInfo vs = FindService(serviceName, serviceVersion);
				int i = FindComponent(vs, componentName, componentVersion);
				if (i < 0 || vs.VirtualServiceComponents[i].config == null)
					return new EDictionary();
				return vs.VirtualServiceComponents[i].config;
			}

			public void SetServiceComponentConfig(string serviceName, string serviceVersion, string componentName, string componentVersion, Hashtable config)
			{
				VirtualServiceInfo vs = FindService(serviceName, serviceVersion);
				int i = FindComponent(vs, componentName, componentVersion);
				if (i < 0)
					throw new Exception(String.Format("The site's service {0} has no component {1} {2}.", serviceName, componentName, componentVersion));
				vs.VirtualServiceComponents[i].config = new EDictionary(config);
			}

			public void AddServiceComponent(string serviceName, string serviceVersion, string componentName, string componentVersion, Hashtable config)
			{
				VirtualServiceInfo vs = FindService(serviceName, serviceVersion);
				ArrayList comps = new ArrayList(vs.VirtualServiceComponents);
				comps.Add(NewComponent(vs, componentName, componentVersion, new EDictionary(config)));
				vs.VirtualServiceComponents = (VirtualServiceComponentData[])comps.ToArray(typeof(VirtualServiceComponentData));
			}

			/// <summary>Drops the component from the site's service; nothing happens when it has none.</summary>
			public void RemoveServiceComponent(string serviceName, string serviceVersion, string componentName, string componentVersion)
			{
				VirtualServiceInfo vs = FindService(serviceName, serviceVersion);
				int i = FindComponent(vs, componentName, componentVersion);
				if (i < 0)
					return;
				ArrayList comps = new ArrayList(vs.VirtualServiceComponents);
				comps.RemoveAt(i);
				vs.VirtualServiceComponents = (VirtualServiceComponentData[])comps.ToArray(typeof(VirtualServiceComponentData));
			}

			/// <summary>Sends the site to the engine: creates it the first time, later updates its services.</summary>
			public void Save()
			{
				if (isNew)
				{
					host.AddSite(info, admin);
					isNew = false;
				}
				else
				{
					host.SiteUpdateServices(info.Site.OUID, info.Services);
				}
			}

			private VirtualServiceInfo FindService(string serviceName, string serviceVersion)
			{
				foreach (VirtualServiceInfo vs in info.Services)
				{
					if (vs.Name == serviceName && vs.VirtualService.ServiceVersion == serviceVersion)
						return vs;
				}
				throw new Exception(String.Format("The site has no service {0} {1}.", serviceName, serviceVersion));
			}

			private static int FindComponent(VirtualServiceInfo vs, string componentName, string componentVersion)
			{
				for (int i = 0; i < vs.VirtualServiceComponents.Length; i++)
				{
					if (vs.VirtualServiceComponents[i].Name == componentName && vs.VirtualServiceComponents[i].Version == componentVersion)
						return i;
				}
				return -1;
			}

			private static VirtualServiceComponentData NewComponent(VirtualServiceInfo vs, string name, string version, EDictionary config)
			{
				VirtualServiceComponentData c = new VirtualServiceComponentData();
				c.VirtualServiceID = vs.VirtualService.VirtualServiceID;
				c.ServiceID = vs.VirtualService.ServiceID;
				c.ServiceName = vs.VirtualService.ServiceName;
				c.ServiceVersion = vs.VirtualService.ServiceVersion;
				c.Name = name;
				c.Version = version;
				c.config = config;
				return c;
			}
		}
	}
}
