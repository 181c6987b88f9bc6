/*
 * Serves a single weblog's Atom feed. If the weblog has an external feed URL and the request has
 * no "private" query value, it answers with a 301 redirect to that URL. Otherwise it builds and
 * caches a feed of the weblog's aggregated posts. The cache key includes the section id and
 * whether the viewer is a weblog administrator, so administrators and others get separate cached
 * copies.
 */
#region Using Directives
using System;
using System.Web;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CS = CommunityServer.Components;

using Valbeto.DynamicConfiguration.Components;
#endregion

namespace CommunityServer.Blogs.Components
{
    public class WeblogAtomHandler : BaseWeblogSyndicationHandler
    {
		protected override string CacheKey {
			get { return string.Format("Weblog:{0}:IndividualAtom:IsAdministrator:{1}", CurrentWeblog.SectionID, CommunityServer.Components.ApplicationSet.Applications[ApplicationType.Weblog].IsApplicationAdministrator()); }
		}

        protected override void ProcessFeed()
        {
            if (!CommunityServer.Components.Globals.IsNullorEmpty(((Weblog)(ContentForSyndication)).ExternalFeedUrl) && Context.Request.QueryString["private"] == null)
            {
                Context.Response.RedirectLocation = ((Weblog)(ContentForSyndication)).ExternalFeedUrl;
                Context.Response.StatusCode = 301;
                // Ending the response stops the request here, so base.ProcessFeed is not reached
                // after a redirect.
                Context.Response.End();
            }

            base.ProcessFeed();
        }

		protected override CachedFeed BuildFeed() {

			BlogThreadQuery query = BlogThreadQuery.CreateNewSingleBlogQuery(CurrentWeblog.SectionID);
			query.BlogPostType = BlogPostType.Post;
			query.PageIndex = 0;
			query.PageSize = BlogConfig.IndividualPostCount;
			query.PostConfig = BlogPostConfig.IsAggregated;
			query.FirstPageOnly = false;

			ThreadSet ts = WeblogPosts.GetBlogThreads(query, true);
			WeblogAtomWriter syndicationWriter = null;

			syndicationWriter = new WeblogAtomWriter(ts.Threads, CurrentWeblog, BaseUrl);

			// The first thread's post date becomes the feed's last-modified time; an empty set
			// falls back to the current time.
			DateTime lastModified = ts.Threads.Count > 0 ? ts.Threads[0].PostDate : DateTime.Now;

			return new CachedFeed(lastModified, null, syndicationWriter.GetXml());
		}
    }
}
