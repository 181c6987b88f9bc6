using System;
using System.Collections;
using Minonex.Lib.DataBase;
using Minonex.ResourceManager;
using Minonex.WVH;

namespace Minonex.Client
{
	/// <summary>
	/// A reseller being made from a template or changed: its data, and the capacity (quotas of a
	/// service, taken from a pool) it is given or loses. Save sends it all to the engine.
	/// Capacity is delegated in amounts: adding gives the amount, revoking gives it back as a
	/// negative amount, setting gives the difference to the current limit. -1 means unlimited.
	/// </summary>
	public class ResellerObject
	{
		public ResellerData resellerdata;
		public ServiceInfo[] sinfolist;

		private UserData userdata;
		private string templatename;
		private bool isNew;
		// Capacity changes waiting for Save: each is { PoolData, QuotaGroupData, QuotaData[] }.
		private ArrayList capacitylist = new ArrayList();

		/// <summary>An existing reseller, read from the engine by its short name.</summary>
		public ResellerObject(string shortName)
		{
			resellerdata = Backend.ProvEngine.GetResellerInfo(new OUKey(shortName)).Reseller;
			sinfolist = Backend.ProvEngine.GetServiceInfoList();
		}

		/// <summary>A new reseller with its administrator, to be given the services of the named reseller template.</summary>
		public ResellerObject(string templateName, ResellerData reseller, UserData admin)
		{
			templatename = templateName;
			resellerdata = reseller;
			userdata = admin;
			isNew = true;
		}

		/// <summary>Whether the reseller may log in to the control panel.</summary>
		public bool EnableControlPanel
		{
			get { return resellerdata.AdministrativeAccess; }
			set { resellerdata.AdministrativeAccess = value; }
		}

		/// <summary>The reseller's limits (quota name to limit) for a service in the named pool; empty when it has none.</summary>
		public Hashtable GetCapacity(string serviceName, string serviceVersion, string poolName)
		{
			Hashtable table = new Hashtable();
			foreach (ResellerServiceInfo rs in Backend.ProvEngine.GetResellerCapacity(resellerdata.OUID, FindPool(poolName)))
			{
				if (rs.Name == serviceName && rs.Version == serviceVersion)
				{
					foreach (QuotaData q in rs.Quotas)
						table[q.quotaTypeData.name] = q.limit;
				}
			}
			return table;
		}

		public void AddCapacity(string serviceName, string serviceVersion, Hashtable amounts, string poolName)
		{
			QueueCapacity(serviceName, serviceVersion, amounts, poolName, null);
		}

		public void RevokeCapacity(string serviceName, string serviceVersion, Hashtable amounts, string poolName)
		{
			Hashtable negative = new Hashtable();
			foreach (DictionaryEntry e in amounts)
				negative[e.Key] = -Convert.ToDouble(e.Value);
			QueueCapacity(serviceName, serviceVersion, negative, poolName, null);
		}

		public void SetCapacity(string serviceName, string serviceVersion, Hashtable amounts, string poolName)
		{
			QueueCapacity(serviceName, serviceVersion, amounts, poolName, GetCapacity(serviceName, serviceVersion, poolName));
		}

		/// <summary>Creates the reseller (first Save of a new one), or delegates the queued capacity and saves its data.</summary>
		public void Save()
		{
			if (isNew)
			{
				PlanDefInfo plan = Backend.ProvEngine.GetResellerTemplateInfo(new PlanDefKey(templatename, "Reseller"));
				CreateResellerInfo create = new CreateResellerInfo();
				create.Reseller = resellerdata;
				create.Services = new CreateResellerServiceInfo[plan.ServicePlanConfigs.Length];
				for (int i = 0; i < plan.ServicePlanConfigs.Length; i++)
				{
					create.Services[i] = new CreateResellerServiceInfo();
					create.Services[i].ServiceID = plan.ServicePlanConfigs[i].ServicePlanConfig.ServiceID;
					create.Services[i].config = plan.ServicePlanConfigs[i].ServicePlanConfig.config;
				}
				resellerdata.OUID = Backend.ProvEngine.AddReseller(create, userdata);
				isNew = false;
				return;
			}
			foreach (object[] change in capacitylist)
			{
				Backend.ProvEngine.DelegateCapacity((PoolData)change[0], (QuotaGroupData)change[1], resellerdata.OUID, (QuotaData[])change[2]);
			}
			capacitylist.Clear();
			Backend.ProvEngine.SetResellerData(resellerdata.OUID, resellerdata);
		}

		/// <summary>
		/// Queues one delegation per quota group of the service that has quotas named in amounts.
		/// With current limits given, the amounts are targets and the difference is delegated.
		/// </summary>
		private void QueueCapacity(string serviceName, string serviceVersion, Hashtable amounts, string poolName, Hashtable current)
		{
			PoolData pool = FindPool(poolName);
			foreach (ServiceInfo si in sinfolist)
			{
				if (si.Name != serviceName || si.Version != serviceVersion)
					continue;
				foreach (QuotaGroupDetails group in si.QuotaGroups)
				{
					ArrayList quotas = new ArrayList();
					foreach (QuotaTypeData qt in group.quotaTypes)
					{
						if (!amounts.ContainsKey(qt.name))
							continue;
						double amount = Convert.ToDouble(amounts[qt.name]);
						if (current != null && current[qt.name] != null && amount != -1 && Convert.ToDouble(current[qt.name]) != -1)
							amount -= Convert.ToDouble(current[qt.name]);
						QuotaData q = new QuotaData();
						q.quotaTypeId = qt.id;
						q.quotaGroupId = group.quotaGroup.id;
						q.limit = amount;
						q.isFinite = Convert.ToDouble(amounts[qt.name]) != -1;
						quotas.Add(q);
					}
					if (quotas.Count > 0)
						capacitylist.Add(new object[] { pool, group.quotaGroup, quotas.ToArray(typeof(QuotaData)) });
				}
			}
		}

		private static PoolData FindPool(string poolName)
		{
			SearchObject search = new SearchObject();
			search.AddComparison("Name", poolName);
			PoolDataList pools = Backend.ProvEngine.ListPools(search);
			if (pools.totalCount == 0)
				throw new Exception("Pool " + poolName + " does not exist.");
			return pools.items[0];
		}
	}
}
