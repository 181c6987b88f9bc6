/*
 * Tests the web hosting front end of the control panel: the plug-in lookup by service name and
 * version, the reseller usage list, the per-site back end, the site and plan forms, and the
 * reseller bandwidth form. Tests share state through Globals.LoginLevelData and, where
 * TestEngine.Use is called, through TestEngine.Answers and TestEngine.Calls. They therefore run in
 * the "engine" collection, and the login keys they set are removed after each test.
 */
using System;
using System.Collections;
using System.Data;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.CP.usage.reseller;
using Minonex.Lib.WVH;
using Minonex.Services.WebHosting;
using Minonex.Services.WebHosting.Frontend;
using Minonex.Services.WebHosting.Frontend.Service;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Xunit;

namespace Tests.HostingUI2
{
    // 073 WebHosting front end: the panel finds its plug-in, the usage pages read the engine's lists and
    // the site's back end through the engine.
    [Collection("engine")]
    public class WebHostingOrgAdminTests : IDisposable
    {
        /// <summary>
        /// xUnit calls this after every test of the class. Removing the three keys keeps one test's
        /// icon path, working site or selected service from reaching the next test that reads the
        /// login data.
        /// </summary>
        public void Dispose()
        {
            foreach (string key in new string[] { "IconPath", "WorkingSiteInfo", "SelectedVirtualService" })
                Globals.LoginLevelData.Remove(key);
        }

        [Fact]
        public void PanelFindsTheWebHostingFrontendAndItsUsageShortcut()
        {
            // The shortcut image is built from this prefix, which is why the asserted image path
            // below starts with "/images/".
            Globals.LoginLevelData["IconPath"] = "/images/";
            ServiceData service = new ServiceData();
            service.Name = "webhosting";
            service.Version = "2.0.0";
            // Name "webhosting" with version "2.0.0" must resolve to the front end plug-in;
            // Assert.IsType fails on null or on any other type.
            WebHostingFrontend plugin = Assert.IsType<WebHostingFrontend>(ServiceManager.GetService(service));
            ShortcutLink link = Assert.Single(plugin.Shortcuts);
            Assert.Equal("ResBWUsage.aspx", link.Url);
            Assert.Equal("/images/service-report-usage.gif", link.Image);
            // The same name with version "1.0.0" finds no plug-in, so the version takes part in
            // the lookup.
            service.Version = "1.0.0";
            Assert.Null(ServiceManager.GetService(service));
        }

        [Fact]
        public void ResellerUsageListPagesByTheEngineTotal()
        {
            // From here, engine calls made by the usage pages are answered from TestEngine.Answers
            // by operation name.
            TestEngine.Use();
            ResellerInfo r = new ResellerInfo();
            r.Reseller = new ResellerData();
            r.Reseller.Name = "res1";
            r.Reseller.DisplayName = "Reseller One";
            r.Reseller.RoleID = 12;
            r.Reseller.IsSuspended = true;
            ResellerInfoList list = new ResellerInfoList();
            list.resellers = new ResellerInfo[] { r };
            // The total is 57 although the page holds one reseller, so ItemCount must come from
            // the engine's total and not from the array length.
            list.totalCount = 57;
            TestEngine.Answers["GetResellerInfoList"] = list;

            ResellersDataList source = new ResellersDataList();
            Assert.Equal(57, source.ItemCount);
            // Row columns are the lower-case names name, roleid and servicesstatus.
            DataRowView row = source.GetPage(0)[0];
            Assert.Equal("res1", row["name"]);
            Assert.Equal(12, row["roleid"]);
            // A suspended reseller's services show as off.
            Assert.Equal(false, row["servicesstatus"]);
        }

        [Fact]
        public void OrgUsageAsksTheSitesBackEndForThePeriod()
        {
            TestEngine.Use();
            // The site's web hosting service, as the dashboard selects it; its settings come with the site.
            VirtualServiceInfo service = new VirtualServiceInfo();
            service.VirtualService = new VirtualServiceData();
            service.VirtualService.VirtualServiceID = new VirtualServiceKey();
            service.VirtualService.VirtualServiceID.ID = 9;
            // The start day 10 stored in the service's config is expected back through
            // backend.Config.
            service.VirtualService.config["BillingCycleStartDay"] = 10;
            Globals.LoginLevelData["WorkingSiteInfo"] = new SiteInfo(new SiteData(), new VirtualServiceInfo[] { service });
            VirtualServiceKey vs = new VirtualServiceKey();
            vs.ID = 9;
            // The selected key has the same ID 9 as the site's service, which is what ties the
            // back end to that service and its settings.
            Globals.LoginLevelData["SelectedVirtualService"] = vs;
            EDictionary users = new EDictionary();
            users["alice"] = "12 MB";
            TestEngine.Answers["GetUserDiskUsage"] = users;

            WebHostingVSCBackend backend = new WebHostingVSCBackend();
            Assert.Equal(10, backend.Config.BillingCycleStartDay);
            DateTime from = new DateTime(2026, 2, 10), to = new DateTime(2026, 3, 10);
            backend.GetOrganizationBandwidthUsage(from, to);
            // Each recorded call is an object array of key, operation name and argument array.
            // Assert.Same on call[0] shows the key from the login data is passed on as the same
            // object.
            object[] call = (object[])TestEngine.Calls[0];
            Assert.Same(vs, call[0]);
            Assert.Equal("GetOrganizationBandwidthUsage", call[1]);
            // The period reaches the engine unchanged, as the two arguments in order.
            Assert.Equal(new object[] { from, to }, (object[])call[2]);

            // The disk usage page lists the back end's user table.
            UserDiskUsageListData disk = new UserDiskUsageListData(backend.GetUserDiskUsage());
            Assert.Equal(1, disk.ItemCount);
            Assert.Equal("12 MB", disk.GetPage(0)[0]["diskusage"]);
        }
    }
}

namespace Tests.HostingUI2
{
    // 073: the web hosting settings of a site or a plan.
    [Collection("engine")]
    public class WebHostingFormTests
    {
        [Fact]
        public void NewSiteStartsFromTheDefaultQuotasAndPlansHaveNoAddressChoice()
        {
            Globals.LoginLevelData["IconPath"] = "/images/";
            // Built directly, with no engine set up; the forms below need only the icon path from
            // the login data.
            WebHostingFrontendVirtualService plugin = new WebHostingFrontendVirtualService();
            // A new site starts with bandwidth 1024, disk 25, today's day of the month as billing
            // day, and an IsIpbased entry. Convert.ToInt32 accepts whatever numeric or string type
            // the form stores.
            IDictionary site = plugin.CreateForm().Data;
            Assert.Equal(1024, Convert.ToInt32(site["BandwidthQuota"]));
            Assert.Equal(25, Convert.ToInt32(site["DiskQuota"]));
            Assert.Equal(DateTime.Now.Day, Convert.ToInt32(site["BillingCycleStartDay"]));
            Assert.True(site.Contains("IsIpbased"));
            IDictionary plan = plugin.CreateSitePlan().Data;
            // The plan form has no IsIpbased key and carries MaxUsers 5 instead.
            Assert.False(plan.Contains("IsIpbased"));
            Assert.Equal(5, Convert.ToInt32(plan["MaxUsers"]));

            ServiceComponentForm overview = plugin.OverviewForm();
            Hashtable stored = new Hashtable();
            stored["IsIpbased"] = true;
            overview.Data = stored;
            // The overview form is given true and reads back 1, so the flag is turned into a
            // number on the way in or out.
            Assert.Equal(1, Convert.ToInt32(overview.Data["IsIpbased"]));
        }
        /// <summary>
        /// The subclass exposes the protected OnInit so the form can be initialised without a page
        /// lifecycle.
        /// </summary>
        class ResellerUsageForm : global::Minonex.CP.ispadmin.usage.BandwidthUsage
        {
            public void Init() { OnInit(EventArgs.Empty); }
        }

        [Fact]
        public void ResellerBandwidthTotalLeavesOutTheIntervals()
        {
            ResellerUsageForm form = new ResellerUsageForm();
            form.Init();
            EDictionary usage = new EDictionary();
            usage["httpin"] = 1.5;
            usage["httpout"] = 2.0;
            usage["ftpin"] = 0.25;
            usage["ftpout"] = 0.25;
            usage["timeintervalw3svc"] = 30;
            usage["timeintervalmsftpsvc"] = 60;
            form.LoadData(usage);
            // 1.5 + 2.0 + 0.25 + 0.25 = 4.0. Counting the intervals 30 and 60 as well would give
            // 94.0, so they are left out of the total.
            Assert.Equal(4.0, Convert.ToDouble(form.GetFormProperties()["totalusage"]));
            // No data from the engine: every figure shows 0.
            form.LoadData(new EDictionary());
            // The empty dictionary replaces the earlier data, so httpin drops from 1.5 to 0.
            Assert.Equal(0.0, Convert.ToDouble(form.GetFormProperties()["httpin"]));
        }
    }
}
