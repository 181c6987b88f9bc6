/*
 * Serves an Atom feed for a weblog inside a hub, and only to requests that carry a user token.
 * HubWeblogSyndicationHandler adds a lazily resolved hub to the weblog handler. HubAtomHandler
 * checks the request in ProcessFeed, then BuildFeed queries the weblog's posts and passes them,
 * with the weblog and the hub, to a HubAtomWriter whose XML becomes the cached feed.
 * BaseWeblogAtomWriter holds the weblog-specific Atom parts: feed id, language, modified time and
 * each entry's body.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Xml.XPath;

using Valbeto.Common;
using Valbeto.Common.Components;

using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Configuration;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Blogs.Components
{
    public abstract class HubWeblogSyndicationHandler : BaseWeblogSyndicationHandler
    {
        private Hub _currentHub;
        public virtual Hub CurrentHub
        {
            get
            {
                if (_currentHub == null)
                {
                    // Resolved from the current context once and then reused. Unlike
                    // CurrentWeblog, no permission check is made here.
                    _currentHub = CSContext.Current.GetCurrent<Hub>();
                }

                return _currentHub;
            }
        }
    }

    public class HubAtomHandler : HubWeblogSyndicationHandler
    {

        protected override string CacheKey
        {
            // The key varies by weblog and by the administrator flag, so admin and non-admin feeds
            // are cached apart. For example, section 12 viewed by a blog admin gives
            // "Weblog:12:IndividualAtom:IsAdministrator:True".
            get { return "Weblog:" + this.CurrentWeblog.SectionID + ":IndividualAtom:IsAdministrator:" + ApplicationSet.Applications[ApplicationType.Blog].IsApplicationAdministrator(); }
        }


        /// <summary>
        /// For Hubs, Weblogs and Groups, IF it is a secure token, ONLY allow secure tokens
        /// </summary>
        protected override void ProcessFeed()
        {
            CSContext context = CSContext.Current;
            // A request without a user token, or any request while secure syndication is off, gets
            // a 404 instead of the feed.
            if (context.IsUserTokenRequest && context.SiteSettings.EnableSecureSyndication)
            {
                base.ProcessFeed();
            }
            else
            {
                WebHelper.Return404(context.Context);
            }
        }

        protected override CachedFeed BuildFeed()
        {
            BlogThreadQuery query = BlogThreadQuery.CreateNewSingleBlogQuery(CurrentWeblog.SectionID);
            query.BlogPostType = BlogPostType.Post;
            query.PageIndex = 0;
            // Only the first page is requested. It holds regular posts flagged as aggregated, and
            // its size is the configured individual post count.
            query.PageSize = BlogConfig.IndividualPostCount;
            query.PostConfig = BlogPostConfig.IsAggregated;
            query.FirstPageOnly = false;
            ThreadSet tset = WeblogPosts.GetBlogThreads(query, true);

            BaseSyndicationWriter writer =  new HubAtomWriter(tset.Threads, this.CurrentWeblog, CurrentHub, BaseUrl);

            // The feed's modified date is the post date of the first thread returned. When the
            // query returns no threads, it is the current time.
            DateTime modifiedDate = (tset.Threads.Count > 0) ? tset.Threads[0].PostDate : DateTime.Now;

            return new CachedFeed(modifiedDate, null, writer.GetXml());
        }

    }

    public abstract class BaseWeblogAtomWriter: BaseAtomWriter
    {
        public BaseWeblogAtomWriter(List<Post> posts, Section section, string baseUrl)
            : base(posts, section, baseUrl)
        {
        }

        protected Weblog CurrentWeblog
        {
            get
            {
                return CurrentSection as Weblog;
            }
        }

        protected override DateTime Modified
        {
            get
            {
                if (posts != null && posts.Count > 0)
                {
                    // Uses the UserTime of the last post in the list. With no posts, a fixed
                    // constant date is returned.
                    return ((WeblogPost)posts[posts.Count - 1]).UserTime;
                }
                else
                {
                    return new DateTime(2004, 1, 1);
                }
            }
        }

        protected override string FeedId
        {
            get
            {
                // Joins the site GUID and the weblog section id with a colon, e.g. "<guid>:12".
                return SiteGuid + ":" + CurrentWeblog.SectionID;
            }
        }

        protected override string Language
        {
            get
            {
                return this.CurrentWeblog.DefaultLanguage;
            }
        }

        protected override string PostBody(Post p)
        {
            // Posts that are not weblog posts get their full syndication rendering, with no
            // excerpt and no tracking image.
            WeblogPost weblogPost = p as WeblogPost;
            if(weblogPost == null)
            {
                return p.RenderedBody(PostTarget.Syndication);
            }

            string body = null;
            // In excerpt mode the stored excerpt is used if there is one; otherwise the rendered
            // body is used with its HTML removed by Formatter.RemoveHtml. In both cases an
            // ellipsis and a read-more link to the post are appended.
            if (weblogPost.SyndicateExcerpt)
            {
                if (weblogPost.HasExcerpt)
                {
                    body = weblogPost.Excerpt;
                }
                else
                {
                    body = Formatter.RemoveHtml(p.RenderedBody(PostTarget.Syndication), 500);
                }

                body = string.Format("{0}...(<a href=\"{1}\">read more</a>)",
                    body,
                    FormatUrl(BuildLink(p)));
            }
            else
            {
                body = weblogPost.RenderedBody(PostTarget.Syndication);
            }

            // When this is enabled, a 1x1 image pointing at the post's AggView URL is appended to
            // the body of every weblog post, whether excerpted or full.
            if (CurrentWeblog.EnableAggBugs)
            {
                body = string.Format("{0}<img src=\"{1}\" width=\"1\" height=\"1\">", body, FormatUrl(Globals.GetSiteUrls().AggView(weblogPost.PostID)));
            }

            return body;
        }
    }
}
