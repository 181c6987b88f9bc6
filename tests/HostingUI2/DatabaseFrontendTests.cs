/*
 * Checks that the database back-end wrappers send their calls through the test engine on the
 * component selected in the login data. Each test starts with TestEngine.Use, primes Answers per
 * method name and then reads Calls. Each entry in Calls is an array of the component key, the
 * method name and the argument array.
 */
using System;
using System.Collections;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.Services.MySQL;
using Minonex.Services.MSSQL;
using Minonex.WVH;
using Xunit;

namespace Tests.HostingUI2
{
    // 097 MySQL / 095 MSSQL front ends: the site administrator's database pages call the site's back end
    // through the engine, on the service component the panel has selected.
    [Collection("engine")]
    public class DatabaseFrontendTests
    {
        [Fact]
        public void SiteAdminManagesMySQLDatabases()
        {
            TestEngine.Use();
            VirtualServiceComponentKey vsc = new VirtualServiceComponentKey(42);
            Globals.LoginLevelData["SelectedVirtualServiceComponent"] = vsc;
            // Answers are keyed by the method name the wrapper calls on the engine.
            TestEngine.Answers["ListMySQLDatabases"] = new string[] { "example_com___shop", "example_com___blog" };
            EDictionary user = new EDictionary();
            user["user"] = "example_com";
            TestEngine.Answers["GetMySQLUser"] = user;

            MySQLVSCBackend backend = new MySQLVSCBackend();
            Assert.Equal(new string[] { "example_com___shop", "example_com___blog" }, backend.ListMySQLDatabases());
            backend.AddMySQLDatabase("example_com___new");
            Assert.Equal("example_com", backend.GetMySQLUser());

            // Calls[1] is the add, after the list call at index 0. Its entry holds the very key
            // object that was selected, the method name and the arguments.
            object[] add = (object[])TestEngine.Calls[1];
            Assert.Same(vsc, add[0]);
            Assert.Equal("AddMySQLDatabase", add[1]);
            Assert.Equal(new object[] { "example_com___new" }, (object[])add[2]);
        }

        [Fact]
        public void MSSQLBackendCallsNeedASelectedComponent()
        {
            TestEngine.Use();
            Globals.LoginLevelData.Remove("SelectedVirtualServiceComponent");
            // With no selected component the wrapper throws before any call reaches the engine.
            Assert.Throws<InvalidOperationException>(() => new MSSQLSvcVSCBackend().ListMSSQLDatabases());
            Assert.Empty(TestEngine.Calls);

            Globals.LoginLevelData["SelectedVirtualServiceComponent"] = new VirtualServiceComponentKey(7);
            // The wrapper reads the component's settings when made and stores what the page changes.
            TestEngine.ComponentConfig["EnableDBMgmt"] = false;
            TestEngine.ComponentConfig["TotalDatabaseCount"] = 3;
            // The settings come from ComponentConfig when the wrapper is made, and
            // SaveConfigChanges writes the changed value into Saved.
            MSSQLSvcVSCBackend backend = new MSSQLSvcVSCBackend();
            Assert.False(backend.Config.EnableDBMgmt);
            Assert.Equal(3, backend.Config.TotalDatabaseCount);
            backend.Config.EnableDBMgmt = true;
            backend.SaveConfigChanges();
            Assert.Equal(true, TestEngine.Saved["EnableDBMgmt"]);

            EDictionary url = new EDictionary();
            url["url"] = "http://127.0.0.1/sqlweb";
            TestEngine.Answers["GetMSSQLUrl"] = url;
            // A fresh wrapper reads the url entry out of the dictionary the engine returns.
            Assert.Equal("http://127.0.0.1/sqlweb", new MSSQLSvcVSCBackend().GetMSSQLUrl());
            // A call without arguments still sends an (empty) argument list.
            Assert.Empty((object[])((object[])TestEngine.Calls[0])[2]);
        }
    }
}
