/*
 * Confirms or cancels a section subscription identified by the tracking GUID in "s". It then
 * redirects to the affected blog's home page, with a "sub" flag, or to the site home page.
 */
using System;
using System.Web;

namespace CommunityServer.Blogs.Components
{
    public class WeblogSubscriptionConfirmation : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            int sectionId = -1;
            bool subscribe = true;
            Guid trackingKey = Guid.Empty;

            CommunityServer.Components.Globals.TryParseGuid(context.Request.QueryString["s"], out trackingKey);
            // If "i" is missing or is not "true" or "false", TryParse sets subscribe to false, so
            // the request unsubscribes.
            bool.TryParse(context.Request.QueryString["i"], out subscribe);

            if (trackingKey != Guid.Empty)
            {
                CommunityServer.Components.CommonDataProvider commonDp = CommunityServer.Components.CommonDataProvider.Instance();

                if (subscribe)
                    commonDp.ConfirmSectionSubscription(trackingKey, out sectionId);
                else
                    commonDp.UnsubscribeFromSection(trackingKey, out sectionId);

                Weblog blog = Weblogs.GetWeblog(sectionId, true);
                if (blog != null)
                {
                    context.Response.Redirect(CommunityServer.Blogs.Components.BlogUrls.Instance().HomePage(blog.ApplicationKey) + "?sub=" + subscribe);
                }
            }

            // Reached when the tracking key is empty or no weblog matched the returned section ID.
            context.Response.Redirect(CommunityServer.Components.Globals.GetSiteUrls().Home);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
