using System;
using System.Collections;
using System.IO;
using DiskQuotaTypeLibrary;
using Microsoft.Win32;
using Minonex.Remoting.WebHosting;
using Xunit;

namespace Tests.Backends
{
    // The WebHosting server object on a temporary data path (the appliance's SiteDataPath). Windows ACLs are not
    // here: Mono refuses them, so provisioning stops at the permissions step.
    public class WebHostingServerTests : IDisposable
    {
        const string Key = @"SOFTWARE\Minonex\WEBppliance";
        readonly string root = Path.Combine(Path.GetTempPath(), "be4-wh-" + Guid.NewGuid().ToString("N"));
        readonly object oldPath, oldIPs;
        readonly WebHostingRemoteService server = new WebHostingRemoteService();

        public WebHostingServerTests()
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
            {
                oldPath = k.GetValue("SiteDataPath");
                oldIPs = k.GetValue("NamebasedIP");
                k.SetValue("SiteDataPath", root);
            }
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
            {
                if (oldPath != null) k.SetValue("SiteDataPath", oldPath);
                if (oldIPs != null) k.SetValue("NamebasedIP", oldIPs);
            }
            Directory.Delete(root, true);
        }

        string Site { get { return root + @"\Domains\site.test"; } }

        static bool HasQuota(string user)
        {
            DiskQuotaControl q = new DiskQuotaControlClass();
            q.Initialize(Path.GetPathRoot(Path.GetTempPath()), false);
            try { q.FindUser(user); return true; } catch (ArgumentException) { return false; }
        }

        [Fact]
        public void ProvisionUndoesItsStepsWhenPermissionsCannotBeSet()
        {
            Hashtable ht = new Hashtable();
            ht["ip"] = "127.0.0.1"; ht["isipbased"] = false; ht["netmask"] = "255.0.0.0";
            ht["homedir"] = Site + @"\ROOT"; ht["domainfstpath"] = Site; ht["siteshortname"] = "site1";
            ht["configdir"] = Site + @"\Config"; ht["userdir"] = Site + @"\ROOT\Users";
            ht["adminname"] = "admin@site1"; ht["diskquota"] = 25;
            Exception e = Assert.Throws<Exception>(() => server.ProvisionWebHosting(ref ht));
            Assert.Equal("Unable to set permissions on file system", e.Message);
            Assert.False(Directory.Exists(Site));
            Assert.False(HasQuota("admin@site1"));
        }

        [Fact]
        public void DestroyRemovesTheSiteAndItsAdministratorsQuota()
        {
            Directory.CreateDirectory(Site + @"\ROOT\Users\u1");
            DiskQuotaControl q = new DiskQuotaControlClass();
            q.Initialize(Path.GetPathRoot(Path.GetTempPath()), true);
            q.AddUser("admin@site2").QuotaLimit = 1048576;
            Hashtable ht = new Hashtable();
            ht["isipbased"] = false; ht["homedir"] = Site; ht["adminname"] = "admin@site2";
            server.DestroyWebHosting(ref ht);
            Assert.False(Directory.Exists(Site));
            Assert.False(HasQuota("admin@site2"));
        }

        [Fact]
        public void UserProvisionRemovesOnlyAFolderItMade()
        {
            Hashtable ht = new Hashtable();
            ht["userhomedir"] = Site + @"\ROOT\Users\u1"; ht["username"] = "u1@site1";
            Assert.Equal("Unable to set permissions on the user's home directory", Assert.Throws<Exception>(() => server.ProvisionWebHostingUser(ref ht)).Message);
            Assert.False(Directory.Exists(Site + @"\ROOT\Users\u1"));
            Directory.CreateDirectory(Site + @"\ROOT\Users\u1");
            Assert.Throws<Exception>(() => server.ProvisionWebHostingUser(ref ht));
            Assert.True(Directory.Exists(Site + @"\ROOT\Users\u1"));
            server.DestroyWebHostingUser(ref ht);
            Assert.False(Directory.Exists(Site + @"\ROOT\Users\u1"));
        }

        [Fact]
        public void ExportLeavesOutExcludedFoldersAndImportBringsTheFilesBack()
        {
            Directory.CreateDirectory(Site + @"\ROOT\mail");
            Directory.CreateDirectory(Site + @"\ROOT\site");
            File.WriteAllText(Site + @"\ROOT\site\index.htm", "hi");
            server.ExportWebHosting(Site + @"\ROOT", root + @"\backup", new string[] { Site + @"\ROOT\mail" });
            Assert.False(Directory.Exists(root + @"\backup\mail"));
            Directory.Delete(Site, true);
            server.ImportWebHosting(root + @"\backup", Site + @"\ROOT");
            Assert.Equal("hi", File.ReadAllText(Site + @"\ROOT\site\index.htm"));
        }

        [Fact]
        public void DiskUsageIsInMegabytes()
        {
            Directory.CreateDirectory(Site + @"\ROOT\a");
            File.WriteAllBytes(Site + @"\ROOT\a\f", new byte[512 * 1024]);
            File.WriteAllBytes(Site + @"\ROOT\g", new byte[512 * 1024]);
            Assert.Equal(1.0, server.GetDiskUsage(Site + @"\ROOT"));
        }

        [Fact]
        public void BandwidthSumsTheLogLinesOfThePeriod()
        {
            Directory.CreateDirectory(Site + @"\ROOT\LogFiles\W3SVC7");
            Directory.CreateDirectory(Site + @"\ROOT\LogFiles\MSFTPSVC3");
            File.WriteAllLines(Site + @"\ROOT\LogFiles\W3SVC7\ex0601.log", new string[] {
                "#Fields: date time cs-uri-stem sc-bytes cs-bytes",
                "2006-01-01 10:00:00 /a 1000 100", "2006-01-02 10:00:00 /b 2000 200", "2006-02-01 10:00:00 /c 5000 500" });
            File.WriteAllLines(Site + @"\ROOT\LogFiles\MSFTPSVC3\ex0601.log", new string[] {
                "#Fields: time date cs-bytes sc-bytes", "11:00:00 2006-01-05 30 40" });
            const double GB = 1 << 30;
            BandWidth bw = server.GetBandwidthUsage(new DateTime(2006, 1, 1), new DateTime(2006, 1, 31), "site.test");
            Assert.Equal(new double[] { 300, 3000, 30, 40, 3370 },
                new double[] { bw.totalHttpIn * GB, bw.totalHttpOut * GB, bw.totalFtpIn * GB, bw.totalFtpOut * GB, bw.totalUsage * GB });
            Assert.Equal(8870, server.GetBandwidthUsage("site.test").totalUsage * GB);
        }

        [Fact]
        public void TheFtpSamplingIntervalReachesTheBandwidthReport()
        {
            new global::Minonex.Services.msftpsvc.Backend.msftpServiceComponentInstance(new global::Minonex.WVH.ServiceComponentInstanceData()).UpdateBWTimeInterval(4);
            Assert.Equal(4, server.GetBandwidthUsage("site.test").timeIntervalMSFTPSVC);
        }

        [Fact]
        public void NameBasedIPListCountsTheSitesOfEachAddress()
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
                k.SetValue("NamebasedIP", "127.0.0.2:1,127.0.0.3:0");
            server.UpdateNameBasedIPList("127.0.0.2", false);
            server.UpdateNameBasedIPList("127.0.0.3", true);
            server.UpdateNameBasedIPList("127.0.0.4", false);
            server.UpdateNameBasedIPList("127.0.0.5", true);
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Key))
                Assert.Equal("127.0.0.2:2,127.0.0.3:0,127.0.0.4:1", k.GetValue("NamebasedIP"));
            Assert.Equal("127.0.0.2", server.GetNameBasedIP());
        }
    }
}
