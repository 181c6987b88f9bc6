using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace Tests.SingleUserBlog
{
    /// <summary>
    /// The tests share HttpRuntime.Cache and HttpContext.Current, so they run one after another.
    /// </summary>
    [CollectionDefinition("SingleUserBlog", DisableParallelization = true)]
    public class SingleUserBlogCollection { }

    /// <summary>
    /// A blog site in a temporary folder, as the blog's code sees it: HttpContext.Current is a
    /// request to that folder, whose App_Data holds BlogConfiguration.xml. Every new site starts
    /// with an empty cache.
    /// </summary>
    public sealed class BlogSite : IDisposable
    {
        public readonly string Root;

        public BlogSite()
        {
            Root = Path.Combine(Path.GetTempPath(), "subtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "App_Data"));
            File.WriteAllText(Path.Combine(Root, "App_Data", "BlogConfiguration.xml"),
                "<BlogConfiguration><TimeZoneName>Australia/Sydney</TimeZoneName><BlogTitle>Test Blog</BlogTitle>" +
                "<BlogSubTitle>Tests</BlogSubTitle><RunOnce>false</RunOnce></BlogConfiguration>");
            ClearCache();
            Enter();
        }

        /// <summary>Makes this site the current request again, as a reader.</summary>
        public void Enter()
        {
            AppDomain.CurrentDomain.SetData(".appPath", Root + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appId", "subtest");
            HttpContext.Current = new HttpContext(new SiteRequest(Root, Output));
        }

        public readonly StringWriter Output = new StringWriter();

        public void SignInAsOwner()
        {
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("Administrator", "Forms"), new string[0]);
        }

        public void SignOut()
        {
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
        }

        public string DataPath(params string[] parts)
        {
            string path = Path.Combine(Root, "App_Data");
            foreach (string part in parts)
                path = Path.Combine(path, part);
            return path;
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
            HttpContext.Current = null;
            foreach (string name in new[] { ".appPath", ".appVPath", ".appId" })
                AppDomain.CurrentDomain.SetData(name, null);
            ClearCache();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>A request for the site's front page that maps virtual paths into the site folder.</summary>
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
                return Path.Combine(_root, virtualPath.TrimStart('/'));
            }
        }
    }
}
