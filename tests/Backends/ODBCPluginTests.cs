/*
 * Adds one SQL data source through the ODBC server object, then deletes it through a site's ODBC
 * component and checks the registry entry, the site's list and its SQL count.
 */
using System.Collections;
using Microsoft.Win32;
using Minonex.Lib.WVH;
using Minonex.Services.ODBC.backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;
using Program = Tests.Minonex.Program;

namespace Tests.Backends
{
    // Appliance mode: the site's ODBC component calls the ODBC server object (data sources in the registry's ODBC.INI).
    public class ODBCPluginTests
    {
        class SiteService : IVirtualService
        {
            public VirtualServiceData Data { get { return new VirtualServiceData(); } }
            public VirtualServiceInfo Info { get { return new VirtualServiceInfo(); } }
        }

        [Fact]
        public void DeletingADataSourceTakesItOffTheServerTheSitesListAndItsCount()
        {
            Program.Appliance("ServerIP", "127.0.0.1");
            // The data source root and the SQL Server driver entry are put in place before the
            // data source is added.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ODBC\ODBC.INI").Close();
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\SQL Server"))
                k.SetValue("Driver", @"C:\WINDOWS\System32\SQLSRV32.dll");
            // A random name keeps this source apart from any others in the shared registry.
            string name = "dsn" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            Hashtable props = new Hashtable();
            props["Type"] = "sql"; props["Database"] = "shop"; props["Server"] = "127.0.0.1"; props["Description"] = "shop"; props["LastUser"] = "shop";
            new ODBCBackendServer().AddDataSource(name, props);

            VirtualServiceComponentData data = new VirtualServiceComponentData();
            data.config = new EDictionary();
            // Entries are name:type pairs joined by commas; only the named sql entry goes, the
            // access entry stays, and the SQL count drops from 1 to 0.
            data.config["DSNList"] = "keep:access," + name + ":sql";
            data.config["CurrentSQLDSNCount"] = 1;
            SiteData site = new SiteData(); site.OUID = new OUKey(1);
            new ODBCVirtualServiceComponent(data, new SiteService(), site).DeleteDataSource(name, "sql");

            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + name));
            Assert.Equal("keep:access", data.config["DSNList"]);
            Assert.Equal(0, data.config["CurrentSQLDSNCount"]);
        }
    }
}
