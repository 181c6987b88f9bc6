using System;
using System.Collections;
using Minonex.Lib.DataBase;
using Minonex.ResourceManager;
using Minonex.WVH;

namespace Minonex.WebServices
{
	internal partial class HostingWS
	{
		/// <summary>
		/// A reseller being made from a reseller template or changed, through the engine connection
		/// of the web service call (host): its data and flags, and its capacity per service, pool
		/// and quota (what it has, what is to be delegated or revoked). Save sends it all to the
		/// engine. -1 stands for unlimited.
		/// </summary>
		internal partial class ResellerObject
		{
			private HostingWS host;
			private string ouid;
			private CreateResellerInfo resinfo;
			private Minonex.WVH.UserData userdata;
			public Minonex.WVH.ResellerData resellerdata;
			private bool flagSiteCreated;
			private ArrayList resellerservicesstatus;
			public ServiceInfo[] sinfolist;
			private ResellerServiceInfo[] capacityList;
			private ArrayList capacitylist;
			private ResourceDetailsList resource_list;
			private ResellerServiceInfo[] _sb;
			private PoolDataList poollist;
			private ArrayList _Servers;
			private ArrayList Servers;
			private bool del;
			private bool undel;
			private bool removefalg;
			private ResellerPlanInfo resellerplaninfo;
			private bool flagEnableReseller;
			private bool flagEnableResellerOrignal;
			private bool flagAdminAcess;
			private bool flagAdminAcessOrignal;
			private bool flagEnableSubReseller;
			private bool flagEnableSubResellerOrignal;

			/// <summary>An existing reseller, read from the engine by its short name.</summary>
			public ResellerObject(string shortName, HostingWS host)
			{
				NullifyThisObject();
				this.host = host;
				ouid = shortName;
				ReInitializeThisObject();
				resellerdata = resinfo.Reseller;
			}

			/// <summary>A new reseller with its administrator and the services of the named reseller template.</summary>
			public ResellerObject(string templateName, Minonex.WVH.ResellerData reseller, Minonex.WVH.UserData admin, HostingWS host)
			{
				NullifyThisObject();
				this.host = host;
				resellerdata = reseller;
				userdata = admin;
				resellerplaninfo = host.GetResellerTemplateInfo(new PlanDefKey(templateName, "Reseller"));
				resinfo.Reseller = reseller;
				resinfo.Services = new CreateResellerServiceInfo[resellerplaninfo.ServicePlanConfigs.Length];
				for (int i = 0; i < resinfo.Services.Length; i++)
				{
					resinfo.Services[i] = new CreateResellerServiceInfo();
					resinfo.Services[i].ServiceID = resellerplaninfo.ServicePlanConfigs[i].ServicePlanConfig.ServiceID;
					resinfo.Services[i].config = resellerplaninfo.ServicePlanConfigs[i].ServicePlanConfig.config;
				}
				flagAdminAcess = flagAdminAcessOrignal = reseller.AdministrativeAccess;
			}

			/// <summary>Whether the reseller may log in to the control panel.</summary>
			public bool EnableControlPanel
			{
				get { return flagAdminAcess; }
				set { flagAdminAcess = value; }
			}

			/// <summary>The reseller's limits (quota name to limit) for a service in the named pool; empty when it has none.</summary>
			public Hashtable GetCapacity(string serviceName, string serviceVersion, string poolName)
			{
				Hashtable table = new Hashtable();
				foreach (Capacity c in capacitylist)
				{
					if (c.ServiceName == serviceName && c.ServiceVer == serviceVersion && c.pool.name == poolName)
						table[c.quota] = c.initvalue;
				}
				return table;
			}

			/// <summary>Queues the amounts (quota name to amount) to be delegated to the reseller.</summary>
			public void AddCapacity(string serviceName, string serviceVersion, Hashtable amounts, string poolName)
			{
				foreach (DictionaryEntry e in amounts)
				{
					int i = FindCapacity(serviceName, serviceVersion, (string)e.Key, poolName, Convert.ToDouble(e.Value));
					if (i < 0)
						continue;
					Capacity c = (Capacity)capacitylist[i];
					c.delegatevalue = Convert.ToDouble(e.Value);
					capacitylist[i] = c;
					del = true;
				}
			}

			/// <summary>Queues the amounts (quota name to amount) to be taken back from the reseller.</summary>
			public void RevokeCapacity(string serviceName, string serviceVersion, Hashtable amounts, string poolName)
			{
				foreach (DictionaryEntry e in amounts)
				{
					int i = FindCapacity(serviceName, serviceVersion, (string)e.Key, poolName, Convert.ToDouble(e.Value));
					if (i < 0)
						continue;
					Capacity c = (Capacity)capacitylist[i];
					c.revokevalue = Convert.ToDouble(e.Value);
					capacitylist[i] = c;
					undel = true;
				}
			}

			/// <summary>
			/// Queues what brings each limit (quota name to new limit) from the reseller's current
			/// one to the new one: a delegation when it grows, a revocation when it shrinks.
			/// </summary>
			public void SetCapacity(string serviceName, string serviceVersion, Hashtable limits, string poolName)
			{
				foreach (DictionaryEntry e in limits)
				{
					double limit = Convert.ToDouble(e.Value);
					int i = FindCapacity(serviceName, serviceVersion, (string)e.Key, poolName, limit);
					if (i < 0)
						continue;
					Capacity c = (Capacity)capacitylist[i];
					if (limit == c.initvalue)
						continue;
					if (limit == -1)
					{
						c.delegatevalue = -1;
					}
					else if (c.initvalue == -1)
					{
						c.revokevalue = -1;
						c.delegatevalue = limit;
					}
					else if (limit > c.initvalue)
					{
						c.delegatevalue = limit - c.initvalue;
					}
					else
					{
						c.revokevalue = c.initvalue - limit;
					}
					del |= c.delegatevalue != 0;
					undel |= c.revokevalue != 0;
					capacitylist[i] = c;
				}
			}

			/// <summary>
			/// Creates the reseller (first Save of a new one); for an existing one revokes and
			/// delegates the queued capacity and saves changed flags, then reads it all back.
			/// </summary>
			public void Save()
			{
				if (!flagSiteCreated)
				{
					resellerdata.AdministrativeAccess = flagAdminAcess;
					resellerdata.OUID = host.AddReseller(resinfo, userdata);
					ouid = resellerdata.ShortName;
					flagSiteCreated = true;
					return;
				}
				OUKey ou = new OUKey(ouid);
				if (undel || del)
				{
					foreach (Capacity c in capacitylist)
					{
						if (c.revokevalue != 0)
							host.RevokeCapacity(c.pool, null, c.quotagroupdata, new QuotaData[] { Quota(c, c.revokevalue) });
						if (c.delegatevalue != 0)
							host.DelegateCapacity(c.pool, c.quotagroupdata, resellerdata.OUID, new QuotaData[] { Quota(c, c.delegatevalue) });
					}
				}
				if (flagAdminAcess != flagAdminAcessOrignal || flagEnableSubReseller != flagEnableSubResellerOrignal)
				{
					resellerdata.AdministrativeAccess = flagAdminAcess;
					resellerdata.EnableSubResellers = flagEnableSubReseller;
					host.SetResellerData(ou, resellerdata);
				}
				if (flagEnableReseller != flagEnableResellerOrignal)
				{
					if (flagEnableReseller)
						host.ResumeReseller(ou);
					else
						host.SuspendReseller(ou);
				}
				ReInitializeThisObject();
				resellerdata = resinfo.Reseller;
			}

			/// <summary>
			/// Reads the reseller's capacity in every pool: one entry per service and quota, with
			/// its current limit (-1 for unlimited) and nothing queued.
			/// </summary>
			private void ReadCapacity()
			{
				poollist = host.ListPools(null);
				foreach (PoolData pool in poollist.items)
				{
					capacityList = host.GetResellerCapacity(new OUKey(ouid), pool);
					foreach (ResellerServiceInfo rs in capacityList)
					{
						foreach (QuotaData q in rs.Quotas)
						{
							Capacity c = new Capacity();
							c.ServiceName = rs.Name;
							c.ServiceVer = rs.Version;
							c.pool = pool;
							c.quota = q.quotaTypeData.name;
							c.quotadata = q;
							c.quotagroupdata = new QuotaGroupData();
							c.quotagroupdata.id = q.quotaGroupId;
							c.initvalue = (q.isFinite != null && !Convert.ToBoolean(q.isFinite)) ? -1 : Convert.ToDouble(q.limit);
							capacitylist.Add(c);
						}
					}
				}
			}

			/// <summary>
			/// The index in capacitylist of a service's quota in a pool; a quota the reseller has no
			/// capacity of yet is added (limit 0) from the service's quota groups. A quota the service
			/// does not have is -1 for an amount of 0 (nothing to do), else an error.
			/// </summary>
			private int FindCapacity(string serviceName, string serviceVersion, string quota, string poolName, double amount)
			{
				for (int i = 0; i < capacitylist.Count; i++)
				{
					Capacity c = (Capacity)capacitylist[i];
					if (c.ServiceName == serviceName && c.ServiceVer == serviceVersion && c.quota == quota && c.pool.name == poolName)
						return i;
				}
				PoolData pool = null;
				foreach (PoolData p in poollist.items)
				{
					if (p.name == poolName)
						pool = p;
				}
				if (pool == null)
					throw new Exception("Pool " + poolName + " does not exist.");
				foreach (ServiceInfo si in sinfolist)
				{
					if (si.Name != serviceName || si.Version != serviceVersion)
						continue;
					foreach (QuotaGroupDetails group in si.QuotaGroups)
					{
						foreach (QuotaTypeData qt in group.quotaTypes)
						{
							if (qt.name != quota)
								continue;
							Capacity c = new Capacity();
							c.ServiceName = serviceName;
							c.ServiceVer = serviceVersion;
							c.pool = pool;
							c.quota = quota;
							c.quotadata = new QuotaData();
							c.quotadata.quotaTypeId = qt.id;
							c.quotadata.quotaGroupId = group.quotaGroup.id;
							c.quotadata.quotaTypeData = qt;
							c.quotagroupdata = group.quotaGroup;
							return capacitylist.Add(c);
						}
					}
				}
				if (amount == 0)
					return -1;
				throw new Exception(String.Format("Service {0} {1} has no quota {2}.", serviceName, serviceVersion, quota));
			}

			/// <summary>The quota of a capacity entry with the given amount (-1: unlimited).</summary>
			private static QuotaData Quota(Capacity c, double amount)
			{
				QuotaData q = new QuotaData();
				q.quotaTypeId = c.quotadata.quotaTypeId;
				q.quotaGroupId = c.quotagroupdata.id;
				q.quotaTypeData = c.quotadata.quotaTypeData;
				q.limit = amount;
				q.isFinite = amount != -1;
				return q;
			}
		}
	}
}
