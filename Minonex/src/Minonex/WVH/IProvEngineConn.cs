using System;
using System.Collections;
using System.Data;
using Minonex.Lib.DataBase;

namespace Minonex.WVH
{
	/// <summary>
	/// The provisioning engine's calls as the panel and its plug-ins make them; only the calls made so
	/// far are listed.
	/// </summary>
	public interface IProvEngine
	{
		DataTable GetDBToolsList(string tooltype, SearchObject search);
		License GetLicenseInformation();
		SiteDataList GetSiteDataList(SearchObject search);
		/// <summary>Sites matching the search (all when null), with their services when withServices.</summary>
		SiteInfoList GetSiteInfoList(SearchObject search, bool withServices);

		/// <summary>A site's service component with its configuration.</summary>
		VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vscKey);
		void SetVirtualServiceComponent(VirtualServiceComponentKey vscKey, Minonex.Lib.WVH.EDictionary config);
		/// <summary>A service component with its (server-wide) configuration.</summary>
		ServiceComponentData GetServiceComponentConfig(ServiceComponentKey serviceComponent);
		void SetServiceComponentConfig(ServiceComponentKey serviceComponent, Minonex.Lib.WVH.EDictionary config);

		/// <summary>Runs a back-end method of a site's service component.</summary>
		object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method, object[] args);
		/// <summary>A site with its services.</summary>
		SiteInfo GetSiteInfo(OUKey site);
		/// <summary>Resellers with their services matching the search.</summary>
		ResellerInfoList GetResellerInfoList(SearchObject search);
		/// <summary>What a reseller has been given of each service (quotas), from the pool (all pools when null).</summary>
		ResellerServiceInfo[] GetResellerCapacity(OUKey ou, Minonex.ResourceManager.PoolData srcPool);
		/// <summary>Runs a back-end method of a site's service.</summary>
		object InvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey, string method, object[] args);
		/// <summary>Resellers (data only) matching the search (all when null).</summary>
		ResellerDataList GetResellerDataList(SearchObject search);
		/// <summary>Runs a back-end method of a site user's service component.</summary>
		object InvokeSvcMethodOnVirtualServiceComponentUser(VirtualServiceComponentUserKey vscuKey, string method, object[] args);
		/// <summary>Runs a back-end method of a service component (instance on a server).</summary>
		object InvokeSvcMethodOnServiceComponent(ServiceComponentKey scKey, string method, object[] args);
		/// <summary>Runs a back-end method of a service.</summary>
		object InvokeSvcMethodOnService(ServiceKey sKey, string method, object[] args);
		Minonex.Lib.WVH.EDictionary GetConfigDataFromKey(OUKey key, string section, string name);
		UserInfoList GetUserInfoList(SearchObject search, bool fullDetail);
		ServiceInfo GetServiceInfo(ServiceKey service);
		object InvokeSvcMethodOnServer(string server, ServiceComponentKey scKey, string method, object[] args);
		Minonex.Lib.WVH.EDictionary GetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate);
	}

	/// <summary>
	/// The session's connection to the provisioning engine (the connection class the panel loads,
	/// Minonex.PEConnection.ProvEngineConn, implements it).
	/// </summary>
	public interface IProvEngineConn : IProvEngine
	{
	}

	/// <summary>The licence the engine reports: grace period and the add-ons it allows (name -> bool).</summary>
	[Serializable]
	public class License
	{
		public bool IsGracePeriod;
		public Minonex.Lib.WVH.EDictionary Addons = new Minonex.Lib.WVH.EDictionary();
		/// <summary>The engine's answer text to SetLicenseInformation.</summary>
		public string ResponseMessage;
	}
}
