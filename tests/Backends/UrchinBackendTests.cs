/*
 * Checks the Urchin back end's site component with Urchin missing. Provisioning fails first on
 * missing web site exports and then on Urchin itself, the report URL falls back to its default,
 * and export copies the site's report folder from the path the Urchin key names.
 */
using System;
using System.IO;
using System.Reflection;
using Minonex.Remoting.Urchin;
using Minonex.Services.Urchin.backend.PE;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;
using Program = Tests.Minonex.Program;

namespace Tests.Backends
{
    // Urchin (HKLM\Software\Urchin\Urchin4 UrchinPath) is not installed here: its tool can't run.
    public class UrchinBackendTests
    {
        class SiteService : IVirtualService
        {
            public VirtualServiceData Data { get { return new VirtualServiceData(); } }
            public VirtualServiceInfo Info { get { return new VirtualServiceInfo(); } }
        }

        static UrchinVirtualServiceComponent Component(bool exported)
        {
            Program.Appliance();
            SiteData site = new SiteData();
            site.Name = "site.example";
            VirtualServiceComponentData data = new VirtualServiceComponentData();
            data.SiteName = site.Name;
            UrchinVirtualServiceComponent c = new UrchinVirtualServiceComponent(data, new SiteService(), site);
            // With exported set, the five private delegate fields for the site's log folder, log
            // type, IIS index, home folder and subdomains are filled in.
            if (exported)
            {
                Bind(c, "IISLogDir", (StringProperty)delegate { return @"C:\Logs"; });
                Bind(c, "LogType", (StringProperty)delegate { return "W3C Extended Log File Format"; });
                Bind(c, "IISIndex", (IntProperty)delegate { return 3; });
                Bind(c, "HomeDirectory", (StringProperty)delegate { return @"C:\Sites\site.example"; });
                Bind(c, "SubDomainList", (StringProperty)delegate { return ""; });
            }
            return c;
        }

        static void Bind(object c, string field, object value)
        {
            // GetField looks on the component's own type, so a private field declared on a base
            // class would not be found.
            c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, value);
        }

        [Fact]
        public void ProvisionNeedsTheWebSiteLogExports()
        {
            Exception e = Assert.Throws<Exception>(() => Component(false).Provision());
            Assert.Equal("IIS LogDirectory for site.example not exported", e.Message);
        }

        [Fact]
        public void ProvisionFailsWhenUrchinCannotAddTheAccount()
        {
            UrchinProvisionException e = Assert.Throws<UrchinProvisionException>(() => Component(true).Provision());
            // The Urchin tool cannot run here, so the failure is wrapped and its cause kept as the
            // inner exception.
            Assert.NotNull(e.InnerException);
        }

        [Fact]
        public void UrlFallsBackToTheDefaultPort()
        {
            // No port is configured, so the URL is the site name with port 9999.
            Assert.Equal("site.example:9999", Component(true).GetUrchinUrl()["url"]);
        }

        [Fact]
        public void ExportCopiesTheSiteReports()
        {
            string urchin = Program.TempDir();
            Program.Key(@"Software\Urchin\Urchin4", "UrchinPath", urchin);
            // Reports sit under data/reports/<site name> in the Urchin folder, and export puts
            // them under <site name> in the target.
            Directory.CreateDirectory(Path.Combine(urchin, "data", "reports", "site.example"));
            File.WriteAllText(Path.Combine(urchin, "data", "reports", "site.example", "index.html"), "report");
            string export = Program.TempDir();

            Component(true).Export(export);

            Assert.Equal("report", File.ReadAllText(Path.Combine(export, "site.example", "index.html")));
        }
    }
}
