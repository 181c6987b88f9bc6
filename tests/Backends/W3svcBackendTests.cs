/*
 * Runs the w3svc back end's service, instance, site component and server object with IIS absent,
 * so most tests check what is decided before IIS is reached. A shared parked-domain list feeds the
 * parked-domain tests. Site components are built uninitialized so that a private import can be set
 * before their constructor runs.
 */
using System.Runtime.Serialization;
using Minonex.Lib.WVH;
using Minonex.Services.w3svc.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;
using Program = Tests.Minonex.Program;

namespace Tests.Backends
{
    // Appliance mode: the plug-ins call the w3svc server object in process; IIS (metabase IIS://) is not here.
    public class W3svcBackendTests
    {
        /// <summary>
        /// Each entry has four colon-separated fields; a.example has two entries, p1 and p3, and
        /// b.example has one, p2.
        /// </summary>
        const string Parked = "srv:a.example:p1.example:a.example,srv:b.example:p2.example:b.example,srv:a.example:p3.example:a.example";

        static W3SVCServiceComponent Service()
        {
            Program.Appliance("ServerIP", "127.0.0.1");
            ServiceComponentData data = new ServiceComponentData();
            data["ParkedDomainList"] = Parked;
            return new W3SVCServiceComponent(data, null);
        }

        [Fact]
        public void ListParkedDomainsGivesTheWorkingDomainsEntries()
        {
            EDictionary list = Service().ListParkedDomains("a.example");
            Assert.Equal(2, list.Count);
            // Entries keep the list's order, so the second one for a.example is the p3 entry.
            Assert.Equal("srv:a.example:p3.example:a.example", list[1]);
        }

        [Fact]
        public void AddParkedDomainRefusesADomainParkedAlready()
        {
            // p1.example is already parked under a.example, so parking it again under b.example is
            // refused.
            CatchAllW3SvcException e = Assert.Throws<CatchAllW3SvcException>(() => Service().AddParkedDomain("srv", "b.example", "p1.example", "b.example"));
            Assert.Equal("MSGID_WVH_238BF3EF", e.Message);
        }

        [Fact]
        public void ParkedDomainsNeedTheHostSite()
        {
            W3SVCServiceComponent s = Service();
            // p9.example is new, but b.example's site cannot be found without IIS; adding and
            // removing both fail with the same message, and the list keeps its one entry.
            Assert.Equal("MSGID_WVH_227FBB62", Assert.Throws<CatchAllW3SvcException>(() => s.AddParkedDomain("srv", "b.example", "p9.example", "b.example")).Message);
            Assert.Equal("MSGID_WVH_227FBB62", Assert.Throws<CatchAllW3SvcException>(() => s.RemoveParkedDomain("srv", "b.example", "p2.example", "b.example")).Message);
            Assert.Single(s.ListParkedDomains("b.example"));
        }

        [Fact]
        public void TheBandwidthSamplingIntervalIsKeptInTheRegistry()
        {
            Program.Appliance("ServerIP", "127.0.0.1");
            W3SVCServiceComponentInstance i = new W3SVCServiceComponentInstance(new ServiceComponentInstanceData());
            i.UpdateBWTimeInterval(300);
            // The interval is stored and read back as the string "300".
            Assert.Equal("300", i.GetBWTimeInterval());
            // Stopping the instance is refused with this description.
            Assert.Equal("W3SVC cannot be disabled", Assert.Throws<SDPException>(() => i.Stop()).Description);
        }

        class SiteService : IVirtualService
        {
            public VirtualServiceData Data { get { return new VirtualServiceData(); } }
            public VirtualServiceInfo Info { get { return new VirtualServiceInfo(); } }
        }

        // The engine hands a site's component its imports (here the site's IP) before its constructor uses them.
        static W3SVCVirtualServiceComponent Site(int subDomains, int maxSubDomains)
        {
            Program.Appliance("ServerIP", "127.0.0.1");
            VirtualServiceComponentData data = new VirtualServiceComponentData();
            data["CurrentSubDomainCount"] = subDomains;
            data["MaxSubDomains"] = maxSubDomains;
            SiteData site = new SiteData();
            site.Name = "site.example";
            // The object is created without running any constructor and IPAddress is set on it;
            // then the first public constructor runs on that same object with (data, service,
            // site).
            object c = FormatterServices.GetUninitializedObject(typeof(W3SVCVirtualServiceComponent));
            typeof(W3SVCVirtualServiceComponent).GetField("IPAddress", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(c, (StringProperty)delegate { return "10.0.0.5"; });
            typeof(W3SVCVirtualServiceComponent).GetConstructors()[0].Invoke(c, new object[] { data, new SiteService(), site });
            return (W3SVCVirtualServiceComponent)c;
        }

        static EDictionary SubDomain(string name)
        {
            EDictionary d = new EDictionary();
            d["Name"] = name;
            return d;
        }

        [Fact]
        public void CreateSubDomainKeepsToTheQuotaAndAValidName()
        {
            // With 2 of 2 subdomains in use the quota is hit; with room left, an invalid name is
            // refused before IIS is asked.
            Assert.Throws<SubDomainQuotaExceededException>(() => Site(2, 2).CreateSubDomain(SubDomain("blog")));
            Assert.Throws<InvalidSubDomainException>(() => Site(0, 2).CreateSubDomain(SubDomain("bad_name!")));
            // a valid name goes on to look for the site's host headers in IIS, which is not here
            Assert.Throws<CatchAllW3SvcException>(() => Site(0, -1).CreateSubDomain(SubDomain("blog")));
        }

        [Fact]
        public void ACustomErrorFileIsUploadedOnce()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "w3svc-" + System.Guid.NewGuid().ToString("N"), "CustomErrorFiles");
            w3svcBackendServer server = new w3svcBackendServer();
            // The target folder does not exist yet; the bytes are written as given and read back
            // here as text.
            server.CreateCustomErrorFile(dir, "404.htm", new byte[] { 60, 112, 62 });
            Assert.Equal("<p>", System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "404.htm")));
            // A second upload under the same name is refused, whatever its content.
            Assert.Equal("File Already Exist with this name.", Assert.Throws<System.Exception>(() => server.CreateCustomErrorFile(dir, "404.htm", new byte[0])).Message);
            // Deletes the w3svc-<guid> folder above CustomErrorFiles.
            System.IO.Directory.Delete(System.IO.Path.GetDirectoryName(dir), true);
        }

        [Fact]
        public void RegisteringAComponentFailsWhenRegsvr32CannotRun()
        {
            // Without regsvr32 the call returns false rather than throwing.
            Assert.False(new w3svcBackendServer().RegisterComponent("component.dll"));
        }
    }
}
