/*
 * Runs the MySQL back end's site component against a live MariaDB server and checks each result
 * with SQL run through the command-line client as the server's root. The static constructor builds
 * the shared fixture in order: it finds the client, links it and the server's data folder under a
 * temporary home, writes the back end's keys, and then creates the panel's login with a fresh
 * password and full grants. Each test instance gets its own tag, home folder and database names,
 * and Dispose drops whatever the test left behind.
 */
using System;
using System.IO;
using System.Reflection;
using Minonex.Lib.Backend;
using Minonex.ResourceManager;
using Minonex.Services.MySQL.backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;
using Program = Tests.Minonex.Program;

namespace Tests.Backends
{
    // 096 against this machine's MariaDB (.ci/run starts it; tests run as the OS root, which
    // the server lets in as its root). Once per run the panel's database account is made with a
    // new password, and the back end's keys point at a folder whose bin/mysql is the client and
    // whose data is the server's data folder.
    public class MySQLBackendTests : IDisposable
    {
        class SiteService : IVirtualService
        {
            public VirtualServiceData Data { get { return new VirtualServiceData(); } }
            public VirtualServiceInfo Info { get { return new VirtualServiceInfo(); } }
        }

        /// <summary>
        /// Field initializers run before the static constructor body, so password and fqdn are
        /// ready when Keys and the login creation use them; the other three are set in the
        /// constructor.
        /// </summary>
        static readonly string client, mysqlHome, dataDir, password = Guid.NewGuid().ToString("N"), fqdn = "h" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".test";

        static MySQLBackendTests()
        {
            // PATH is split on ':' and the first folder that holds a file named mysql is used.
            string dir = Array.Find(Environment.GetEnvironmentVariable("PATH").Split(':'), d => File.Exists(Path.Combine(d, "mysql")));
            if (dir == null)
                throw new Exception("no mysql client on PATH (apt-get install mariadb-server)");
            client = Path.Combine(dir, "mysql");
            mysqlHome = Program.TempDir() + "/";
            Directory.CreateDirectory(mysqlHome + "bin");
            FileSystemManager.Linkd(mysqlHome + "bin/mysql", client, false);
            // The server reports its own data folder, and the data link under the home points
            // there.
            dataDir = Root("select @@datadir").Trim();
            FileSystemManager.Linkd(mysqlHome + "data", dataDir, false);
            Keys();
            // The panel's login name is read from the library's private static field, so the login
            // made here is the one the back end uses.
            string login = (string)typeof(MySQLBackendLib).GetField("MYSQLROOTUSER", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // create or replace does not fail if the login is left over from an earlier run, and
            // with grant option lets that login grant rights to site logins.
            Root("create or replace user '" + login + "'@localhost identified by '" + password + "';"
                + "grant all on *.* to '" + login + "'@localhost with grant option");
        }

        // Written again by each test: the registry file store is shared with the other tests.
        static void Keys()
        {
            // The server name set here is the host that site logins get besides localhost.
            Program.Appliance("ServerFQDN", fqdn);
            Program.Key(Constants.SVCCOMPKEY + @"\mysql\backend", "MysqlPath", mysqlHome, "MysqlMinonexPassword", password);
        }

        static string Root(string sql)
        {
            // With -N -B -r the client prints bare rows, each ending in a newline, so an empty
            // result comes back as "" in the assertions.
            return Util.Run(client, sql, "-N -B -r", null, 30000);
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so every test has its own six-character tag,
        /// home folder and database names.
        /// </summary>
        readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 6), home = Program.TempDir();
        readonly UserData admin = new UserData();
        readonly string dbUser, a, b;

        public MySQLBackendTests()
        {
            Keys();
            Directory.CreateDirectory(home + "/mysql");
            admin.UserName = "a" + tag + "@site.test";
            // The quote in the password tests the quoting both when the login is made and when
            // VerifyPassword checks it.
            admin.Password = "p'" + tag;
            dbUser = MySQLBackendLib.GetDBUserNameFromSiteUserName(admin.UserName);
            a = "t" + tag + "_a";
            b = "t" + tag + "_b";
        }

        public void Dispose()
        {
            // Runs after every test, passed or failed; the login is dropped for both hosts a
            // provisioned site gets.
            Root("drop database if exists `" + a + "`; drop database if exists `" + b + "`;"
                + "delete from mysql.db where user = '" + dbUser + "'; drop user if exists '" + dbUser + "'@localhost, '" + dbUser + "'@'" + fqdn + "'");
        }

        MySQLVirtualServiceComponent Component(string list, int total)
        {
            VirtualServiceComponentData data = new VirtualServiceComponentData();
            data.config["DatabaseList"] = list;
            // The count follows the list: "" gives 0, "x" gives 1 and "a,b" gives 2.
            data.config["CurrentDatabaseCount"] = list == "" ? 0 : list.Split(',').Length;
            data.config["TotalDatabaseCount"] = total;
            SiteData site = new SiteData();
            site.Name = "site.test";
            MySQLVirtualServiceComponent c = new MySQLVirtualServiceComponent(data, new SiteService(), site);
            StringProperty homedir = delegate { return home; };
            ConfigGetMainAdminData getAdmin = delegate { return admin; };
            // The private delegate fields are filled by reflection with the test's home folder and
            // admin; the login's name comes from the admin's name, as dbUser shows.
            typeof(MySQLVirtualServiceComponent).GetField("HomeDirectory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, homedir);
            typeof(MySQLVirtualServiceComponent).GetField("GetMainAdminData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, getAdmin);
            return c;
        }

        MySQLVirtualServiceComponent Provisioned(int total, params string[] dbs)
        {
            // Provisioning starts from an empty list, and each name is then added in order; a
            // total of -1 lets several databases be added in the tests below.
            MySQLVirtualServiceComponent c = Component("", total);
            c.Provision();
            foreach (string db in dbs)
                c.AddMySQLDatabase(db);
            return c;
        }

        // The site login's rows in mysql.db (host:database, '_' escaped as in the grant) are for these hosts.
        void GrantedTo(params string[] hosts)
        {
            string rows = "";
            foreach (string host in hosts)
                rows += host + ":" + a.Replace("_", "\\_") + "\n";
            // Ordering by host = 'localhost' puts false before true, so the server-name row comes
            // first and the localhost row last; a database "t<tag>_a" shows up as "t<tag>\_a".
            Assert.Equal(rows, Root("select concat(host, ':', db) from mysql.db where user = '" + dbUser + "' order by host = 'localhost'"));
        }

        [Fact]
        public void ProvisionMakesALoginWithNoDatabase()
        {
            MySQLVirtualServiceComponent c = Component("x", 5);
            c.Provision();
            Assert.Equal(fqdn + "\nlocalhost\n", Root("select host from mysql.user where user = '" + dbUser + "' order by host = 'localhost'"));
            GrantedTo();
            Assert.True(MySQLBackendLib.VerifyPassword(dbUser, admin.Password));
            Assert.False(MySQLBackendLib.VerifyPassword(dbUser, "wrong"));
            // The list "x" and count 1 passed in are reset: after provisioning the count is 0 and
            // the list is empty.
            Assert.Equal(0, c.Data.config["CurrentDatabaseCount"]);
            Assert.Equal("", c.Data.config["DatabaseList"]);
        }

        [Fact]
        public void AddDatabaseCreatesGrantsLinksAndCountsIt()
        {
            MySQLVirtualServiceComponent c = Provisioned(1, a);
            Assert.Equal(a + "\n", Root("show databases like '" + a + "'"));
            GrantedTo(fqdn, "localhost");
            Assert.True(Directory.Exists(home + "/mysql/" + a));
            Assert.Equal(new[] { a }, c.ListMySQLDatabases());
            QuotaData quota = new QuotaData();
            quota.quotaTypeId = global::Minonex.Services.MySQL.GUIDs.NumDatabases;
            c.GetUsageAndAllocations(new[] { quota });
            // With a total of 1 and one database, usage is 1, so a second add is refused and b is
            // never created.
            Assert.Equal(1, quota.usage);
            Exception e = Assert.Throws<Exception>(() => c.AddMySQLDatabase(b));
            Assert.Contains("Quota exceeded", e.Message);
            Assert.Equal("", Root("show databases like '" + b + "'"));
        }

        [Fact]
        public void AddingAnExistingDatabaseFailsAndKeepsIt()
        {
            Root("create database `" + a + "`; create table `" + a + "`.kept (i int)");
            MySQLVirtualServiceComponent c = Provisioned(-1);
            // The database exists already, so the add fails without dropping it, listing it or
            // granting it.
            Assert.Throws<Exception>(() => c.AddMySQLDatabase(a));
            Assert.Equal("kept\n", Root("show tables from `" + a + "`"));
            Assert.Equal("", c.Data.config["DatabaseList"]);
            GrantedTo();
        }

        [Fact]
        public void ANameOutsideTheDataFolderIsRefused()
        {
            // A name climbing out with ../ is refused, and no database carrying the tag is made.
            Assert.Throws<ArgumentException>(() => Component("", -1).AddMySQLDatabase("../" + a));
            Assert.Equal("", Root("show databases like '%" + tag + "%'"));
        }

        [Fact]
        public void UpdateDBRunsAToolsSqlInItsDatabase()
        {
            Provisioned(-1, a);
            MySQLBackendLib.UpdateDB(a, "create table tool (i int); insert into tool values (7)");
            Assert.Equal("7\n", Root("select i from `" + a + "`.tool"));
        }

        [Fact]
        public void StopRevokesAndUnlinksAndStartGivesBack()
        {
            MySQLVirtualServiceComponent c = Provisioned(-1, a);
            c.Stop();
            // Stopping keeps only the server-name grant and removes the database's folder under
            // the home; starting brings back the localhost grant and the folder.
            GrantedTo(fqdn);
            Assert.False(Directory.Exists(home + "/mysql/" + a));
            c.Start();
            GrantedTo(fqdn, "localhost");
            Assert.True(Directory.Exists(home + "/mysql/" + a));
        }

        [Fact]
        public void DeleteDatabaseDropsItAndKeepsTheLogin()
        {
            MySQLVirtualServiceComponent c = Provisioned(-1, a, b);
            c.DeleteMySQLDatabase(a);
            // Only b remains, the list and count follow it, and the login still accepts the
            // admin's password.
            Assert.Equal(b + "\n", Root("show databases like 't" + tag + "%'"));
            Assert.Equal(b, c.Data.config["DatabaseList"]);
            Assert.Equal(1, c.Data.config["CurrentDatabaseCount"]);
            Assert.True(MySQLBackendLib.VerifyPassword(dbUser, admin.Password));
        }

        [Fact]
        public void DestroyDropsEveryDatabaseAndTheLogin()
        {
            MySQLVirtualServiceComponent c = Provisioned(-1, a, b);
            c.Destroy();
            Assert.Equal("", Root("show databases like 't" + tag + "%'"));
            Assert.Equal("", Root("select host from mysql.user where user = '" + dbUser + "'"));
            Assert.Equal("", c.Data.config["DatabaseList"]);
        }

        [Fact]
        public void ExportThenImportBringsTheDatabaseBack()
        {
            MySQLVirtualServiceComponent c = Provisioned(-1, a);
            string export = Program.TempDir();
            c.Export(export);
            // The export holds a copy of the database's folder, db.opt included, under mysql_data.
            Assert.True(File.Exists(export + "/mysql_data/" + a + "/db.opt"));
            c.Destroy();
            MySQLVirtualServiceComponent again = Component("", -1);
            // A new component with an empty list imports it, and the database, both grants and the
            // list come back.
            again.Import(export);
            Assert.Equal(a + "\n", Root("show databases like 't" + tag + "%'"));
            GrantedTo(fqdn, "localhost");
            Assert.Equal(a, again.Data.config["DatabaseList"]);
            // The copy is the test's (root's); the server's own account has to own it to drop it.
            Util.Run("chown", "-R --reference=" + dataDir + " " + dataDir + a);
        }
    }
}
