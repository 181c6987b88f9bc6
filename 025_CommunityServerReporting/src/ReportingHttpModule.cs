using System;
using System.Web;

using CommunityServer.Reporting;
using CommunityServer.Components;

namespace CommunityServer.Reporting
{
    /// <summary>
    /// Counts each finished request for a page or RSS feed.
    /// </summary>
    public class ReportingHttpModule : IHttpModule
    {
        public void Init(HttpApplication context) {
            if( context != null ) {
                context.EndRequest +=new EventHandler(context_EndRequest);
            }
        }

        /// <summary>
        /// Runs at EndRequest, so every request that reaches the end is counted, whatever its
        /// outcome.
        /// </summary>
        private void context_EndRequest(object sender, EventArgs e) {
            HttpContext context = HttpContext.Current;

            // Matches anywhere in the lower-cased full URL, query string included. A match at
            // position 0 is not counted.
            if( context.Request.Url.ToString().ToLower().IndexOf(".aspx") > 0 ||
                context.Request.Url.ToString().ToLower().IndexOf("rss.ashx") > 0)
            {
                //since we are in charge of the db, we could do this with a SP, however since we are also keen on having a provider model then we will use a cache object and result set
                if( context.Request.Url.ToString().ToLower().IndexOf(SiteUrls.Instance().Locations["controlpanel"]) == -1 ) {
					// Both counts are taken together, and control-panel URLs count toward neither.
					Visitors.Instance.AddCount(context.Request.UserHostAddress);
                    // RawUrl is lower-cased so URLs that differ only in case share one counter.
                    PageViews.Instance.AddCount(context.Request.RawUrl.ToString().ToLower());
                }
            }
        }
        
        public void Dispose() {}
    }
}
