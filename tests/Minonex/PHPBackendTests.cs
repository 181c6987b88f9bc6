/*
 * Checks that PHPVirtualServiceComponent's typed config reads and writes PhpType through the
 * component's data table. The value is 0 while the table has none, a stored string is read as an
 * int, and setting the property writes an int back.
 */
using Minonex.Services.PHP.backend.PE;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;

namespace Tests.Minonex
{
    // A plug-in reads its site settings through its typed config (PHPVSCConfig over the component's table).
    public class PHPBackendTests
    {
        class SiteService : IVirtualService
        {
            public VirtualServiceData Data { get { return new VirtualServiceData(); } }
            public VirtualServiceInfo Info { get { return new VirtualServiceInfo(); } }
        }

        [Fact]
        public void HandlerTypeIsTheDefaultUntilTheSiteSetsOne()
        {
            Program.Appliance();
            VirtualServiceComponentData data = new VirtualServiceComponentData();
            PHPVirtualServiceComponent php = new PHPVirtualServiceComponent(data, new SiteService(), new SiteData());

            Assert.Equal(0, php.config.PhpType);

            // The table holds the string "1", and the typed property still reads it as the int 1.
            data.config["PhpType"] = "1";
            Assert.Equal(1, php.config.PhpType);

            php.config.PhpType = 0;
            // The setter stores a boxed int 0, which equals 0 as an object.
            Assert.Equal(0, data.config["PhpType"]);
        }
    }
}
