/*
 * Serves an RSS feed of comments and trackbacks for a weblog, or for a single post when the query
 * string carries PostID. ProcessFeed reads the request into PostID and isAdmin and then hands off
 * to the base handler, whose processing consults CacheKey, FeedIsCacheable and BuildFeed. Users
 * holding Permission.Bit2 get a wider feed that is not cached.
 */
using System;
using System.Globalization;
using System.Web.Caching;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// Rss the Weblog comments
    /// </summary>
    public class WeblogCommentRssHandler : BaseWeblogSyndicationHandler
    {
        /// <summary>
        /// 0 means no post was given, and the feed then covers the whole weblog.
        /// </summary>
        protected int PostID = 0;

        protected bool isAdmin = false;

        protected override bool FeedIsCacheable
        {
            // The cache key holds no user information, so admin feeds skip the cache and their
            // wider results are never served to other users.
            get { return !isAdmin; }
        }

        protected override string CacheKey
        {
            get
            {
                if (PostID > 0)
                {
                    // Example: PostID 42 gives "CommentRss-PostID:42"; without a post, the key
                    // uses the weblog's SectionID instead.
                    return "CommentRss-PostID:" + PostID.ToString();
                }
                return "CommentRss-SectionID:" + CurrentWeblog.SectionID.ToString();
            }
        }

        protected override int CacheTime
        {
            get
            {
                return 5;
            }
        }

        protected override System.Web.Caching.CacheItemPriority Priority
        {
            get
            {
                return CacheItemPriority.Low;
            }
        }

        protected override void ProcessFeed()
        {
            CSContext cs = CSContext.Current;
            double d = 0;
            // Parsing with integer number styles accepts values such as "42"; a missing or
            // non-numeric value leaves PostID at 0.
            if (double.TryParse(Context.Request.QueryString["PostID"], NumberStyles.Integer, null, out d))
                PostID = (int)d;

            if (cs.User != null && Permissions.ValidatePermissions(CurrentWeblog, Permission.Bit2, cs.User))
                isAdmin = true;

            // Both fields are set before this call because the base processing reads the
            // overridden cache members that depend on them.
            base.ProcessFeed();
        }

        /// <summary>
        /// Creates a cached feed for this request if possible
        /// </summary>
        protected override CachedFeed BuildFeed()
        {
            DateTime created = DateTime.Now;
            WeblogPost post = null;

            BlogThreadQuery query = BlogThreadQuery.CreateNewSingleBlogQuery(CurrentWeblog.SectionID);
            query.PageSize = BlogConfig.IndividualPostCount;
            query.PageIndex = 0;
            query.IncludeCategories = false;
            query.BlogPostType = BlogPostType.Comment | BlogPostType.Trackback;
            query.ParentID = -1;        // default to all threads

            if (PostID > 0)
            {
                // With a post, the comments are limited to that thread and the post is passed to
                // the writer; otherwise post stays null.
                query.ParentID = PostID;
                post = WeblogPosts.GetPost(PostID, false, true, true);
            }

            if (isAdmin)
            {
                query.RequireSectionIsActive = false;
                // Admins also see personal comments, unpublished items and comments in inactive
                // sections.
                query.BlogPostType = BlogPostType.Comment | BlogPostType.Trackback | BlogPostType.PersonalComment;
                query.PublishedFilter = BlogPostPublishedFilter.All;
            }

            ThreadSet set = WeblogPosts.GetBlogThreads(query, true);
            if (set.Threads.Count > 0)
            {
                // The first thread's date stamps the feed; an empty result keeps the current time.
                created = set.Threads[0].PostDate;
            }

            WeblogCommentRssWriter rss = new WeblogCommentRssWriter(post, set.Threads, CurrentWeblog, BaseUrl);

            CachedFeed feed = new CachedFeed(created, created.ToString(), rss.GetXml());
            return feed;
        }
    }
}
