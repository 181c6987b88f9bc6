/*
 * Builds a DNSVirtualServiceComponent over a component data table the test controls, after writing
 * the panel key. It checks two of the plug-in's own rules. A zone quota below the zones in use is
 * refused through the non-public UpdateItems. The component also keeps the site's zone list in its
 * configuration.
 */
using System.Reflection;
using Minonex.Services.DNS.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;

namespace Tests.Minonex
{
    // The zones themselves live in the Windows DNS server (WMI); the plug-in's own rules run on
    // the configuration the engine hands it.
    public class DNSBackendTests
    {
        /// <summary>
        /// Returns fresh, empty service data and info on every access.
        /// </summary>
        class SiteService : IVirtualService
        {
            public VirtualServiceData Data { get { return new VirtualServiceData(); } }
            public VirtualServiceInfo Info { get { return new VirtualServiceInfo(); } }
        }

        /// <summary>
        /// Writes the panel key before constructing, and sets SiteName, which the constructor
        /// copies into the config's ParentDomain.
        /// </summary>
        static DNSVirtualServiceComponent Component(VirtualServiceComponentData data)
        {
            Program.Appliance();
            data.SiteName = "site.example";
            return new DNSVirtualServiceComponent(data, new SiteService(), new SiteData());
        }

        [Fact]
        public void RefusesAZoneQuotaBelowTheZonesInUse()
        {
            VirtualServiceComponentData data = new VirtualServiceComponentData();
            data.config["NumDNSZones"] = 2;
            data.config["UsedNumDNSZones"] = 3;
            DNSVirtualServiceComponent dns = Component(data);

            // The string[] overload is chosen explicitly; reflection wraps the plug-in's exception
            // in TargetInvocationException, so its inner exception is checked.
            MethodInfo update = typeof(DNSVirtualServiceComponent).GetMethod("UpdateItems", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string[]) }, null);
            TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => update.Invoke(dns, new object[] { new[] { "NumDNSZones" } }));
            Assert.IsType<DNSGenericException>(e.InnerException);

            // A quota equal to the three zones in use, given as a string, passes without an
            // exception.
            data.config["NumDNSZones"] = "3";
            update.Invoke(dns, new object[] { new[] { "NumDNSZones" } });
        }

        [Fact]
        public void KeepsTheSiteZoneListInItsConfiguration()
        {
            VirtualServiceComponentData data = new VirtualServiceComponentData();
            DNSVirtualServiceComponent dns = Component(data);

            Assert.Equal("site.example", data.config["ParentDomain"]);
            // Before any zone is added, the list is null rather than empty.
            Assert.Null(dns.GetZonesForOrgFromConfig());
            dns.AddToConfig("site.example");
            dns.AddToConfig("shop.example");
            // A zone already in the list throws a plain Exception, since Assert.Throws requires
            // that exact type.
            Assert.Throws<System.Exception>(() => dns.AddToConfig("shop.example"));
            dns.DeleteFromConfig("site.example");
            Assert.Equal(new[] { "shop.example" }, dns.GetZonesForOrgFromConfig());
        }
    }
}
