/*
 * Serves a gallery's RSS feed of either its categories or its newest published pictures, narrowed
 * by album category or by tags. ProcessFeed reads the query string and context into CategoryID,
 * Tags, AndTags and Type, then hands over to the base handler. CacheKey and Priority are derived
 * from the same fields, and BuildFeed turns them into a query and an RSS writer whose XML is
 * wrapped in a CachedFeed.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Globalization;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
    public class GalleryRssHandler : BaseGallerySyndicationHandler 
    {
        /// <summary>
        /// -1 means no category was given; CacheKey and Priority treat only values above zero as a
        /// category feed.
        /// </summary>
        protected int CategoryID = -1;
        protected override string CacheKey
        {
            get
            {
                // For section 7, category 3 and Type Pictures the key is
                // "Gallery:7:Category:3:Type:Pictures"; tags "a" and "b" give
                // "Gallery:7:TagsRss:a,b", which leaves the type out.
                if (CategoryID > 0)
                    return string.Format("Gallery:{0}:Category:{1}:Type:{2}", CurrentSection.SectionID, CategoryID, Type);
                else if (Tags != null)
                    return string.Format("Gallery:{0}:TagsRss:{1}", CurrentSection.SectionID, String.Join(",", Tags));
                else
                    return string.Format("Gallery:{0}:Type:{1}", CurrentSection.SectionID, Type);
            }
        }
        protected override System.Web.Caching.CacheItemPriority Priority
        {
            get
            {
                if (CategoryID > 0)
                    return System.Web.Caching.CacheItemPriority.BelowNormal;
                else if (Tags != null)
                    return System.Web.Caching.CacheItemPriority.BelowNormal;
                else
                    return System.Web.Caching.CacheItemPriority.Normal;
            }
        }

        /// <summary>
        /// Set only from the andTags query value; false makes the tag query match any one of the
        /// tags.
        /// </summary>
        protected bool AndTags = false;
        protected string[] Tags = null;
        protected RssType Type;

        protected override void ProcessFeed()
        {
            // Category IDs apply only to album galleries and tags only to tag galleries; a
            // mismatch leaves both filters unset.
            if (Context.Request.QueryString["CategoryID"] != null && CurrentGallery.CategorizationType == CategorizationType.Album)
            {
                double d = 0;
                // NumberStyles.Integer accepts "12" or " 12 " but not "12.5" or "abc", which leave
                // CategoryID at -1.
                if (Double.TryParse(Context.Request.QueryString["CategoryID"], NumberStyles.Integer, null, out d))
                    CategoryID = (int)d;
            }
            else if (CSContext.Current.Tags != null && CurrentGallery.CategorizationType == CategorizationType.Tag)
            {
                Tags = CSContext.Current.Tags;
                if (Context.Request.QueryString["andTags"] != null)
                {
                    double d = 0;
                    // Any nonzero integer, e.g. "1" or "2", turns AndTags on; "0" leaves it off.
                    if (Double.TryParse(Context.Request.QueryString["andTags"], NumberStyles.Integer, null, out d))
                        AndTags = Convert.ToBoolean((int)d);
                }
            }

            // Enum.Parse is case-sensitive and throws on a name outside RssType; without the
            // parameter the picture feed is built.
            if (Context.Request.QueryString["Type"] != null)
                Type = (RssType)Enum.Parse(typeof(RssType), Context.Request.QueryString["Type"]);
            else
                Type = RssType.Pictures;
            // The fields are set before this call so that CacheKey, Priority and BuildFeed read
            // this request's values.
            base.ProcessFeed();

         
        }



        protected override CachedFeed BuildFeed()
        {
            BaseRssWriter rssWriter = null;
            DateTime feedLastModified = DateTime.MinValue;
            switch (Type)
            {
                case RssType.Categories: 
                    {
                        List<PostCategory> categories = PostCategories.GetCategories(CurrentSection.SectionID);
                        
                        foreach (PostCategory cat in categories)
                        {
                            // The feed's last-modified date becomes the newest
                            // MostRecentSubPostDate, staying DateTime.MinValue when there are no
                            // categories.
                            if (cat.MostRecentSubPostDate > feedLastModified)
                                feedLastModified = cat.MostRecentSubPostDate;
                        }

                        rssWriter = new GalleryCategoryRssWriter(categories, CurrentGallery, BaseUrl);

                        break;
                    }
                case RssType.Pictures:
                    {

                        GalleryThreadQuery query = new GalleryThreadQuery();
                        query.SectionID = CurrentGallery.SectionID;
                        query.CategoryID = CategoryID;
                        query.IncludeCategories = true;
                        query.ApplicationPostType = GalleryPostType.Image;
                        query.SortBy = GalleryThreadSortBy.ThreadDate;
                        query.SortOrder = SortOrder.Descending;
                        query.PageSize = GalleryConfig.RssDefaultThreadsPerFeed;
                        query.PublishedFilter = GalleryPostPublishedFilter.Published;
                        if (Tags != null && Tags.Length > 0)
                        {
                            query.Tags = Tags;
                            query.LogicallyOrTags = !AndTags; 
                        }

                        List<Post> posts = GalleryPosts.GetPictures(query).Threads;
                        // Because the query sorts by thread date descending, posts[0] is the
                        // newest picture; an empty result dates the feed now.
                        feedLastModified = posts.Count > 0 ? ((GalleryPost)posts[0]).UserTime : DateTime.Now;

                        // A non-null Tags array selects the tag writer even when it is empty,
                        // while the query above applies tags only when there is at least one.
                        if (Tags != null)
                            rssWriter = new GalleryTagsRssWriter(posts, CurrentGallery, BaseUrl, Tags);
                        else
                            rssWriter = new GalleryRssWriter(posts, CurrentGallery, BaseUrl);

                        break;
                    }
            }
            return new CachedFeed(feedLastModified, null, rssWriter.GetXml());
        }
    }
}
