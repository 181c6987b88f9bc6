/*
 * Runs the WebHosting back end's site service, user and reseller-level service in appliance mode
 * on a temporary data folder. The engine's statistics, IP allocation and configuration calls are
 * replaced by delegates set through reflection. Each test instance saves four appliance key
 * values, writes its own, and puts the saved ones back in Dispose. Engine supplies one site
 * component and no user parts, Site builds a site from name/value pairs, and Service builds the
 * reseller-level service with a fixed statistic answer. The bandwidth and disk checks take their
 * site, reseller and capacity data from TestEngine's answer table.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using Minonex.Lib.WVH;
using Minonex.Services.WebHosting.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;
using Program = Tests.Minonex.Program;
using TestEngine = Tests.HostingUI2.TestEngine;

namespace Tests.Backends
{
    // Appliance mode: the plug-ins call the WebHosting server object in process, on a temporary data path (the
    // appliance key's values, put back afterwards). Windows ACLs are not here, so the server's provisioning stops at
    // its permissions step.
    public class WebHostingBackendTests : IDisposable
    {
        const string Key = @"SOFTWARE\Minonex\WEBppliance";
        /// <summary>
        /// These are the four appliance values the tests overwrite; the constructor saves them and
        /// Dispose restores them.
        /// </summary>
        static readonly string[] Names = { "SiteDataPath", "ServerMask", "NamebasedIP", "ServerIP" };
        readonly string root = Path.Combine(Path.GetTempPath(), "be3-wh-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The values are saved as name, value pairs in one array, the form Program.Key takes in
        /// Dispose; a missing value is saved as "".
        /// </summary>
        readonly object[] old = new object[Names.Length * 2];
        string Home { get { return root + @"\Domains\site.test\ROOT"; } }

        public WebHostingBackendTests()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Key))
                for (int i = 0; i < Names.Length; i++) { old[2 * i] = Names[i]; old[2 * i + 1] = key.GetValue(Names[i]) ?? ""; }
            Program.Key(Key, "SiteDataPath", root, "ServerMask", "255.255.255.0", "NamebasedIP", "10.1.1.5:2", "ServerIP", "10.1.1.5");
            Directory.CreateDirectory(Home);
        }

        public void Dispose()
        {
            // Writes the saved pairs back and removes the temporary data folder with everything
            // the test put there.
            Program.Key(Key, old);
            Directory.Delete(root, true);
        }

        // The engine: makes the site's component (its server) and the users' parts (none).
        class Engine : VSCInstantiator, VSCUInstantiator
        {
            public IDictionary GetUsers(IVirtualService service) { return new Hashtable(); }
            /// <summary>
            /// Gives every site one component, on server 127.0.0.1.
            /// </summary>
            public IVirtualServiceComponent[] GetComponents(IVirtualService service)
            {
                VirtualServiceComponentData d = new VirtualServiceComponentData();
                d.ServerName = "127.0.0.1";
                return new IVirtualServiceComponent[] { new VirtualServiceComponent(d, service, null) };
            }
            public VirtualServiceComponentUser[] GetComponents(VirtualServiceUser user) { return new VirtualServiceComponentUser[0]; }
        }

        static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
        }

        /// <summary>
        /// Config starts with homedir and takes the remaining arguments as name, value pairs, later
        /// pairs overwriting earlier ones; the site is site.test with short name site1.
        /// </summary>
        WebHostingVirtualService Site(params object[] nameValues)
        {
            VirtualServiceInfo info = new VirtualServiceInfo();
            info.VirtualService = new VirtualServiceData();
            info.VirtualService.ServiceName = "WebHosting";
            info.VirtualService.config = new EDictionary();
            info.VirtualService.config["homedir"] = Home;
            for (int i = 0; i < nameValues.Length; i += 2)
                info.VirtualService.config[nameValues[i]] = nameValues[i + 1];
            SiteData site = new SiteData();
            site.Name = "site.test"; site.ShortName = "site1"; site.AdminUserName = "admin@site1";
            return new WebHostingVirtualService(info, site, new Engine());
        }

        /// <summary>
        /// The address's bytes, in network order, are read as a uint in the machine's byte order;
        /// the allocation delegates below return addresses and masks in this form.
        /// </summary>
        static long Number(string ip) { return BitConverter.ToUInt32(IPAddress.Parse(ip).GetAddressBytes(), 0); }

        [Fact]
        public void ProvisionRefusesNoBandwidthAndAnIPBasedSiteWithoutItsIP()
        {
            // A bandwidth quota of 0 is refused, and so is an IP-based site whose chosen IP is
            // blank.
            Assert.Equal("Error:Maximum bandwidth cannot be set to zero.", Assert.Throws<Exception>(() => Site("BandwidthQuota", 0).Provision()).Message);
            Assert.Equal("IP adress for theIP Based site not specified.", Assert.Throws<Exception>(() => Site("IsIpbased", true, "IPSelection", true, "ip", " ").Provision()).Message);
        }

        // An IP-based site that gets its IP from the engine's IP manager (in the server's subnet 10.1.1.0 or not):
        // provisioning fails, and the IP it was given is handed back.
        string ProvisionWithAllocatedIP(string ip, string message)
        {
            WebHostingVirtualService s = Site("IsIpbased", true);
            string released = null;
            Set(s, "ALLOCATE", (IPAddressAllocate)delegate(string mask, string subnet, string d) {
                Assert.Equal("10.1.1.0", subnet);
                IPAddressData a = new IPAddressData(); a.IPAddress = Number(ip); a.SubnetMask = Number(mask); return a; });
            // Records the address handed back, which the tests expect to be the one that was
            // allocated.
            Set(s, "RELEASE", (IPAddressRelease)delegate(string x) { released = x; });
            Assert.StartsWith(message, Assert.Throws<Exception>(() => s.Provision()).Message);
            return released;
        }

        [Fact]
        public void AnIPFromAnotherSubnetIsGivenBack()
        {
            Assert.Equal("10.1.2.7", ProvisionWithAllocatedIP("10.1.2.7", "MSGID_WVH_2C5A381B"));
        }

        [Fact]
        public void AFailedProvisioningGivesTheSitesIPBack()
        {
            // the server cannot bind the address here (WMI)
            Assert.Equal("10.1.1.9", ProvisionWithAllocatedIP("10.1.1.9", "Unable to"));
        }

        [Fact]
        public void AChosenIPIsTakenFromThePoolAndKeptWithoutLeadingZeros()
        {
            WebHostingVirtualService s = Site("IsIpbased", true, "IPSelection", true, "ip", "010.001.001.020");
            string taken = null;
            Set(s, "ALLOCATE_MANUAL", (IPAllocateManual)delegate(string mask, string ip, string d) { taken = mask + " " + ip; });
            Assert.Throws<Exception>(() => s.Provision());
            // The address reaches the pool as typed, leading zeros and all, while the site's
            // config keeps 10.1.1.20.
            Assert.Equal("255.255.255.0 010.001.001.020", taken);
            Assert.Equal("10.1.1.20", s.Data.config["ip"]);
        }

        [Fact]
        public void DestroyRemovesTheSiteAndItsCountOnTheNameBasedIP()
        {
            Site("ip", "10.1.1.5").Destroy();
            Assert.False(Directory.Exists(root + @"\Domains\site.test"));
            // The name-based IP's count goes from 2 to 1.
            Assert.Equal("10.1.1.5:1", global::Minonex.Services.WebHosting.WVHConfig.NameBasedIPList);
        }

        [Fact]
        public void ExportLeavesOutTheOtherServicesFolders()
        {
            Directory.CreateDirectory(Home + @"\mail");
            File.WriteAllText(Home + @"\index.htm", "hi");
            // The site's files go to fsdata under the backup, and the mail folder is left out.
            Site().Export(root + @"\backup");
            Assert.Equal("hi", File.ReadAllText(root + @"\backup\fsdata\index.htm"));
            Assert.False(Directory.Exists(root + @"\backup\fsdata\mail"));
        }

        [Fact]
        public void UsageIsCountedPerQuota()
        {
            File.WriteAllBytes(Home + @"\f", new byte[1024 * 1024]);
            WebHostingVirtualService s = Site("CurrentUsersCount", 3L, "DiskQuota", 25, "BillingCycleStartDay", 1);
            // Every statistic diff is 2^29, and the organization's other disk usage is 2.0.
            Set(s, "GetOUStatisticDiff", (StatsGetOUStatisticDiff)delegate(OUKey ou, StatisticInstanceKey k, DateTime f, DateTime t) { return 1L << 29; });
            Set(s, "GetSvcCompOrgDiskUsage", (GetSvcCompOrgDiskUsageEvent)delegate(string site) { return 2.0; });
            global::Minonex.ResourceManager.QuotaData[] q = new global::Minonex.ResourceManager.QuotaData[3];
            string[] ids = { "F0758450-3059-459e-8549-999EFD94A8E9", "E365F62C-76A1-4167-B08A-75443F8D488C", "B4317C72-E9F9-4954-8D26-BEBBC5F5D6F4" };
            for (int i = 0; i < 3; i++) { q[i] = new global::Minonex.ResourceManager.QuotaData(); q[i].quotaTypeId = ids[i]; }
            s.GetUsageAndAllocations(q);
            // The expected values, in order, are 1.0 for the 1 MB file, 1.0 for the traffic and 3
            // for the user count; the organization's disk usage adds the 2.0 to the 1 MB, giving
            // 3.0.
            Assert.Equal(new object[] { 1.0, 1.0, 3L }, new object[] { q[0].usage, q[1].usage, q[2].usage });
            Assert.Equal(3.0, s.GetOrganizationDiskUsage()["diskusage"]);
        }

        [Fact]
        public void UsersDiskUsageIsListedByName()
        {
            Directory.CreateDirectory(Home + @"\Users\u1");
            File.WriteAllBytes(Home + @"\Users\u1\f", new byte[1024 * 1024]);
            WebHostingVirtualService s = Site();
            s.Data.OUID = new OUKey(7);
            VirtualServiceUserData u = new VirtualServiceUserData();
            u.UserName = "u1"; u.config = new EDictionary(); u.config["homedir"] = Home + @"\Users\u1";
            Set(s, "ListGlobalVirtualServiceUserData", (ConfigListGlobalVirtualServiceUserData)delegate(global::Minonex.Lib.DataBase.SearchObject so, ServiceKey k) {
                return new VirtualServiceUserData[] { u }; });
            // The one user's homedir holds a 1 MB file, which is listed under the user's name as
            // 1.00, with two decimals.
            Assert.Equal("1.00", s.GetUserDiskUsage()["u1"]);
        }

        // A server that cannot be reached.
        class Down : System.Runtime.Remoting.Proxies.RealProxy
        {
            /// <summary>
            /// Every call through the proxy returns a message carrying the exception, so the caller
            /// sees it thrown.
            /// </summary>
            public Down() : base(typeof(global::Minonex.Remoting.WebHosting.WebHostingInterface)) {}
            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage m)
            {
                return new System.Runtime.Remoting.Messaging.ReturnMessage(new Exception("down"), (System.Runtime.Remoting.Messaging.IMethodCallMessage)m);
            }
        }

        [Fact]
        public void SiteTrafficHasTheSameEntriesWhenTheServerFails()
        {
            WebHostingVirtualService s = Site();
            // Keys from a working server are compared with the keys after m_RemoteObject is
            // swapped for the failing proxy, and the same entries must be there.
            ArrayList up = new ArrayList(s.GetBandwidthUsage(DateTime.MinValue, DateTime.MaxValue).Keys);
            Set(s, "m_RemoteObject", new Down().GetTransparentProxy());
            ArrayList down = new ArrayList(s.GetBandwidthUsage(DateTime.MinValue, DateTime.MaxValue).Keys);
            up.Sort(); down.Sort();
            Assert.Equal(up, down);
        }

        [Fact]
        public void ExceedingTheBandwidthCapsTheSiteOnce()
        {
            WebHostingVirtualService s = Site();
            int caps = 0;
            // Counts each call to the cap delegate.
            Set(s, "CapBandwidth", (CapBandwidthEvent)delegate { caps++; });
            // A second call while the site is still over its bandwidth does not cap it again.
            s.StopOrgOnExeedingBandwidth();
            s.StopOrgOnExeedingBandwidth();
            Assert.Equal(1, caps);
        }

        WebHostingVirtualServiceUser User(WebHostingVirtualService site)
        {
            VirtualServiceUserData d = new VirtualServiceUserData();
            d.config = new EDictionary();
            UserData user = new UserData();
            user.UserName = "u1";
            // As with the w3svc site component, the user is created uninitialized so that its
            // Server and HomeDirectory delegates are set before the constructor runs on it.
            object u = FormatterServices.GetUninitializedObject(typeof(WebHostingVirtualServiceUser));
            Set(u, "Server", (StringProperty)delegate { return "127.0.0.1"; });
            Set(u, "HomeDirectory", (StringProperty)delegate { return Home; });
            typeof(WebHostingVirtualServiceUser).GetConstructors()[0].Invoke(u, new object[] { new VirtualServiceUserInfo(d, null), site, user, new Engine() });
            return (WebHostingVirtualServiceUser)u;
        }

        [Fact]
        public void UsersAreCountedAgainstTheSitesMaximum()
        {
            WebHostingVirtualService site = Site("MaxUsers", 1L, "CurrentUsersCount", 1L);
            // One of one users is in use, so a new user is refused.
            Assert.Throws<WebHostingVirtualServiceUser.MaxWebhostingUsersReachedException>(() => User(site).Provision());
            site.Data.config["MaxUsers"] = -1L;
            // the server cannot set the folder's permissions here: the count stays as it was
            Assert.Throws<Exception>(() => User(site).Provision());
            Assert.Equal(1L, site.Data.config["CurrentUsersCount"]);
            Directory.CreateDirectory(Home + @"\Users\u1");
            // Destroy removes the user's folder and lowers the count from 1 to 0.
            User(site).Destroy();
            Assert.False(Directory.Exists(Home + @"\Users\u1"));
            Assert.Equal(0L, site.Data.config["CurrentUsersCount"]);
        }

        static WebHostingService Service(long traffic)
        {
            // Built with nulls; only the delegate fields the tests use are set.
            WebHostingService s = new WebHostingService(null, null);
            Set(s, "GetOUStatisticDiff", (StatsGetOUStatisticDiff)delegate(OUKey ou, StatisticInstanceKey k, DateTime f, DateTime t) {
                // Traffic is returned for the w3svcbwusage statistic and the OU's ID for any
                // other, so the expected FTP value of 1 is the ID of the OU asked about.
                return k.Name == "w3svcbwusage" ? traffic : ou.ID; });
            return s;
        }

        [Fact]
        public void ResellerBandwidthIsGivenPerKindOfTraffic()
        {
            EDictionary d = Service(500).GetResellerBandwidthUsage("", DateTime.Today, DateTime.Now);
            Assert.Equal(500L, d["Web traffic"]);
            Assert.Equal(1L, d["FTP traffic"]);
        }

        static HistoricalStatisticItem Item(int day, long value)
        {
            HistoricalStatisticItem i = new HistoricalStatisticItem();
            // Each item is stamped at 05:00 of the given day.
            i.from = new DateTime(2026, 1, day, 5, 0, 0); i.StatisticValue = value;
            return i;
        }

        [Fact]
        public void HistoricalBandwidthGivesTheGrowthOfEachDay()
        {
            WebHostingService s = Service(0);
            Set(s, "GetOUHistoricalStatisticInfo", (StatsGetOUHistoricalStatisticInfo)delegate(OUKey ou, StatisticInstanceKey k, DateTime f, DateTime t, StatisticInterval si) {
                HistoricalStatisticList l = new HistoricalStatisticList();
                // Web traffic has a -1 on day 3, and FTP traffic stops after day 2.
                l.stats = k.Name == "w3svcbwusage" ? new HistoricalStatisticItem[] { Item(1, 100), Item(2, 150), Item(3, -1), Item(4, 230) }
                    : new HistoricalStatisticItem[] { Item(1, 10), Item(2, 15) };
                return l; });
            HistoricalStatisticItem[] h = s.GetResellerHistoricalBandwidthUsage("r1", DateTime.Today, DateTime.Now, StatisticInterval.OneDay);
            // Growth is given from day 2 on: (150-100)+(15-10) = 55, day 3's -1 stays -1, and day
            // 4 is 230-150 = 80, counted from the last known web value; the first entry is dated
            // midnight of day 2.
            Assert.Equal(new long[] { 55, -1, 80 }, Array.ConvertAll(h, i => i.StatisticValue));
            Assert.Equal(new DateTime(2026, 1, 2), h[0].from);
        }

        [Fact]
        public void ASitesHistoryCountsTheStatisticsItsComponentsName()
        {
            WebHostingVirtualService s = Site();
            Set(s, "GetSvcCompStatName", (GetSvcCompStatNameEvent)delegate { return "w3svcbwusage,Web traffic"; });
            Set(s, "GetOUHistoricalStatisticInfo", (StatsGetOUHistoricalStatisticInfo)delegate(OUKey ou, StatisticInstanceKey k, DateTime f, DateTime t, StatisticInterval si) {
                // The site's history is asked for under its short name, site1.
                Assert.Equal("site1", ou.ShortName);
                HistoricalStatisticList l = new HistoricalStatisticList();
                l.stats = new HistoricalStatisticItem[] { Item(1, 100), Item(8, 150), Item(9, 170) };
                return l; });
            HistoricalStatisticItem[] h = s.GetOrganizationHistoricalBandwidthUsage(DateTime.Today, DateTime.Now, StatisticInterval.Weekly);
            // The single expected step, 70, is the last value less the first: 170-100.
            Assert.Equal(new long[] { 70 }, Array.ConvertAll(h, i => i.StatisticValue));
            Assert.Equal(DayOfWeek.Sunday, h[0].from.DayOfWeek);
        }

        // The front end (073) charts that history: its labels follow the step its period asks the back end for.
        [Theory]
        [InlineData("day", "t")]
        [InlineData("month", "%d")]
        [InlineData("year", "MMM yy")]
        public void TheHistoryChartLabelsThePeriodsSteps(string period, string format)
        {
            Assembly a = typeof(global::Minonex.Services.WebHosting.WVHConfig).Assembly;
            // Both front-end types are made by name from the WebHosting assembly; the chart takes
            // the Interval the period chose, and its LabelFormat is read through a non-public
            // property.
            object p = Activator.CreateInstance(a.GetType("Minonex.Services.WebHosting.Frontend.DateTimePeriod"), period, DateTime.Today, 1);
            object chart = Activator.CreateInstance(a.GetType("Minonex.Services.WebHosting.BWHistoryChart"), true);
            chart.GetType().GetProperty("Interval").SetValue(chart, p.GetType().GetProperty("Interval").GetValue(p));
            Assert.Equal(format, chart.GetType().GetProperty("LabelFormat", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart));
        }

        [Fact]
        public void TheBandwidthCheckStopsASiteOverItsQuota()
        {
            // A 1 GB quota, billed from day 1, with stopping the organization as the bandwidth
            // action.
            WebHostingVirtualService site = Site("BandwidthQuota", 1, "BillingCycleStartDay", 1, "BandwidthActionStopOrganization", true);
            site.Data.VirtualServiceID = new VirtualServiceKey();
            SiteData sd = new SiteData(); sd.OUID = new OUKey(7); sd.Name = "site.test";
            SiteDataList sites = new SiteDataList(); sites.sites = new SiteData[] { sd };
            ResellerInfoList resellers = new ResellerInfoList(); resellers.resellers = new ResellerInfo[0];
            // The check reads the site list, the site's info and the resellers from these canned
            // answers.
            TestEngine.Answers["GetGlobalSiteDataList"] = sites;
            TestEngine.Answers["GetSiteInfo"] = new SiteInfo(sd, new VirtualServiceInfo[] { site.Info });
            TestEngine.Answers["GetResellerInfoList"] = resellers;
            // Each of the two traffic diffs is 2^29, together 2^30 bytes, exactly the quota; one
            // more byte each puts the site over.
            TestEngine.Answers["GetOUStatisticDiff"] = 1L << 29;
            // web and FTP traffic together against the quota (1 GB): at it, then over it
            Assert.False(Stops());
            TestEngine.Answers["GetOUStatisticDiff"] = (1L << 29) + 1;
            Assert.True(Stops());
        }

        static bool Stops()
        {
            TestEngine.Calls.Clear();
            // Runs the check with the test engine and reports whether it called
            // StopOrgOnExeedingBandwidth; the second item of each recorded call is the method
            // name.
            Service(0).CheckBandwidthUsage(new TestEngine(), null, null);
            foreach (object[] call in TestEngine.Calls)
                if ((string)call[1] == "StopOrgOnExeedingBandwidth")
                    return true;
            return false;
        }

        [Fact]
        public void AResellerOverItsDiskQuotaIsReportedToItsAlertsAddress()
        {
            File.WriteAllBytes(Home + @"\f", new byte[2 * 1024 * 1024]);
            WebHostingVirtualService site = Site("DiskQuota", -1, "Server", "127.0.0.1");
            site.Info.VirtualServiceComponents = new VirtualServiceComponentData[0];
            SiteData sd = new SiteData(); sd.Name = "site.test"; sd.ParentOUID = new OUKey(3);
            SiteDataList sites = new SiteDataList(); sites.sites = new SiteData[] { sd };
            ResellerInfo r = new ResellerInfo(); r.Reseller = new ResellerData(); r.Reseller.OUID = new OUKey(3); r.Reseller.ContactEmail = "r@example.test";
            ResellerInfoList resellers = new ResellerInfoList(); resellers.resellers = new ResellerInfo[] { r };
            ResellerServiceInfo capacity = new ResellerServiceInfo(); capacity.Data = new ResellerServiceData(); capacity.Data.ServiceName = "WebHosting";
            capacity.Quotas = new global::Minonex.ResourceManager.QuotaData[] { new global::Minonex.ResourceManager.QuotaData() };
            // The reseller's WebHosting disk quota is a finite 3 MB, so the site's 2 MB is under
            // it.
            capacity.Quotas[0].quotaTypeId = "F0758450-3059-459e-8549-999EFD94A8E9"; capacity.Quotas[0].isFinite = true; capacity.Quotas[0].limit = 3.0;
            SiteInfoList all = new SiteInfoList(); all.sites = new SiteInfo[0];
            TestEngine.Answers["GetResellerInfoList"] = resellers;
            TestEngine.Answers["GetResellerCapacity"] = new ResellerServiceInfo[] { capacity };
            TestEngine.Answers["GetGlobalSiteDataList"] = sites;
            TestEngine.Answers["GetSiteInfo"] = new SiteInfo(sd, new VirtualServiceInfo[] { site.Info });
            TestEngine.Answers["GetSiteInfoList"] = all;
            WebHostingService s = Service(0);
            // The reseller's alerts setting gives the address the report goes to.
            Set(s, "GetOUConfig", (GetOUConfigProperyValue)delegate(OUKey ou, string section, string name) {
                EDictionary d = new EDictionary(); d["alerts"] = "alerts@example.test"; return d; });
            // This first run compares 2 MB with 3 MB, so no mail is attempted and the check
            // returns.
            s.CheckDiskUsage(new TestEngine(), null, null);
            // 2 MB used of 1 MB: the mail goes out (no mail server here: the attempt fails)
            capacity.Quotas[0].limit = 1.0;
            Assert.Equal("The mail to alerts@example.test could not be sent.", Assert.ThrowsAny<Exception>(() => s.CheckDiskUsage(new TestEngine(), null, null)).Message);
        }

        class Triggers : ITriggerManager
        {
            public Hashtable Handlers = new Hashtable();
            /// <summary>
            /// A later subscription to the same event replaces the handler kept for it.
            /// </summary>
            public void subscribe(TriggerEvent e, string subscriber, TriggerDelegate handler) { Handlers[e.Name] = handler; }
        }

        [Fact]
        public void TheServiceListensToSiteDeletion()
        {
            Triggers t = new Triggers();
            new WebHostingService(null, null).RegisterListeners(t);
            string[] events = (string[])new ArrayList(t.Handlers.Keys).ToArray(typeof(string));
            Array.Sort(events);
            // Exactly the two organization-deletion events are subscribed, and the pre-delete
            // handler must then run on empty arguments without throwing.
            Assert.Equal(new string[] { "PostDeleteOrgEvent", "PreDeleteOrgEvent" }, events);
            ((TriggerDelegate)t.Handlers["PreDeleteOrgEvent"])(null, new TriggerEventArgs(), new TriggerResponse());
        }
    }
}
