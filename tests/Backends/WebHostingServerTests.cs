/*
 * Runs the web hosting server's bandwidth report against W3C-style log files written under a
 * throwaway data directory. The constructor points the SiteDataPath registry value at that
 * directory. Dispose puts back the earlier SiteDataPath and NamebasedIP values and deletes the
 * directory, so each test reads only the logs it writes itself. The report gives sizes in
 * gigabytes, and the assertions multiply them by 2^30 to compare byte counts.
 */
using System;
using System.Collections;
using System.IO;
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
        /// <summary>
        /// Each instance gets its own directory named by a fresh GUID, so instances never share log
        /// files.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "be4-wh-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// These hold the earlier registry values for Dispose; each is null when the value was
        /// absent.
        /// </summary>
        readonly object oldPath, oldIPs;
        readonly WebHostingRemoteService server = new WebHostingRemoteService();

        public WebHostingServerTests()
        {
            // CreateSubKey opens the key, or creates it when it is missing.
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

        /// <summary>
        /// Sites live under Domains\&lt;host name&gt;, and the backslash separators tie these paths
        /// to Windows.
        /// </summary>
        string Site { get { return root + @"\Domains\site.test"; } }

        [Fact]
        public void BandwidthSumsTheLogLinesOfThePeriod()
        {
            Directory.CreateDirectory(Site + @"\ROOT\LogFiles\W3SVC7");
            Directory.CreateDirectory(Site + @"\ROOT\LogFiles\MSFTPSVC3");
            // For the period 2006-01-01 to 2006-01-31 only the first two lines count. That gives
            // 100+200 = 300 bytes in (cs-bytes) and 1000+2000 = 3000 bytes out (sc-bytes); the
            // February line is dropped.
            File.WriteAllLines(Site + @"\ROOT\LogFiles\W3SVC7\ex0601.log", new string[] {
                "#Fields: date time cs-uri-stem sc-bytes cs-bytes",
                "2006-01-01 10:00:00 /a 1000 100", "2006-01-02 10:00:00 /b 2000 200", "2006-02-01 10:00:00 /c 5000 500" });
            // The FTP log lists its fields in a different order, so each file's #Fields line
            // decides the columns. This line adds 30 in and 40 out, so the total is 300+3000+30+40
            // = 3370.
            File.WriteAllLines(Site + @"\ROOT\LogFiles\MSFTPSVC3\ex0601.log", new string[] {
                "#Fields: time date cs-bytes sc-bytes", "11:00:00 2006-01-05 30 40" });
            // There are 1 << 30 = 1073741824 bytes per gigabyte.
            const double GB = 1 << 30;
            BandWidth bw = server.GetBandwidthUsage(new DateTime(2006, 1, 1), new DateTime(2006, 1, 31), "site.test");
            Assert.Equal(new double[] { 300, 3000, 30, 40, 3370 },
                new double[] { bw.totalHttpIn * GB, bw.totalHttpOut * GB, bw.totalFtpIn * GB, bw.totalFtpOut * GB, bw.totalUsage * GB });
            // The overload without a period counts every line, including February's:
            // 1100+2200+5500+30+40 = 8870.
            Assert.Equal(8870, server.GetBandwidthUsage("site.test").totalUsage * GB);
        }

        [Fact]
        public void TheFtpSamplingIntervalReachesTheBandwidthReport()
        {
            // The interval is set through the FTP service component and read back by the hosting
            // server, so the two share the stored value.
            new global::Minonex.Services.msftpsvc.Backend.msftpServiceComponentInstance(new global::Minonex.WVH.ServiceComponentInstanceData()).UpdateBWTimeInterval(4);
            Assert.Equal(4, server.GetBandwidthUsage("site.test").timeIntervalMSFTPSVC);
        }
    }
}
