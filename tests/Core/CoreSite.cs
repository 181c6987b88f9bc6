/*
 * Sets up a throwaway site for the core tests. The constructor writes configuration, URL and
 * language files into a new temp folder, empties the runtime cache, sets the domain's application
 * path data and installs an HttpContext whose request maps virtual paths into that folder. Dispose
 * reverses the setup: it clears HttpContext.Current, empties the cache again and deletes the
 * folder. Because the context, the cache and the domain data are shared by the whole process,
 * tests using this class must run one at a time.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other test
    /// collection, not just within itself.
    /// </summary>
    [CollectionDefinition("CoreInfrastructure", DisableParallelization = true)]
    public class CoreCollection { }

    /// <summary>
    /// A platform site in a temporary folder, as the platform's code sees it: HttpContext.Current is
    /// a request to that folder, which holds communityserver.config, SiteUrls.config and Languages/.
    /// Every new site starts with an empty cache.
    /// </summary>
    public sealed class CoreSite : IDisposable
    {
        /// <summary>
        /// A fresh GUID per site, so files left by one site are never read by another.
        /// </summary>
        public readonly string Root;
        /// <summary>
        /// Receives whatever the request writes as its response.
        /// </summary>
        public readonly StringWriter Output = new StringWriter();

        /// <summary>
        /// The provider type names an assembly that cannot be loaded, the module entry loads
        /// RecordingModule from the Tests assembly, and one censor word has no replace value.
        /// </summary>
        public const string Config =
            "<CommunityServer>" +
            "<Core defaultLanguage=\"en-US\" filesPath=\"/\" defaultRoles=\"Everyone;Registered Users\" proxyPort=\"8080\">" +
            "<roleConfiguration everyone=\"All\" />" +
            "<providers>" +
            "<add name=\"CommonDataProvider\" type=\"CommunityServer.Data.NoSuchProvider, NoSuchAssembly\" connectionStringName=\"SiteSqlServer\" />" +
            "</providers>" +
            "</Core>" +
            "<Applications />" +
            "<CSModules><add name=\"Recorder\" type=\"Tests.Core.RecordingModule, Tests\" /></CSModules>" +
            "<Censorship><word find=\"darn\" /><word find=\"heck\" replace=\"h*ck\" /></Censorship>" +
            "</CommunityServer>";

        /// <summary>
        /// The user url has a vanity target and a pattern built from the ##user## transformer;
        /// themes is marked exclude.
        /// </summary>
        public const string Urls =
            "<SiteUrls>" +
            "<transformers><add key=\"##user##\" value=\"([^/]+)\" /></transformers>" +
            "<locations>" +
            "<location name=\"common\" path=\"/\">" +
            "<url name=\"home\" path=\"default.aspx\" />" +
            "<url name=\"message\" path=\"msgs/default.aspx?MessageID={0}\" />" +
            "</location>" +
            "<location name=\"user\" path=\"/members/\">" +
            "<url name=\"user\" path=\"{0}/default.aspx\" vanity=\"user/profile.aspx?UserName=$1\" pattern=\"##user##/default.aspx\" />" +
            "</location>" +
            "<location name=\"themes\" path=\"/Themes/\" exclude=\"true\" />" +
            "</locations>" +
            "<navigation><link name=\"home\" resourceUrl=\"home\" text=\"Home\" /></navigation>" +
            "</SiteUrls>";

        public CoreSite()
        {
            Root = Path.Combine(Path.GetTempPath(), "cstest-" + Guid.NewGuid().ToString("N"));
            // Creating the deepest folder also creates Root and Languages.
            Directory.CreateDirectory(Path.Combine(Root, "Languages", "en-US"));
            File.WriteAllText(Path.Combine(Root, "communityserver.config"), Config);
            File.WriteAllText(Path.Combine(Root, "SiteUrls.config"), Urls);
            File.WriteAllText(Path.Combine(Root, "Languages", "en-US", "Messages.xml"),
                "<root><message id=\"1\"><title>Error</title><body>Something failed.</body></message></root>");
            File.WriteAllText(Path.Combine(Root, "Languages", "en-US", "Resources.xml"),
                "<root><resource name=\"Hello\">Hello there</resource></root>");
            // Emptied before the new request exists, so nothing cached under an earlier site is
            // reused.
            ClearCache();
            // The physical path keeps a trailing separator; the virtual root is / and the id is
            // fixed.
            AppDomain.CurrentDomain.SetData(".appPath", Root + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appId", "cstest");
            HttpContext.Current = new HttpContext(new SiteRequest(Root, Output));
        }

        private static void ClearCache()
        {
            System.Collections.Generic.List<string> keys = new System.Collections.Generic.List<string>();
            foreach (System.Collections.DictionaryEntry entry in HttpRuntime.Cache)
                keys.Add((string)entry.Key);
            foreach (string key in keys)
                HttpRuntime.Cache.Remove(key);
        }

        public void Dispose()
        {
            // Cleared first, so nothing later in the process sees this site's request.
            HttpContext.Current = null;
            ClearCache();
            // An IOException, such as a file still held open, is swallowed so cleanup never fails
            // a test; the folder may then stay in the temp path.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Request for Default.aspx at virtual root / with an empty query string, writing its
        /// response to Output.
        /// </summary>
        private sealed class SiteRequest : SimpleWorkerRequest
        {
            private readonly string _root;

            public SiteRequest(string root, TextWriter output)
                : base("/", root, "Default.aspx", "", output)
            {
                _root = root;
            }

            public override string MapPath(string virtualPath)
            {
                // Leading slashes are stripped before joining onto Root, so /SiteUrls.config and
                // SiteUrls.config both resolve to the file in Root.
                return Path.Combine(_root, virtualPath.TrimStart('/'));
            }
        }
    }
}
