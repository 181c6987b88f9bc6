/*
 * Declares the provisioning engine's calls as an interface, so the panel and its plug-ins can call
 * the engine without knowing which class serves it. IProvEngineConn joins those calls with
 * IPanelLogin to give the type a session's connection has. Most calls take engine keys or a
 * SearchObject and return the list and info types declared with the other engine data. Each Async
 * call returns a string, the same type CheckCompletion takes as its correlation id. License is a
 * serializable carrier for what the engine reports about the installation's licence and what a
 * call home sends.
 */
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
		/// <summary>
		/// Database tools of the kind named by tooltype that match the search, returned as a
		/// DataTable rather than typed records.
		/// </summary>
		DataTable GetDBToolsList(string tooltype, SearchObject search);
		/// <summary>
		/// The engine's current licence; AsyncSetLicenseInformation changes it.
		/// </summary>
		License GetLicenseInformation();
		/// <summary>
		/// Returns one page of matching sites in sites, with totalCount counting all matches;
		/// GetGlobalSiteDataList returns the same shape.
		/// </summary>
		SiteDataList GetSiteDataList(SearchObject search);
		/// <summary>Sites matching the search (all when null), with their services when withServices.</summary>
		SiteInfoList GetSiteInfoList(SearchObject search, bool withServices);

		/// <summary>A site's service component with its configuration.</summary>
		VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vscKey);
		/// <summary>
		/// Takes the configuration as a bare EDictionary, not the data object
		/// GetVirtualServiceComponent returns.
		/// </summary>
		void SetVirtualServiceComponent(VirtualServiceComponentKey vscKey, Minonex.Lib.WVH.EDictionary config);
		/// <summary>A service component with its (server-wide) configuration.</summary>
		ServiceComponentData GetServiceComponentConfig(ServiceComponentKey serviceComponent);
		/// <summary>
		/// As with the site's component, the setter takes only the configuration table, not a
		/// ServiceComponentData.
		/// </summary>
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
		/// <summary>
		/// A configuration table of an organisation unit, picked by its key and then by section and
		/// name.
		/// </summary>
		Minonex.Lib.WVH.EDictionary GetConfigDataFromKey(OUKey key, string section, string name);
		/// <summary>
		/// fullDetail chooses how much of each user the engine fills in.
		/// </summary>
		UserInfoList GetUserInfoList(SearchObject search, bool fullDetail);
		ServiceInfo GetServiceInfo(ServiceKey service);
		/// <summary>
		/// Unlike the other Invoke calls, this one names the target server as a string next to the
		/// component key; the result comes back as object for the caller to cast.
		/// </summary>
		object InvokeSvcMethodOnServer(string server, ServiceComponentKey scKey, string method, object[] args);
		UserInfo GetUserInfo(UserKey user);
		/// <summary>
		/// Takes the old password together with the new user data; SetAdminUserData does the same
		/// for administrators.
		/// </summary>
		void SetUserData(UserData user, string oldPassword);
		Minonex.ResourceManager.PoolDataList ListPools(SearchObject search);
		ServiceInfo[] GetServiceInfoList();
		/// <summary>
		/// Returns the stored pool, which may differ from the one passed in.
		/// </summary>
		Minonex.ResourceManager.PoolData AddPool(Minonex.ResourceManager.PoolData pool);
		/// <summary>
		/// Takes a PoolData as the lookup value and returns the engine's copy of that pool.
		/// </summary>
		Minonex.ResourceManager.PoolData GetPool(Minonex.ResourceManager.PoolData pool);
		/// <summary>
		/// Takes the server's components, their configuration tables and its quotas as separate
		/// arrays.
		/// </summary>
		Minonex.ResourceManager.ResourceData RegisterServer(Minonex.ResourceManager.ResourceData resourceData, ServiceComponentKey[] serviceComponents, Minonex.Lib.WVH.EDictionary[] configs, Minonex.ResourceManager.QuotaData[] quotas);
		SitePlanInfoList GetSiteTemplateInfoList(SearchObject search);
		/// <summary>
		/// Starts the site creation together with its administrator and returns a string at once,
		/// before the work has finished.
		/// </summary>
		string AsyncAddSite(SiteInfo siteInfo, UserData adminInfo);
		SystemServerData GetSystemServer(SystemServerKey server);
		void SetSystemServerData(SystemServerData server);
		void RebootSystemServer(SystemServerKey server);
		void SuspendSystemServer(SystemServerKey server);
		void ResumeSystemServer(SystemServerKey server);
		/// <summary>
		/// available narrows the scopes to those the engine reports as available.
		/// </summary>
		ScopeInfoList GetScopeInfoList(SearchObject search, bool available);
		ScopeInfo[] GetScopeInfoArray(ScopeKey sKey);
		void UpdateScope(ScopeInfo sd);
		/// <summary>
		/// addIPs and completeRange control how the scope's addresses are added along with it.
		/// </summary>
		string AsyncAddScope(ScopeInfo sd, bool addIPs, bool completeRange);
		string AsyncDeleteScope(ScopeKey sKey);
		void DeleteIPs(string[] ip);
		void ReserveIPAddresses(string[] ips, string description);
		void UnReserveIPAddresses(string[] ips, string description);
		/// <summary>
		/// Configuration of an organisation unit, addressed by name and category;
		/// GetConfigDataFromKey addresses it by OUKey instead.
		/// </summary>
		void SetOUConfig(string name, string category, Minonex.Lib.WVH.EDictionary data);
		Minonex.Lib.WVH.EDictionary GetOUConfig(string name, string category);
		void SetAdminUserData(UserData data, string oldpassword);
		UserInfo GetAdminUserInfo(UserKey adminKey);
		Minonex.Lib.WVH.EDictionary GetResellerUsageSummary(OUKey oukey);
		ResellerInfo GetResellerInfo(OUKey resellerKey);
		void DeleteSkin(string id);
		/// <summary>
		/// action names the change to make; the engine answers with an int.
		/// </summary>
		int EditSkin(SkinsData data, string action);
		UserPlanInfoList GetUserTemplateInfoList(SearchObject search);
		UserPlanInfo GetUserTemplateInfo(PlanDefKey templateKey);
		SitePlanInfo GetSiteTemplateInfo(PlanDefKey templateKey);
		ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey);
		void SetResellerInfo(OUKey resellerKey, ResellerData data, CreateResellerServiceInfo[] newServices, ResellerServiceKey[] removeServices);
		void SetResellerData(OUKey resellerKey, ResellerData data);
		void EditDatabaseTool(DatabaseToolsData data, string action);
		void DeleteUserTemplate(PlanDefKey templateKey);
		void DeleteUser(UserKey userKey, bool forced);
		OUData GetOUData(OUKey key);
		/// <summary>
		/// The Download and Read branding calls come in pairs: a configuration table and the file
		/// bytes for a branding type.
		/// </summary>
		Minonex.Lib.WVH.EDictionary DownloadBrandingConfig(string filetype);
		byte[] DownloadBrandingBlob(string filetype);
		void DeleteAdminUser(UserKey adminKey);
		void UndelegateResource(Minonex.ResourceManager.ResourceData rd);
		Minonex.ResourceManager.ResourceDetails GetResource(Minonex.ResourceManager.ResourceData resource, bool getQuotas);
		void SuspendUser(UserKey userKey);
		void SuspendReseller(OUKey resellerKey);
		void ResumeUser(UserKey userKey);
		void ResumeReseller(OUKey resellerKey);
		void SetUserTemplateInfo(UserPlanInfo info);
		void SetSiteTemplateInfo(SitePlanInfo info);
		void SetResellerTemplateInfo(ResellerPlanInfo info);
		void ResellerDeleteServices(OUKey resellerKey, ResellerServiceKey[] deleteServices);
		void ResellerAddServices(OUKey resellerKey, CreateResellerServiceInfo[] newServices);
		void UnregisterServer(Minonex.ResourceManager.ResourceData resource);
		Minonex.ResourceManager.ResourceDetailsList ListResourcesInPool(SearchObject search, Minonex.ResourceManager.PoolData pool, bool returnServices, bool returnServiceComponents, bool returnQuotas);
		Minonex.ResourceManager.ResourceData DelegateResource(Minonex.ResourceManager.ResourceData resource, OUKey ou);
		Minonex.ResourceManager.ResourceDetailsList ListResources(SearchObject search, bool returnServices, bool returnServiceComponents, bool returnQuotas);
		Minonex.ResourceManager.ResourceDetailsList ListOUResources(SearchObject search, OUKey ou, bool returnServices, bool returnServiceComponents, bool returnQuotas);
		void ChangeUserPassword(UserKey userKey, string oldPassword, string newPassword);
		void ChangePasswordHintData(UserData data);
		ResellerServiceInfo[] GetPoolCapacity(Minonex.ResourceManager.PoolData pool);
		UserInfoList GetAdminUserList(SearchObject search, bool fullDetails);
		void AddAdminUser(UserInfo info);
		void DeleteSiteTemplate(PlanDefKey templateKey);
		void DeleteResellerTemplate(PlanDefKey templateKey);
		/// <summary>
		/// Takes the string an Async call returned and answers whether that work has finished.
		/// </summary>
		bool CheckCompletion(string correlationId);
		SystemServerList GetSystemServerList(SearchObject search);
		CapacityDetails GetCapacity(Minonex.ResourceManager.CapacityData capacity, bool getQuotas);
		Minonex.ResourceManager.ResourceData UpdateResource(Minonex.ResourceManager.ResourceData resource, Minonex.ResourceManager.QuotaData[] quotas);
		/// <summary>
		/// The change of a statistic of the unit between from and to, as a long.
		/// </summary>
		long GetOUStatisticDiff(OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to);
		SiteDataList GetGlobalSiteDataList(SearchObject search);
		DataTable GetSkinsList(SearchObject search);
		DataTable GetSkinsListConfig(SearchObject search);
		bool ValidateSkinName(SkinsData skin);
		int GetUsersParentsDefaultSkin();
		EmailTemplateList GetEmailTemplates(SearchObject search);
		void SetEmailTemplateData(int templateID, string fromAddress, string subject, string data);
		ExportList GetExportList(SearchObject search);
		/// <summary>
		/// BrandingForm passes the file name with BrandingHelper.RightLogoMark in front for a logo
		/// placed right, enable as 1, and a filetype such as "UserCss".
		/// </summary>
		void UploadBrandingBlob(string filename, int enable, string filetype, byte[] contents);
		/// <summary>
		/// BrandingForm's set default command calls this with the same filetype used to upload.
		/// </summary>
		void DeleteBrandingBlob(string filetype);
		Minonex.Lib.WVH.EDictionary ReadBrandingConfig(string filetype);
		byte[] ReadBrandingBlob(string filetype);
		void StopServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey);
		void StartServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey);
		ServiceComponentInstanceData[] GetServiceComponentInstanceList(Minonex.ResourceManager.ResourceData resource);
		/// <summary>
		/// Each call from here to AsyncDeleteReseller that returns a string is meant to be followed
		/// with CheckCompletion.
		/// </summary>
		string AsyncCollectUsage();
		string AsyncUserRemoveServices(UserKey user, VirtualServiceUserKey[] services);
		string AsyncUserAddServices(UserKey user, VirtualServiceUserInfo[] services);
		string AsyncSiteUpdateServices(OUKey site, VirtualServiceInfo[] services);
		string AsyncSetLicenseInformation(string licenseFile);
		string AsyncImportUsersFromBackup(ExportImportOptionsUser[] exportimportoptions);
		string AsyncExportUsers(ExportImportOptionsUser[] exportimportoptions);
		string AsyncImportSites(ExportImportOptionsSite[] exportimportoptions);
		string AsyncExportSites(ExportImportOptionsSite[] exportimportoptions);
		/// <summary>
		/// ReportType has OrganizationCSVReport as its only member; GetCSVReport below returns the
		/// text directly instead of starting the work.
		/// </summary>
		string AsyncGetCSVReport(ReportType type);
		string GetCSVReport(ReportType type);
		string AsyncDeleteReseller(OUKey reseller, bool forced);
		string AsyncAddUser(UserInfo info);
		string GetEncodingTypeForSendmail();
		/// <summary>
		/// SearchDataList starts with an empty SearchResults array, so a result with no hits has an
		/// empty array, not null.
		/// </summary>
		SearchDataList GetSearchDataList(SearchObject search);
		ScopeSummary GetScopeSummary();
		/// <summary>
		/// Revoke and Delegate take the pool, the quota group and the quota values; delegating also
		/// names the unit that receives the capacity.
		/// </summary>
		void RevokeCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.RoleData role, Minonex.ResourceManager.QuotaGroupData quotaGroup, Minonex.ResourceManager.QuotaData[] quotas);
		void DelegateCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.QuotaGroupData quotaGroup, OUKey ou, Minonex.ResourceManager.QuotaData[] quotas);
		Minonex.ResourceManager.ResourceDataList ListDelegatableResources(SearchObject so, Minonex.ResourceManager.QuotaGroupData qg, Minonex.ResourceManager.PoolData pool);
		Minonex.ResourceManager.QuotaTypeData[] ListQuotaTypes(SearchObject search);
		ResellerPlanInfoList GetResellerTemplateInfoList(SearchObject search);
		OUKey AddReseller(CreateResellerInfo resellerInfo, UserData userInfo);
		PlanDefKey AddUserTemplate(UserPlanInfo info);
		PlanDefKey AddSiteTemplate(SitePlanInfo info);
		PlanDefKey AddResellerTemplate(ResellerPlanInfo info);
		ActionLogList GetActionLogList(SearchObject search);
		void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices);
		IPAddressDataCollection GetIPAddressDataCollection(SearchObject search, ScopeKey sKey);
		/// <summary>
		/// Bandwidth of the unit between fromDate and toDate, summed as the aggregation type says.
		/// </summary>
		Minonex.Lib.WVH.EDictionary GetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate);
	}

	/// <summary>
	/// The session's connection to the provisioning engine (the connection class the panel loads,
	/// Minonex.PEConnection.ProvEngineConn, implements it).
	/// </summary>
	public interface IProvEngineConn : IProvEngine, IPanelLogin
	{
	}

	/// <summary>The licence the engine reports: grace period and the add-ons it allows (name -> bool).</summary>
	[Serializable]
	public class License
	{
		/// <summary>
		/// Whether the installation is running in its grace period; GracePeriod gives its length in
		/// days.
		/// </summary>
		public bool IsGracePeriod;
		/// <summary>
		/// Starts as an empty table, so a new License has no add-ons rather than a null table.
		/// </summary>
		public Minonex.Lib.WVH.EDictionary Addons = new Minonex.Lib.WVH.EDictionary();
		/// <summary>The engine's answer text to SetLicenseInformation (the licence server's answer to a call home).</summary>
		public string ResponseMessage;
		/// <summary>What a call home to the licence server sends: the number of sites, the master key, "Register" for a new key.</summary>
		public string ActualDomainCount;
		public string MasterLicenseKey;
		/// <summary>
		/// Holds the method name a call home sends.
		/// </summary>
		public string CallhomeMethod;
		/// <summary>The installation the licence is for, and its dates: the grace period (days) runs from ActivationDate.</summary>
		public string ProductVersion;
		/// <summary>
		/// HostName, IPAddress and MACAddress identify the machine the licence is bound to.
		/// </summary>
		public string HostName;
		public string IPAddress;
		public string MACAddress;
		/// <summary>
		/// Kept as a string, like ExpiryDate, so a reader parses it before counting the grace
		/// period days from it.
		/// </summary>
		public string ActivationDate;
		/// <summary>
		/// A whole number of days, counted from ActivationDate.
		/// </summary>
		public int GracePeriod;
		public string ExpiryDate;
	}
}
