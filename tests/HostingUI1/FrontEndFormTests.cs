/*
 * Checks how the DNS, virtual directory and application pool forms turn page records into form
 * values and back. The DNS and virtual directory forms are called directly on their mapping and
 * lookup methods. The pool form is wrapped in PoolForm so the test can run OnInit before it reads
 * the values.
 */
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.FormTable;
using Minonex.Services.DNS;
using Minonex.Services.w3svc;
using Xunit;

namespace Tests.HostingUI1
{
    // The plug-in forms' own mapping between the pages' records and the form fields.
    public class FrontEndFormTests
    {
        // Forms add their rows in OnInit, which a page's control tree runs.
        class PoolForm : W3SvcAppPoolsConfigureForm
        {
            /// <summary>
            /// Init lets the test run the protected OnInit without a page.
            /// </summary>
            public PoolForm(string pool, Hashtable values) : base(pool, values) { }
            public void Init() { OnInit(System.EventArgs.Empty); }
        }

        [Fact]
        public void DnsZoneBelowTheSiteDomain()
        {
            // With true, the entered zone is a sub-name of ZoneName: " Shop " is trimmed and
            // lower-cased to shop.example.com. With false the name stands alone and is lower-cased
            // without its trailing dot.
            DNSZoneForm form = new DNSZoneForm(true);
            form.ZoneName = "example.com";
            Hashtable prop = new Hashtable();
            prop["Zone"] = " Shop ";
            EDictionary dict = form.mapToZoneDict(prop);
            Assert.Equal("shop.example.com", dict["ZoneName"]);

            Assert.Equal("other.org", new DNSZoneForm(false).mapToZoneDict(new Hashtable { { "Zone", "Other.org." } })["ZoneName"]);
        }

        [Fact]
        public void DnsRecordFormShowsHostWithoutZone()
        {
            DNSRecordForm form = new DNSRecordForm();
            form.RecordType = "MX";
            form.ZoneName = "example.com";
            DNS_MX_Record mx = new DNS_MX_Record();
            mx.Host = "Mail.example.com";
            mx.MailDomain = "mx.example.com";
            mx.DeliveryPrecedence = 10;
            // The host shown in the form drops the zone suffix and is lower-cased, so
            // Mail.example.com becomes mail.
            SortedList prop = form.mapFromDNSRecord(mx);
            Assert.Equal("mail", prop["Host"]);

            // Form values arrive as strings, and the precedence "20" is parsed to the integer 20.
            DNS_MX_Record back = (DNS_MX_Record)form.mapToDNSRecord(new Hashtable { { "Host", "mail" }, { "MailDomain", "mx.example.com" }, { "DeliveryPrecedence", "20" } });
            Assert.Equal(20, back.DeliveryPrecedence);
        }

        [Fact]
        public void VirtualDirectoryReservedNames()
        {
            VirtualDirectoryInfoForm form = new VirtualDirectoryInfoForm();
            form.ReserveDirectory("_vti_bin", "the file manager");
            // Reserved names are compared without regard to case.
            Assert.True(form.IsReservedDir("_VTI_BIN"));
            Assert.False(form.IsReservedDir("images"));
            Assert.Contains("the file manager", form.GetReservedMsg("_vti_bin"));
        }

        [Fact]
        public void AppPoolFormGivesTheBackEndItsTable()
        {
            Hashtable pool = new Hashtable();
            pool["IdleTimeoutPolicy"] = true; pool["IdleTimeout"] = 20;
            pool["CpuPolicy"] = false; pool["CpuLimit"] = 0; pool["CpuAction"] = 1;
            pool["MaxProcesses"] = 2; pool["PoolIdentity"] = "Network Service";
            PoolForm form = new PoolForm("pool1", pool);
            form.Mode = FormTableMode.Edit;
            form.Init();
            IDictionary back = form.GetFormProperties();
            // The pool name passed to the constructor comes back as AppPoolId alongside the values
            // from the table.
            Assert.Equal("pool1", back["AppPoolId"]);
            Assert.Equal(true, back["IdleTimeoutPolicy"]);
            Assert.Equal(20, back["IdleTimeout"]);
            Assert.Equal(1, back["CpuAction"]);
            Assert.Equal(2, back["MaxProcesses"]);
        }

    }
}
