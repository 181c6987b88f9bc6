/*
 * Checks the shared validators and parsers of the hosting types on literal inputs. These cover the
 * DNS record and zone name rules with their error messages, the comma-separated custom error, the
 * host header and MIME type strings, and the FTP virtual directory's round trip through a
 * hashtable. Each test builds its own values and needs no setup or order.
 */
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.Services.DNS;
using Minonex.Services.w3svc;
using FtpVirtualDirectoryInfo = Minonex.Services.msftpsvc.VirtualDirectoryInfo;
using Xunit;

namespace Tests.HostingUI1
{
    // The plug-ins' shared data types (037, 065, 093): the rules front and back ends rest on.
    public class ConfigTypesTests
    {
        [Fact]
        public void DnsRecordNameRules()
        {
            string err;
            // A valid name leaves the error string empty rather than null.
            Assert.True(DNSGeneraicValidator.RecordNameValidate("www-2", out err));
            Assert.Equal("", err);
            Assert.False(DNSGeneraicValidator.RecordNameValidate("-www", out err));
            Assert.Equal("Invalid character '-' at the begining", err);
            Assert.False(DNSGeneraicValidator.RecordNameValidate("w_w", out err));
            Assert.Equal("Input contains invalid characters", err);
            // 63 characters pass and 64 fail, so 63 is the longest record name accepted.
            Assert.True(DNSGeneraicValidator.RecordNameValidate(new string('a', 63), out err));
            Assert.False(DNSGeneraicValidator.RecordNameValidate(new string('a', 64), out err));
        }

        [Fact]
        public void DnsZoneNameRules()
        {
            string err;
            Assert.True(DNSGeneraicValidator.ZoneNameValidate("example.com", out err));
            Assert.False(DNSGeneraicValidator.ZoneNameValidate("", out err));
            Assert.Equal("Empty zone name", err);
            Assert.False(DNSGeneraicValidator.ZoneNameValidate("ex-ample.-com", out err));
            Assert.False(DNSGeneraicValidator.ZoneNameValidate("exa mple.com", out err));
            // The limit counts the whole name, dots included.
            Assert.False(DNSGeneraicValidator.ZoneNameValidate(new string('a', 40) + "." + new string('b', 23), out err));
        }

        [Fact]
        public void CustomErrorParsesAndWritesBack()
        {
            // The text splits on commas into code, subcode, type, path and description. A '*'
            // subcode leaves the code as "404", and ToString drops the description.
            CustomErrorInfo all = new CustomErrorInfo("404,*,FILE,c:\\e.htm,Not found");
            Assert.Equal("404", all.m_ErrorCode);
            Assert.Equal(ErrorMessageType.FILE, all.m_MessageType);
            Assert.Equal("c:\\e.htm", all.m_Path);
            Assert.Equal("Not found", all.m_Description);
            Assert.Equal("404,*,FILE,c:\\e.htm", all.ToString());

            // A numeric subcode stays in the code as "404,2". The type word is matched regardless
            // of case and written back upper-case, and a missing description becomes an empty
            // string.
            CustomErrorInfo sub = new CustomErrorInfo("404,2,url,/e");
            Assert.Equal("404,2", sub.m_ErrorCode);
            Assert.Equal(ErrorMessageType.URL, sub.m_MessageType);
            Assert.Equal("", sub.m_Description);
            Assert.Equal("404,2,URL,/e", sub.ToString());

            // A type word that matches neither FILE nor URL falls back to Default.
            Assert.Equal(ErrorMessageType.Default, new CustomErrorInfo("500,*,other,x").m_MessageType);
        }

        [Fact]
        public void HostHeaderAndMimeTypeStrings()
        {
            // The string is ip:port:name, and rebuilding it from ToHashtable gives the same text
            // back.
            HostHeaderInfo hh = new HostHeaderInfo("10.0.0.1:80:www.example.com");
            Assert.Equal("80", hh.Port);
            Assert.Equal("www.example.com", hh.Name);
            Assert.Equal("10.0.0.1:80:www.example.com", new HostHeaderInfo(hh.ToHashtable()).ToString());

            // Only the first comma splits, so a MIME type that contains a comma stays whole.
            MimeTypeInfo mt = new MimeTypeInfo(".x,application/a,b");
            Assert.Equal(".x", mt.Extension);
            Assert.Equal("application/a,b", mt.Mimetype);
        }

        [Fact]
        public void FtpVirtualDirectoryRoundTripsThroughDictionary()
        {
            FtpVirtualDirectoryInfo vd = new FtpVirtualDirectoryInfo();
            vd.ParentPath = "/"; vd.Name = "pub"; vd.HomeDir = "d:\\pub"; vd.IISPermRead = true; vd.IISPermWrite = true;
            // The hashtable from ToHashtable is wrapped in an EDictionary before the copy is built
            // from it.
            FtpVirtualDirectoryInfo back = new FtpVirtualDirectoryInfo(new EDictionary(vd.ToHashtable()));
            Assert.Equal("pub", back.Name);
            Assert.Equal("d:\\pub", back.HomeDir);
            Assert.True(back.IISPermWrite);
        }
    }
}
