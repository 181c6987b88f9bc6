/*
 * Writes the current weblog's stored CSS override as the whole response, so a page can link to it
 * as a stylesheet.
 */
using System.Web;
using System.Text;

using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// CustomCSSHandler Class
    /// </summary>
    public class CustomCSSHandler : IHttpHandler
    {
        public CustomCSSHandler()
        {
        }

        public void ProcessRequest(HttpContext context)
        {
            // These are set before the body is written, so the client reads the override as UTF-8
            // CSS.
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "text/css";
            Weblog weblog = Weblogs.GetWeblog(CSContext.Current.ApplicationKey, true, false);

            context.Response.Write(weblog.CSSOverride);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
