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
        public static ArrayList Calls = new ArrayList();
        public static Hashtable Answers = new Hashtable();
        public static DataTable Tools;

        public DataTable GetDBToolsList(string tooltype, SearchObject search)
        {
            return Tools;
        }

        public License GetLicenseInformation()
        {
            License l = new License();
            l.IsGracePeriod = true;
            return l;
        }

        public SiteDataList GetSiteDataList(SearchObject search) { throw new NotSupportedException(); }
        public SiteInfoList GetSiteInfoList(SearchObject search, bool withServices) { return (SiteInfoList)Answers["GetSiteInfoList"]; }

        public static EDictionary ComponentConfig = new EDictionary();
        public static EDictionary Saved;

        public VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vscKey)
        {
            VirtualServiceComponentData d = new VirtualServiceComponentData();
            d.config = ComponentConfig;
            return d;
        }

        public void SetVirtualServiceComponent(VirtualServiceComponentKey vscKey, EDictionary config) { Saved = config; }

        public ServiceComponentData GetServiceComponentConfig(ServiceComponentKey serviceComponent)
        {
            ServiceComponentData d = new ServiceComponentData();
            d.config = ComponentConfig;
            return d;
        }

        public void SetServiceComponentConfig(ServiceComponentKey serviceComponent, EDictionary config) { Saved = config; }

        private object Record(object key, string method, object[] args)
        {
            Calls.Add(new object[] { key, method, args });
            return Answers[method];
        }

        public object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method, object[] args) { return Record(vsc, method, args); }
        public EDictionary GetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate) { return (EDictionary)Answers["GetOUBandwidthData"]; }
        public SiteInfo GetSiteInfo(OUKey site) { return (SiteInfo)Answers["GetSiteInfo"]; }
        public ResellerInfoList GetResellerInfoList(SearchObject search) { return (ResellerInfoList)Answers["GetResellerInfoList"]; }
        public ResellerServiceInfo[] GetResellerCapacity(OUKey ou, global::Minonex.ResourceManager.PoolData srcPool) { return (ResellerServiceInfo[])Answers["GetResellerCapacity"]; }
        public EDictionary GetConfigDataFromKey(OUKey key, string section, string name) { return (EDictionary)Answers["GetConfigDataFromKey"]; }
        public UserInfoList GetUserInfoList(SearchObject search, bool fullDetail) { return (UserInfoList)Answers["GetUserInfoList"]; }
        public ServiceInfo GetServiceInfo(ServiceKey service) { return (ServiceInfo)Answers["GetServiceInfo"]; }
        public object InvokeSvcMethodOnServer(string server, ServiceComponentKey scKey, string method, object[] args) { return Record(scKey, method, args); }
        public object InvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey, string method, object[] args) { return Record(vsKey, method, args); }
        public ResellerDataList GetResellerDataList(SearchObject search) { return (ResellerDataList)Answers["GetResellerDataList"]; }
        public object InvokeSvcMethodOnVirtualServiceComponentUser(VirtualServiceComponentUserKey vscuKey, string method, object[] args) { return Record(vscuKey, method, args); }
        public object InvokeSvcMethodOnServiceComponent(ServiceComponentKey scKey, string method, object[] args) { return Record(scKey, method, args); }
        public object InvokeSvcMethodOnService(ServiceKey sKey, string method, object[] args) { return Record(sKey, method, args); }

        public UserInfo GetUserInfo(UserKey user) { return (UserInfo)Record(null, "GetUserInfo", new object[] { user }); }
        public void SetUserData(UserData user, string oldPassword) { Record(null, "SetUserData", new object[] { user, oldPassword }); }
        public global::Minonex.ResourceManager.PoolDataList ListPools(SearchObject search) { return (global::Minonex.ResourceManager.PoolDataList)Record(null, "ListPools", new object[] { search }); }
        public ServiceInfo[] GetServiceInfoList() { return (ServiceInfo[])Record(null, "GetServiceInfoList", new object[0]); }
        public global::Minonex.ResourceManager.PoolData AddPool(global::Minonex.ResourceManager.PoolData pool) { return (global::Minonex.ResourceManager.PoolData)Record(null, "AddPool", new object[] { pool }); }
        public global::Minonex.ResourceManager.PoolData GetPool(global::Minonex.ResourceManager.PoolData pool) { return (global::Minonex.ResourceManager.PoolData)Record(null, "GetPool", new object[] { pool }); }
        public global::Minonex.ResourceManager.ResourceData RegisterServer(global::Minonex.ResourceManager.ResourceData resourceData, ServiceComponentKey[] serviceComponents, global::Minonex.Lib.WVH.EDictionary[] configs, global::Minonex.ResourceManager.QuotaData[] quotas) { return (global::Minonex.ResourceManager.ResourceData)Record(null, "RegisterServer", new object[] { resourceData, serviceComponents, configs, quotas }); }
        public SitePlanInfoList GetSiteTemplateInfoList(SearchObject search) { return (SitePlanInfoList)Record(null, "GetSiteTemplateInfoList", new object[] { search }); }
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
        public LoginInfo Login { get { return null; } }
        public AuthInfoHeader Credentials { get { return null; } }
        public void SetLoginInfo(string username, string password, string childName, bool verify) { }
        public void Logout() { }

        public static void Use()
        {
            global::Minonex.CP.ConnectionManager.ProvEngineType = typeof(TestEngine);
            Calls.Clear();
            Answers.Clear();
            ComponentConfig = new EDictionary();
            Saved = null;
        }
    }
}
