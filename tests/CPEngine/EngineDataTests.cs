/*
 * Tests the control panel's (035) page data sources and forms against TestEngine. Each test stores
 * a canned answer in TestEngine.Answers under an engine method's name, runs the page code, and
 * then checks the rows built or the arguments recorded in TestEngine.Calls. A recorded call is an
 * object[] that holds the method name at index 1 and the argument array at index 2. Because
 * TestEngine and Globals.LoginLevelData are static, the class joins the xunit "engine" collection,
 * and Dispose clears the session values that tests set.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;
using Tests.HostingUI2;
using Xunit;

namespace Tests.CPEngine
{
    // 035's pages as they read the engine's answers and what they hand it (TestEngine answers and records the calls).
    [Collection("engine")]
    public class EngineDataTests : IDisposable
    {
        /// <summary>
        /// xunit builds a new instance for each test, so TestEngine.Use() runs before every test in
        /// this class.
        /// </summary>
        public EngineDataTests() { TestEngine.Use(); }

        /// <summary>
        /// Removes the LoginLevelData selections and clears HttpContext.Current, so a later test
        /// does not start with this test's selected resource, component or request context.
        /// </summary>
        public void Dispose()
        {
            Globals.LoginLevelData.Remove("SelectedResourceID");
            Globals.LoginLevelData.Remove("SelectedServiceComponentID");
            Globals.LoginLevelData.Remove("ScopeName");
            HttpContext.Current = null;
        }

        [Fact]
        public void UserTemplateListShowsEachTemplatesPlan()
        {
            UserPlanInfo plan = new UserPlanInfo();
            // The plan's PlanDefKey is 7, and the row shows it as the string "7", so the data
            // source turns the key into its ID text.
            plan.Plan.Name = "gold";
            plan.Plan.Enabled = true;
            plan.Plan.PlanDefID = new PlanDefKey(7);
            plan.ServicePlanConfigs = new ServicePlanConfigInfo[0];
            UserPlanInfoList list = new UserPlanInfoList();
            list.plans = new UserPlanInfo[] { plan };
            list.totalCount = 1;
            TestEngine.Answers["GetUserTemplateInfoList"] = list;

            DataRowView row = new global::Minonex.CP.siteadmin.usertemplates.UserTemplatesDataSource().GetPage(0)[0];
            Assert.Equal("gold", row["Name"]);
            Assert.Equal("7", row["PlanDefID"]);
        }

        [Fact]
        public void GlobalSearchLinksEachHitToItsOverview()
        {
            SearchDataList hits = new SearchDataList();
            // A "site" hit is shown with the type "Organization" and links to the sites overview
            // by siteName. A "reseller" hit links to the reseller overview by resellerName.
            hits.SearchResults = new SearchData[] { Hit("site", "acme"), Hit("reseller", "res1") };
            hits.TotalCount = 2;
            TestEngine.Answers["GetSearchDataList"] = hits;

            global::Minonex.CP.common.widgets.globalsearch.SearchListDataSource source = new global::Minonex.CP.common.widgets.globalsearch.SearchListDataSource();
            source.SearchValue = "a";
            DataView rows = source.GetPage(0);
            // ItemCount is the engine's TotalCount of 2.
            Assert.Equal(2, source.ItemCount);
            Assert.Equal("Organization", rows[0]["type"]);
            Assert.EndsWith("/ispadmin/sites/overview.aspx?siteName=acme", (string)rows[0]["urlname"]);
            Assert.EndsWith("/ispadmin/reseller/overview.aspx?resellerName=res1", (string)rows[1]["urlname"]);
        }

        /// <summary>
        /// Fills only ID, Type, Name and ShortName; Name and ShortName get the same value.
        /// </summary>
        private static SearchData Hit(string type, string name)
        {
            SearchData d = new SearchData();
            d.ID = "1";
            d.Type = type;
            d.Name = d.ShortName = name;
            return d;
        }

        [Fact]
        public void ScopeAddressListShowsTheEnginesAddressesOfTheScope()
        {
            IPAddressData ip = new IPAddressData();
            // IPAddress.Address packs the four bytes into one number, and the row must show them
            // back as dotted text.
            ip.IPAddress = new System.Net.IPAddress(new byte[] { 10, 0, 1, 7 }).Address;
            ip.Status = "U";
            IPAddressDataCollection ips = new IPAddressDataCollection();
            ips.items = new IPAddressData[] { ip };
            // There is only one item, but the total is 30, so the asserts show that ItemCount
            // comes from the engine's total and not from the item array's length.
            ips.totalCount = 30;
            TestEngine.Answers["GetIPAddressDataCollection"] = ips;

            // IPListDataSource is looked up by its full name in the assembly that holds
            // ScopeSummaryTable, and it is created through a constructor that takes the scope id
            // 4.
            Type type = typeof(global::Minonex.CP.ispadmin.ip_manager.ScopeSummaryTable).Assembly.GetType("Minonex.CP.ispadmin.ip_manager.IPListDataSource");
            global::Minonex.Lib.DataSource source = (global::Minonex.Lib.DataSource)Activator.CreateInstance(type, 4);
            DataRowView row = source.GetPage(0)[0];
            Assert.Equal("10.0.1.7", row["ipaddress"]);
            Assert.Equal(30, source.ItemCount);
            // The second argument of the first recorded call is a ScopeKey, and it must carry the
            // scope id 4 given to the constructor.
            Assert.Equal(4, ((ScopeKey)((object[])((object[])TestEngine.Calls[0])[2])[1]).ID);
        }

        /// <summary>
        /// Builds a ScopeSummaryTable for scope 4 and runs its protected OnInit, which only a
        /// subclass can call, so the form's rows exist before LoadForm.
        /// </summary>
        private class Scope : global::Minonex.CP.ispadmin.ip_manager.ScopeSummaryTable
        {
            public Scope() : base(4) { OnInit(EventArgs.Empty); }
        }

        [Fact]
        public void ScopeCapacityCountsBothEndsOfTheRange()
        {
            ScopeData data = new ScopeData();
            data.Name = "lan";
            data.StartIP = new System.Net.IPAddress(new byte[] { 10, 0, 1, 250 }).Address;
            data.EndIP = new System.Net.IPAddress(new byte[] { 10, 0, 2, 9 }).Address;
            data.TotalIPAddresses = 16;
            data.IPAddressesUsed = 5;
            ScopeInfoList list = new ScopeInfoList();
            list.list = new ScopeInfo[] { new ScopeInfo(data) };
            TestEngine.Answers["GetScopeInfoList"] = list;

            Scope table = new Scope();
            table.LoadForm();
            IDictionary values = table.GetFormProperties();
            Assert.Equal("16", values["capacity"].ToString());
            Assert.Equal("11", values["available"].ToString());
        }

        [Fact]
        public void ServiceComponentPagesWorkOnTheSelectedComponentOfTheSelectedServer()
        {
            // Two instances, ids 4 and 5, are answered. The session selects key 5, so the page
            // must pick the "web" instance.
            TestEngine.Answers["GetServiceComponentInstanceList"] = new ServiceComponentInstanceData[] { Instance(4, "ftp"), Instance(5, "web") };
            Globals.LoginLevelData["SelectedResourceID"] = 3;
            Globals.LoginLevelData["SelectedServiceComponentID"] = new ServiceComponentKey(5);

            ServiceComponentInstanceData selected = new global::Minonex.CP.ispadmin.svc_comp_inst.shortcuts().ServiceComponentInstanceData;
            Assert.Equal("web", selected.Name);
            object[] call = (object[])TestEngine.Calls[0];
            // The first call's first argument is a ResourceData whose id is the selected resource
            // 3.
            Assert.Equal(3, ((ResourceData)((object[])call[2])[0]).id);
        }

        private static ServiceComponentInstanceData Instance(int id, string name)
        {
            ServiceComponentInstanceData d = new ServiceComponentInstanceData();
            d.ServiceComponentID = new ServiceComponentKey(id);
            d.Name = name;
            return d;
        }

        [Fact]
        public void RegisteringAServerHandsTheEngineEachConfiguredComponentWithItsSettings()
        {
            global::Minonex.CP.ispadmin.rm.server.register page = new global::Minonex.CP.ispadmin.rm.server.register();
            // The register page needs a current HttpContext that has a session, so the test builds
            // a request for register.aspx with an in-process session container.
            HttpContext context = new HttpContext(new HttpRequest("register.aspx", "http://127.0.0.1/register.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("reg", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            TestEngine.Use();
            ServiceInfo service = new ServiceInfo();
            service.Service = new ServiceData();
            service.ServiceComponents = new ServiceComponentData[] { new ServiceComponentData(), new ServiceComponentData() };
            TestEngine.Answers["GetServiceInfoList"] = new ServiceInfo[] { service };
            PoolDataList pools = new PoolDataList();
            // A pool built with 2 and named "main" is answered. The wizard selects the pool by
            // name, and the registered resource's poolId must be 2.
            pools.items = new PoolData[] { new PoolData(2) };
            pools.items[0].name = "main";
            TestEngine.Answers["ListPools"] = pools;

            global::Minonex.CP.ispadmin.rm.server.RegisterServerWizard wizard = new global::Minonex.CP.ispadmin.rm.server.RegisterServerWizard();
            global::Minonex.CP.ispadmin.sdpmgmt.PoolSelectionData pool = new global::Minonex.CP.ispadmin.sdpmgmt.PoolSelectionData();
            pool.PoolName = "main";
            wizard.Data["general"] = new Hashtable { { "hostname", "srv1" }, { "service_selection", "0" }, { "pool_selection", pool } };
            EDictionary settings = new EDictionary { { "port", "21" } };
            // The configured component settings are keyed by component id 9. The engine must
            // receive a key array whose first ID is 9 and the very same EDictionary instance,
            // which Assert.Same checks.
            wizard.Data["config"] = new Hashtable { { "config", new Hashtable { { 9, settings } } } };

            // The private _wizard field is set and WizardSubmit is invoked by reflection, in the
            // way the wizard's own submit reaches the page.
            typeof(global::Minonex.CP.ispadmin.rm.server.register).GetField("_wizard", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, wizard);
            typeof(global::Minonex.CP.ispadmin.rm.server.register).GetMethod("WizardSubmit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { wizard, EventArgs.Empty });

            // The last recorded call must be RegisterServer.
            object[] call = (object[])TestEngine.Calls[TestEngine.Calls.Count - 1];
            object[] args = (object[])call[2];
            Assert.Equal("RegisterServer", call[1]);
            Assert.Equal(2, ((ResourceData)args[0]).poolId);
            Assert.Equal(9, ((ServiceComponentKey[])args[1])[0].ID);
            Assert.Same(settings, ((EDictionary[])args[2])[0]);
        }
    }
}
