/*
 * Each test builds one of the control panel's wizards on a bare Page and fills wizard.Data as its
 * pages would. It then invokes the owning page's private WizardSubmit and reads the arguments that
 * TestEngine recorded. The constructor gives the app domain an application path, sets a current
 * HttpContext with a session, and swaps ConnectionManager.ProvEngineType to SignedInEngine.
 * Dispose undoes each of these in turn and deletes the temporary folder. GetServiceInfoList is
 * answered with services 1 ("mail") and 2 ("web") for every test, and the wizards' ticks refer to
 * them as serviceID1 and serviceID2.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;
using Tests.HostingUI2;
using Xunit;

namespace Tests.CPWizards
{
    // TestEngine with the session's login (the pages' help links ask whether it is a reseller's).
    public class SignedInEngine : TestEngine, IProvEngineConn
    {
        /// <summary>
        /// Hides the base Login with new and returns a fresh LoginInfo on each read.
        /// IProvEngineConn is listed again on the class so that C# interface mapping looks at this
        /// class's members first.
        /// </summary>
        public new LoginInfo Login { get { return new LoginInfo(); } }
    }

    // The panel's wizards (035) as their pages use them: what was entered on their pages (the wizard's data
    // in the session) becomes what the page hands the engine (TestEngine records it).
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// A unique folder under the temp path for each test instance, used as the application's
        /// physical path.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "cpwiz-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saves the engine type that was in place at construction, so Dispose can put it back.
        /// </summary>
        private readonly Type engineType = global::Minonex.CP.ConnectionManager.ProvEngineType;

        public WizardTests()
        {
            Directory.CreateDirectory(root);
            // The application path gets a trailing separator, and the entries are set before any
            // HttpContext is built.
            AppDomain.CurrentDomain.SetData(".appPath", root + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appId", "cpwiz");
            HttpContext context = new HttpContext(new HttpRequest("default.aspx", "http://127.0.0.1/default.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("cpwiz", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            TestEngine.Use();
            // Set after TestEngine.Use(), so ConnectionManager creates SignedInEngine while these
            // tests run.
            global::Minonex.CP.ConnectionManager.ProvEngineType = typeof(SignedInEngine);
            TestEngine.Answers["GetServiceInfoList"] = new ServiceInfo[] { Service(1, "mail"), Service(2, "web") };
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            global::Minonex.CP.ConnectionManager.ProvEngineType = engineType;
            foreach (string name in new[] { ".appPath", ".appVPath", ".appId" })
                AppDomain.CurrentDomain.SetData(name, null);
            Directory.Delete(root, true);
        }

        private static ServiceInfo Service(int id, string name)
        {
            ServiceInfo s = new ServiceInfo();
            s.ServiceID = new ServiceKey { ID = id };
            s.Service = new ServiceData { Name = name, Version = "1.0", DisplayName = name };
            s.ServiceComponents = new ServiceComponentData[0];
            return s;
        }

        // A page running the current request (Mono's Page has its context, request, response and cache only then).
        private static T Running<T>(T page) where T : Page
        {
            HttpContext context = HttpContext.Current;
            object[] parts = { context, context.Request, context.Response, HttpRuntime.Cache };
            foreach (FieldInfo field in typeof(Page).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                foreach (object part in parts)
                    if (field.FieldType == part.GetType())
                        field.SetValue(page, part);
            return page;
        }

        /// <summary>
        /// Adding the wizard to a running page sets wizard.Page, so the wizard's code can reach the
        /// request and session through it.
        /// </summary>
        private static T OnPage<T>(T wizard) where T : Control
        {
            Running(new Page()).Controls.Add(wizard);
            return wizard;
        }

        // The page's own submit handler for its wizard (as the wizard's Done raises it).
        private static void Submit(Page page, string field, object wizard)
        {
            Running(page);
            page.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, wizard);
            page.GetType().GetMethod("WizardSubmit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { wizard, EventArgs.Empty });
        }

        /// <summary>
        /// Returns the argument array of the first recorded call with that method name, or null.
        /// Tests index straight into the result, so a call that never happened fails the test with
        /// a NullReferenceException.
        /// </summary>
        private static object[] Call(string method)
        {
            foreach (object[] call in TestEngine.Calls)
                if ((string)call[1] == method)
                    return (object[])call[2];
            return null;
        }

        [Fact]
        public void AddResellerHandsTheEngineTheResellerItsAdminAndTheQuotasOfTheTickedServices()
        {
            global::Minonex.CP.ispadmin.reseller.ResellerWizard wizard = OnPage(new global::Minonex.CP.ispadmin.reseller.ResellerWizard());
            IDictionary general = (IDictionary)wizard.Data["generalData"];
            general["name"] = "res.example.com";
            general["shortname"] = "res";
            general["contact_email"] = "c@example.com";
            ((IDictionary)wizard.Data["adminData"])["username"] = "boss";
            // Only service 2 is ticked; ResetServicePages is called after the ticks are in place.
            wizard.Data["servicesData"] = new Hashtable { { "serviceID1", false }, { "serviceID2", true } };
            wizard.ResetServicePages();
            // Quota keys are "group;type". The finite DISK quota with limit 500 must reach the
            // engine as 500.0, and the infinite SITES quota as -1.0.
            QuotaData disk = new QuotaData { quotaGroupId = "G", quotaTypeId = "DISK", isFinite = true, limit = 500 };
            QuotaData sites = new QuotaData { quotaGroupId = "G", quotaTypeId = "SITES", isFinite = false };
            ((IDictionary)wizard.Data["servicesSettings"])[2] = new Hashtable { { "serviceQuotas", new Hashtable { { "G;DISK", disk }, { "G;SITES", sites } } } };

            Submit(new global::Minonex.CP.ispadmin.reseller.AddResellerPage(), "_wizard", wizard);

            object[] args = Call("AddReseller");
            CreateResellerInfo info = (CreateResellerInfo)args[0];
            Assert.Equal("res.example.com", info.Reseller.Name);
            Assert.Equal("c@example.com", info.Reseller.ContactEmail);
            Assert.Equal("boss", ((UserData)args[1]).UserName);
            Assert.True(((UserData)args[1]).IsAdmin);
            // Service 1 is unticked, so the reseller must carry exactly one service, id 2.
            CreateResellerServiceInfo service = Assert.Single(info.Services);
            Assert.Equal(2, service.ServiceID.ID);
            Assert.Equal(500.0, service.config["G;DISK"]);
            Assert.Equal(-1.0, service.config["G;SITES"]);
        }
        /// <summary>
        /// Builds a service plan config with a single setting and no component configs.
        /// </summary>
        private static ServicePlanConfigInfo Config(int service, string key, object value)
        {
            ServicePlanConfigInfo c = new ServicePlanConfigInfo();
            c.ServicePlanConfig.ServiceID = new ServiceKey { ID = service };
            c.ServicePlanConfig.config = new EDictionary { { key, value } };
            c.ServiceComponentPlanConfigs = new ServiceComponentPlanConfigData[0];
            return c;
        }

        [Fact]
        public void AddOrgTemplateHandsTheEngineTheTemplateWithTheSettingsOfTheTickedServices()
        {
            global::Minonex.CP.ispadmin.site_plans.OrgTemplateWizard wizard = OnPage(new global::Minonex.CP.ispadmin.site_plans.OrgTemplateWizard());
            wizard.Data["generalData"] = new Hashtable { { "name", "Gold" }, { "enabled", true } };
            // Only service 1 is ticked, so service 2's config must be left out. generalData has no
            // description, which must reach the engine as "".
            wizard.Data["services"] = new Hashtable {
                { "selectServices", new Hashtable { { "serviceID1", true }, { "serviceID2", false } } },
                { "service1", new Hashtable { { "config", Config(1, "mailboxes", "10") } } },
                { "service2", new Hashtable { { "config", Config(2, "sites", "1") } } } };

            Submit(new global::Minonex.CP.ispadmin.site_plans.add_org_template(), "_wizard", wizard);

            SitePlanInfo plan = (SitePlanInfo)Call("AddSiteTemplate")[0];
            Assert.Equal("Gold", plan.Plan.Name);
            Assert.Equal("", plan.Plan.Description);
            Assert.True(plan.Plan.Enabled);
            ServicePlanConfigInfo service = Assert.Single(plan.ServicePlanConfigs);
            Assert.Equal("10", service.ServicePlanConfig.config["mailboxes"]);
        }

        [Fact]
        public void EditResellerTemplateStartsFromTheStoredTemplateAndKeepsItsId()
        {
            ResellerPlanInfo stored = new ResellerPlanInfo();
            stored.Plan.PlanDefID = new PlanDefKey { ID = 7 };
            stored.Plan.Name = "Reseller Gold";
            stored.ResellerPlan.EnableSubResellers = true;
            stored.ServicePlanConfigs = new ServicePlanConfigInfo[] { Config(2, "G;DISK", 500.0) };
            // The stored template has id 7. The wizard built with 7 must ask the engine for key 7,
            // and only the description is changed afterwards.
            TestEngine.Answers["GetResellerTemplateInfo"] = stored;
            global::Minonex.CP.ispadmin.reseller_plans.ResellerTemplateWizard wizard = OnPage(new global::Minonex.CP.ispadmin.reseller_plans.ResellerTemplateWizard(7));
            ((IDictionary)wizard.Data["generalData"])["description"] = "changed";

            Submit(new global::Minonex.CP.ispadmin.reseller_plans.edit_reseller_template(), "_wizard", wizard);

            Assert.Equal(7, ((PlanDefKey)Call("GetResellerTemplateInfo")[0]).ID);
            // The saved template keeps the stored id, name, sub-reseller flag and DISK config,
            // together with the changed description.
            ResellerPlanInfo plan = (ResellerPlanInfo)Call("SetResellerTemplateInfo")[0];
            Assert.Equal(7, plan.Plan.PlanDefID.ID);
            Assert.Equal("Reseller Gold", plan.Plan.Name);
            Assert.Equal("changed", plan.Plan.Description);
            Assert.True(plan.ResellerPlan.EnableSubResellers);
            Assert.Equal(500.0, Assert.Single(plan.ServicePlanConfigs).ServicePlanConfig.config["G;DISK"]);
        }
        /// <summary>
        /// Counts the control itself and every descendant that is an instance of the given type.
        /// </summary>
        private static int Count(Control control, Type type)
        {
            int n = type.IsInstanceOfType(control) ? 1 : 0;
            foreach (Control child in control.Controls)
                n += Count(child, type);
            return n;
        }

        [Fact]
        public void TemplateSummaryShowsTheSettingsOfEachTickedService()
        {
            global::Minonex.CP.Lib.Globals.LoginLevelData["IconPath"] = "/images";
            global::Minonex.CP.ispadmin.site_plans.OrgTemplateWizard wizard = OnPage(new global::Minonex.CP.ispadmin.site_plans.OrgTemplateWizard());
            // Both services are ticked, and the wizard's position is set to page 4.
            wizard.Data["services"] = new Hashtable { { "selectServices", new Hashtable { { "serviceID1", true }, { "serviceID2", true } } } };
            wizard.Data["__position"] = 4;

            // Control.FindControl makes the wizard build its child controls, so page 4 is created.
            // Page 4 must show one ServiceInfoOptionsTable for each ticked service, 2 in all.
            wizard.FindControl("page4");

            Assert.Equal(2, Count(wizard, typeof(global::Minonex.CP.common.ServiceInfoOptionsTable)));
        }
        [Fact]
        public void NextOnTheResellerSummaryFinishesTheWizard()
        {
            // An empty pool list is answered.
            TestEngine.Answers["ListPools"] = new PoolDataList { items = new PoolData[0] };
            global::Minonex.CP.ispadmin.reseller.ResellerWizard wizard = OnPage(new global::Minonex.CP.ispadmin.reseller.ResellerWizard());
            wizard.Data["servicesData"] = new Hashtable { { "serviceID1", false }, { "serviceID2", false } };
            ((ArrayList)wizard.Data["__pages"])[0] = typeof(global::Minonex.CP.ispadmin.reseller.SummaryWizardPage);
            bool submitted = false;
            wizard.Submit += delegate { submitted = true; };
            wizard.FindControl("page1");
            // Runs the page's validators before the command; in ASP.NET, reading Page.IsValid
            // before validation has run throws.
            wizard.Page.Validate();

            typeof(global::Minonex.Lib.UI.Wizard.Wizard).GetMethod("Button_Command", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(wizard, new object[] { null, new System.Web.UI.WebControls.CommandEventArgs("next", null) });

            Assert.True(submitted);
        }
        [Fact]
        public void AddUserTemplateHandsTheEngineAUserTemplate()
        {
            // The user wizards look up the site "site.example", answered with no virtual services.
            TestEngine.Answers["GetSiteInfo"] = new SiteInfo(new SiteData { Name = "site.example" }, new VirtualServiceInfo[0]);
            global::Minonex.CP.siteadmin.usertemplates.UserTemplateWizard wizard = OnPage(new global::Minonex.CP.siteadmin.usertemplates.UserTemplateWizard("site.example"));
            wizard.Data["generalData"] = new Hashtable { { "name", "Basic" }, { "description", "mail only" }, { "enabled", false } };

            Submit(new global::Minonex.CP.siteadmin.usertemplates.add_user_template(), "_wizard", wizard);

            UserPlanInfo plan = (UserPlanInfo)Call("AddUserTemplate")[0];
            Assert.Equal("Basic", plan.Plan.Name);
            Assert.Equal("mail only", plan.Plan.Description);
            Assert.False(plan.Plan.Enabled);
            // No services are chosen, so the template carries no service configs.
            Assert.Empty(plan.ServicePlanConfigs);
        }
        [Fact]
        public void AddUserHandsTheEngineTheUserAsEntered()
        {
            TestEngine.Answers["GetSiteInfo"] = new SiteInfo(new SiteData { Name = "site.example" }, new VirtualServiceInfo[0]);
            global::Minonex.CP.siteadmin.users.UserWizard wizard = OnPage(new global::Minonex.CP.siteadmin.users.UserWizard("site.example"));
            // The middle name is a single space, and FullName must be "Ann Lee" with one space.
            // siteadmin true must become IsAdmin, and Enabled must be true even though it was
            // never entered.
            wizard.Data["generalData"] = new Hashtable { { "username", "ann" }, { "password", "pw" }, { "firstname", "Ann" },
                { "middlename", " " }, { "lastname", "Lee" }, { "siteadmin", true } };

            Submit(new global::Minonex.CP.siteadmin.users.add_user(), "_wizard", wizard);

            // The page hands the user to the engine through AsyncAddUser.
            UserInfo user = (UserInfo)Call("AsyncAddUser")[0];
            Assert.Equal("ann", user.User.UserName);
            Assert.Equal("Ann Lee", user.User.FullName);
            Assert.True(user.User.IsAdmin);
            Assert.True(user.User.Enabled);
        }
    }
}
