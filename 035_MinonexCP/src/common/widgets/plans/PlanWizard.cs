namespace Minonex.CP.common.widgets.plans
{
	using System;
	using System.Collections;
	using System.Reflection;
	using System.Web.Caching;
	using System.Web.UI;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.I18N;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.TreeWizard;
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin;
	using Minonex.CP.Lib;

	/// <summary>
	/// A wizard that makes or changes a template (plan): its data on the "generalData" page (name, description,
	/// enabled), the services it gives under the "services" node (the ticks of its "selectServices" page and
	/// one page per ticked service, "service{id}", whose data "config" is that service's ServicePlanConfigInfo),
	/// then a summary. PlanInfo gives the template built from what was entered; in Edit mode the pages start
	/// from the stored template (LoadPlanInfo).
	/// </summary>
	public abstract class PlanWizard : TreeWizard
	{
		private int _planID;

		protected PlanWizard(FormTableMode mode, int planID) : base(mode)
		{
			_planID = planID;
		}

		public int PlanID
		{
			get { return _planID; }
		}

		/// <summary>The type of the services offered (the engine's ServiceInfo unless the wizard offers others).</summary>
		protected virtual Type ServiceType
		{
			get { return typeof(ServiceInfo); }
		}

		/// <summary>The type of template made (UserPlanInfo, SitePlanInfo, ResellerPlanInfo).</summary>
		protected abstract Type PlanInfoType { get; }

		/// <summary>The services a template can give: those the engine offers.</summary>
		public virtual ComponentBundle[] Services
		{
			get { return EngineServices(GetFromCache, AddToCache); }
		}

		/// <summary>The services the engine offers, asked once per run of a wizard (kept in its cache).</summary>
		public static ServiceInfo[] EngineServices(Func<string, object> fromCache, Action<string, object> toCache)
		{
			ServiceInfo[] services = fromCache("servicesCacheKey") as ServiceInfo[];
			if (services == null)
			{
				services = ConnectionManager.CurrentProvEngine().GetServiceInfoList();
				if (services == null)
					throw new InternalErrorException(GlobalStrings.GetString("MSGID_194"));
				toCache("servicesCacheKey", services);
			}
			return services;
		}

		/// <summary>The stored template with the id (Edit mode).</summary>
		protected abstract PlanDefInfo LoadPlanInfo(IProvEngineConn pe, int planID);

		/// <summary>The stored template being changed (asked of the engine once per run).</summary>
		protected PlanDefInfo OrginalPlanInfo
		{
			get
			{
				PlanDefInfo info = GetFromCache("planInfoCacheKey") as PlanDefInfo;
				if (info == null)
				{
					IProvEngineConn pe = ConnectionManager.CurrentProvEngine();
					if (pe == null)
						throw new InternalErrorException(_("MSGID_194"));
					info = LoadPlanInfo(pe, PlanID);
					if (info == null)
						throw new InternalErrorException(_("MSGID_131"));
					AddToCache("planInfoCacheKey", info);
				}
				return info;
			}
		}

		/// <summary>The data of a node or page by its path of ids from the root (empty table when not there yet).</summary>
		protected Hashtable StepData(params string[] ids)
		{
			Hashtable table = Data;
			foreach (string id in ids)
			{
				Hashtable next = table[id] as Hashtable;
				if (next == null)
					table[id] = next = new Hashtable();
				table = next;
			}
			return table;
		}

		/// <summary>What the template's first page holds.</summary>
		public IDictionary GeneralData
		{
			get { return StepData("generalData"); }
		}

		/// <summary>The services ticked on the service page, in the order of Services.</summary>
		public ComponentBundle[] SelectedServices
		{
			get
			{
				Hashtable ticks = StepData("services", BaseServicesRootNode.SelectServicesId);
				ArrayList selected = new ArrayList();
				foreach (ComponentBundle service in Services)
					if (ticks[BaseTemplateSelectServicesPage.Key(service)] is bool && (bool)ticks[BaseTemplateSelectServicesPage.Key(service)])
						selected.Add(service);
				return (ComponentBundle[])selected.ToArray(ServiceType);
			}
		}

		/// <summary>In Edit mode the pages start from the stored template.</summary>
		protected override void DoSetDefaults(IDictionary defaultValues)
		{
			base.DoSetDefaults(defaultValues);
			if (Mode != FormTableMode.Edit)
				return;
			PlanDefInfo plan = OrginalPlanInfo;
			WritePlanData(StepData("generalData"), plan.Plan);
			Hashtable ticks = StepData("services", BaseServicesRootNode.SelectServicesId);
			foreach (ServicePlanConfigInfo config in plan.ServicePlanConfigs)
			{
				ticks[String.Format("serviceID{0}", config.ServiceID.ID)] = true;
				StepData("services", BaseServicesRootNode.ServicePageId(config.ServiceID.ID))["config"] = config;
			}
		}

		/// <summary>The template's own data as the first page shows it.</summary>
		protected virtual void WritePlanData(IDictionary data, PlanDefData plan)
		{
			data["name"] = plan.Name;
			data["description"] = plan.Description;
			data["enabled"] = plan.Enabled;
		}

		/// <summary>What the first page holds put into the template's data.</summary>
		protected virtual void ReadPlanData(IDictionary data, PlanDefData plan)
		{
			plan.Name = data["name"] as string;
			plan.Description = data["description"] as string;
			if (plan.Description == null)
				plan.Description = "";
			if (data["enabled"] is bool)
				plan.Enabled = (bool)data["enabled"];
		}

		/// <summary>The template as entered: in Edit mode the stored one (same id) with what was changed.</summary>
		public PlanDefInfo PlanInfo
		{
			get
			{
				PlanDefInfo info = (PlanDefInfo)Activator.CreateInstance(PlanInfoType);
				if (Mode == FormTableMode.Edit)
				{
					PlanDefInfo stored = OrginalPlanInfo;
					info.Plan = stored.Plan;
				}
				ReadPlanData(StepData("generalData"), info.Plan);
				ArrayList configs = new ArrayList();
				foreach (ComponentBundle service in SelectedServices)
				{
					ServicePlanConfigInfo config = StepData("services", BaseServicesRootNode.ServicePageId(service.ServiceID.ID))["config"] as ServicePlanConfigInfo;
					configs.Add(config != null ? config : BaseTemplateServiceConfigPage.NewPlanConfig(service));
				}
				info.ServicePlanConfigs = (ServicePlanConfigInfo[])configs.ToArray(typeof(ServicePlanConfigInfo));
				return info;
			}
		}

		/// <summary>An object kept for the run in the application cache (its key in the wizard's data).</summary>
		public object GetFromCache(string key)
		{
			string cachedKey = Data[key] as string;
			return cachedKey == null ? null : Page.Cache.Get(cachedKey);
		}

		public void AddToCache(string key, object obj)
		{
			string cachedKey = Data[key] as string;
			if (cachedKey == null)
				Data[key] = cachedKey = Guid.NewGuid().ToString();
			Page.Cache.Insert(cachedKey, obj, null, DateTime.Now.AddMinutes(30), Cache.NoSlidingExpiration);
		}
	}

	/// <summary>The root of a template wizard's pages: the template's page ("generalData"), its services node ("services"), the summary.</summary>
	public class PlanTreeRoot : TreeNode
	{
		private Type _infoPage;
		private Type _servicesNode;
		private Type _summaryPage;

		public PlanTreeRoot(Type infoPage, Type servicesNode, Type summaryPage) : base("root", null, null)
		{
			_infoPage = infoPage;
			_servicesNode = servicesNode;
			_summaryPage = summaryPage;
		}

		protected override void InitializeBaseSteps()
		{
			AddStep("generalData", _infoPage);
			AddStep("services", _servicesNode);
			AddStep("summary", _summaryPage);
		}
	}

	/// <summary>
	/// The services node of a template wizard: the page choosing the services (SelectServicesPageType), then a
	/// page per ticked service (ServiceConfigPageType), each given its service by GetService.
	/// </summary>
	public abstract class BaseServicesRootNode : TreeNode
	{
		public const string SelectServicesId = "selectServices";

		protected BaseServicesRootNode(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		protected abstract Type SelectServicesPageType();

		protected abstract Type ServiceConfigPageType();

		public static string ServicePageId(int serviceID)
		{
			return "service" + serviceID;
		}

		public new PlanWizard Wizard
		{
			get { return (PlanWizard)base.Wizard; }
		}

		/// <summary>The service of a service page (by the page's id).</summary>
		public ComponentBundle GetService(string pageId)
		{
			foreach (ComponentBundle service in Wizard.Services)
				if (ServicePageId(service.ServiceID.ID) == pageId)
					return service;
			return null;
		}

		protected override void InitializeBaseSteps()
		{
			AddStep(SelectServicesId, SelectServicesPageType());
			foreach (ComponentBundle service in Wizard.SelectedServices)
				AddStep(ServicePageId(service.ServiceID.ID), ServiceConfigPageType());
		}
	}

	/// <summary>The template's name, description and whether it is enabled.</summary>
	public abstract class BaseTemplateInfoPage : SingleFormTableWizardPage
	{
		protected BaseTemplateInfoPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		public override void SetDefaultPageData(IDictionary data)
		{
			if (data["enabled"] == null)
				data["enabled"] = true;
		}

		protected override void PrepareForm(FormTable Form)
		{
			Form.Rows.Add(new TextBoxRow("name", _("MSGID_1035"), FormTableFlags.Required, true));
			Form.Rows.Add(new TextBoxRow("description", _("MSGID_535")));
			Form.Rows.Add(new CheckBoxRow("enabled", _("MSGID_992"), Globals.LoginLevelData["IconPath"].ToString()));
		}
	}

	/// <summary>
	/// The services a template gives: a tick per service ("serviceID{id}"), named by the service's display
	/// name and version.
	/// </summary>
	public class BaseTemplateSelectServicesPage : SingleFormTableWizardPage
	{
		public BaseTemplateSelectServicesPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		public static string Key(ComponentBundle service)
		{
			return String.Format("serviceID{0}", service.ServiceID.ID);
		}

		public new PlanWizard Wizard
		{
			get { return (PlanWizard)base.Wizard; }
		}

		public override void Initialize(Hashtable initData)
		{
			Title = _("MSGID_708");
			Description = _("MSGID_488");
		}

		protected override void PrepareForm(FormTable Form)
		{
			Form.Title = _("MSGID_939");
			ComponentBundle[] services = Wizard.Services;
			if (services.Length == 0)
			{
				Form.Rows.Add(new TitleRow(_("MSGID_499")));
				return;
			}
			foreach (ComponentBundle service in services)
			{
				string name = String.Format(_("MSGID_696"), ServiceDisplayName(service), ServiceVersion(service));
				Form.Rows.Add(new CheckBoxRow(Key(service), name, Globals.LoginLevelData["IconPath"].ToString()));
			}
		}

		/// <summary>Unticked services lose the settings entered for them.</summary>
		protected override void SavePageData(IDictionary data)
		{
			base.SavePageData(data);
			foreach (ComponentBundle service in Wizard.Services)
				if (!(data[Key(service)] is bool) || !(bool)data[Key(service)])
					TreeNode.Data.Remove(BaseServicesRootNode.ServicePageId(service.ServiceID.ID));
		}

		protected virtual string ServiceDisplayName(ComponentBundle serviceInfo)
		{
			return _(BaseTemplateServiceConfigPage.ServiceName(serviceInfo));
		}

		protected virtual string ServiceVersion(ComponentBundle serviceInfo)
		{
			return BaseTemplateServiceConfigPage.NewPlanConfig(serviceInfo).ServicePlanConfig.ServiceVersion;
		}
	}

	/// <summary>
	/// The settings a template gives one service (the page's service, from its node): the service's options
	/// and those of the components ticked, as the plug-ins' site plan forms show them. Its data "config"
	/// is the ServicePlanConfigInfo.
	/// </summary>
	public class BaseTemplateServiceConfigPage : WizardPage
	{
		private IServiceOptionsTable _optionsTable;

		public BaseTemplateServiceConfigPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		public new PlanWizard Wizard
		{
			get { return (PlanWizard)base.Wizard; }
		}

		/// <summary>The service this page sets.</summary>
		public ComponentBundle Service
		{
			get { return ((BaseServicesRootNode)TreeNode).GetService(PageId); }
		}

		public override void Initialize(Hashtable initData)
		{
			Title = String.Format(_("MSGID_1B5B8BB"), _(ServiceName(Service)));
			Description = _("MSGID_2001");
		}

		protected override void CreateChildControls()
		{
			_optionsTable = OptionsTableFor(Service, true, Wizard.Mode == FormTableMode.Edit ? ServiceComponentForm.Modes.Edit : ServiceComponentForm.Modes.Create, true);
			Controls.Add((Control)_optionsTable);
		}

		protected override void LoadPageData(IDictionary data)
		{
			ServicePlanConfigInfo config = data["config"] as ServicePlanConfigInfo;
			if (config != null)
				LoadConfig(config);
		}

		protected override void SavePageData(IDictionary data)
		{
			data["config"] = SaveConfig();
		}

		protected virtual void LoadConfig(ServicePlanConfigInfo config)
		{
			_optionsTable.SetServiceConfig(config.ServicePlanConfig.config);
			foreach (ServiceComponentPlanConfigData component in config.ServiceComponentPlanConfigs)
				_optionsTable.SetServiceComponentConfig(component);
		}

		protected virtual ServicePlanConfigInfo SaveConfig()
		{
			ServicePlanConfigInfo config = NewPlanConfig(Service);
			config.ServicePlanConfig.config = _optionsTable.GetServiceConfig();
			KeepComponents(config, _optionsTable.GetServiceComponentConfigs());
			return config;
		}

		/// <summary>Keeps the components with an entry in configs (component id -> its config), with that config.</summary>
		protected static void KeepComponents(ServicePlanConfigInfo config, IDictionary configs)
		{
			ArrayList list = new ArrayList();
			foreach (ServiceComponentPlanConfigData component in config.ServiceComponentPlanConfigs)
				if (configs.Contains(component.ServiceComponentID.ID))
				{
					component.config = configs[component.ServiceComponentID.ID] as EDictionary;
					list.Add(component);
				}
			config.ServiceComponentPlanConfigs = (ServiceComponentPlanConfigData[])list.ToArray(typeof(ServiceComponentPlanConfigData));
		}

		/// <summary>The display name (message id) of a service in any of its shapes.</summary>
		public static string ServiceName(ComponentBundle service)
		{
			if (service is ServiceInfo)
				return ((ServiceInfo)service).Service.DisplayName;
			if (service is VirtualServiceInfo)
				return ((VirtualServiceInfo)service).VirtualService.ServiceDisplayName;
			if (service is ResellerServiceInfo)
				return ((ResellerServiceInfo)service).Service.ServiceDisplayName;
			return ((ServicePlanConfigInfo)service).ServicePlanConfig.DisplayName;
		}

		/// <summary>A template's config of the service with all its components and no settings.</summary>
		public static ServicePlanConfigInfo NewPlanConfig(ComponentBundle service)
		{
			ServicePlanConfigInfo config = new ServicePlanConfigInfo();
			ServicePlanConfigData data = config.ServicePlanConfig;
			data.ServiceID = service.ServiceID;
			data.DisplayName = ServiceName(service);
			FieldInfo name = service.Data.GetType().GetField("ServiceName");
			FieldInfo version = service.Data.GetType().GetField("ServiceVersion");
			if (service is ServiceInfo)
			{
				data.ServiceName = ((ServiceInfo)service).Service.Name;
				data.ServiceVersion = ((ServiceInfo)service).Service.Version;
			}
			else if (name != null && version != null)
			{
				data.ServiceName = name.GetValue(service.Data) as string;
				data.ServiceVersion = version.GetValue(service.Data) as string;
			}
			data.config = new EDictionary();
			ArrayList components = new ArrayList();
			foreach (ComponentData component in service.ComponentList)
			{
				ServiceComponentPlanConfigData c = new ServiceComponentPlanConfigData();
				c.ServiceID = data.ServiceID;
				c.ServiceName = data.ServiceName;
				c.ServiceVersion = data.ServiceVersion;
				c.ServiceComponentID = component.ComponentID;
				c.Name = component.ComponentName;
				c.Version = component.ComponentVersion;
				c.config = new EDictionary();
				components.Add(c);
			}
			config.ServiceComponentPlanConfigs = (ServiceComponentPlanConfigData[])components.ToArray(typeof(ServiceComponentPlanConfigData));
			return config;
		}

		/// <summary>
		/// The options table of a service with the plug-ins' forms in the mode, those of a site plan or of a
		/// site (components ticked when editable).
		/// </summary>
		public static IServiceOptionsTable OptionsTableFor(ComponentBundle service, bool editable, ServiceComponentForm.Modes mode, bool sitePlan)
		{
			GenericServiceOptionsTable table;
			if (service is VirtualServiceInfo)
				table = new VirtualServiceOptionsTable((VirtualServiceInfo)service, editable);
			else
				table = new ServiceInfoOptionsTable((ServiceInfo)service, editable);
			ServicePlanConfigData names = NewPlanConfig(service).ServicePlanConfig;
			ServiceComponentID serviceId = new ServiceComponentID(names.ServiceName, names.ServiceVersion);
			table.ServiceFormCreator = delegate(ComponentBundle s)
			{
				IVirtualService plugin = Minonex.CP.services.ServiceManager.GetVirtualService(serviceId);
				if (plugin == null)
					throw new PluginMissingException(serviceId.ToString());
				return Form(plugin, mode, sitePlan);
			};
			table.ServiceComponentFormCreator = delegate(ComponentData component)
			{
				IVirtualServiceComponent plugin = Minonex.CP.services.ServiceManager.GetVirtualServiceComponent(component);
				if (plugin == null)
					throw new PluginMissingException(component.ComponentName + " " + component.ComponentVersion);
				plugin.ServiceComponentID = component.ComponentID;
				return Form(plugin, mode, sitePlan);
			};
			return table;
		}

		private static ServiceComponentForm Form(IVirtualServiceComponent plugin, ServiceComponentForm.Modes mode, bool sitePlan)
		{
			if (mode == ServiceComponentForm.Modes.Create)
				return sitePlan ? plugin.CreateSitePlan() : plugin.CreateForm();
			if (mode == ServiceComponentForm.Modes.Edit)
				return sitePlan ? plugin.EditSitePlan() : plugin.EditForm();
			return sitePlan ? plugin.OverviewSitePlan() : plugin.OverviewForm();
		}
	}

	/// <summary>The template as entered, read-only: its data, then each service's settings.</summary>
	public class BaseTemplateSummaryPage : WizardPage
	{
		protected FormTable _summaryForm;

		public BaseTemplateSummaryPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		public new PlanWizard Wizard
		{
			get { return (PlanWizard)base.Wizard; }
		}

		public override void Initialize(Hashtable initData)
		{
			Title = _("MSGID_645");
			Description = _("MSGID_900");
		}

		/// <summary>The rows of the template's own data (those of its first page).</summary>
		protected virtual void PrepareForm(FormTable Form)
		{
			Form.Rows.Add(new TextBoxRow("name", _("MSGID_1035")));
			Form.Rows.Add(new TextBoxRow("description", _("MSGID_535")));
			Form.Rows.Add(new CheckBoxRow("enabled", _("MSGID_992"), Globals.LoginLevelData["IconPath"].ToString()));
		}

		protected override void CreateChildControls()
		{
			_summaryForm = new FormTable();
			_summaryForm.Title = _("MSGID_1006");
			_summaryForm.Mode = FormTableMode.View;
			_summaryForm.HasButtons = false;
			PrepareForm(_summaryForm);
			Controls.Add(_summaryForm);
			PlanDefInfo plan = Wizard.PlanInfo;
			ComponentBundle[] services = Wizard.SelectedServices;
			for (int i = 0; i < services.Length; i++)
			{
				Controls.Add(HtmlUtil.Br());
				Controls.Add(ServiceOverview(services[i], plan.ServicePlanConfigs[i]));
			}
		}

		/// <summary>A service's settings in the template.</summary>
		protected virtual Control ServiceOverview(ComponentBundle service, ServicePlanConfigInfo config)
		{
			IServiceOptionsTable table = BaseTemplateServiceConfigPage.OptionsTableFor(service, false, ServiceComponentForm.Modes.Overview, true);
			table.EnforceAtLeastOneComponent = false;
			table.SetServiceConfig(config.ServicePlanConfig.config);
			foreach (ServiceComponentPlanConfigData component in config.ServiceComponentPlanConfigs)
				table.SetServiceComponentConfig(component);
			return (Control)table;
		}

		protected override void LoadPageData(IDictionary data)
		{
			_summaryForm.SetFormProperties(Wizard.GeneralData);
		}
	}
}
