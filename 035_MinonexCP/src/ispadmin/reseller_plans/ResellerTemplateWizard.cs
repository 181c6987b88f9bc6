/*
 * Builds the reseller template wizard as a tree of pages: the template's data, a services node
 * that picks services and gives each one a config page, and a summary. The wizard loads an
 * existing template from the engine by id. It copies the sub-reseller flag between the plan and
 * the page data in both directions. The config pages turn quota tables into "GROUP;TYPE" limits,
 * and the summary turns those limits back into quotas for display.
 */
namespace Minonex.CP.ispadmin.reseller_plans
{
	using System;
	using System.Collections;
	using System.Web.UI;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.TreeWizard;
	using Minonex.ResourceManager;
	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.CP.common.widgets.plans;
	using Minonex.CP.ispadmin.rm;
	using Minonex.CP.ispadmin.reseller;

	/// <summary>
	/// Adding or changing a reseller template: its data (and whether its resellers may have resellers), the
	/// services it gives with their quotas ("GROUP;TYPE" -> limit, -1 for none) and default pool, then the
	/// summary. PlanInfo is the ResellerPlanInfo for the engine.
	/// </summary>
	public class ResellerTemplateWizard : PlanWizard
	{
		/// <summary>
		/// Adding passes -1 as the plan id; editing passes the id of the stored template.
		/// </summary>
		public ResellerTemplateWizard() : base(FormTableMode.Add, -1) { }

		public ResellerTemplateWizard(int planID) : base(FormTableMode.Edit, planID) { }

		protected override TreeNode Root()
		{
			// The tree's root gets the info page, the services node and the summary page types.
			return new PlanTreeRoot(typeof(ResellerTemplateInfoPage), typeof(ResellerTemplateServicesNode), typeof(ResellerTemplateSummaryPage));
		}

		protected override Type PlanInfoType
		{
			get { return typeof(ResellerPlanInfo); }
		}

		protected override PlanDefInfo LoadPlanInfo(IProvEngineConn pe, int planID)
		{
			return pe.GetResellerTemplateInfo(new PlanDefKey(planID));
		}

		protected override void WritePlanData(IDictionary data, PlanDefData plan)
		{
			base.WritePlanData(data, plan);
			// Only a ResellerPlanData carries the flag; for other plans, data is left as the base
			// wrote it.
			if (plan is ResellerPlanData)
				data["enableSubResellers"] = ((ResellerPlanData)plan).EnableSubResellers;
		}

		protected override void ReadPlanData(IDictionary data, PlanDefData plan)
		{
			base.ReadPlanData(data, plan);
			// If the key is absent or does not hold a bool, the plan keeps its existing value.
			if (plan is ResellerPlanData && data["enableSubResellers"] is bool)
				((ResellerPlanData)plan).EnableSubResellers = (bool)data["enableSubResellers"];
		}
	}

	/// <summary>The reseller template's data: PlanForm's rows.</summary>
	public class ResellerTemplateInfoPage : BaseTemplateInfoPage
	{
		public ResellerTemplateInfoPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		public override void Initialize(Hashtable initData)
		{
			Title = _("MSGID_607");
			Description = _("MSGID_1167");
		}

		protected override void PrepareForm(FormTable Form)
		{
			Form.Title = _("MSGID_1006");
			base.PrepareForm(Form);
			// The checkbox appears only when resellers may have resellers of their own. Its key
			// matches the one ReadPlanData and WritePlanData use.
			if (ResellerAdminGlobals.HasNLevelResellers)
			{
				CheckBoxRow check = new CheckBoxRow("enableSubResellers", _("MSGID_196"), Globals.LoginLevelData["IconPath"].ToString());
				check.EmbeddedHelpMsg = _("MSGID_333BD0D9");
				Form.Rows.Add(check);
			}
		}
	}

	/// <summary>The services of a reseller template, each with its quotas.</summary>
	public class ResellerTemplateServicesNode : BaseServicesRootNode
	{
		public ResellerTemplateServicesNode(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		protected override Type SelectServicesPageType()
		{
			return typeof(BaseTemplateSelectServicesPage);
		}

		protected override Type ServiceConfigPageType()
		{
			return typeof(ResellerTemplateServiceConfigPage);
		}
	}

	/// <summary>
	/// The quotas a reseller template gives one service and its ticked components, and (with pools) the pool
	/// its capacity comes from.
	/// </summary>
	public class ResellerTemplateServiceConfigPage : BaseTemplateServiceConfigPage
	{
		private FormTable _poolForm;
		private EditResellerServiceQuotaTable _quotaTable;

		public ResellerTemplateServiceConfigPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		protected override void CreateChildControls()
		{
			// Without pools, _poolForm stays null, and LoadConfig and SaveConfig skip it.
			if (Globals.HasPools)
			{
				_poolForm = new FormTable();
				_poolForm.Mode = FormTableMode.Edit;
				_poolForm.HasButtons = false;
				_poolForm.Title = _("MSGID_308");
				DropDownListRow poolList = new DropDownListRow("poolname", _("MSGID_617"), FormTableFlags.Required);
				// Each pool's name is both the item's text and its value, so the chosen value is
				// the name later stored as DefaultPoolName.
				foreach (PoolData pool in ResellerWizard.ListPools())
					poolList.AddItem(pool.name, pool.name);
				_poolForm.Rows.Add(poolList);
				Controls.Add(_poolForm);
				Controls.Add(HtmlUtil.Br());
			}
			// _quotaTable is created only here, so LoadConfig and SaveConfig need the child
			// controls built first.
			_quotaTable = new EditResellerServiceQuotaTable((ServiceInfo)Service);
			Controls.Add(_quotaTable);
		}

		/// <summary>The quota fields as the table keeps them: "GROUP;TYPE" -> text, "C" + component id -> ticked.</summary>
		protected override void LoadConfig(ServicePlanConfigInfo config)
		{
			// Service and component limits are flattened into one table of strings, and a
			// component key equal to a service key overwrites it. Example: service {"G;T" -> 5}
			// plus component 7 give {"G;T" -> "5", "C7" -> true}.
			Hashtable entered = new Hashtable();
			foreach (DictionaryEntry e in config.ServicePlanConfig.config)
				entered[e.Key] = Convert.ToString(e.Value);
			foreach (ServiceComponentPlanConfigData component in config.ServiceComponentPlanConfigs)
			{
				entered["C" + component.ServiceComponentID.ID] = true;
				if (component.config != null)
					foreach (DictionaryEntry e in component.config)
						entered[e.Key] = Convert.ToString(e.Value);
			}
			_quotaTable.Data = entered;
			if (_poolForm != null)
			{
				Hashtable pool = new Hashtable();
				pool["poolname"] = config.ServicePlanConfig.DefaultPoolName;
				_poolForm.SetFormProperties(pool);
			}
		}

		protected override ServicePlanConfigInfo SaveConfig()
		{
			ServicePlanConfigInfo config = NewPlanConfig(Service);
			// Limits turns each QuotaData into a double, or -1 when the quota has no limit.
			config.ServicePlanConfig.config = ResellerWizard.Limits(_quotaTable.AsServiceQuotas);
			if (_poolForm != null)
				config.ServicePlanConfig.DefaultPoolName = _poolForm.GetFormProperties()["poolname"] as string;
			Hashtable components = new Hashtable();
			// Each component's quotas become a separate limits table, under the same key the quota
			// table returns.
			foreach (DictionaryEntry e in _quotaTable.AsServiceComponentQuotas)
				components[e.Key] = ResellerWizard.Limits((Hashtable)e.Value);
			KeepComponents(config, components);
			return config;
		}
	}

	/// <summary>The reseller template as entered, read-only: its data, each service's quotas and pool.</summary>
	public class ResellerTemplateSummaryPage : BaseTemplateSummaryPage
	{
		public ResellerTemplateSummaryPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		protected override void PrepareForm(FormTable Form)
		{
			base.PrepareForm(Form);
			if (ResellerAdminGlobals.HasNLevelResellers)
				Form.Rows.Add(new CheckBoxRow("enableSubResellers", _("MSGID_196"), Globals.LoginLevelData["IconPath"].ToString()));
		}

		protected override Control ServiceOverview(ComponentBundle service, ServicePlanConfigInfo config)
		{
			ArrayList quotas = new ArrayList();
			// Service and component quotas go into one table for display.
			quotas.AddRange(Quotas(config.ServicePlanConfig.config));
			foreach (ServiceComponentPlanConfigData component in config.ServiceComponentPlanConfigs)
				quotas.AddRange(Quotas(component.config));
			OverviewServiceQuotaTable table = new OverviewServiceQuotaTable((ServiceInfo)service, (QuotaData[])quotas.ToArray(typeof(QuotaData)));
			// Without pools, only the quota table is returned. With pools, a bare Control holds
			// the pool form, a line break and the table.
			if (!Globals.HasPools)
				return table;
			Control both = new Control();
			FormTable pool = new FormTable();
			pool.Mode = FormTableMode.View;
			pool.HasButtons = false;
			pool.Title = _("MSGID_373");
			pool.Rows.Add(new TextBoxRow("poolname", _("MSGID_1138")));
			Hashtable values = new Hashtable();
			values["poolname"] = config.ServicePlanConfig.DefaultPoolName;
			both.Controls.Add(pool);
			both.Controls.Add(HtmlUtil.Br());
			both.Controls.Add(table);
			pool.SetFormProperties(values);
			return both;
		}

		/// <summary>A template's limits ("GROUP;TYPE" -> limit, -1 for none) as quotas.</summary>
		private static QuotaData[] Quotas(Hashtable limits)
		{
			ArrayList quotas = new ArrayList();
			if (limits != null)
				foreach (DictionaryEntry e in limits)
				{
					// Splits "GROUP;TYPE" into its two parts; a key without ';' makes key[1]
					// throw.
					string[] key = ((string)e.Key).Split(';');
					QuotaData q = new QuotaData();
					q.quotaGroupId = key[0];
					q.quotaTypeId = key[1];
					double limit = Convert.ToDouble(e.Value);
					// -1 means unlimited: "G;T" -> -1 gives isFinite false and limit 0, while 500
					// gives a finite limit of 500.
					q.isFinite = limit != -1;
					q.limit = q.isFinite ? limit : 0;
					quotas.Add(q);
				}
			return (QuotaData[])quotas.ToArray(typeof(QuotaData));
		}
	}
}
