/*
 * Drives ODBCBackendServer against the registry it shares with Windows' ODBC manager. Dsn prepares
 * the ODBC.INI key and a SQL Server driver entry, and returns a fresh data source name. Sql builds
 * the property table the server takes. The tests then check the data source's own key, its entry
 * in the "ODBC Data Sources" list, refusal of a duplicate name and removal of both.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using Minonex.Services.ODBC.backend;
using Xunit;

namespace Tests.Minonex
{
    // The ODBC server object keeps a site's data sources in the registry (ODBC.INI), as Windows' ODBC manager reads them.
    public class ODBCBackendTests
    {
        static string Dsn()
        {
            // Ensures ODBC.INI exists before the server writes under it, and registers the driver
            // path that the new data source is expected to copy.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ODBC\ODBC.INI").Close();
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\SQL Server"))
                k.SetValue("Driver", @"C:\WINDOWS\System32\SQLSRV32.dll");
            // A random 8-character name keeps tests from clashing in the shared registry.
            return "dsn" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Builds the property table with Type "sql", which each test passes to the server.
        /// </summary>
        static Hashtable Sql(string database)
        {
            Hashtable props = new Hashtable();
            props["Type"] = "sql";
            props["Database"] = database;
            props["Description"] = "shop data";
            props["Server"] = "127.0.0.1";
            props["LastUser"] = "shop";
            return props;
        }

        [Fact]
        public void AddsASqlServerDataSourceAndListsIt()
        {
            string name = Dsn();
            new ODBCBackendServer().AddDataSource(name, Sql("shopdb"));

            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + name))
            {
                Assert.Equal(@"C:\WINDOWS\System32\SQLSRV32.dll", k.GetValue("Driver"));
                Assert.Equal("shopdb", k.GetValue("Database"));
            }
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources"))
                Assert.Equal("SQL Server", k.GetValue(name));
            // The properties read back for the "sql" type include the Server value given when
            // adding.
            Assert.Equal("127.0.0.1", new ODBCBackendServer().GetDataSourceProperties(name, "sql")["Server"]);
        }

        [Fact]
        public void RefusesASecondDataSourceOfTheSameName()
        {
            string name = Dsn();
            ODBCBackendServer server = new ODBCBackendServer();
            server.AddDataSource(name, Sql("one"));
            // Assert.Throws needs exactly Exception, and its message must mention that the name
            // already exists.
            Exception e = Assert.Throws<Exception>(() => server.AddDataSource(name, Sql("two")));
            Assert.Contains("already exists", e.Message);
        }

        [Fact]
        public void RemovesTheDataSourceAndItsListEntry()
        {
            string name = Dsn();
            ODBCBackendServer server = new ODBCBackendServer();
            server.AddDataSource(name, Sql("gone"));
            server.RemoveDataSource(name, "sql");

            // Removal deletes the data source's key and its value in the list.
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + name));
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources"))
                Assert.Null(k.GetValue(name));
        }
    }
}
