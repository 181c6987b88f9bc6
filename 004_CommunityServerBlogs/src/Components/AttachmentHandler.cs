/*
 * Serves a blog post's attachment. It finds the current weblog from the request context, checks
 * that the user may view that section, loads the post, and then hands the response to the
 * attachment settings from the weblog configuration.
 */
using System.Web;

using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// AttachmentHandler Class
    /// </summary>
    public class AttachmentHandler : IHttpHandler
    {
        public AttachmentHandler()
        {
        }

        public void ProcessRequest(HttpContext context)
        {
            CSContext csContext = CSContext.Current;
            Weblog weblog = Weblogs.GetWeblog(csContext.ApplicationKey);
            // The view check comes before the post lookup and before any response is written.
            Permissions.AccessCheck(weblog, Permission.Section_View, csContext.User);
            WeblogPost post = WeblogPosts.GetPost(csContext.PostID, true, true, true);

            AttachmentSettings attachmentSettings = WeblogConfiguration.Instance().AttachmentSettings;
            attachmentSettings.HandleHttpRequest(context, weblog, post);
        }

        public bool IsReusable
        {
            // ASP.NET creates a new handler instance for each request.
            get { return false; }
        }
    }
}
