/*
 * Maps an FTP site configuration to form values and back. The values from
 * mapFrommsftpsvcMetaProperties, with a log type added, go through GetProperties into a new
 * EDictionary whose typed view keeps the timeout and the write permission.
 */
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.Services.msftpsvc;
using Xunit;

namespace Tests.HostingUI1
{
    public class FtpFormTests
    {
        [Fact]
        public void FtpFormMapsTheSiteConfig()
        {
            EDictionary config = new EDictionary();
            // The config object is obtained from the EDictionary through GetMapper rather than
            // constructed.
            MSFTPVSCConfig info = (MSFTPVSCConfig)config.GetMapper(typeof(MSFTPVSCConfig));
            info.MaxConnections = MSFTPForm.UNLIMITED_CONNECTIONS;
            info.Timeout = 120;
            info.IISPermWrite = true;
            MSFTPForm form = new MSFTPForm();
            SortedList values = form.mapFrommsftpsvcMetaProperties(info);
            // The unlimited constant comes out as -1, and the site's Timeout appears under
            // ConnectionTimeout as an unsigned value.
            Assert.Equal(-1L, System.Convert.ToInt64(values["MaxConnections"]));
            Assert.Equal(120u, values["ConnectionTimeout"]);
            Assert.Equal(true, values["Write"]);

            values["LogType"] = "W3C Extended Log File Format";
            EDictionary props = form.GetProperties(values);
            MSFTPVSCConfig saved = (MSFTPVSCConfig)props.GetMapper(typeof(MSFTPVSCConfig));
            Assert.Equal(120u, saved.Timeout);
            Assert.True(saved.IISPermWrite);
        }
    }
}
