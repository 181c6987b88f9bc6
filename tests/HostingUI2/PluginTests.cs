/*
 * Checks what the Perl plug-in reports and how an ODBC data source string splits and joins. The
 * first test writes two resource files to a temp folder and puts a file-based ResourceManager into
 * a fresh HttpContext's application state. It then switches the UI culture, so LongName comes from
 * the German table for de-DE and from the neutral table for fr-FR. The culture and the context are
 * put back in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Web;
using Minonex.Lib.UI.I18N;
using Minonex.Services.ODBC;
using Minonex.Services.Perl;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Xunit;

namespace Tests.HostingUI2
{
    // What the plug-ins tell the panel (077 Perl) and the data they pass to their back ends (102 ODBC).
    public class PluginTests
    {
        [Fact]
        public void PerlPluginDescribesItselfInTheSessionLanguage()
        {
            // The panel's string table: "unify.<culture>.resources" as reglangpack (052) builds it.
            string dir = Path.Combine(Path.GetTempPath(), "hostui2-res-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The culture-specific file and the neutral fallback hold the same ID with different
            // text.
            using (ResourceWriter w = new ResourceWriter(Path.Combine(dir, "unify.de.resources")))
                w.AddResource("MSGID_WVH_171095CA", "Perl-Skripte");
            using (ResourceWriter w = new ResourceWriter(Path.Combine(dir, "unify.resources")))
                w.AddResource("MSGID_WVH_171095CA", "Perl scripts");

            // A bare HttpContext gives the lookup an Application store to read the ResourceManager
            // from.
            HttpContext context = new HttpContext(new HttpRequest("default.aspx", "http://127.0.0.1/default.aspx", ""), new HttpResponse(new StringWriter()));
            HttpContext.Current = context;
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                context.Application[ResConsts.ResourceManager] = ResourceManager.CreateFileBasedResourceManager("unify", dir, null);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Perl-Skripte", global::Minonex.Services.Perl.CommonDefinitions.LongName);
                // No French table was written, so the neutral file's text is used.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                Assert.Equal("Perl scripts", global::Minonex.Services.Perl.CommonDefinitions.LongName);
                // An ID the table lacks shows as the ID itself.
                Assert.Equal("MSGID_NOT_THERE", GlobalStrings.GetString("MSGID_NOT_THERE"));
            }
            finally
            {
                // Restored in finally, so a failing assert does not leave the thread on de-DE or
                // fr-FR or leave a current context set.
                Thread.CurrentThread.CurrentUICulture = saved;
                HttpContext.Current = null;
            }

            PerlVirtualServiceComponent site = new PerlVirtualServiceComponent();
            Assert.Equal(new ServiceComponentID("perl", "2.0.0"), site.PluginID);
            Assert.Equal(site.PluginID, new PerlComponentInstance().PluginID);
            // The component has no form and no shortcuts, and exactly one quota object, with value
            // 1000.
            Assert.Null(site.CreateForm());
            Assert.Null(site.Shortcuts);
            QuotaObject quota = Assert.Single(site.QuotaObjects);
            Assert.Equal("A053B184-325C-4f0b-9F45-0A3E095667CE", quota.QuotaGroupID);
            Assert.Equal("4AC7312E-2E36-4171-8EB1-AAE400AF96B1", quota.QuotaID);
            Assert.Equal(1000.0, quota.Value);
        }

        [Fact]
        public void OdbcDataSourceStringRoundTrip()
        {
            ODBCDataSource dsn = new ODBCDataSource("MyODBCDB,MySQL ODBC 5.2a Driver");
            Assert.Equal("MyODBCDB", dsn.DataSourceName);
            Assert.Equal("MySQL ODBC 5.2a Driver", dsn.Driver);
            Assert.Equal("MyODBCDB,MySQL ODBC 5.2a Driver", dsn.ToString());
            // Only the first comma separates: a driver name with commas stays whole.
            Assert.Equal("Driver, v2", new ODBCDataSource("db,Driver, v2").Driver);
            // Without a comma the constructor throws IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => new ODBCDataSource("nocomma"));
        }
    }
}
