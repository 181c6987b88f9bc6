/*
 * Declares the data shapes a web service exchanges for blogs: blogs and blog groups, blog
 * settings, post defaults and overrides, posts, comments, trackbacks, referrals, permissions, and
 * the queries that filter posts. Nearly every type is a property bag. The only logic is HasBlogIds
 * on the post query, which the comment and trackback queries inherit along with the other post
 * filters. Most values are nullable, so an unset bool or int reads as null rather than false or
 * zero. Blogs, groups and users are linked through small *InfoSerialized references, and related
 * collections are given as EndpointSerialized values.
 */
namespace CommunityServer.WebServices.Serialization.Blogs
{
    using System;
    using System.Collections.Generic;
    using CommunityServer.WebServices.Serialization.Common;
    using CommunityServer.WebServices.Serialization.Forums;
    using CommunityServer.WebServices.Serialization.Groups;
    using CommunityServer.WebServices.Serialization.MediaGalleries;
    using CommunityServer.WebServices.Serialization.Membership;

    /// <summary>
    /// Adds no members of its own. The separate type marks a reference to a blog group, as held in
    /// BlogSerialized.BlogGroupInfo, and BlogGroupSerialized extends it with the group's name and
    /// description.
    /// </summary>
    public class BlogGroupInfoSerialized : InfoSerialized
    {
    }

    /// <summary>
    /// A plain List rather than a PagedListSerialized, so a set of blog groups goes without
    /// whatever the paged base adds, unlike BlogListSerialized.
    /// </summary>
    public class BlogGroupListSerialized : List<BlogGroupSerialized>
    {
    }

    public class BlogGroupSerialized : BlogGroupInfoSerialized
    {
        public string Description { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A reference to a blog without its details. Posts and comments point at their blog through
    /// it, and BlogSerialized builds the full record on top of it.
    /// </summary>
    public class BlogInfoSerialized : InfoSerialized
    {
    }

    public class BlogListSerialized : PagedListSerialized<BlogSerialized>
    {
    }

    public class BlogPermissionListSerialized : List<BlogPermissionSerialized>
    {
    }

    /// <summary>
    /// Inherits GetBit and SetBit from BasePermissionSerialized, so a role's allow and deny masks
    /// for a blog can be read and changed one permission bit at a time.
    /// </summary>
    public class BlogPermissionSerialized : BasePermissionSerialized
    {
    }

    /// <summary>
    /// Starting values for new posts, held by BlogSerialized.BlogPostDefaults. Each member is
    /// nullable, so a value can be left out without reading as false or 0.
    /// </summary>
    public class BlogPostDefaultsSerialized
    {
        public int? DefaultPostConfig { get; set; }
        public bool? EnableCommentsDefault { get; set; }
        public bool? EnableCommunityParticipationDefault { get; set; }
        public bool? EnableCrossPostingDefault { get; set; }
        public bool? EnablePostAggregationDefault { get; set; }
        public bool? EnableRatingsDefault { get; set; }
        public bool? EnableTrackbacksDefault { get; set; }
        public bool? SyndicateExcerptDefault { get; set; }
    }

    public class BlogPostListSerialized : PagedListSerialized<BlogPostSerialized>
    {
    }

    /// <summary>
    /// Held by BlogSerialized.BlogPostOverrides. Every member is a nullable bool, so null stays
    /// distinct from false.
    /// </summary>
    public class BlogPostOverridesSerialized
    {
        public bool? EnableCommentApiOverride { get; set; }
        public bool? EnableCommentsOverride { get; set; }
        public bool? EnableRatingsOverride { get; set; }
        public bool? EnableRssCommentFeedsOverride { get; set; }
        public bool? EnableTrackbacksOverride { get; set; }
    }

    /// <summary>
    /// Filter for blog posts, built from the same option list as the other section queries.
    /// CommentQuerySerialized and TrackbackQuerySerialized derive from it and so take all of its
    /// filters.
    /// </summary>
    public class BlogPostQuerySerialized : SectionQuerySerialized
    {
        /// <summary>
        /// Hands queryOptions unchanged to SectionQuerySerialized; this type reads none of them
        /// itself.
        /// </summary>
        public BlogPostQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public int[] BlogIds { get; set; }
        /// <summary>
        /// The two enum filters are not nullable, so a query that never sets them holds each enum's
        /// zero value.
        /// </summary>
        public CommunityServer.Blogs.Components.BlogThreadSortBy BlogThreadSortBy { get; set; }
        public CommunityServer.Blogs.Components.BlogThreadType BlogThreadType { get; set; }
        public DateTime? Date { get; set; }
        public string[] Keywords { get; set; }

        /// <summary>
        /// True only for a non-null array with at least one id. Null gives false, new int[0] gives
        /// false, and { 5 } gives true, so one call tells an empty filter from a real one.
        /// </summary>
        public bool HasBlogIds() { return BlogIds != null && BlogIds.Length > 0; }
    }

    /// <summary>
    /// A full blog post. Comments, ratings, referrals and trackbacks are EndpointSerialized values
    /// rather than lists of items, so the post does not carry them inline. TrackbackSerialized
    /// extends this type.
    /// </summary>
    public class BlogPostSerialized : PostInfoSerialized
    {
        public AttachmentInfoSerialized AttachmentInfo { get; set; }
        public BlogInfoSerialized BlogInfo { get; set; }
        public string Body { get; set; }
        public EndpointSerialized Comments { get; set; }
        public DateTime? Date { get; set; }
        public bool? IsPublished { get; set; }
        public string[] Keywords { get; set; }
        public string Name { get; set; }
        public EndpointSerialized Ratings { get; set; }
        public EndpointSerialized Referrals { get; set; }
        public string RenderedBody { get; set; }
        public BlogPostSettingsSerialized Settings { get; set; }
        public string Summary { get; set; }
        public string Title { get; set; }
        public EndpointSerialized Trackbacks { get; set; }
        public string Url { get; set; }
        public UserInfoSerialized UserInfo { get; set; }
        /// <summary>
        /// Unlike the nullable fields around it, ViewCount is a plain int and reads 0 when never
        /// set.
        /// </summary>
        public int ViewCount { get; set; }
    }

    /// <summary>
    /// Settings of one post. CommentApproval and FeedbackNotification are enums whose zero member
    /// is Default, so a new instance starts with both at Default; the rest are nullable bools.
    /// </summary>
    public class BlogPostSettingsSerialized
    {
        public CommunityServer.WebServices.Blogs.CommentApprovalType CommentApproval { get; set; }
        public bool? EnableComments { get; set; }
        public bool? EnableRatings { get; set; }
        public bool? EnableTrackbacks { get; set; }
        public CommunityServer.WebServices.Blogs.FeedbackNotificationType FeedbackNotification { get; set; }
        public bool? PublishOnBlogHomePage { get; set; }
        public bool? PublishOnSiteHomePage { get; set; }
        public bool? SyndicateSummary { get; set; }
    }

    public class BlogQuerySerialized : SectionQuerySerialized
    {
        public BlogQuerySerialized(List<string> queryOptions) : base(queryOptions) { }
    }

    /// <summary>
    /// The full blog record on top of BlogInfoSerialized. Its Settings use the shared
    /// SectionSettingsSerialized, and Owners and Posts are EndpointSerialized values rather than
    /// embedded lists.
    /// </summary>
    public class BlogSerialized : BlogInfoSerialized
    {
        public string AboutDescription { get; set; }
        public string AboutTitle { get; set; }
        public string Atom { get; set; }
        public bool? AutoNamePosts { get; set; }
        public BlogGroupInfoSerialized BlogGroupInfo { get; set; }
        public BlogPostDefaultsSerialized BlogPostDefaults { get; set; }
        public BlogPostOverridesSerialized BlogPostOverrides { get; set; }
        public int? CommentExpirationDays { get; set; }
        public DateTime? DateCreated { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public bool? EnableAbout { get; set; }
        public bool? EnableAggBugs { get; set; }
        public bool? EnableAllOwnerNotification { get; set; }
        public bool? EnableAtom { get; set; }
        public bool? EnableContact { get; set; }
        public bool? EnableFeedBurnerStatistics { get; set; }
        public bool? EnablePings { get; set; }
        public bool? EnableRss { get; set; }
        public bool? EnableTagsRss { get; set; }
        public bool? ExcludeOwnerFromFeedBurnerStatistics { get; set; }
        public string ExternalFeedUrl { get; set; }
        public int? FeedbackNotificationType { get; set; }
        public string FeedBurnerUsername { get; set; }
        public string Key { get; set; }
        public bool? ModeratedFeedbackNotificationSent { get; set; }
        public int? ModeratedFeedbackNotificationThreshold { get; set; }
        public string Name { get; set; }
        public string News { get; set; }
        public EndpointSerialized Owners { get; set; }
        public string PingUrls { get; set; }
        public EndpointSerialized Posts { get; set; }
        public string RawAdditionalHeader { get; set; }
        public string Rss { get; set; }
        public string RssLanguage { get; set; }
        public SectionSettingsSerialized Settings { get; set; }
        public BlogStatisticsSerialized Statistics { get; set; }
        public bool? SyndicateExternalLinks { get; set; }
        public string Theme { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// A bag of nullable options covering file storage, themes, feeds, aggregation and post
    /// scoring, among others. The score factors are doubles, the counts and sizes are ints, and two
    /// string arrays hold default aggregate tags and ping services.
    /// </summary>
    public class BlogSettingsSerialized
    {
        public int? AggregatePostCount { get; set; }
        public int? AggregatePostSize { get; set; }
        public bool? AllowNew { get; set; }
        public string AttachmentTypes { get; set; }
        public bool? AuthenticateOnSectionNotFound { get; set; }
        public string BaseTheme { get; set; }
        public int? BlogEmailSubscriptionTimeFrequency { get; set; }
        public int? BlogFilesMaxSize { get; set; }
        public int? BlogFilesQuota { get; set; }
        public string BlogFileStorageExtensions { get; set; }
        public string BlogFileStorageHiddenFiles { get; set; }
        public double? CommentScoreFactor { get; set; }
        public bool? CreateBlogDirectories { get; set; }
        public double? DateScoreFactor { get; set; }
        public string[] DefaultAggregateTags { get; set; }
        public string DefaultApplicationKey { get; set; }
        public int? DefaultGroupId { get; set; }
        public string[] DefaultPingServices { get; set; }
        public string DefaultTheme { get; set; }
        public bool? Disabled { get; set; }
        public bool? DisableSecurityFilter { get; set; }
        public bool? EnableAtom { get; set; }
        public bool? EnableAutoCreate { get; set; }
        public bool? EnableBlogEmailSubscriptions { get; set; }
        public bool? EnableBlogFileStorage { get; set; }
        public bool? EnableCrossPosting { get; set; }
        public bool? Enabled { get; set; }
        public bool? EnableRawHeadEditing { get; set; }
        public bool? EnableRss { get; set; }
        public bool? EnableSkinCache { get; set; }
        public bool? EnableThemes { get; set; }
        public string Endpoint { get; set; }
        public bool? FileOnly { get; set; }
        public int? IndividualPostCount { get; set; }
        public bool? IsAggregatePublicOnly { get; set; }
        public bool? IsCached { get; set; }
        public bool? IsLocked { get; set; }
        public bool? NoFollow { get; set; }
        public int? PostsToScore { get; set; }
        public double? RatingScoreFactor { get; set; }
        public bool? RollerEnabled { get; set; }
        public int? RssCacheWindowInSeconds { get; set; }
        public bool? ScorePosts { get; set; }
        public int? ServicePostCountLimit { get; set; }
        public string ThemeLocation { get; set; }
        public double? ViewScoreFactor { get; set; }
    }

    /// <summary>
    /// Counts for a blog, also reused by GroupBlogSerialized. None is nullable, so each reads 0
    /// until set, and DiskUsage is a long so it can hold large totals.
    /// </summary>
    public class BlogStatisticsSerialized
    {
        public int Comments { get; set; }
        public int CommentsToModerate { get; set; }
        public long DiskUsage { get; set; }
        public int Pages { get; set; }
        public int Posts { get; set; }
        public int Trackbacks { get; set; }
    }

    /// <summary>
    /// Adds an owner flag, submitted username, trackback name and URL to the host address and time
    /// of AuthorInfoSerialized, which itself extends UserInfoSerialized.
    /// </summary>
    public class CommentAuthorInfoSerialized : AuthorInfoSerialized
    {
        public bool IsOwner { get; set; }
        public string SubmittedUsername { get; set; }
        public string TrackbackName { get; set; }
        public string Url { get; set; }
    }

    public class CommentListSerialized : PagedListSerialized<CommentSerialized>
    {
    }

    /// <summary>
    /// Derives from the blog post query, so it also carries BlogIds, the sort and type enums, Date,
    /// Keywords and HasBlogIds. It adds a nullable PostId that can be left out instead of being set
    /// to 0.
    /// </summary>
    public class CommentQuerySerialized : BlogPostQuerySerialized
    {
        /// <summary>
        /// The parameterless form passes null as the option list up the base constructor chain.
        /// </summary>
        public CommentQuerySerialized() : base(null) { }
        public CommentQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public int? PostId { get; set; }
    }

    public class CommentSerialized : PostInfoSerialized
    {
        public CommentAuthorInfoSerialized AuthorInfo { get; set; }
        public BlogInfoSerialized BlogInfo { get; set; }
        public string Body { get; set; }
        public DateTime? Date { get; set; }
        public bool? IsPublished { get; set; }
        public PostInfoSerialized PostInfo { get; set; }
        public string RenderedBody { get; set; }
        public string Title { get; set; }
    }

    public class ReferralListSerialized : PagedListSerialized<ReferralSerialized>
    {
    }

    /// <summary>
    /// Hits and LastDate are not nullable, so a new referral reads zero hits and DateTime.MinValue.
    /// </summary>
    public class ReferralSerialized : InfoSerialized
    {
        public int Hits { get; set; }
        public DateTime LastDate { get; set; }
        public PostInfoSerialized PostInfo { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class TrackbackListSerialized : PagedListSerialized<TrackbackSerialized>
    {
    }

    /// <summary>
    /// Same shape as CommentQuerySerialized: it inherits the post filters, adds a nullable PostId,
    /// and has a parameterless constructor that passes null options.
    /// </summary>
    public class TrackbackQuerySerialized : BlogPostQuerySerialized
    {
        public TrackbackQuerySerialized() : base(null) { }
        public TrackbackQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public int? PostId { get; set; }
    }

    /// <summary>
    /// Has every field of BlogPostSerialized and adds one more PostInfo reference.
    /// </summary>
    public class TrackbackSerialized : BlogPostSerialized
    {
        public PostInfoSerialized PostInfo { get; set; }
    }
}
