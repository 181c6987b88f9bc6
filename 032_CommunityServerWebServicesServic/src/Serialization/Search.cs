/*
 * Defines the shapes for search. A query carries filters over text, keywords, dates, applications,
 * groups, sections and users. A paged list of hits adds the search duration, and each hit is its
 * own type. Each hit carries common fields (title, body, url, date, post and section) plus an info
 * slot for each kind of content an index entry can come from, such as blog, forum, group and media
 * gallery items.
 */
namespace CommunityServer.WebServices.Serialization.Search
{
    using System;
    using System.Collections.Generic;
    using CommunityServer.WebServices.Serialization.Common;
    using CommunityServer.WebServices.Serialization.Blogs;
    using CommunityServer.WebServices.Serialization.Forums;
    using CommunityServer.WebServices.Serialization.Groups;
    using CommunityServer.WebServices.Serialization.MediaGalleries;
    using CommunityServer.WebServices.Serialization.Membership;

    public class IndexPostListSerialized : PagedListSerialized<IndexPostSerialized>
    {
        /// <summary>
        /// A double kept beside the paged hits.
        /// </summary>
        public double SearchDuration { get; set; }
    }

    public class IndexPostQuerySerialized : PagedQuerySerialized
    {
        public IndexPostQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public CommunityServer.Components.ApplicationType[] ApplicationTypes { get; set; }
        /// <summary>
        /// The nullable filters can be left unset, and each array filter may also be null.
        /// </summary>
        public int? BestMatchSize { get; set; }
        public DateTime? EndDate { get; set; }
        public int? GroupId { get; set; }
        public int[] GroupsIds { get; set; }
        public string[] Keywords { get; set; }
        /// <summary>
        /// A plain bool, so it reads false when unset, unlike the nullable filters beside it.
        /// </summary>
        public bool LogicallyOrTags { get; set; }
        public string Query { get; set; }
        public int[] SectionsIds { get; set; }
        public CommunityServer.Components.SearchSort? SortBy { get; set; }
        public DateTime? StartDate { get; set; }
        public int[] UsersIds { get; set; }
    }

    public class IndexPostSerialized
    {
        public string ApplicationKey { get; set; }
        /// <summary>
        /// ApplicationType, together with the ApplicationKey and ApplicationUrl strings, describes
        /// which application the hit came from.
        /// </summary>
        public CommunityServer.Components.ApplicationType ApplicationType { get; set; }
        public string ApplicationUrl { get; set; }
        public string BestMatch { get; set; }
        /// <summary>
        /// Info slots for blog, forum, group and media gallery sources follow; this type itself
        /// does not decide which of them are set for a hit.
        /// </summary>
        public BlogGroupInfoSerialized BlogGroupInfo { get; set; }
        public BlogInfoSerialized BlogInfo { get; set; }
        public PostInfoSerialized BlogPostInfo { get; set; }
        public string Body { get; set; }
        public string Endpoint { get; set; }
        public ForumGroupInfoSerialized ForumGroupInfo { get; set; }
        public ForumInfoSerialized ForumInfo { get; set; }
        public PostInfoSerialized ForumPostInfo { get; set; }
        public ThreadInfoSerialized ForumThreadInfo { get; set; }
        public GroupBlogInfoSerialized GroupBlogInfo { get; set; }
        public PostInfoSerialized GroupBlogPostInfo { get; set; }
        public GroupCategoryInfoSerialized GroupCategoryInfo { get; set; }
        public GroupForumInfoSerialized GroupForumInfo { get; set; }
        public PostInfoSerialized GroupForumPostInfo { get; set; }
        public GroupForumThreadInfoSerialized GroupForumThreadInfo { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public GroupMediaGalleryInfoSerialized GroupMediaGalleryInfo { get; set; }
        public PostInfoSerialized GroupMediaGalleryPostInfo { get; set; }
        public PostInfoSerialized GroupPageInfo { get; set; }
        public string[] Keywords { get; set; }
        public MediaGalleryGroupInfoSerialized MediaGalleryGroupInfo { get; set; }
        public MediaGalleryInfoSerialized MediaGalleryInfo { get; set; }
        public PostInfoSerialized MediaGalleryPostInfo { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// PostDate, PostId and SectionId are not nullable, so they hold default values when unset.
        /// </summary>
        public DateTime PostDate { get; set; }
        public int PostId { get; set; }
        public string PostType { get; set; }
        public int SectionId { get; set; }
        public string SectionName { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string UserName { get; set; }
    }
}
