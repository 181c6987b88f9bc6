/*
 * Collects a new organization through the account wizard's pages and turns the wizard's Data into
 * the SiteInfo handed on. The constructor names the page types to use, and LoadPlans lists the
 * templates to choose from. Each service page stores its settings under servicesSettings, keyed by
 * the service id's integer ID, as either a template's ComponentBundle or an OrgServiceSettings the
 * page built. SiteInfo reads whichever is stored for each selected service and copies it into a
 * virtual service and its components.
 */
using System;
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.Wizard;
using Minonex.CP.Lib;
using Minonex.CP.common;
using Minonex.CP.common.widgets.plans;

namespace Minonex.CP.ispadmin.sites
{
	/// <summary>
	/// Adding an organization: its data and plan ("generalData"), its administrator ("adminData"), the
	/// services it gets ("servicesData": "serviceID{id}" -> ticked) and each one's settings
	/// ("servicesSettings": id -> {"config": the plan's or the page's settings}), then the summary.
	/// SiteInfo and AdminData give the result for the engine.
	/// </summary>
	public class OrgWizard : AccountWizard
	{
		public OrgWizard()
		{
			// Sets the base wizard's page types: the first page, the settings page repeated for
			// each chosen service, and the summary.
			FirstPageType = typeof(OrgInfoPage);
			ServiceConfigWizardPage = typeof(OrgServiceConfigWizardPage);
			SummaryWizardPage = typeof(AddOrgSummaryWizardPage);
		}

		/// <summary>The enabled organization templates the search finds.</summary>
		protected override PlanDefInfo[] LoadPlans(SearchObject search)
		{
			SitePlanInfoList list = ConnectionManager.CurrentProvEngine().GetSiteTemplateInfoList(search);
			// There are three outcomes: no list from the engine gives null, a list without plans
			// gives an empty array, and otherwise the list's own plans are returned.
			return list == null ? null : list.plans == null ? new SitePlanInfo[0] : list.plans;
		}

		/// <summary>The organization as entered, with the chosen services and their settings.</summary>
		public SiteInfo SiteInfo
		{
			get
			{
				// Needs the first page's generalData: read before that page has saved, general is
				// null and the next line throws.
				IDictionary general = Data["generalData"] as IDictionary;
				SiteData site = new SiteData();
				site.Name = general["name"] as string;
				site.DisplayName = general["displayname"] as string;
				// Without short names the short name repeats the name, so a name "acme" also gives
				// ShortName "acme".
				site.ShortName = Globals.HasShortName ? general["shortname"] as string : site.Name;
				site.ContactName = general["contact_name"] as string;
				site.ContactEmail = general["contact_email"] as string;
				site.ContactPhone = general["contact_phone"] as string;
				// A new organization always starts with its services and its administrative access
				// switched on.
				site.EnableServices = true;
				site.AdministrativeAccess = true;

				// Null when no service page has saved yet; each service then goes without
				// settings.
				IDictionary settings = Data["servicesSettings"] as IDictionary;
				ArrayList services = new ArrayList();
				// Builds one virtual service for each ticked service, each switched on, in the
				// order SelectedServices gives them.
				foreach (ServiceInfo service in SelectedServices)
				{
					VirtualServiceInfo vs = new VirtualServiceInfo();
					vs.VirtualService = new VirtualServiceData();
					vs.VirtualService.ServiceID = service.ServiceID;
					vs.VirtualService.ServiceName = service.Service.Name;
					vs.VirtualService.ServiceVersion = service.Service.Version;
					vs.VirtualService.Status = true;
					// Looks up the service's settings by its integer ID, the key the service pages
					// store them under; a service with no entry keeps no config and no components.
					IDictionary serviceSettings = settings == null ? null : settings[service.ServiceID.ID] as IDictionary;
					object config = serviceSettings == null ? null : serviceSettings["config"];
					ArrayList components = new ArrayList();
					// A ComponentBundle is a template's settings: the service config and one
					// component per bundle component, each built from a new EDictionary made from
					// the bundle's config.
					if (config is ComponentBundle)
					{
						ComponentBundle bundle = (ComponentBundle)config;
						vs.VirtualService.config = new EDictionary(bundle.Data.config);
						foreach (ComponentData component in bundle.ComponentList)
							components.Add(Component(component.ComponentID, service.ServiceID, new EDictionary(component.config)));
					}
					else if (config is OrgServiceSettings)
					{
						// Settings the service page built: the service config is set only when one
						// was entered, and each Components entry becomes a component whose key is
						// cast to the component's integer id.
						OrgServiceSettings entered = (OrgServiceSettings)config;
						if (entered.Service != null)
							vs.VirtualService.config = entered.Service;
						foreach (DictionaryEntry e in entered.Components)
							components.Add(Component(new ServiceComponentKey { ID = (int)e.Key }, service.ServiceID, (EDictionary)e.Value));
					}
					// An empty list still gives an empty array, so a service without settings has
					// no components rather than null.
					vs.VirtualServiceComponents = (VirtualServiceComponentData[])components.ToArray(typeof(VirtualServiceComponentData));
					services.Add(vs);
				}
				// The site data and all the built services go out together in one SiteInfo.
				return new SiteInfo(site, (VirtualServiceInfo[])services.ToArray(typeof(VirtualServiceInfo)));
			}
		}

		/// <summary>
		/// Ties a component id to its service and its settings in one virtual service component.
		/// </summary>
		private static VirtualServiceComponentData Component(ServiceComponentKey id, ServiceKey service, EDictionary config)
		{
			VirtualServiceComponentData vsc = new VirtualServiceComponentData();
			vsc.ServiceComponentID = id;
			vsc.ServiceID = service;
			vsc.config = config;
			return vsc;
		}
	}

	/// <summary>The settings of a service entered on the organization wizard's service page.</summary>
	[Serializable]
	public class OrgServiceSettings
	{
		/// <summary>
		/// The service's own options as the options table returned them; null leaves the virtual
		/// service's config untouched.
		/// </summary>
		public EDictionary Service;
		/// <summary>Component id -> its settings (the components ticked).</summary>
		public IDictionary Components = new Hashtable();
	}

	/// <summary>
	/// The organization wizard's page of one chosen service: its options and those of its components,
	/// filled from the template's settings when the organization has one.
	/// </summary>
	public class OrgServiceConfigWizardPage : OLDBaseServiceOptionsConfigPage
	{
		public OrgServiceConfigWizardPage(ServiceSelectionWizard wizard) : base(wizard)
		{
			Title = string.Format(_("MSGID_1B5B8BB"), _(((ServiceInfo)wizard.CurrentService).Service.DisplayName));
			Description = _("MSGID_2001");
		}

		protected override IServiceOptionsTable CreateOptionsTable()
		{
			// Builds the options table through BaseTemplateServiceConfigPage's helper, in create
			// mode, for the current service.
			return BaseTemplateServiceConfigPage.OptionsTableFor(Wizard.CurrentService, true, Minonex.WVH.ServiceFrontendPlugin.ServiceComponentForm.Modes.Create, false);
		}

		protected override void LoadPageData(IDictionary data)
		{
			// Nothing stored for this service leaves the table at its defaults. A template's
			// bundle fills the service and every component, while settings typed here earlier fill
			// the service options only.
			IDictionary settings = data["servicesSettings"] as IDictionary;
			IDictionary service = settings[ServiceID.ID] as IDictionary;
			if (service == null)
				return;
			object config = service["config"];
			if (config is ComponentBundle)
			{
				OptionsTable.SetServiceConfig((ComponentBundle)config);
				foreach (ComponentData component in ((ComponentBundle)config).ComponentList)
					OptionsTable.SetServiceComponentConfig(component);
			}
			else if (config is OrgServiceSettings && ((OrgServiceSettings)config).Service != null)
				OptionsTable.SetServiceConfig(((OrgServiceSettings)config).Service);
		}

		protected override void SavePageData(IDictionary data)
		{
			// Creates this service's entry when it is missing, then replaces whatever config was
			// there, a template's bundle included, with what the page holds now.
			IDictionary settings = data["servicesSettings"] as IDictionary;
			IDictionary service = settings[ServiceID.ID] as IDictionary;
			if (service == null)
				settings[ServiceID.ID] = service = new Hashtable();
			OrgServiceSettings entered = new OrgServiceSettings();
			entered.Service = OptionsTable.GetServiceConfig();
			// Copies each component entry under the table's own key; SiteInfo later casts these
			// keys to int.
			foreach (DictionaryEntry e in OptionsTable.GetServiceComponentConfigs())
				entered.Components[e.Key] = e.Value;
			service["config"] = entered;
		}
	}
}
