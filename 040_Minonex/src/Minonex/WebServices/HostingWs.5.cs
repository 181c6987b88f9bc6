/*
 * Rebuilds or clears the cached state of one reseller held in the nested ResellerObject of
 * HostingWS. ReInitializeThisObject loads the reseller's plan and services for ouid from host,
 * then the full resource list, and turns each resource into a Server value before setting the edit
 * flags. NullifyThisObject puts every field back to an empty collection, blank string or false.
 * The reload reads ouid, so ouid must be set before it is called, and both methods work on fields
 * shared across the partial class.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Collections;

using Minonex;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.Lib.Backend;

namespace Minonex.WebServices
{
	internal partial class HostingWS : PEConnectionProxyWrapper
	{
		internal partial class ResellerObject
		{
			/// <summary>
			/// One resource row flattened for display; Status ends up as "Dedicated", "Shared" or
			/// "Free" according to the checks in ReInitializeThisObject.
			/// </summary>
			public struct Server
			{
				public int ServerId;
				public string ServerName;
				public string Status;
				public string ServiceName;
				public string ServiceVer;
				public int ServiceId;
				public int DedicatedToResourceID;
				public string DedicatedToResourcename;
				public int PoolId;
				public string PoolName;
				public bool Delegated;
			}

			private struct Capacity
			{
				public string ServiceName;
				public string ServiceVer;
				public Minonex.ResourceManager.PoolData pool;
				public string quota;
				public Minonex.ResourceManager.QuotaData quotadata;
				public Minonex.ResourceManager.QuotaGroupData quotagroupdata;
				public double initvalue;
				public double delegatevalue;
				public double revokevalue;
			}

			private void ReInitializeThisObject()
			{
				// Get the Reseller Plan Data
				ResellerInfo RInfo = host.GetResellerInfo(new OUKey(ouid));
				resinfo = new CreateResellerInfo();

				resinfo.Services = Util.ResellerServiceInfoToCreateResellerServiceInfo(RInfo.Services);
				resinfo.Reseller = RInfo.Reseller;
				// _sb gets its own array holding the same service entries, kept apart from the
				// converted resinfo.Services.
				_sb = new ResellerServiceInfo[RInfo.Services.Length];
				RInfo.Services.CopyTo(_sb, 0);
				// Get the Resource List 
				resource_list = host.ListResources(new SearchObject(), false, false, false);
				Servers = new ArrayList();
				_Servers = new ArrayList();
				// The loop runs to totalCount, not items.Length, so it relies on items holding at
				// least totalCount entries.
				for(int i = 0; i < resource_list.totalCount; i++)
				{
					Server _Server = new Server();
					_Server.ServerId = (int)resource_list.items[i].Resource.id;
					if (resource_list.items[i].Resource.childId != null) 
					{
						_Server.Status = "Dedicated";
						_Server.DedicatedToResourceID = (int)resource_list.items[i].Resource.childId;
						_Server.DedicatedToResourcename = resource_list.items[i].Resource.childName;
						_Server.Delegated = true;
					}
					// This check runs after the childId check, so allocations override Dedicated.
					// For example, childId 7 with numAllocations 2 ends as "Shared" while
					// Delegated stays true.
					if ((int)resource_list.items[i].Resource.numAllocations != 0)
						_Server.Status = "Shared";
					// Neither check matched, so the resource has no child and no allocations.
					if (_Server.Status == "" || _Server.Status == null)
						_Server.Status = "Free";
					_Server.ServerName = resource_list.items[i].Resource.name;
					_Server.ServiceName = resource_list.items[i].Service.Name;
					_Server.ServiceVer = resource_list.items[i].Service.Version;
					_Server.ServiceId = resource_list.items[i].Service.ServiceID.ID;
					_Server.PoolId = (int)resource_list.items[i].Resource.poolId;
					_Server.DedicatedToResourcename = resource_list.items[i].Resource.childName;
					_Server.PoolName = resource_list.items[i].Resource.poolData.name;
					Servers.Add(_Server);
					// Server is a struct, so each ArrayList.Add boxes its own copy, and a change
					// to an entry in one list leaves the other list unchanged.
					Server _clone = _Server;
					_Servers.Add(_clone);
				}

				// The list is emptied before ReadCapacity runs, so a reload starts with no
				// capacity entries.
				capacitylist = new ArrayList();
				ReadCapacity();

				this.undel = false;
				this.del = false;
				flagSiteCreated = true;
				// Each flag starts equal to its Orignal twin because both read the same reseller
				// field; the enabled flag is the inverse of IsSuspended.
				flagEnableReseller = !(resinfo.Reseller.IsSuspended);
				flagEnableResellerOrignal = !(resinfo.Reseller.IsSuspended);
				flagAdminAcess = resinfo.Reseller.AdministrativeAccess;
				flagAdminAcessOrignal = resinfo.Reseller.AdministrativeAccess;
				flagEnableSubResellerOrignal = resinfo.Reseller.EnableSubResellers;
				flagEnableSubReseller = resinfo.Reseller.EnableSubResellers;
				sinfolist = host.GetServiceInfoList();
				resellerservicesstatus = new ArrayList();
				for (int index=0; index < resinfo.Services.Length; index++)
				{
					// Adds one entry per service: the service name with "O" appended, so "w3svc"
					// becomes "w3svcO".
					resellerservicesstatus.Add(RInfo.Services[index].Service.ServiceName+"O");
				}
	
				return;
			}

			private void NullifyThisObject()
			{
				resinfo = new CreateResellerInfo();
				userdata = new Minonex.WVH.UserData();
				resellerdata = new Minonex.WVH.ResellerData();
				ouid = "";
				flagSiteCreated = false;
				resellerservicesstatus = new ArrayList();
				sinfolist = new ServiceInfo[0];
				// capacityList (an array) and capacitylist (an ArrayList) are separate fields
				// whose names differ only in case.
				capacityList = new ResellerServiceInfo[0];
				capacitylist = new ArrayList();
				resource_list = new ResourceDetailsList();
				_sb = new ResellerServiceInfo[0];
				poollist = new Minonex.ResourceManager.PoolDataList();
				this._Servers = new ArrayList();
				this.Servers = new ArrayList();
				del = false;
				undel = false;
				removefalg = false;
				resellerplaninfo = new ResellerPlanInfo();
				this.sinfolist = new ServiceInfo[0];
				this.flagEnableReseller = false;
				this.flagEnableResellerOrignal = false;
				this.flagAdminAcess = false;
				this.flagAdminAcessOrignal = false;
				this.flagEnableSubResellerOrignal = false;
				this.flagEnableSubReseller = false;
				return;
			}
		}
	}
}
