using System;
using System.Reflection;
using Minonex.Services.Coldfusion.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;
using Program = Tests.Minonex.Program;

namespace Tests.Backends
{
    // Appliance mode: the back end calls its server object in process; IIS is not here, so the
    // server object's metabase calls fail.
    public class ColdfusionBackendTests
    {
        class SiteService : IVirtualService
        {
            public VirtualServiceData Data { get { return new VirtualServiceData(); } }
            public VirtualServiceInfo Info { get { return new VirtualServiceInfo(); } }
        }

        static ColdfusionVirtualServiceComponent Component(string subDomains)
        {
            Program.Appliance();
            Program.Key(@"SOFTWARE\Minonex\WEBppliance\ServiceComponents\coldfusion\extension", ".cfm", @"C:\CFusion\jrun.dll");
            SiteData site = new SiteData();
            site.Name = "site.example";
            ColdfusionVirtualServiceComponent c = new ColdfusionVirtualServiceComponent(new VirtualServiceComponentData(), new SiteService(), site);
            StringProperty list = delegate { return subDomains; };
            typeof(ColdfusionVirtualServiceComponent).GetField("SubDomainList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, list);
            return c;
        }

        [Fact]
        public void ProvisionStopsWhenTheMainSiteCannotBeSetUp()
        {
            Exception e = Assert.Throws<Exception>(() => Component("3").Provision());
            Assert.StartsWith("Colfusion provisioning failed : ", e.Message);
        }

        [Fact]
        public void DestroyGoesOnPastTheMainSiteAndFailsOnABlankSubdomainEntry()
        {
            // Subdomain 3 fails at IIS and is skipped; the empty entry of "3,,5" is no site index.
            Assert.Throws<FormatException>(() => Component("3,,5").Destroy());
        }
    }
}
