using System;
using System.Collections;
using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.TreeWizard;
using Minonex.CP.Lib;
using Minonex.CP.ispadmin.sdpmgmt;

namespace Minonex.CP.ispadmin.rm.server
{
	/// <summary>
	/// Registering a server: its name, pool and service ("general"), the quotas it brings and the
	/// components it runs ("quotas"), the components' settings ("config"), then a summary. The page
	/// (register.aspx) sends what the wizard gives to the engine.
	/// </summary>
	public class RegisterServerWizard : TreeWizard
	{
		private PoolData[] _pools;
		private ServiceInfo[] _services;

		public RegisterServerWizard() : base(FormTableMode.Add) { }

		protected override TreeNode Root()
		{
			return new RegisterServerRoot("root", null, null);
		}

		private class RegisterServerRoot : TreeNode
		{
			public RegisterServerRoot(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

			protected override void InitializeBaseSteps()
			{
				AddStep("general", typeof(RegisterServerInfoPage));
				AddStep("quotas", typeof(RegisterServerServicePage));
				AddStep("config", typeof(RegisterServiceServiceConfigPage));
				AddStep("summary", typeof(SummaryWizardPage));
			}
		}

		private IDictionary Page(string id)
		{
			IDictionary page = Data[id] as IDictionary;
			return page == null ? new Hashtable() : page;
		}

		/// <summary>The pools a server can go to (asked of the engine once per request).</summary>
		public PoolData[] Pools
		{
			get
			{
				if (_pools == null)
				{
					PoolDataList list = ConnectionManager.CurrentProvEngine().ListPools(null);
					_pools = list == null || list.items == null ? new PoolData[0] : list.items;
				}
				return _pools;
			}
		}

		/// <summary>The services a server can run.</summary>
		public ServiceInfo[] Services
		{
			get
			{
				if (_services == null)
				{
					_services = ConnectionManager.CurrentProvEngine().GetServiceInfoList();
					if (_services == null)
						_services = new ServiceInfo[0];
				}
				return _services;
			}
		}

		/// <summary>The service chosen on the first page (its place in Services), null before the choice.</summary>
		public ServiceInfo SelectedServiceInfo
		{
			get
			{
				string selection = Page("general")["service_selection"] as string;
				if (selection == null || selection == "")
					return null;
				return Services[Int32.Parse(selection)];
			}
		}

		/// <summary>The chosen service with only the components ticked on the quotas page (all before that page).</summary>
		public ServiceInfo SelectedServiceInfoWithSelectedComponents
		{
			get
			{
				ServiceInfo service = SelectedServiceInfo;
				IDictionary components = Page("quotas")["serviceComponentQuotas"] as IDictionary;
				if (service == null || components == null)
					return service;
				ServiceInfo selected = new ServiceInfo();
				selected.ServiceID = service.ServiceID;
				selected.Service = service.Service;
				selected.QuotaGroups = service.QuotaGroups;
				ArrayList list = new ArrayList();
				foreach (ServiceComponentData component in service.ServiceComponents)
					if (components.Contains(component.ServiceComponentID.ID))
						list.Add(component);
				selected.ServiceComponents = (ServiceComponentData[])list.ToArray(typeof(ServiceComponentData));
				return selected;
			}
		}

		private PoolSelectionData PoolSelection
		{
			get { return Page("general")["pool_selection"] as PoolSelectionData; }
		}

		/// <summary>A pool of the name given is to be made first.</summary>
		public bool ShouldCreateNewPool
		{
			get { return PoolSelection != null && PoolSelection.CreateNewPool; }
		}

		/// <summary>The pool chosen (a new one only has its name).</summary>
		public PoolData PoolData
		{
			get
			{
				PoolSelectionData selection = PoolSelection;
				if (selection == null)
					return null;
				if (!selection.CreateNewPool)
					foreach (PoolData pool in Pools)
						if (pool.name == selection.PoolName)
							return pool;
				PoolData created = new PoolData();
				created.name = selection.PoolName;
				return created;
			}
		}

		/// <summary>The server as entered on the first page.</summary>
		public ResourceData ResourceData
		{
			get
			{
				IDictionary general = Page("general");
				ResourceData data = new ResourceData();
				data.name = Convert.ToString(general["hostname"]);
				data.description = general["desc"] as string;
				string warning = Convert.ToString(general["warninglevel"]);
				data.warningLevel = warning == "" ? 0 : Int32.Parse(warning);
				data.statisticsAddresses = AsList(general["isa_ip_address"]);
				if (SelectedServiceInfo != null)
					data.serviceName = SelectedServiceInfo.Service.Name;
				return data;
			}
		}

		private static string[] AsList(object value)
		{
			if (value is string[])
				return (string[])value;
			string text = value as string;
			return text == null || text.Trim() == "" ? new string[0] : text.Split(new char[] { ',', ';', ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>The quotas entered: the service's, then each ticked component's.</summary>
		public QuotaData[] Quotas
		{
			get
			{
				IDictionary quotas = Page("quotas");
				ArrayList list = new ArrayList();
				Hashtable service = quotas["serviceQuotas"] as Hashtable;
				if (service != null)
					list.AddRange(QuotaHashAsQuotaData(service));
				IDictionary components = quotas["serviceComponentQuotas"] as IDictionary;
				if (components != null)
					foreach (Hashtable component in components.Values)
						list.AddRange(QuotaHashAsQuotaData(component));
				return (QuotaData[])list.ToArray(typeof(QuotaData));
			}
		}

		/// <summary>The settings of the components (component key -> settings) from the config page.</summary>
		public IDictionary ServiceComponentInstanceConfig
		{
			get
			{
				IDictionary config = Page("config")["config"] as IDictionary;
				return config == null ? new Hashtable() : config;
			}
		}

		/// <summary>The quotas of a table of entered quotas ("GROUP;TYPE" -> QuotaData).</summary>
		public static QuotaData[] QuotaHashAsQuotaData(Hashtable quotas)
		{
			QuotaData[] list = new QuotaData[quotas == null ? 0 : quotas.Count];
			if (quotas != null)
				quotas.Values.CopyTo(list, 0);
			return list;
		}
	}
}
