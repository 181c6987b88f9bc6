/*
 * Stands in for the provisioning engine connection behind the panel code under test, answering
 * every interface member from static fields that a test prepares. A test calls Use first, which
 * registers this type with the connection manager and empties the shared state, then fills
 * Answers, Tools or ComponentConfig before driving a form. Most members go through Record, which
 * logs the key, method name and arguments in Calls and returns the Answers entry for that name; a
 * few read Answers or the config fields directly, unlogged. Tests sharing this static state sit in
 * one xUnit collection, so they do not run in parallel.
 */
using System;
using System.Collections;
using System.Data;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Tests.HostingUI2
{
    // The provisioning engine as the tests see it: records the back-end calls the front ends make and
    // answers from a table the test fills. Its licence answer always refuses (no add-ons, grace period).
    public class TestEngine : IProvEngineConn
    {
        /// <summary>
        /// Holds one entry per recorded call, each an object[] of { key, method name, argument
        /// array }, so Calls[i][1] is the name a test checks. It grows until Use clears it. Calls
        /// that read Answers directly and the login members never appear here.
        /// </summary>
        public static ArrayList Calls = new ArrayList();
        /// <summary>
        /// Canned results keyed by method name; for the InvokeSvcMethod* members the key is the
        /// service method passed in, not the interface member. A missing key reads as null, which
        /// reference-typed members pass back as null, while members that unbox to bool, int or long
        /// throw NullReferenceException on it.
        /// </summary>
        public static Hashtable Answers = new Hashtable();
        /// <summary>
        /// Returned by GetDBToolsList. Use does not reset it, so it keeps whatever the last test
        /// assigned and stays null until one does.
        /// </summary>
        public static DataTable Tools;

        /// <summary>
        /// Ignores the tool type and search filter and returns Tools as is, without recording the
        /// call.
        /// </summary>
        public DataTable GetDBToolsList(string tooltype, SearchObject search)
        {
            return Tools;
        }

        /// <summary>
        /// Builds a fresh License on each call with only IsGracePeriod set, so a caller that alters
        /// the result cannot affect later calls; every other member keeps its default.
        /// </summary>
        public License GetLicenseInformation()
        {
            License l = new License();
            l.IsGracePeriod = true;
            return l;
        }

        /// <summary>
        /// Throws NotSupportedException, so any code path that reaches this member fails the test
        /// instead of getting null.
        /// </summary>
        public SiteDataList GetSiteDataList(SearchObject search) { throw new NotSupportedException(); }
        /// <summary>
        /// Returns Answers["GetSiteInfoList"] without going through Record, so the call leaves no
        /// trace in Calls; the search and withServices arguments are ignored.
        /// </summary>
        public SiteInfoList GetSiteInfoList(SearchObject search, bool withServices) { return (SiteInfoList)Answers["GetSiteInfoList"]; }

        /// <summary>
        /// Read by both component getters regardless of key, so every virtual service component and
        /// service component sees the same dictionary; Use replaces it with an empty one.
        /// </summary>
        public static EDictionary ComponentConfig = new EDictionary();
        /// <summary>
        /// Holds the last configuration passed to either setter. It is null after Use until a save
        /// happens, which lets a test assert that nothing was written.
        /// </summary>
        public static EDictionary Saved;

        /// <summary>
        /// Wraps ComponentConfig in a new data object on each call; the key is never read, so any
        /// VirtualServiceComponentKey works, including a default one.
        /// </summary>
        public VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vscKey)
        {
            VirtualServiceComponentData d = new VirtualServiceComponentData();
            d.config = ComponentConfig;
            return d;
        }

        /// <summary>
        /// Stores the config in Saved without recording the call. A second save overwrites the
        /// first, and the key is dropped.
        /// </summary>
        public void SetVirtualServiceComponent(VirtualServiceComponentKey vscKey, EDictionary config) { Saved = config; }

        /// <summary>
        /// Uses the same shared config as GetVirtualServiceComponent, so one dictionary set up by a
        /// test serves both site-level and component-level forms.
        /// </summary>
        public ServiceComponentData GetServiceComponentConfig(ServiceComponentKey serviceComponent)
        {
            ServiceComponentData d = new ServiceComponentData();
            d.config = ComponentConfig;
            return d;
        }

        /// <summary>
        /// Shares Saved with SetVirtualServiceComponent, so Saved alone does not tell a test which
        /// of the two setters wrote it.
        /// </summary>
        public void SetServiceComponentConfig(ServiceComponentKey serviceComponent, EDictionary config) { Saved = config; }

        /// <summary>
        /// Appends { key, method, args } to Calls and returns Answers[method]. Callers cast the
        /// result, and void members discard it. Example: Record(vsc, "GetPowerToolDataList", args)
        /// logs that triple and returns the array the test stored under that name.
        /// </summary>
        private object Record(object key, string method, object[] args)
        {
            Calls.Add(new object[] { key, method, args });
            // Hashtable yields null for a missing key instead of throwing, so an unset answer only
            // fails later, at the caller's cast.
            return Answers[method];
        }

        /// <summary>
        /// The InvokeSvcMethod* members record the target key they received and the invoked service
        /// method name, so Calls[i][0] is that key and Calls[i][1] the service method, whose name
        /// also selects the answer.
        /// </summary>
        public object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method, object[] args) { return Record(vsc, method, args); }
        /// <summary>
        /// Reads Answers under its own member name and ignores its arguments. Like GetSiteInfo
        /// through GetServiceInfo and GetResellerDataList, it is not recorded.
        /// </summary>
        public EDictionary GetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate) { return (EDictionary)Answers["GetOUBandwidthData"]; }
        public SiteInfo GetSiteInfo(OUKey site) { return (SiteInfo)Answers["GetSiteInfo"]; }
        public ResellerInfoList GetResellerInfoList(SearchObject search) { return (ResellerInfoList)Answers["GetResellerInfoList"]; }
        public ResellerServiceInfo[] GetResellerCapacity(OUKey ou, global::Minonex.ResourceManager.PoolData srcPool) { return (ResellerServiceInfo[])Answers["GetResellerCapacity"]; }
        public EDictionary GetConfigDataFromKey(OUKey key, string section, string name) { return (EDictionary)Answers["GetConfigDataFromKey"]; }
        public UserInfoList GetUserInfoList(SearchObject search, bool fullDetail) { return (UserInfoList)Answers["GetUserInfoList"]; }
        public ServiceInfo GetServiceInfo(ServiceKey service) { return (ServiceInfo)Answers["GetServiceInfo"]; }
        /// <summary>
        /// The server name is neither recorded nor used; only the component key goes into Calls.
        /// </summary>
        public object InvokeSvcMethodOnServer(string server, ServiceComponentKey scKey, string method, object[] args) { return Record(scKey, method, args); }
        public object InvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey, string method, object[] args) { return Record(vsKey, method, args); }
        public ResellerDataList GetResellerDataList(SearchObject search) { return (ResellerDataList)Answers["GetResellerDataList"]; }
        public object InvokeSvcMethodOnVirtualServiceComponentUser(VirtualServiceComponentUserKey vscuKey, string method, object[] args) { return Record(vscuKey, method, args); }
        public object InvokeSvcMethodOnServiceComponent(ServiceComponentKey scKey, string method, object[] args) { return Record(scKey, method, args); }
        public object InvokeSvcMethodOnService(ServiceKey sKey, string method, object[] args) { return Record(sKey, method, args); }

        /// <summary>
        /// Every member from here on records itself with a null key, its own name and its
        /// parameters in declaration order, so a test finds it by Calls[i][1] and reads its
        /// arguments from Calls[i][2]. Value-returning members answer from Answers under the same
        /// name.
        /// </summary>
        public UserInfo GetUserInfo(UserKey user) { return (UserInfo)Record(null, "GetUserInfo", new object[] { user }); }
        public void SetUserData(UserData user, string oldPassword) { Record(null, "SetUserData", new object[] { user, oldPassword }); }
        public global::Minonex.ResourceManager.PoolDataList ListPools(SearchObject search) { return (global::Minonex.ResourceManager.PoolDataList)Record(null, "ListPools", new object[] { search }); }
        /// <summary>
        /// Parameterless members record an empty argument array, not null.
        /// </summary>
        public ServiceInfo[] GetServiceInfoList() { return (ServiceInfo[])Record(null, "GetServiceInfoList", new object[0]); }
        public global::Minonex.ResourceManager.PoolData AddPool(global::Minonex.ResourceManager.PoolData pool) { return (global::Minonex.ResourceManager.PoolData)Record(null, "AddPool", new object[] { pool }); }
        public global::Minonex.ResourceManager.PoolData GetPool(global::Minonex.ResourceManager.PoolData pool) { return (global::Minonex.ResourceManager.PoolData)Record(null, "GetPool", new object[] { pool }); }
        public global::Minonex.ResourceManager.ResourceData RegisterServer(global::Minonex.ResourceManager.ResourceData resourceData, ServiceComponentKey[] serviceComponents, global::Minonex.Lib.WVH.EDictionary[] configs, global::Minonex.ResourceManager.QuotaData[] quotas) { return (global::Minonex.ResourceManager.ResourceData)Record(null, "RegisterServer", new object[] { resourceData, serviceComponents, configs, quotas }); }
        public SitePlanInfoList GetSiteTemplateInfoList(SearchObject search) { return (SitePlanInfoList)Record(null, "GetSiteTemplateInfoList", new object[] { search }); }
        /// <summary>
        /// Async members answer from Answers like the rest and start no work. A test that drives
        /// one supplies the returned string and, if the caller then polls, the CheckCompletion
        /// answer as well.
        /// </summary>
        public string AsyncAddSite(SiteInfo siteInfo, UserData adminInfo) { return (string)Record(null, "AsyncAddSite", new object[] { siteInfo, adminInfo }); }
        public SystemServerData GetSystemServer(SystemServerKey server) { return (SystemServerData)Record(null, "GetSystemServer", new object[] { server }); }
        public void SetSystemServerData(SystemServerData server) { Record(null, "SetSystemServerData", new object[] { server }); }
        public void RebootSystemServer(SystemServerKey server) { Record(null, "RebootSystemServer", new object[] { server }); }
        public void SuspendSystemServer(SystemServerKey server) { Record(null, "SuspendSystemServer", new object[] { server }); }
        public void ResumeSystemServer(SystemServerKey server) { Record(null, "ResumeSystemServer", new object[] { server }); }
        public ScopeInfoList GetScopeInfoList(SearchObject search, bool available) { return (ScopeInfoList)Record(null, "GetScopeInfoList", new object[] { search, available }); }
        public ScopeInfo[] GetScopeInfoArray(ScopeKey sKey) { return (ScopeInfo[])Record(null, "GetScopeInfoArray", new object[] { sKey }); }
        public void UpdateScope(ScopeInfo sd) { Record(null, "UpdateScope", new object[] { sd }); }
        public string AsyncAddScope(ScopeInfo sd, bool addIPs, bool completeRange) { return (string)Record(null, "AsyncAddScope", new object[] { sd, addIPs, completeRange }); }
        public string AsyncDeleteScope(ScopeKey sKey) { return (string)Record(null, "AsyncDeleteScope", new object[] { sKey }); }
        public void DeleteIPs(string[] ip) { Record(null, "DeleteIPs", new object[] { ip }); }
        public void ReserveIPAddresses(string[] ips, string description) { Record(null, "ReserveIPAddresses", new object[] { ips, description }); }
        public void UnReserveIPAddresses(string[] ips, string description) { Record(null, "UnReserveIPAddresses", new object[] { ips, description }); }
        public void SetOUConfig(string name, string category, global::Minonex.Lib.WVH.EDictionary data) { Record(null, "SetOUConfig", new object[] { name, category, data }); }
        public global::Minonex.Lib.WVH.EDictionary GetOUConfig(string name, string category) { return (global::Minonex.Lib.WVH.EDictionary)Record(null, "GetOUConfig", new object[] { name, category }); }
        public void SetAdminUserData(UserData data, string oldpassword) { Record(null, "SetAdminUserData", new object[] { data, oldpassword }); }
        public UserInfo GetAdminUserInfo(UserKey adminKey) { return (UserInfo)Record(null, "GetAdminUserInfo", new object[] { adminKey }); }
        public global::Minonex.Lib.WVH.EDictionary GetResellerUsageSummary(OUKey oukey) { return (global::Minonex.Lib.WVH.EDictionary)Record(null, "GetResellerUsageSummary", new object[] { oukey }); }
        public ResellerInfo GetResellerInfo(OUKey resellerKey) { return (ResellerInfo)Record(null, "GetResellerInfo", new object[] { resellerKey }); }
        public void DeleteSkin(string id) { Record(null, "DeleteSkin", new object[] { id }); }
        /// <summary>
        /// EditSkin, ValidateSkinName, GetUsersParentsDefaultSkin, CheckCompletion and
        /// GetOUStatisticDiff unbox their answer. A test that reaches them must store a boxed int,
        /// bool or long under the name, or the cast throws.
        /// </summary>
        public int EditSkin(SkinsData data, string action) { return (int)Record(null, "EditSkin", new object[] { data, action }); }
        public UserPlanInfoList GetUserTemplateInfoList(SearchObject search) { return (UserPlanInfoList)Record(null, "GetUserTemplateInfoList", new object[] { search }); }
        public UserPlanInfo GetUserTemplateInfo(PlanDefKey templateKey) { return (UserPlanInfo)Record(null, "GetUserTemplateInfo", new object[] { templateKey }); }
        public SitePlanInfo GetSiteTemplateInfo(PlanDefKey templateKey) { return (SitePlanInfo)Record(null, "GetSiteTemplateInfo", new object[] { templateKey }); }
        public ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey) { return (ResellerPlanInfo)Record(null, "GetResellerTemplateInfo", new object[] { templateKey }); }
        public void SetResellerInfo(OUKey resellerKey, ResellerData data, CreateResellerServiceInfo[] newServices, ResellerServiceKey[] removeServices) { Record(null, "SetResellerInfo", new object[] { resellerKey, data, newServices, removeServices }); }
        public void SetResellerData(OUKey resellerKey, ResellerData data) { Record(null, "SetResellerData", new object[] { resellerKey, data }); }
        public void EditDatabaseTool(DatabaseToolsData data, string action) { Record(null, "EditDatabaseTool", new object[] { data, action }); }
        public void DeleteUserTemplate(PlanDefKey templateKey) { Record(null, "DeleteUserTemplate", new object[] { templateKey }); }
        public void DeleteUser(UserKey userKey, bool forced) { Record(null, "DeleteUser", new object[] { userKey, forced }); }
        public OUData GetOUData(OUKey key) { return (OUData)Record(null, "GetOUData", new object[] { key }); }
        public global::Minonex.Lib.WVH.EDictionary DownloadBrandingConfig(string filetype) { return (global::Minonex.Lib.WVH.EDictionary)Record(null, "DownloadBrandingConfig", new object[] { filetype }); }
        public byte[] DownloadBrandingBlob(string filetype) { return (byte[])Record(null, "DownloadBrandingBlob", new object[] { filetype }); }
        public void DeleteAdminUser(UserKey adminKey) { Record(null, "DeleteAdminUser", new object[] { adminKey }); }
        public void UndelegateResource(global::Minonex.ResourceManager.ResourceData rd) { Record(null, "UndelegateResource", new object[] { rd }); }
        public global::Minonex.ResourceManager.ResourceDetails GetResource(global::Minonex.ResourceManager.ResourceData resource, bool getQuotas) { return (global::Minonex.ResourceManager.ResourceDetails)Record(null, "GetResource", new object[] { resource, getQuotas }); }
        public void SuspendUser(UserKey userKey) { Record(null, "SuspendUser", new object[] { userKey }); }
        public void SuspendReseller(OUKey resellerKey) { Record(null, "SuspendReseller", new object[] { resellerKey }); }
        public void ResumeUser(UserKey userKey) { Record(null, "ResumeUser", new object[] { userKey }); }
        public void ResumeReseller(OUKey resellerKey) { Record(null, "ResumeReseller", new object[] { resellerKey }); }
        public void SetUserTemplateInfo(UserPlanInfo info) { Record(null, "SetUserTemplateInfo", new object[] { info }); }
        public void SetSiteTemplateInfo(SitePlanInfo info) { Record(null, "SetSiteTemplateInfo", new object[] { info }); }
        public void SetResellerTemplateInfo(ResellerPlanInfo info) { Record(null, "SetResellerTemplateInfo", new object[] { info }); }
        public void ResellerDeleteServices(OUKey resellerKey, ResellerServiceKey[] deleteServices) { Record(null, "ResellerDeleteServices", new object[] { resellerKey, deleteServices }); }
        public void ResellerAddServices(OUKey resellerKey, CreateResellerServiceInfo[] newServices) { Record(null, "ResellerAddServices", new object[] { resellerKey, newServices }); }
        public void UnregisterServer(global::Minonex.ResourceManager.ResourceData resource) { Record(null, "UnregisterServer", new object[] { resource }); }
        public global::Minonex.ResourceManager.ResourceDetailsList ListResourcesInPool(SearchObject search, global::Minonex.ResourceManager.PoolData pool, bool returnServices, bool returnServiceComponents, bool returnQuotas) { return (global::Minonex.ResourceManager.ResourceDetailsList)Record(null, "ListResourcesInPool", new object[] { search, pool, returnServices, returnServiceComponents, returnQuotas }); }
        public global::Minonex.ResourceManager.ResourceData DelegateResource(global::Minonex.ResourceManager.ResourceData resource, OUKey ou) { return (global::Minonex.ResourceManager.ResourceData)Record(null, "DelegateResource", new object[] { resource, ou }); }
        public global::Minonex.ResourceManager.ResourceDetailsList ListResources(SearchObject search, bool returnServices, bool returnServiceComponents, bool returnQuotas) { return (global::Minonex.ResourceManager.ResourceDetailsList)Record(null, "ListResources", new object[] { search, returnServices, returnServiceComponents, returnQuotas }); }
        public global::Minonex.ResourceManager.ResourceDetailsList ListOUResources(SearchObject search, OUKey ou, bool returnServices, bool returnServiceComponents, bool returnQuotas) { return (global::Minonex.ResourceManager.ResourceDetailsList)Record(null, "ListOUResources", new object[] { search, ou, returnServices, returnServiceComponents, returnQuotas }); }
        public void ChangeUserPassword(UserKey userKey, string oldPassword, string newPassword) { Record(null, "ChangeUserPassword", new object[] { userKey, oldPassword, newPassword }); }
        public void ChangePasswordHintData(UserData data) { Record(null, "ChangePasswordHintData", new object[] { data }); }
        public ResellerServiceInfo[] GetPoolCapacity(global::Minonex.ResourceManager.PoolData pool) { return (ResellerServiceInfo[])Record(null, "GetPoolCapacity", new object[] { pool }); }
        public UserInfoList GetAdminUserList(SearchObject search, bool fullDetails) { return (UserInfoList)Record(null, "GetAdminUserList", new object[] { search, fullDetails }); }
        public void AddAdminUser(UserInfo info) { Record(null, "AddAdminUser", new object[] { info }); }
        public void DeleteSiteTemplate(PlanDefKey templateKey) { Record(null, "DeleteSiteTemplate", new object[] { templateKey }); }
        public void DeleteResellerTemplate(PlanDefKey templateKey) { Record(null, "DeleteResellerTemplate", new object[] { templateKey }); }
        public bool CheckCompletion(string correlationId) { return (bool)Record(null, "CheckCompletion", new object[] { correlationId }); }
        public SystemServerList GetSystemServerList(SearchObject search) { return (SystemServerList)Record(null, "GetSystemServerList", new object[] { search }); }
        public CapacityDetails GetCapacity(global::Minonex.ResourceManager.CapacityData capacity, bool getQuotas) { return (CapacityDetails)Record(null, "GetCapacity", new object[] { capacity, getQuotas }); }
        public global::Minonex.ResourceManager.ResourceData UpdateResource(global::Minonex.ResourceManager.ResourceData resource, global::Minonex.ResourceManager.QuotaData[] quotas) { return (global::Minonex.ResourceManager.ResourceData)Record(null, "UpdateResource", new object[] { resource, quotas }); }
        /// <summary>
        /// Unboxing requires the exact type. An answer stored as int 5 throws InvalidCastException
        /// here; it must be stored as 5L.
        /// </summary>
        public long GetOUStatisticDiff(OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to) { return (long)Record(null, "GetOUStatisticDiff", new object[] { ou, stat, from, to }); }
        public SiteDataList GetGlobalSiteDataList(SearchObject search) { return (SiteDataList)Record(null, "GetGlobalSiteDataList", new object[] { search }); }
        public DataTable GetSkinsList(SearchObject search) { return (DataTable)Record(null, "GetSkinsList", new object[] { search }); }
        public DataTable GetSkinsListConfig(SearchObject search) { return (DataTable)Record(null, "GetSkinsListConfig", new object[] { search }); }
        public bool ValidateSkinName(SkinsData skin) { return (bool)Record(null, "ValidateSkinName", new object[] { skin }); }
        public int GetUsersParentsDefaultSkin() { return (int)Record(null, "GetUsersParentsDefaultSkin", new object[0]); }
        public EmailTemplateList GetEmailTemplates(SearchObject search) { return (EmailTemplateList)Record(null, "GetEmailTemplates", new object[] { search }); }
        public void SetEmailTemplateData(int templateID, string fromAddress, string subject, string data) { Record(null, "SetEmailTemplateData", new object[] { templateID, fromAddress, subject, data }); }
        public ExportList GetExportList(SearchObject search) { return (ExportList)Record(null, "GetExportList", new object[] { search }); }
        public void UploadBrandingBlob(string filename, int enable, string filetype, byte[] contents) { Record(null, "UploadBrandingBlob", new object[] { filename, enable, filetype, contents }); }
        public void DeleteBrandingBlob(string filetype) { Record(null, "DeleteBrandingBlob", new object[] { filetype }); }
        public global::Minonex.Lib.WVH.EDictionary ReadBrandingConfig(string filetype) { return (global::Minonex.Lib.WVH.EDictionary)Record(null, "ReadBrandingConfig", new object[] { filetype }); }
        public byte[] ReadBrandingBlob(string filetype) { return (byte[])Record(null, "ReadBrandingBlob", new object[] { filetype }); }
        public void StopServiceComponentInstance(global::Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey) { Record(null, "StopServiceComponentInstance", new object[] { resource, scKey }); }
        public void StartServiceComponentInstance(global::Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey) { Record(null, "StartServiceComponentInstance", new object[] { resource, scKey }); }
        public ServiceComponentInstanceData[] GetServiceComponentInstanceList(global::Minonex.ResourceManager.ResourceData resource) { return (ServiceComponentInstanceData[])Record(null, "GetServiceComponentInstanceList", new object[] { resource }); }
        public string AsyncCollectUsage() { return (string)Record(null, "AsyncCollectUsage", new object[0]); }
        public string AsyncUserRemoveServices(UserKey user, VirtualServiceUserKey[] services) { return (string)Record(null, "AsyncUserRemoveServices", new object[] { user, services }); }
        public string AsyncUserAddServices(UserKey user, VirtualServiceUserInfo[] services) { return (string)Record(null, "AsyncUserAddServices", new object[] { user, services }); }
        public string AsyncSiteUpdateServices(OUKey site, VirtualServiceInfo[] services) { return (string)Record(null, "AsyncSiteUpdateServices", new object[] { site, services }); }
        public string AsyncSetLicenseInformation(string licenseFile) { return (string)Record(null, "AsyncSetLicenseInformation", new object[] { licenseFile }); }
        public string AsyncImportUsersFromBackup(ExportImportOptionsUser[] exportimportoptions) { return (string)Record(null, "AsyncImportUsersFromBackup", new object[] { exportimportoptions }); }
        public string AsyncExportUsers(ExportImportOptionsUser[] exportimportoptions) { return (string)Record(null, "AsyncExportUsers", new object[] { exportimportoptions }); }
        public string AsyncImportSites(ExportImportOptionsSite[] exportimportoptions) { return (string)Record(null, "AsyncImportSites", new object[] { exportimportoptions }); }
        public string AsyncExportSites(ExportImportOptionsSite[] exportimportoptions) { return (string)Record(null, "AsyncExportSites", new object[] { exportimportoptions }); }
        public string AsyncGetCSVReport(ReportType type) { return (string)Record(null, "AsyncGetCSVReport", new object[] { type }); }
        public string GetCSVReport(ReportType type) { return (string)Record(null, "GetCSVReport", new object[] { type }); }
        public string AsyncDeleteReseller(OUKey reseller, bool forced) { return (string)Record(null, "AsyncDeleteReseller", new object[] { reseller, forced }); }
        public string AsyncAddUser(UserInfo info) { return (string)Record(null, "AsyncAddUser", new object[] { info }); }
        public string GetEncodingTypeForSendmail() { return (string)Record(null, "GetEncodingTypeForSendmail", new object[0]); }
        public SearchDataList GetSearchDataList(SearchObject search) { return (SearchDataList)Record(null, "GetSearchDataList", new object[] { search }); }
        public ScopeSummary GetScopeSummary() { return (ScopeSummary)Record(null, "GetScopeSummary", new object[0]); }
        public void RevokeCapacity(global::Minonex.ResourceManager.PoolData srcPool, global::Minonex.ResourceManager.RoleData role, global::Minonex.ResourceManager.QuotaGroupData quotaGroup, global::Minonex.ResourceManager.QuotaData[] quotas) { Record(null, "RevokeCapacity", new object[] { srcPool, role, quotaGroup, quotas }); }
        public void DelegateCapacity(global::Minonex.ResourceManager.PoolData srcPool, global::Minonex.ResourceManager.QuotaGroupData quotaGroup, OUKey ou, global::Minonex.ResourceManager.QuotaData[] quotas) { Record(null, "DelegateCapacity", new object[] { srcPool, quotaGroup, ou, quotas }); }
        public global::Minonex.ResourceManager.ResourceDataList ListDelegatableResources(SearchObject so, global::Minonex.ResourceManager.QuotaGroupData qg, global::Minonex.ResourceManager.PoolData pool) { return (global::Minonex.ResourceManager.ResourceDataList)Record(null, "ListDelegatableResources", new object[] { so, qg, pool }); }
        public global::Minonex.ResourceManager.QuotaTypeData[] ListQuotaTypes(SearchObject search) { return (global::Minonex.ResourceManager.QuotaTypeData[])Record(null, "ListQuotaTypes", new object[] { search }); }
        public ResellerPlanInfoList GetResellerTemplateInfoList(SearchObject search) { return (ResellerPlanInfoList)Record(null, "GetResellerTemplateInfoList", new object[] { search }); }
        public OUKey AddReseller(CreateResellerInfo resellerInfo, UserData userInfo) { return (OUKey)Record(null, "AddReseller", new object[] { resellerInfo, userInfo }); }
        public PlanDefKey AddUserTemplate(UserPlanInfo info) { return (PlanDefKey)Record(null, "AddUserTemplate", new object[] { info }); }
        public PlanDefKey AddSiteTemplate(SitePlanInfo info) { return (PlanDefKey)Record(null, "AddSiteTemplate", new object[] { info }); }
        public PlanDefKey AddResellerTemplate(ResellerPlanInfo info) { return (PlanDefKey)Record(null, "AddResellerTemplate", new object[] { info }); }
        public ActionLogList GetActionLogList(SearchObject search) { return (ActionLogList)Record(null, "GetActionLogList", new object[] { search }); }
        public void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices) { Record(null, "UserUpdateServices", new object[] { user, existingServices }); }
        public IPAddressDataCollection GetIPAddressDataCollection(SearchObject search, ScopeKey sKey) { return (IPAddressDataCollection)Record(null, "GetIPAddressDataCollection", new object[] { search, sKey }); }
        /// <summary>
        /// Returns whatever the test stored under "Login", or null if it stored nothing; the value
        /// is read directly and not recorded.
        /// </summary>
        public LoginInfo Login { get { return (LoginInfo)Answers["Login"]; } }
        /// <summary>
        /// Supplies no credentials. The login setters and Logout below do nothing and leave no
        /// entry in Calls.
        /// </summary>
        public AuthInfoHeader Credentials { get { return null; } }
        public void SetLoginInfo(string username, string password, string childName, bool verify) { }
        public void SetLoginPass(string password) { }
        public void Logout() { }

        /// <summary>
        /// Call at the start of each test, before filling Answers or ComponentConfig, since it
        /// empties both. It does not touch Tools, so a test relying on Tools assigns it after
        /// calling this.
        /// </summary>
        public static void Use()
        {
            // Registers only the type, not an instance, so whichever TestEngine object ends up
            // serving calls reads the static fields reset below.
            global::Minonex.CP.ConnectionManager.ProvEngineType = typeof(TestEngine);
            Calls.Clear();
            Answers.Clear();
            // Replaced rather than cleared, so a dictionary that a previous test kept a reference
            // to keeps its contents.
            ComponentConfig = new EDictionary();
            Saved = null;
        }
    }
}
