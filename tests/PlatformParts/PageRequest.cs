using System.IO;
using System.Web;
using System.Web.Hosting;
using Tests.Core;

namespace Tests.PlatformParts
{
    /// <summary>A request from this machine for a url (path from the site root, and query) of a CoreSite.</summary>
    public sealed class PageRequest : SimpleWorkerRequest
    {
        private readonly string root;
        private readonly string path;

        private PageRequest(CoreSite site, string path, string query)
            : base("/", site.Root, path.TrimStart('/'), query, site.Output)
        {
            root = site.Root;
            this.path = path;
        }

        public override string GetRawUrl() { return GetQueryString().Length > 0 ? path + "?" + GetQueryString() : path; }
        public override string GetUriPath() { return path; }
        public override string MapPath(string virtualPath) { return Path.Combine(root, virtualPath.TrimStart('/')); }

        /// <summary>Makes the request the current one.</summary>
        public static HttpContext Start(CoreSite site, string path, string query = "")
        {
            HttpContext.Current = new HttpContext(new PageRequest(site, path, query));
            return HttpContext.Current;
        }
    }
}
