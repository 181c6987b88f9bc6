/*
 * Holds the user wizard's pages, which all share the wizard's Data. UserInfoPage saves the user
 * under generalData and, when the template changes, rebuilds servicesSettings, plus the ticks in
 * servicesData when services are in use. Each ServiceConfigWizardPage loads from an earlier entry
 * or from the template and saves a VirtualServiceUserInfo as its service's config.
 * SummaryWizardPage then shows the user and each saved config read-only. Keys in servicesSettings
 * are always the service id's integer ID.
 */
using System;
using System.Collections;
using System.Web.UI;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Wizard;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.Lib;
using Minonex.CP.common;
using Minonex.CP.common.widgets;
using Minonex.CP.common.widgets.plans;

namespace Minonex.CP.siteadmin.users
{
	/// <summary>
	/// The user wizard's first page (adding a user): login, password, names, contact, whether the user
	/// administers the site, and the user template. Choosing another template starts the services again
	/// from that template's ("servicesSettings": id -> {"planConfig": the template's settings}).
	/// </summary>
	public class UserInfoPage : SingleFormTableWizardPage
	{
		/// <summary>
		/// Caches the first service page so that the service page sequence is reset only once for
		/// this page object.
		/// </summary>
		private Type _nextPage;

		public UserInfoPage(UserWizard wizard) : base(wizard, "generalData")
		{
			Title = _("MSGID_607");
			Description = _("MSGID_242");
		}

		public new UserWizard Wizard
		{
			get { return (UserWizard)base.Wizard; }
		}

		/// <summary>The service choice, or (without one) the first service's page, worked out once.</summary>
		public override Type NextPage
		{
			get
			{
				// With services in use, the next page is the service choice; otherwise the
				// wizard's own service sequence is reset and its first page is taken.
				if (Globals.HasServices)
					return typeof(UserSelectServicesPage);
				if (_nextPage == null)
				{
					Wizard.ResetServicePages();
					_nextPage = Wizard.NextServicePage();
				}
				return _nextPage;
			}
		}

		protected override void SavePageData(IDictionary data)
		{
			base.SavePageData(data);
			string planName = (data[DataKey] as IDictionary)["planname"] as string;
			// Only a change of template, compared with the name stored under currentPlan, discards
			// the service ticks and settings already entered.
			if (planName == data["currentPlan"] as string)
				return;
			// Builds fresh settings: each service the template configures gets an entry holding
			// its ServicePlanConfigInfo under planConfig, plus a tick. For example, a template
			// service with ID 7 gives settings[7] and ticks["serviceID7"] = true.
			IDictionary settings = new Hashtable();
			data["servicesSettings"] = settings;
			IDictionary ticks = new Hashtable();
			// With no template plan, both stay empty, so no service starts ticked or preset.
			UserPlanInfo plan = Wizard.CurrentPlanInfo;
			if (plan != null)
				foreach (ServicePlanConfigInfo config in plan.ServicePlanConfigs)
				{
					ticks[string.Format("serviceID{0}", config.ServiceID.ID)] = true;
					IDictionary service = new Hashtable();
					service["planConfig"] = config;
					settings[config.ServiceID.ID] = service;
				}
			// Ticks are written only when services are in use; otherwise servicesData is left as
			// it was.
			if (Globals.HasServices)
				data["servicesData"] = ticks;
			data["currentPlan"] = planName;
		}

		protected override void PrepareForm(FormTable Form)
		{
			Form.Title = _("MSGID_242");
			// The login row is given the site name's length and shows "@[ site ]" after the field.
			// HTML encoding is off so the non-breaking spaces render, which is why the site name
			// is encoded here by hand.
			UserIdentifierRow username = new UserIdentifierRow("username", _("MSGID_179"), FormTableFlags.CanEdit, Wizard.SiteName.Length);
			username.EncodeHtml = false;
			username.ExtraRightColumnText = "&nbsp;@[&nbsp;" + System.Web.HttpUtility.HtmlEncode(Wizard.SiteName) + "&nbsp;]";
			Form.Rows.Add(username);
			Form.Rows.Add(new PasswordRow("password", _("MSGID_359")));
			Form.Rows.Add(new ConfirmPWRow("pwconfirm", _("MSGID_844"), "password"));
			Form.Rows.Add(new TextBoxRow("firstname", _("MSGID_1035")));
			Form.Rows.Add(new TextBoxRow("middlename", _("MSGID_1035")));
			Form.Rows.Add(new TextBoxRow("lastname", _("MSGID_1035")));
			Form.Rows.Add(new EmailRow("email", _("MSGID_584")));
			Form.Rows.Add(new TextBoxRow("phone", _("MSGID_943")));
			Form.Rows.Add(new TextBoxRow("desc", _("MSGID_535")));
			// Calls ToString on the login-level IconPath entry, so that entry must be present.
			Form.Rows.Add(new CheckBoxRow("siteadmin", _("MSGID_166"), Globals.LoginLevelData["IconPath"].ToString()));

			PlanSelectionRow plans = new PlanSelectionRow("planname", _("MSGID_510"));
			// The first choice is no template, followed by each enabled template's name with its
			// description.
			plans.AddItem(_("MSGID_1088"), "");
			foreach (UserPlanInfo plan in Wizard.EnabledPlans)
				plans.AddItem(plan.Plan.Name, plan.Plan.Description);
			Form.Rows.Add(plans);
		}
	}

	/// <summary>
	/// The user wizard's page of one chosen service: the options of the service and of the components
	/// ticked, as the plug-ins' user forms show them, filled from the template's settings or what was
	/// entered before. Its "config" is the user's service (VirtualServiceUserInfo).
	/// </summary>
	public class ServiceConfigWizardPage : OLDBaseServiceOptionsConfigPage
	{
		public ServiceConfigWizardPage(ServiceSelectionWizard wizard) : base(wizard)
		{
			Title = string.Format(_("MSGID_1B5B8BB"), _(((VirtualServiceInfo)wizard.CurrentService).VirtualService.ServiceDisplayName));
			Description = _("MSGID_2001");
		}

		private VirtualServiceInfo Service
		{
			get { return (VirtualServiceInfo)Wizard.CurrentService; }
		}

		protected override IServiceOptionsTable CreateOptionsTable()
		{
			VirtualServiceOptionsTable table = new VirtualServiceOptionsTable(Service, true);
			ServiceComponentID serviceId = new ServiceComponentID(Service.VirtualService.ServiceName, Service.VirtualService.ServiceVersion);
			// Picks the plug-in forms once: edit forms when the wizard updates, create forms
			// otherwise.
			ServiceComponentForm.Modes mode = Wizard.Mode == WizardMode.Update ? ServiceComponentForm.Modes.Edit : ServiceComponentForm.Modes.Create;
			// The table gets these creators: each looks up the user plug-in for the service or
			// component, and a missing one throws PluginMissingException naming it.
			table.ServiceFormCreator = delegate(ComponentBundle s)
			{
				IVirtualServiceUser plugin = Minonex.CP.services.ServiceManager.GetVirtualServiceUser(serviceId);
				if (plugin == null)
					throw new PluginMissingException(serviceId.ToString());
				return mode == ServiceComponentForm.Modes.Edit ? plugin.EditForm() : plugin.CreateForm();
			};
			table.ServiceComponentFormCreator = delegate(ComponentData component)
			{
				IVirtualServiceComponentUser plugin = Minonex.CP.services.ServiceManager.GetVirtualServiceComponentUser(
					new ServiceComponentID(component.ComponentName, component.ComponentVersion));
				if (plugin == null)
					throw new PluginMissingException(component.ComponentName + " " + component.ComponentVersion);
				return mode == ServiceComponentForm.Modes.Edit ? plugin.EditForm() : plugin.CreateForm();
			};
			return table;
		}

		protected override void LoadPageData(IDictionary data)
		{
			// A config saved earlier wins over the template's planConfig. Either one is read as a
			// ComponentBundle, and with neither the form keeps its defaults.
			IDictionary service = (data["servicesSettings"] as IDictionary)[ServiceID.ID] as IDictionary;
			if (service == null)
				return;
			ComponentBundle config = service["config"] as ComponentBundle;
			if (config == null)
				config = service["planConfig"] as ComponentBundle;
			if (config == null)
				return;
			OptionsTable.SetServiceConfig(config.Data.config);
			foreach (ComponentData component in config.ComponentList)
				OptionsTable.SetServiceComponentConfig(component);
		}

		protected override void SavePageData(IDictionary data)
		{
			// Creates this service's entry when it is missing. Saving replaces config but leaves
			// any planConfig beside it, which LoadPageData no longer reads once config is set.
			IDictionary settings = data["servicesSettings"] as IDictionary;
			IDictionary service = settings[ServiceID.ID] as IDictionary;
			if (service == null)
				settings[ServiceID.ID] = service = new Hashtable();
			// The user's service copies the site service's ids, name, version and display name,
			// and takes the options entered.
			VirtualServiceData site = Service.VirtualService;
			VirtualServiceUserData user = new VirtualServiceUserData();
			user.ServiceID = site.ServiceID;
			user.VirtualServiceID = site.VirtualServiceID;
			user.ServiceName = site.ServiceName;
			user.ServiceVersion = site.ServiceVersion;
			user.ServiceDisplayName = site.ServiceDisplayName;
			user.config = OptionsTable.GetServiceConfig();
			IDictionary entered = OptionsTable.GetServiceComponentConfigs();
			ArrayList components = new ArrayList();
			// Only site components that the table returned settings for become user components,
			// each enabled and in the site's order; site components 3, 5 and 8 with entries for 3
			// and 8 give two user components.
			foreach (VirtualServiceComponentData component in Service.VirtualServiceComponents)
			{
				if (!entered.Contains(component.ServiceComponentID.ID))
					continue;
				VirtualServiceComponentUserData c = new VirtualServiceComponentUserData();
				c.ServiceComponentID = component.ServiceComponentID;
				c.VirtualServiceComponentID = component.VirtualServiceComponentID;
				c.VirtualServiceID = component.VirtualServiceID;
				c.ServiceID = component.ServiceID;
				c.Name = component.Name;
				c.Version = component.Version;
				c.DisplayName = component.DisplayName;
				c.ServiceDisplayName = site.ServiceDisplayName;
				c.Enabled = true;
				c.config = entered[component.ServiceComponentID.ID] as EDictionary;
				components.Add(c);
			}
			service["config"] = new VirtualServiceUserInfo(user, (VirtualServiceComponentUserData[])components.ToArray(typeof(VirtualServiceComponentUserData)));
		}
	}

	/// <summary>The user as entered and the services chosen, read-only.</summary>
	public class SummaryWizardPage : WizardPage
	{
		private UsersForm _userForm;

		public SummaryWizardPage(ServiceSelectionWizard wizard) : base(wizard)
		{
			Title = _("MSGID_645");
			Description = _("MSGID_900");
			Navigation = WizardNavigation.Previous | WizardNavigation.Done;
		}

		public new UserWizard Wizard
		{
			get { return (UserWizard)base.Wizard; }
		}

		/// <summary>
		/// Builds the user form and, for each selected service with a saved VirtualServiceUserInfo,
		/// a read-only options table after a line break; services without one show nothing.
		/// </summary>
		protected override void CreateChildControls()
		{
			_userForm = new UsersForm();
			_userForm.Mode = FormTableMode.View;
			_userForm.HasButtons = false;
			Controls.Add(_userForm);
			foreach (VirtualServiceInfo site in Wizard.SelectedServices)
			{
				IDictionary service = (Wizard.Data["servicesSettings"] as IDictionary)[site.ServiceID.ID] as IDictionary;
				VirtualServiceUserInfo config = service == null ? null : service["config"] as VirtualServiceUserInfo;
				if (config == null)
					continue;
				// Built without the site's service, so its component rows are not made selectable.
				VirtualServiceUserOptions options = new VirtualServiceUserOptions(config, null);
				options.HasButtons = false;
				Controls.Add(HtmlUtil.Br());
				Controls.Add(options);
				options.SetConfig(config);
			}
		}

		protected override void LoadPageData(IDictionary data)
		{
			// Fills the user form from the wizard's UserInfo when the page loads, while the
			// service tables were already filled as they were created.
			_userForm.LoadForm(Wizard.UserInfo);
		}
	}
}
