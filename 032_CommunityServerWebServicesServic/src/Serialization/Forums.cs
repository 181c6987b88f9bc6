/*
 * Defines the forum payloads: forums and forum groups, threads and thread summaries, posts with
 * their settings, statistics and tracking, forum settings, permissions, most-active-user lists,
 * and queries. The logic sits in the query types. The post query turns its sort strings into enums
 * through the inherited ParseEnum. The forum query supplies View when no permission filter is set.
 * The thread query checks for a non-empty list of forum ids. Forums, groups, threads and posts
 * point at one another through empty *InfoSerialized reference types, while threads and moderated
 * posts are given as EndpointSerialized values.
 */
namespace CommunityServer.WebServices.Serialization.Forums
{
    using System;
    using System.Collections.Generic;
    using CommunityServer.WebServices.Serialization.Common;
    using CommunityServer.WebServices.Serialization.Blogs;
    using CommunityServer.WebServices.Serialization.Groups;
    using CommunityServer.WebServices.Serialization.MediaGalleries;
    using CommunityServer.WebServices.Serialization.Membership;

    /// <summary>
    /// A reference to a forum group. ForumSerialized.ForumGroupInfo holds one, and
    /// ForumGroupSerialized adds the name and description.
    /// </summary>
    public class ForumGroupInfoSerialized : InfoSerialized
    {
    }

    public class ForumGroupListSerialized : List<ForumGroupSerialized>
    {
    }

    public class ForumGroupSerialized : ForumGroupInfoSerialized
    {
        public string Description { get; set; }
        public string Name { get; set; }
    }

    public class ForumInfoSerialized : InfoSerialized
    {
    }

    public class ForumListSerialized : PagedListSerialized<ForumSerialized>
    {
    }

    public class ForumPermissionListSerialized : List<ForumPermissionSerialized>
    {
    }

    /// <summary>
    /// Inherits GetBit and SetBit, so a role's forum permissions are read and edited bit by bit on
    /// the allow and deny masks.
    /// </summary>
    public class ForumPermissionSerialized : BasePermissionSerialized
    {
    }

    public class ForumPostListSerialized : PagedListSerialized<ForumPostSerialized>
    {
    }

    /// <summary>
    /// Post query for one thread. It derives from PagedQuerySerialized rather than from the section
    /// query used by the forum and thread queries. SortOrder and SortBy stay as text until the Get
    /// methods below parse them.
    /// </summary>
    public class ForumPostQuerySerialized : PagedQuerySerialized
    {
        public ForumPostQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        /// <summary>
        /// A plain int, so an unset ThreadId reads 0.
        /// </summary>
        public int ThreadId { get; set; }
        public string SortOrder { get; set; }
        public string SortBy { get; set; }

        /// <summary>
        /// Passes the text and Ascending to the inherited ParseEnum; the result depends on that
        /// method, not on anything here.
        /// </summary>
        public CommunityServer.Components.SortOrder GetSortOrder() { return ParseEnum(SortOrder, CommunityServer.Components.SortOrder.Ascending); }
        /// <summary>
        /// default(ForumPostSortBy) is that enum's zero member, handed to ParseEnum in the same
        /// place Ascending takes above.
        /// </summary>
        public CommunityServer.Discussions.Components.ForumPostSortBy GetSortBy() { return ParseEnum(SortBy, default(CommunityServer.Discussions.Components.ForumPostSortBy)); }
    }

    /// <summary>
    /// A forum post. Thread is the short ThreadSummarySerialized (id, date, index) rather than a
    /// full ThreadSerialized, and ParentPost is only a post reference.
    /// </summary>
    public class ForumPostSerialized : PostInfoSerialized
    {
        public AttachmentInfoSerialized AttachmentInfo { get; set; }
        public UserInfoSerialized AuthorInfo { get; set; }
        public string Body { get; set; }
        public DateTime? Date { get; set; }
        public string EditNotes { get; set; }
        public int EmoticonId { get; set; }
        public string Excerpt { get; set; }
        public ForumInfoSerialized ForumInfo { get; set; }
        public bool? IsPublished { get; set; }
        public string[] Keywords { get; set; }
        public PostInfoSerialized ParentPost { get; set; }
        public int PostLevel { get; set; }
        public PostTrackingSerialized PostTracking { get; set; }
        public string RenderedBody { get; set; }
        public ForumPostSettingsSerialized Settings { get; set; }
        public string SiteUrl { get; set; }
        public int SortOrder { get; set; }
        public SpamStatisticsSerialized Spam { get; set; }
        public ForumPostStatisticsSerialized Statistics { get; set; }
        public string Subject { get; set; }
        public ThreadSummarySerialized Thread { get; set; }
        public VideoSerialized Video { get; set; }
    }

    public class ForumPostSettingsSerialized
    {
        public bool? Approved { get; set; }
        public string PostMedia { get; set; }
        public string PostType { get; set; }
    }

    public class ForumPostStatisticsSerialized
    {
        public int AgregatorViews { get; set; }
        public int Points { get; set; }
        public int Replies { get; set; }
        public int Trackbacks { get; set; }
        public int ViewCount { get; set; }
    }

    public class ForumQuerySerialized : SectionQuerySerialized
    {
        public ForumQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public bool? IsModerated { get; set; }

        /// <summary>The permission the caller must hold on each forum; View when none is given.</summary>
        public new CommunityServer.Components.Permission GetPermissionFilter()
        {
            // The base result is nullable: null becomes View, and any set value passes through
            // unchanged. The method is declared with new, so it hides the base method rather than
            // overriding it. This fallback applies only when the call goes through a
            // ForumQuerySerialized reference; through a SectionQuerySerialized reference, the base
            // result, which may be null, comes back.
            return base.GetPermissionFilter() ?? CommunityServer.Components.Permission.View;
        }
    }

    /// <summary>
    /// Forums nest through ParentForumInfo and the SubForums list of references. Threads and
    /// moderated posts are given as endpoints, not embedded.
    /// </summary>
    public class ForumSerialized : ForumInfoSerialized
    {
        public DateTime? DateCreated { get; set; }
        public string Description { get; set; }
        public ForumGroupInfoSerialized ForumGroupInfo { get; set; }
        public CommunityServer.Components.ForumType ForumType { get; set; }
        public string Key { get; set; }
        public EndpointSerialized ModeratedPosts { get; set; }
        public string Name { get; set; }
        public ForumInfoSerialized ParentForumInfo { get; set; }
        public string Rss { get; set; }
        public SectionSettingsSerialized Settings { get; set; }
        public ForumStatisticsSerialized Statistics { get; set; }
        public List<ForumInfoSerialized> SubForums { get; set; }
        public EndpointSerialized Threads { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// A bag of forum options, almost all nullable. RssMaximumThreadsPerFeed is a plain int and
    /// reads 0 when unset.
    /// </summary>
    public class ForumSettingsSerialized
    {
        public string AllowedAttachmentTypes { get; set; }
        public int? DaysPostMarkedAsRead { get; set; }
        public bool? DisplayEditNotesInPost { get; set; }
        public int? DuplicatePostIntervalInMinutes { get; set; }
        public bool? EnableAnonymousReporting { get; set; }
        public bool? EnableAttachments { get; set; }
        public bool? EnableDuplicatePosts { get; set; }
        public bool? EnableFloodIntervalChecking { get; set; }
        public bool? EnableForumsRss { get; set; }
        public bool? EnableInlineImages { get; set; }
        public bool? EnablePostPreviewPopup { get; set; }
        public bool? EnablePostReporting { get; set; }
        public bool? EnableTagging { get; set; }
        public bool? EnableThreadStatus { get; set; }
        public bool? EnableUserPostingAsAnonymous { get; set; }
        public string Endpoint { get; set; }
        public Dimensions InlineImageDimensions { get; set; }
        public bool? IsAggregatePublicOnly { get; set; }
        public int? MaximumAttachmentSize { get; set; }
        public int? MinimumTimeBetweenPosts { get; set; }
        public int? PopularPostLevelDays { get; set; }
        public int? PopularPostLevelPosts { get; set; }
        public int? PopularPostLevelViews { get; set; }
        public int? PostDeleteAgeInMinutes { get; set; }
        public int? PostEditBodyAgeInMinutes { get; set; }
        public int? PostEditTitleAgeInMinutes { get; set; }
        public int? PostInterval { get; set; }
        public int? PostsPerPage { get; set; }
        public ForumInfoSerialized ReportingForumInfo { get; set; }
        public bool? RequireEditNotes { get; set; }
        public int? RssCacheWindowInSeconds { get; set; }
        public int? RssDefaultThreadsPerFeed { get; set; }
        public int RssMaximumThreadsPerFeed { get; set; }
        public string SupportedInlineImageTypes { get; set; }
        public int? ThreadsPerPage { get; set; }
    }

    public class ForumStatisticsSerialized
    {
        public long DiskUsage { get; set; }
        public int Posts { get; set; }
        public int PostsToModerate { get; set; }
        public int Threads { get; set; }
    }

    public class MostActiveUserInfoListSerialized : PagedListSerialized<MostActiveUserInfoSerialized>
    {
    }

    /// <summary>
    /// A user entry with a count of recent posts added, listed through the paged
    /// MostActiveUserInfoListSerialized.
    /// </summary>
    public class MostActiveUserInfoSerialized : UserInfoSerialized
    {
        public int RecentPosts { get; set; }
    }

    public class ThreadInfoSerialized : InfoSerialized
    {
    }

    public class ThreadListSerialized : PagedListSerialized<ThreadSerialized>
    {
    }

    /// <summary>
    /// Thread filter over one or more forums. ForumThreadSortBy stays a string, while
    /// UserFilterMode is a non-nullable enum that reads its zero member when unset. The three *Only
    /// flags and DateFilter are nullable, so each can be left out.
    /// </summary>
    public class ThreadQuerySerialized : SectionQuerySerialized
    {
        public ThreadQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public int[] ForumIds { get; set; }
        public string ForumThreadSortBy { get; set; }
        public bool? ActiveOnly { get; set; }
        public bool? UnansweredOnly { get; set; }
        public bool? UnreadOnly { get; set; }
        public DateTime? DateFilter { get; set; }
        public string[] Keywords { get; set; }
        public CommunityServer.Components.ThreadUsersFilter UserFilterMode { get; set; }

        /// <summary>
        /// True only for a non-null array holding at least one id: null or new int[0] give false,
        /// and { 3, 8 } gives true.
        /// </summary>
        public bool HasForumIds() { return ForumIds != null && ForumIds.Length > 0; }
    }

    public class ThreadSerialized : ThreadInfoSerialized
    {
        public DateTime? Date { get; set; }
        public ForumInfoSerialized ForumInfo { get; set; }
        public bool IsAnnouncement { get; set; }
        public bool? IsLocked { get; set; }
        public bool IsPopular { get; set; }
        public bool? IsSticky { get; set; }
        public PostInfoSerialized PostInfo { get; set; }
        public EndpointSerialized Ratings { get; set; }
        /// <summary>
        /// Nullable, so an absent status is null and stays distinct from NotSet.
        /// </summary>
        public CommunityServer.WebServices.Forums.ThreadStatus? Status { get; set; }
        public DateTime? StickyDate { get; set; }
        public string Subject { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// The short thread record carried in ForumPostSerialized.Thread and reused by
    /// GroupForumThreadSummarySerialized. None of its members is nullable.
    /// </summary>
    public class ThreadSummarySerialized
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public int Index { get; set; }
    }
}
