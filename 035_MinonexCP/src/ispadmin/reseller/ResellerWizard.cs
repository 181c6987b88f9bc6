using System;
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Wizard;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP.common.widgets;
using Minonex.CP.common.widgets.plans;

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// Adding a reseller: its data and template ("generalData"), its administrator ("adminData"), the services
	/// it sells ("servicesData": "serviceID{id}" -> ticked) and each one's quotas and pool ("servicesSettings":
	/// id -> {"quotaData", "serviceQuotas", "serviceComponentQuotas", "poolname"}), then the summary.
	/// GetCreateResellerInfo and GetAdminData give the result for the engine.
	/// </summary>
	public class ResellerWizard : AccountWizard
	{
		public ResellerWizard()
		{
			FirstPageType = typeof(ResellerInfoPage);
			ServiceConfigWizardPage = typeof(ServiceConfigWizardPage);
			SummaryWizardPage = typeof(SummaryWizardPage);
		}

		/// <summary>The reseller templates the search finds.</summary>
		protected override PlanDefInfo[] LoadPlans(SearchObject search)
		{
			ResellerPlanInfoList list = ConnectionManager.CurrentProvEngine().GetResellerTemplateInfoList(search);
			return list == null ? null : list.plans == null ? new ResellerPlanInfo[0] : list.plans;
		}

		/// <summary>The reseller template chosen on the first page (null: none).</summary>
		public new ResellerPlanInfo CurrentPlanInfo
		{
			get { return (ResellerPlanInfo)base.CurrentPlanInfo; }
		}

		/// <summary>The pools a service's capacity can come from.</summary>
		public PoolData[] GetPools()
		{
			PoolData[] pools = GetFromCache("poolsCacheKey") as PoolData[];
			if (pools == null)
			{
				pools = ListPools();
				AddToCache("poolsCacheKey", pools);
			}
			return pools;
		}

		/// <summary>The engine's pools.</summary>
		public static PoolData[] ListPools()
		{
			PoolDataList list = ConnectionManager.CurrentProvEngine().ListPools(null);
			return list == null || list.items == null ? new PoolData[0] : list.items;
		}

		/// <summary>The default pool (the first one when none is marked default; null without pools).</summary>
		public string DefaultPoolName
		{
			get
			{
				PoolData[] pools = GetPools();
				foreach (PoolData pool in pools)
					if (pool.isDefault)
						return pool.name;
				return pools.Length > 0 ? pools[0].name : null;
			}
		}

		/// <summary>The reseller's administrator as entered.</summary>
		public UserData GetAdminData()
		{
			return AdminData;
		}

		/// <summary>
		/// The reseller as entered, with the services chosen, their components ticked and the quotas of both
		/// ("GROUP;TYPE" -> limit, -1 for none).
		/// </summary>
		public CreateResellerInfo GetCreateResellerInfo()
		{
			IDictionary general = Data["generalData"] as IDictionary;
			ResellerData reseller = new ResellerData();
			reseller.Name = general["name"] as string;
			reseller.DisplayName = general["displayname"] as string;
			reseller.ShortName = Globals.HasShortName ? general["shortname"] as string : reseller.Name;
			reseller.ContactName = general["contact_name"] as string;
			reseller.ContactEmail = general["contact_email"] as string;
			reseller.ContactPhone = general["contact_phone"] as string;
			reseller.EnableServices = true;
			reseller.AdministrativeAccess = true;
			if (general["enableSubResellers"] is bool)
				reseller.EnableSubResellers = (bool)general["enableSubResellers"];

			CreateResellerInfo info = new CreateResellerInfo();
			info.Reseller = reseller;
			IDictionary settings = Data["servicesSettings"] as IDictionary;
			ArrayList services = new ArrayList();
			foreach (ServiceInfo service in SelectedServices)
			{
				IDictionary entered = settings[service.ServiceID.ID] as IDictionary;
				CreateResellerServiceInfo s = new CreateResellerServiceInfo();
				s.ServiceID = service.ServiceID;
				s.config = Limits(entered == null ? null : entered["serviceQuotas"] as IDictionary);
				// The components ticked, their quotas with the service's.
				IDictionary components = entered == null ? null : entered["serviceComponentQuotas"] as IDictionary;
				if (components != null)
				{
					ArrayList ticked = new ArrayList();
					foreach (ServiceComponentData component in service.ServiceComponents)
						if (components.Contains(component.ServiceComponentID.ID))
						{
							ticked.Add(new CreateResellerServiceComponentInfo { ServiceComponent = component.ServiceComponentID });
							foreach (DictionaryEntry e in Limits((IDictionary)components[component.ServiceComponentID.ID]))
								s.config[e.Key] = e.Value;
						}
					s.ServiceComponents = (CreateResellerServiceComponentInfo[])ticked.ToArray(typeof(CreateResellerServiceComponentInfo));
				}
				services.Add(s);
			}
			info.Services = (CreateResellerServiceInfo[])services.ToArray(typeof(CreateResellerServiceInfo));
			return info;
		}

		/// <summary>Quotas ("GROUP;TYPE" -> QuotaData) as limits ("GROUP;TYPE" -> limit, -1 for none).</summary>
		internal static EDictionary Limits(IDictionary quotas)
		{
			EDictionary limits = new EDictionary();
			if (quotas != null)
				foreach (DictionaryEntry e in quotas)
				{
					QuotaData q = (QuotaData)e.Value;
					limits[e.Key] = q.isFinite ? Convert.ToDouble(q.limit) : -1.0;
				}
			return limits;
		}
	}

	/// <summary>
	/// The reseller wizard's first page: the reseller's names, its template and contact. Choosing another
	/// template starts the services and their quotas again from that template's.
	/// </summary>
	public class ResellerInfoPage : SingleFormTableWizardPage
	{
		public ResellerInfoPage(ResellerWizard wizard) : base(wizard, "generalData")
		{
			Title = _("MSGID_607");
			Description = _("MSGID_370");
		}

		public new ResellerWizard Wizard
		{
			get { return (ResellerWizard)base.Wizard; }
		}

		public override Type NextPage
		{
			get { return typeof(ResellerAdminInfoPage); }
		}

		protected override void SavePageData(IDictionary data)
		{
			base.SavePageData(data);
			string planName = (data[DataKey] as IDictionary)["planname"] as string;
			if (planName == data["currentPlan"] as string)
				return;
			data["servicesSettings"] = new Hashtable();
			ResellerPlanInfo plan = Wizard.CurrentPlanInfo;
			if (Globals.HasServices)
			{
				IDictionary ticks = new Hashtable();
				if (plan != null)
					foreach (ServicePlanConfigInfo config in plan.ServicePlanConfigs)
						ticks[string.Format("serviceID{0}", config.ServiceID.ID)] = true;
				data["servicesData"] = ticks;
			}
			if (plan != null && ResellerAdminGlobals.HasNLevelResellers)
				(data[DataKey] as IDictionary)["enableSubResellers"] = plan.ResellerPlan.EnableSubResellers;
			data["currentPlan"] = planName;
		}

		protected override void PrepareForm(FormTable Form)
		{
			Form.Title = _("MSGID_244");
			Form.Help = new ContextHelp("add_reseller_step1", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);
			Form.Rows.Add(new TextBoxRow("displayname", _("MSGID_1146"), FormTableFlags.CanEdit));
			FQDNRow name = new FQDNRow("name", _("MSGID_1035"), FormTableFlags.CanEdit);
			name.EditStyle = FormTableRowStyle.Essential;
			Form.Rows.Add(name);
			if (Globals.HasShortName)
			{
				ShortNameRow shortname = new ShortNameRow("shortname", _("MSGID_1A2BEF42"), FormTableFlags.CanEdit);
				shortname.EditStyle = FormTableRowStyle.Essential;
				Form.Rows.Add(shortname);
			}

			PlanSelectionRow plans = new PlanSelectionRow("planname", _("MSGID_510"));
			plans.AddItem(_("MSGID_1088"), "");
			foreach (ResellerPlanInfo plan in Wizard.EnabledPlans)
				plans.AddItem(plan.Plan.Name, plan.Plan.Description);
			Form.Rows.Add(plans);
			if (ResellerAdminGlobals.HasNLevelResellers)
				Form.Rows.Add(new CheckBoxRow("enableSubResellers", _("MSGID_196"), Globals.LoginLevelData["IconPath"].ToString()));

			Form.Rows.Add(new TitleRow(_("MSGID_21")));
			Form.Rows.Add(new TextBoxRow("contact_name", _("MSGID_1035")));
			Form.Rows.Add(new EmailRow("contact_email", _("MSGID_584"), FormTableFlags.CanEdit));
			Form.Rows.Add(new TextBoxRow("contact_phone", _("MSGID_943")));
		}
	}

	/// <summary>The reseller's administrator: name, login, password and e-mail.</summary>
	public class ResellerAdminInfoPage : SingleFormTableWizardPage
	{
		private Type _nextPage;

		public ResellerAdminInfoPage(ResellerWizard wizard) : base(wizard, "adminData")
		{
			Title = _("MSGID_641");
			Description = _("MSGID_720");
		}

		public new ResellerWizard Wizard
		{
			get { return (ResellerWizard)base.Wizard; }
		}

		/// <summary>The service choice, or (without one) the first service's page, worked out once.</summary>
		public override Type NextPage
		{
			get
			{
				if (Globals.HasServices)
					return typeof(ResellerSelectServicesPage);
				if (_nextPage == null)
				{
					Wizard.ResetServicePages();
					_nextPage = Wizard.NextServicePage();
				}
				return _nextPage;
			}
		}

		protected override void SetDefaultPageData(IDictionary data)
		{
			data["adminname"] = "Administrator";
			data["username"] = "admin";
		}

		protected override void PrepareForm(FormTable Form)
		{
			Form.Title = _("MSGID_331");
			Form.Help = new ContextHelp("add_reseller_step2", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);
			Form.Rows.Add(new TextBoxRow("adminname", _("MSGID_166"), FormTableFlags.CanEdit));
			Form.Rows.Add(new TextBoxRow("username", _("MSGID_179"), FormTableFlags.Required));
			Form.Rows.Add(new PasswordRow("password", _("MSGID_359")));
			Form.Rows.Add(new ConfirmPWRow("confirm", _("MSGID_844"), "password"));
			Form.Rows.Add(new EmailRow("adminemail", _("MSGID_609")));
		}
	}

	/// <summary>The services the reseller sells.</summary>
	public class ResellerSelectServicesPage : ispadmin.sites.SelectServicesPage
	{
		public ResellerSelectServicesPage(ServiceSelectionWizard wizard) : base(wizard) { }

		protected override void PrepareForm(FormTable Form)
		{
			base.PrepareForm(Form);
			Form.Help = new ContextHelp("add_reseller_step3", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);
		}
	}
}
