using System;
using System.Web;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// Small helpers for the current web request.
    /// </summary>
    public class WebHelper
    {
        protected WebHelper() { }

        /// <summary>Ends the request with 404 Not Found.</summary>
        public static void Return404(HttpContext context)
        {
            context.Response.Clear();
            context.Response.StatusCode = 404;
            context.Response.StatusDescription = "Not Found";
            context.Response.SuppressContent = true;
            context.Response.End();
        }

        public static string HtmlDecode(string text)
        {
            return text == null ? null : HttpUtility.HtmlDecode(text);
        }

        /// <summary>Scheme, host and (non-default) port of uri, e.g. "http://host:8080".</summary>
        public static string HostPath(Uri uri)
        {
            return uri.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// An absolute url for a site-relative one ("~/x" or "/x") on the host of the current
        /// request; absolute urls come back as they are.
        /// </summary>
        public static string FullPath(string url)
        {
            if (string.IsNullOrEmpty(url) || url.IndexOf("://", StringComparison.Ordinal) != -1)
                return url;
            HttpContext context = HttpContext.Current;
            if (url.StartsWith("~"))
                url = VirtualPathUtility.ToAbsolute(url);
            return HostPath(context.Request.Url) + url;
        }
    }
}
