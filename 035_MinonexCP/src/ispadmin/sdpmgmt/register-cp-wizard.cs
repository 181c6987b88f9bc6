/*
 * Two pages of a server registration wizard. The first collects the hostname, description,
 * statistics IP addresses, warning level, pool and appliance service. The second shows an editable
 * quota table for the chosen service. Both share data through the page dictionary. The service
 * page stores the ServiceID with its quotas, so it can tell when the selected service changed and
 * reset the quotas.
 */
using System;
using System.Collections;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.TreeWizard;
using Minonex.Lib.UI.FormTable;
using Minonex;
using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.CP.Web;
using Minonex.CP.Lib;
using Minonex.CP.Lib.UI;
using Minonex.CP.ispadmin.rm;
using Minonex.CP.ispadmin.rm.server;
using Minonex.CP.services;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.ispadmin.sdpmgmt
{
	public class RegisterServerInfoPage : SingleFormTableWizardPage
	{
		public RegisterServerInfoPage(string id, TreeNode t, Hashtable data) : base(id, t, data)
		{
		}

		public override void Initialize(Hashtable initData)
		{
			Title = _("MSGID_1078");
			Description = _("MSGID_757");
		}

		public new RegisterServerWizard Wizard
		{
			get
			{
				return (RegisterServerWizard) base.Wizard;
			}
		}

		/// <summary>
		/// The warning level defaults to 80. The first pool marked default is preselected; if no
		/// pool is default, pool_selection stays unset.
		/// </summary>
		public override void SetDefaultPageData(IDictionary data)
		{
			data["warninglevel"] = "80";

			PoolData[] pools = Wizard.Pools;
			foreach(PoolData pool in pools)
			{
				if (pool.isDefault)
				{
					PoolSelectionData psd = new PoolSelectionData();
					psd.CreateNewPool = false;
					psd.PoolName = pool.name;
					data["pool_selection"] = psd;					
					return;
				}
			}
		}


		protected override void PrepareForm(FormTable Form)
		{
			Form.Title = _("MSGID_421");		// "Basic Information"
			StoreFQDNListRow name;
			TextBoxRow desc;

			name = new StoreFQDNListRow("hostname", _("MSGID_681"), FormTableFlags.Filled);
			name.EmbeddedHelpMsg = _("MSGID_157921A9");
			Form.Rows.Add(name);

			desc = new TextBoxRow("desc", _("MSGID_535"));
			Form.Rows.Add(desc);

			Form.Rows.Add(new TitleRow(_("MSGID_235")));		// "Service Provider Information"

			FQDNListRow max_allow = new FQDNListRow("isa_ip_address", _("MSGID_564"));	// "Statistics Gathering IP Address(s)"
			max_allow.EmbeddedHelpMsg = _("MSGID_146A9510");
			Form.Rows.Add(max_allow);

			WarningRow warning = new WarningRow("warninglevel", _("MSGID_862"), FormTableFlags.Filled);
			warning.Unit = Units.Percent;
			warning.EmbeddedHelpMsg = _("MSGID_31650841");
			Form.Rows.Add(warning);

			PoolData[] pools = Wizard.Pools;
			Form.Rows.Add(new TitleRow(_("MSGID_1007")));
			PoolSelectionRow row = new PoolSelectionRow("pool_selection", _("MSGID_716"));
			Form.Rows.Add(row);
			// Pool names are listed in the order of Wizard.Pools.
			foreach (PoolData pool in pools)
			{
				row.AddItem(pool.name);
			}

			Form.Rows.Add(new TitleRow(_("MSGID_1131")));		// "Appliance Service"
			ServiceInfo[] services = Wizard.Services;
			// The page cannot be built without at least one service, so an empty list throws.
			if(services.Length == 0)
			{
				throw new SDPException("", _("MSGID_1029"));
			}
			RadioButtonsRow service_row = new RadioButtonsRow("service_selection", _("MSGID_138"));	// "Select Service"
			// Each radio value is the service's index in Wizard.Services, for example "0" for the
			// first.
			for (int counter = 0; counter < services.Length; ++counter)
			{
				ServiceInfo si = services[counter];
				service_row.AddItem(counter.ToString(), _(si.Service.DisplayName));
			}
			Form.Rows.Add(service_row);
		}
	}

	/* ************************** Data classes for the wizard ************************ */

	[Serializable]
	public class PoolSelectionData
	{
		/// <summary>
		/// False means PoolName names an existing pool, which is how the default selection is
		/// built.
		/// </summary>
		public bool CreateNewPool;
		public string PoolName;
	}

	/* ***************************** Service Page *********************************** */

	public class RegisterServerServicePage : WizardPage
	{
		protected EditServiceQuotaTable	m_QuotaTable;

		public RegisterServerServicePage(string id, TreeNode t, Hashtable data) : base(id, t, data)
		{
		}

		public override void Initialize(Hashtable initData)
		{
			Title = _("MSGID_989");
			Description = _("MSGID_855");
		}

		public new RegisterServerWizard Wizard
		{
			get
			{
				return (RegisterServerWizard) base.Wizard;
			}
		}
		
		protected ServiceInfo ServiceInfo
		{
			get { return Wizard.SelectedServiceInfo; }
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();

			// Without a selected service the page stays empty. Without a virtual service it shows
			// a message and m_QuotaTable stays null.
			if (ServiceInfo != null)
			{
				IVirtualService virtService = ServiceManager.GetVirtualService(new ServiceComponentID(ServiceInfo.Service.Name, ServiceInfo.Service.Version));
				if (virtService != null)
				{
					m_QuotaTable = new EditServiceQuotaTable(ServiceInfo);
					Controls.Add(m_QuotaTable);
				}
				else
				{
					System.Web.UI.WebControls.Label ubl = new System.Web.UI.WebControls.Label ();
					ubl.Text = _("MSGID_401");
					Controls.Add (ubl);
				}
			}
		}

		/// <summary>
		/// Selects every component before capturing the quotas, so the defaults cover all of them.
		/// It writes the same four keys as SavePageData.
		/// </summary>
		public void InitializeQuotas(IDictionary data)
		{
			if (m_QuotaTable != null)
			{
				m_QuotaTable.SelectAllComponents();
				data["ServiceID"] = ServiceInfo.ServiceID.ID;
				data["quotaData"] = m_QuotaTable.Data;
				data["serviceQuotas"] = m_QuotaTable.AsServiceQuotas;
				data["serviceComponentQuotas"] = m_QuotaTable.AsServiceComponentQuotas;
			}
		}

		override protected void	LoadPageData (IDictionary data)
		{
			// Quotas are reset when none are stored or when they belong to another service. For
			// example, if ServiceID 3 is stored and service 4 is now selected, the quotas are
			// rebuilt.
			if ((data["ServiceID"] == null) || ((int)data["ServiceID"] != ServiceInfo.ServiceID.ID))
			{
				InitializeQuotas(data);
			}

			IDictionary quotaData = data["quotaData"] as IDictionary;
			if (quotaData != null)
			{
				m_QuotaTable.Data = quotaData;
			}
		}

		/// <summary>
		/// Saves nothing when no quota table was built.
		/// </summary>
		override protected void	SavePageData (IDictionary data)
		{
			if (m_QuotaTable != null)
			{
				data["ServiceID"] = ServiceInfo.ServiceID.ID;
				data["quotaData"] = m_QuotaTable.Data;
				data["serviceQuotas"] = m_QuotaTable.AsServiceQuotas;
				data["serviceComponentQuotas"] = m_QuotaTable.AsServiceComponentQuotas;
			}
		}
	}
}
