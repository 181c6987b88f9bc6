/*
 * Drives the Webalizer plug-in component against a temporary home folder. The component is built
 * with stub service objects, and its HomeDirectory delegate is set by reflection. Its reports are
 * then read back from reports/webalizer.hist and copied out by Export.
 */
using System.IO;
using System.Reflection;
using Minonex.Lib.WVH;
using Minonex.Services.Webalizer.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;

namespace Tests.Minonex
{
    // The site's reports live under its home folder; the engine hands the plug-in that folder
    // through its "homedir" import, which the test binds as the engine would.
    public class WebalizerBackendTests
    {
        /// <summary>
        /// A minimal service whose properties return a new, empty data or info object on every get.
        /// </summary>
        class SiteService : IVirtualService
        {
            public VirtualServiceData Data { get { return new VirtualServiceData(); } }
            public VirtualServiceInfo Info { get { return new VirtualServiceInfo(); } }
        }

        static WebalizerVirtualServiceComponent Component(string home)
        {
            Program.Appliance();
            SiteData site = new SiteData();
            site.Name = "site.example";
            WebalizerVirtualServiceComponent c = new WebalizerVirtualServiceComponent(new VirtualServiceComponentData(), new SiteService(), site);
            StringProperty homedir = delegate { return home; };
            // HomeDirectory is a non-public instance field of delegate type StringProperty.
            // Setting it makes every call the component makes for its home folder return the test
            // folder.
            typeof(WebalizerVirtualServiceComponent).GetField("HomeDirectory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, homedir);
            return c;
        }

        [Fact]
        public void ReadsMonthlyTotalsNewestFirst()
        {
            string home = Program.TempDir();
            Directory.CreateDirectory(Path.Combine(home, "reports"));
            // Each line is one month. As the asserts read them, the first field is the month, the
            // third the hits and the sixth the kilobytes.
            File.WriteAllLines(Path.Combine(home, "reports", "webalizer.hist"), new[] {
                "1 2024 1089 307 415 253.1 1 31 12 8",
                "2 2024 2000 600 800 512.5 1 29 40 20" });

            // The February line comes second in the file but first in the result, so months are
            // ordered newest first. Hits comes back as an unsigned integer (2000u) and KBytes as a
            // double.
            EDictionary[] months = Component(home).GetMonthlyTotals();

            Assert.Equal(2, months.Length);
            Assert.Equal(2, months[0]["Month"]);
            Assert.Equal(2000u, months[0]["Hits"]);
            Assert.Equal(253.1, months[1]["KBytes"]);
        }

        [Fact]
        public void ExportsTheReportsFolderWithTheSite()
        {
            string home = Program.TempDir();
            Directory.CreateDirectory(Path.Combine(home, "reports", "2024"));
            File.WriteAllText(Path.Combine(home, "reports", "index.html"), "report");
            File.WriteAllText(Path.Combine(home, "reports", "2024", "usage.html"), "june");
            string export = Program.TempDir();

            // Export copies the whole reports tree, subfolders included, into a reports folder
            // under the export target.
            Component(home).Export(export);

            Assert.Equal("report", File.ReadAllText(Path.Combine(export, "reports", "index.html")));
            Assert.Equal("june", File.ReadAllText(Path.Combine(export, "reports", "2024", "usage.html")));
        }
    }
}
