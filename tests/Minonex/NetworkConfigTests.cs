using NetworkConfigurationLib;
using Xunit;

namespace Tests.Minonex
{
    // The change itself (WMI interfaces, DNS zones, IIS, SQL Server, the provisioning engine)
    // needs the Windows server; the CLI's checks before it run here.
    // Runs the program's Main with the console caught and writes the panel key: one at a time with
    // the other tests in the PanelRegistry collection.
    [Collection("PanelRegistry")]
    public class NetworkConfigTests
    {
        static string Cli(params string[] args)
        {
            Program.Appliance("ServerIP", "127.0.0.1", "ServerFQDN", "panel.example.test", "NamebasedIP", "127.0.0.1");
            return Program.Main("Networkconfiguration", "Networkconfiguration.NetworkConfigCLI", args);
        }

        [Fact]
        public void ReportsNoChangeForTheCurrentSettings()
        {
            Assert.Contains("No change in IP Address or FQDN", Cli("127.0.0.1", "panel.example.test", "admin", "secret123", "no"));
        }

        [Fact]
        public void RefusesAnAddressPartOver255AndKeepsTheStoredOne()
        {
            Assert.Contains("Please give valid IP Address", Cli("10.0.0.256", "panel.example.test", "admin", "secret123", "no"));
            Assert.Equal("127.0.0.1", SimpleConnection.GetServerIPAddress());
        }

        [Fact]
        public void FqdnNeedsTwoLabelsAndNoTrailingDot()
        {
            validations v = new validations();
            Assert.True(v.isValidFQDN("host.example.com"));
            Assert.False(v.isValidFQDN("host"));
            Assert.False(v.isValidFQDN("host.example.com."));
        }
    }
}
