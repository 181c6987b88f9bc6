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
