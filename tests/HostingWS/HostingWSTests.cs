/*
 * Tests the internal hosting web service class by loading it by name from the assembly of Reseller
 * and calling its members through reflection. NewService creates an instance and, when given a
 * FakeEngine, puts it into the service's conn field. The fake records each operation name and
 * argument array and returns the answer stored under that name, or null. Call picks a member by
 * name and argument count and unwraps TargetInvocationException, so tests see the service's own
 * exceptions; Nested builds the service's nested helper types the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.WebServices;
using Xunit;

namespace Tests.HostingWS
{
    /// <summary>
    /// The hosting web services (040, Minonex.WebServices.HostingWS, internal): its web methods and the
    /// rules they rest on, called through reflection. Where the code talks to the provisioning engine
    /// (not here) the engine connection field is set to FakeEngine, which answers the calls a test names.
    /// </summary>
    public class HostingWSTests
    {
        /// <summary>
        /// Loaded by its full name, because an internal type can't be named from this assembly.
        /// </summary>
        static readonly Type WS = typeof(Reseller).Assembly.GetType("Minonex.WebServices.HostingWS");

        /// <summary>Engine calls made and canned answers by operation name.</summary>
        class FakeEngine : IProvEngineConnProxy
        {
            public List<string> Calls = new List<string>();
            public List<object[]> Args = new List<object[]>();
            public Dictionary<string, object> Answers = new Dictionary<string, object>();
            /// <summary>
            /// Reads the answer stored for VerifyLogin; if none is stored, the dictionary indexer
            /// throws KeyNotFoundException.
            /// </summary>
            public LoginInfo Login { get { return (LoginInfo)Answers["VerifyLogin"]; } }
            /// <summary>
            /// The credential setters do nothing, so whatever credentials the service passes, the
            /// stored answers decide the outcome.
            /// </summary>
            public void SetLoginInfo(string username, string password, string childName, bool verify) {}
            public void SetLoginPass(string password) {}
            /// <summary>
            /// Calls and Args are appended together, so index i in both describes the same call;
            /// tests rely on this when they use IndexOf on Calls to find arguments.
            /// </summary>
            public object InvokeMethod(string method, params object[] args)
            {
                Calls.Add(method);
                Args.Add(args);
                object answer;
                // An operation with no stored answer returns null instead of failing.
                return Answers.TryGetValue(method, out answer) ? answer : null;
            }
        }

        static object NewService(FakeEngine engine)
        {
            // true lets Activator use a non-public constructor.
            object ws = Activator.CreateInstance(WS, true);
            if (engine != null)
                WS.GetField("conn").SetValue(ws, engine);
            return ws;
        }

        static object Call(object target, string name, params object[] args)
        {
            // A Type target means a static call: members are searched on that type and invoked
            // with a null instance.
            Type t = target as Type ?? target.GetType();
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Only the name and parameter count are matched, so the first member found with
                // that many parameters is invoked; Invoke is left to check the argument types.
                if (m.Name == name && m.GetParameters().Length == args.Length)
                {
                    try { return m.Invoke(target is Type ? null : target, args); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                }
            }
            throw new MissingMethodException(t.Name, name);
        }

        static object Nested(string name, params object[] args)
        {
            // The nested type may be private. Activator picks its constructor from the types of
            // the arguments given.
            Type t = WS.GetNestedType(name, BindingFlags.NonPublic | BindingFlags.Public);
            try { return Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        [Fact]
        public void WebMethodLogsInAtTheEngineFirst_NoEngineHereFailsToConnect()
        {
            // GetPTList: the credentials become the engine connection (Minonex.PEConnection.WWP), whose
            // login check is the first engine call; no engine listens here.
            object ws = NewService(null);
            Exception e = Assert.ThrowsAny<Exception>(() => Call(ws, "GetPTList", "", "admin", "wrong"));
            // IsType requires exactly WebException, not a subclass of it.
            Assert.IsType<System.Net.WebException>(e);
        }

        [Fact]
        public void EngineCallWithoutCredentialsIsRefused()
        {
            object ws = NewService(null);
            // With conn not set and no credentials sent, the call is refused before any engine is
            // contacted.
            Exception e = Assert.ThrowsAny<Exception>(() => Call(ws, "InvokeMethod", "VerifyLogin", new object[0]));
            Assert.Equal("Auth info needs to be sent with SOAP request", e.Message);
        }

        [Fact]
        public void LoginMustHaveOneOfTheMethodsRoles()
        {
            FakeEngine engine = new FakeEngine();
            LoginInfo login = new LoginInfo();
            login.role = LoginRole.RSRole;
            engine.Answers["VerifyLogin"] = login;
            object ws = NewService(engine);

            // An RSRole login is in this allowed list, so the call returns normally. The next call
            // allows only Administrator and fails with the message.
            Call(ws, "VerifyLogin", (object)new LoginRole[] { LoginRole.Administrator, LoginRole.RSRole });
            Exception e = Assert.ThrowsAny<Exception>(() => Call(ws, "VerifyLogin", (object)new LoginRole[] { LoginRole.Administrator }));
            Assert.Equal("User is not allowed to perform this operation", e.Message);
        }

        static string UserRecord(string plan)
        {
            // name, password, plan, first, middle, last, admin, email, phone, description, enabled,
            // street ... secret answer, password retrieval attempts
            return "jdoe,secret," + plan + ",John,,Doe,yes,j@x.example,,,," + "Main St,Town,ST,US,Co,Dept,Office,alt@x.example,Q,A, 3";
        }

        [Fact]
        public void AddUserBuildsTheUserFromTheRecordTemplateAndSite()
        {
            FakeEngine engine = new FakeEngine();
            UserPlanInfo plan = new UserPlanInfo();
            // The plan has to be enabled; a disabled one makes constructUserInfo throw
            // PlanDisabledException, as a later test shows.
            plan.Plan.Enabled = true;
            plan.ServicePlanConfigs = new ServicePlanConfigInfo[] { new ServicePlanConfigInfo() };
            plan.ServicePlanConfigs[0].ServicePlanConfig.ServiceID = new ServiceKey();
            plan.ServicePlanConfigs[0].ServicePlanConfig.ServiceID.ID = 5;
            plan.ServicePlanConfigs[0].ServicePlanConfig.config = new EDictionary();
            ServiceComponentPlanConfigData pc = new ServiceComponentPlanConfigData();
            pc.ServiceComponentID = new ServiceComponentKey();
            pc.ServiceComponentID.ID = 7;
            pc.config = new EDictionary();
            // UserLog true in the plan's component config is expected to reach the user's msftpsvc
            // component.
            pc.config["UserLog"] = true;
            plan.ServicePlanConfigs[0].ServiceComponentPlanConfigs = new ServiceComponentPlanConfigData[] { pc };
            engine.Answers["GetUserTemplateInfo"] = plan;

            SiteInfo site = new SiteInfo();
            VirtualServiceInfo vs = new VirtualServiceInfo();
            vs.VirtualService = new VirtualServiceData();
            // The site's service shares the plan's ServiceID object, and its component shares
            // ServiceComponentID 7. This pairs the site's component name msftpsvc with the plan's
            // component config.
            vs.VirtualService.ServiceID = plan.ServicePlanConfigs[0].ServicePlanConfig.ServiceID;
            vs.VirtualService.ServiceName = "WebHosting";
            vs.VirtualService.Status = true;
            VirtualServiceComponentData vsc = new VirtualServiceComponentData();
            vsc.ServiceComponentID = pc.ServiceComponentID;
            vsc.Name = "msftpsvc";
            vs.VirtualServiceComponents = new VirtualServiceComponentData[] { vsc };
            site.Services = new VirtualServiceInfo[] { vs };
            engine.Answers["GetSiteInfo"] = site;

            UserInfo user = (UserInfo)Call(NewService(engine), "constructUserInfo", UserRecord("Basic"), new OUKey("x.example"));

            // "John" and "Doe" are joined by one space; the empty middle name adds nothing.
            Assert.Equal("John Doe", user.User.FullName);
            Assert.True(user.User.IsAdmin);
            // The enabled field is empty, so the user comes out disabled.
            Assert.False(user.User.Enabled);
            Assert.Equal(3, user.User.PasswordRetrievalAttempts);
            Assert.Equal("msftpsvc", user.Services[0].Components[0].Name);
            Assert.Equal(true, user.Services[0].Components[0].config["UserLog"]);
            // The first engine call's first argument is a PlanDefKey named after the record's
            // third field.
            Assert.Equal("Basic", ((PlanDefKey)engine.Args[0][0]).Name);
        }

        [Fact]
        public void UserRecordWithoutNamePasswordOrPlanIsRefusedBeforeTheEngine()
        {
            FakeEngine engine = new FakeEngine();
            // The password field is a single space and counts as missing. The empty Calls list
            // proves the check comes before any engine call.
            Assert.Throws<InvalidCSVRecordFormatException>(() => Call(NewService(engine), "constructUserInfo", "jdoe, ,Basic", new OUKey("x.example")));
            Assert.Empty(engine.Calls);
        }

        [Fact]
        public void DisabledUserTemplateIsRefused()
        {
            FakeEngine engine = new FakeEngine();
            UserPlanInfo plan = new UserPlanInfo();
            plan.Plan.Name = "Basic";
            plan.Plan.Enabled = false;
            engine.Answers["GetUserTemplateInfo"] = plan;
            Assert.Throws<PlanDisabledException>(() => Call(NewService(engine), "constructUserInfo", UserRecord("Basic"), new OUKey("x.example")));
            // The disabled template is refused after the template lookup and before the site is
            // read.
            Assert.DoesNotContain("GetSiteInfo", engine.Calls);
        }

        [Fact]
        public void ResellerQuotaIsReportedAsSoldLimitUsage()
        {
            // The arguments are the object to fill, the quota name, and three values; the values
            // are joined in order, as "10,20,5", into the property the quota name selects.
            object[] args = { new ResellerForUpdate(), "Bandwidth", "10", "20", "5" };
            Call(NewService(null), "MapQuotaValues", args);
            Assert.Equal("10,20,5", ((ResellerForUpdate)args[0]).Bandwidth);

            args[1] = "No such quota";
            Call(NewService(null), "MapQuotaValues", args);
            Assert.Equal("0", ((ResellerForUpdate)args[0]).DiskSpace);
        }

        [Fact]
        public void UpdatedComponentConfigTakesOnlyKeysItHad()
        {
            Hashtable xml = new Hashtable { { "A", 1 }, { "B", 2 } };
            Hashtable config = new Hashtable { { "A", 0 } };
            // GetFinalTable updates config in place and returns it. A takes 1 from the xml table,
            // while B, which config did not have, is not added.
            Hashtable final = (Hashtable)Call(NewService(null), "GetFinalTable", xml, config);
            Assert.Same(config, final);
            Assert.Equal(1, final["A"]);
            Assert.False(final.ContainsKey("B"));
        }

        [Fact]
        public void ExportLeavesThePathToTheEngine_ImportTakesTheCallersPath()
        {
            SiteExportImport o = new SiteExportImport();
            o.SiteShortName = "x.example";
            o.ExportImportPath = "/backups/x";
            o.WithAllUsers = true;
            object ws = NewService(null);
            // The same options go both ways; only the flag differs, true for export and false for
            // import.
            ExportImportOptionsSite[] export = (ExportImportOptionsSite[])Call(ws, "_PrepareOrgEIData", new[] { o }, true);
            ExportImportOptionsSite[] import = (ExportImportOptionsSite[])Call(ws, "_PrepareOrgEIData", new[] { o }, false);
            // Export leaves the folder empty, while import copies ExportImportPath. Import also
            // sets WithAllServices, although only WithAllUsers was set on the options.
            Assert.Equal("", export[0].SiteFolderLocation);
            Assert.Equal("/backups/x", import[0].SiteFolderLocation);
            Assert.True(import[0].WithAllUsers);
            Assert.True(import[0].WithAllServices);
        }

        [Fact]
        public void UserUpdateCarriesOnlyTheServicesItNames()
        {
            UserForUpdate u = new UserForUpdate();
            u.msftpsvc = new User_MSFTPSVC();
            // Only msftpsvc is set on the user, so only it appears. Its table has IISPermWrite
            // even though no field was set.
            Hashtable ht = (Hashtable)Call(NewService(null), "GetServicComponentFromUser", u);
            Assert.True(ht.ContainsKey("msftpsvc"));
            Assert.True(((Hashtable)ht["msftpsvc"]).ContainsKey("IISPermWrite"));
            Assert.False(ht.ContainsKey("mail"));
        }

        [Fact]
        public void PowerToolListIsSentAsIds()
        {
            powertools p = new powertools();
            // With PowerToolList unset, the key is absent. "3,7" is split on commas and sent as
            // the int array {3, 7}.
            Assert.False(p.Gethashtable().ContainsKey("PowerToolList"));
            p.PowerToolList = "3,7";
            Assert.Equal(new[] { 3, 7 }, (int[])p.Gethashtable()["PowerToolList"]);
        }

        [Fact]
        public void NewSiteGetsTheTemplatesServicesAndTheSetConfig()
        {
            FakeEngine engine = new FakeEngine();
            SitePlanInfo plan = new SitePlanInfo();
            plan.ServicePlanConfigs = new ServicePlanConfigInfo[] { new ServicePlanConfigInfo() };
            plan.ServicePlanConfigs[0].ServicePlanConfig.ServiceName = "WebHosting";
            plan.ServicePlanConfigs[0].ServicePlanConfig.ServiceVersion = "2.0.0";
            plan.ServicePlanConfigs[0].ServiceComponentPlanConfigs = new ServiceComponentPlanConfigData[0];
            engine.Answers["GetSiteTemplateInfo"] = plan;
            object ws = NewService(engine);

            SiteData data = new SiteData();
            UserData admin = new UserData();
            // A new-site helper built from the plan name "Gold", the site data, the admin user and
            // the service. The plan is read through GetSiteTemplateInfo.
            object site = Nested("SiteObject", "Gold", data, admin, ws);
            Hashtable config = (Hashtable)Call(site, "GetServiceConfig", "WebHosting", "2.0.0");
            // The table returned by GetServiceConfig is changed and handed back; SetServiceConfig
            // makes it the service config sent with the site.
            config.Add("IsIpbased", false);
            Call(site, "SetServiceConfig", "WebHosting", "2.0.0", config);
            // Adds component "mail" 1.5.0 to the WebHosting 2.0.0 service; it shows up as that
            // service's first component in AddSite.
            Call(site, "AddServiceComponent", "WebHosting", "2.0.0", "mail", "1.5.0", new Hashtable());
            Call(site, "Save");

            // AddSite is expected as the second engine call, after one earlier call.
            Assert.Equal("AddSite", engine.Calls[1]);
            // AddSite gets the SiteInfo and the admin user; both are checked by reference.
            SiteInfo sent = (SiteInfo)engine.Args[1][0];
            Assert.Same(data, sent.Site);
            Assert.Same(admin, engine.Args[1][1]);
            Assert.Equal(false, sent.Services[0].VirtualService.config["IsIpbased"]);
            Assert.Equal("mail", sent.Services[0].VirtualServiceComponents[0].Name);
        }

        [Fact]
        public void SiteWithoutTheServiceIsRefused()
        {
            FakeEngine engine = new FakeEngine();
            SiteInfo info = new SiteInfo();
            info.Services = new VirtualServiceInfo[0];
            engine.Answers["GetSiteInfo"] = info;
            // The two-argument form names an existing site. Its GetSiteInfo answer has no
            // services, so asking for WebHosting 2.0.0 fails with a message naming the service and
            // version.
            object site = Nested("SiteObject", "x.example", NewService(engine));
            Exception e = Assert.ThrowsAny<Exception>(() => Call(site, "GetServiceConfig", "WebHosting", "2.0.0"));
            Assert.Equal("The site has no service WebHosting 2.0.0.", e.Message);
        }

        [Fact]
        public void ResellerCapacityIsSetByDelegatingOrRevokingTheDifference()
        {
            FakeEngine engine = new FakeEngine();
            ResellerInfo reseller = new ResellerInfo();
            reseller.Reseller = new ResellerData();
            reseller.Reseller.OUID = new OUKey("res");
            reseller.Services = new ResellerServiceInfo[0];
            engine.Answers["GetResellerInfo"] = reseller;
            engine.Answers["ListResources"] = new ResourceDetailsList();
            PoolDataList pools = new PoolDataList();
            // Capacity is set per pool; the pool list has one pool, named "Base Pool".
            pools.items = new PoolData[] { new PoolData(1) };
            pools.items[0].name = "Base Pool";
            pools.totalCount = 1;
            engine.Answers["ListPools"] = pools;
            ResellerServiceInfo rs = new ResellerServiceInfo();
            rs.Data = new ResellerServiceData();
            rs.Data.ServiceName = "WebHosting";
            rs.Data.ServiceVersion = "2.0.0";
            QuotaData q = new QuotaData();
            q.quotaTypeData = new QuotaTypeData();
            q.quotaTypeData.name = "Bandwidth";
            q.quotaTypeId = "3";
            q.quotaGroupId = "4";
            q.limit = 10.0;
            q.isFinite = true;
            rs.Quotas = new QuotaData[] { q };
            // The reseller currently holds a finite Bandwidth limit of 10 for WebHosting 2.0.0.
            engine.Answers["GetResellerCapacity"] = new ResellerServiceInfo[] { rs };
            engine.Answers["GetServiceInfoList"] = new ServiceInfo[0];
            object ws = NewService(engine);

            object roo = Nested("ResellerObject", "res", ws);
            Assert.Equal(10.0, ((Hashtable)Call(roo, "GetCapacity", "WebHosting", "2.0.0", "Base Pool"))["Bandwidth"]);
            // Setting 25 against the current 10 delegates the difference, 25 - 10 = 15, and
            // revokes nothing.
            Call(roo, "SetCapacity", "WebHosting", "2.0.0", new Hashtable { { "Bandwidth", 25 } }, "Base Pool");
            Call(roo, "Save");
            int i = engine.Calls.IndexOf("DelegateCapacity");
            // The fourth argument of DelegateCapacity is the quota array carrying the difference.
            Assert.Equal(15.0, ((QuotaData[])engine.Args[i][3])[0].limit);
            Assert.DoesNotContain("RevokeCapacity", engine.Calls);

            // The comparison is still against 10, not against the 25 set before, so 4 revokes 10 -
            // 4 = 6.
            Call(roo, "SetCapacity", "WebHosting", "2.0.0", new Hashtable { { "Bandwidth", 4 } }, "Base Pool");
            Call(roo, "Save");
            i = engine.Calls.IndexOf("RevokeCapacity");
            Assert.Equal(6.0, ((QuotaData[])engine.Args[i][3])[0].limit);
        }
    }
}
