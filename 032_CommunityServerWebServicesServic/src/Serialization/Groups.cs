/*
 * Defines the payloads for groups and for the blog, forum, media gallery and pages inside each
 * group. A group links to its parts through GroupBlogInfoSerialized, GroupForumInfoSerialized and
 * GroupMediaGalleryInfoSerialized, each an item with an Enabled flag and an Endpoint. Several
 * posts, threads and comments carry a GroupInfo reference back to their group. The post, comment
 * and thread types follow the shapes of their blog and forum counterparts as separate classes. The
 * exceptions are the post settings, statistics and thread summary types, which derive from the
 * forum ones unchanged. GroupQuerySerialized is the one type with logic, returning no sort when
 * none was asked for.
 */
namespace CommunityServer.WebServices.Serialization.Groups
{
    using System;
    using System.Collections.Generic;
    using CommunityServer.WebServices.Serialization.Common;
    using CommunityServer.WebServices.Serialization.Blogs;
    using CommunityServer.WebServices.Serialization.Forums;
    using CommunityServer.WebServices.Serialization.MediaGalleries;
    using CommunityServer.WebServices.Serialization.Membership;

    public class GroupBlogCommentListSerialized : PagedListSerialized<GroupBlogCommentSerialized>
    {
    }

    /// <summary>
    /// A comment on a group blog: it points at its blog through GroupBlogInfoSerialized, at its
    /// group through GroupInfo, and at a post through PostInfo.
    /// </summary>
    public class GroupBlogCommentSerialized : PostInfoSerialized
    {
        public CommentAuthorInfoSerialized AuthorInfo { get; set; }
        public GroupBlogInfoSerialized BlogInfo { get; set; }
        public string Body { get; set; }
        public DateTime? Date { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public bool? IsPublished { get; set; }
        public PostInfoSerialized PostInfo { get; set; }
        public string RenderedBody { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Unlike the InfoSerialized references, this derives from ItemSerialized and carries Enabled
    /// and Endpoint, which read false and null when unset. GroupBlogSerialized adds the blog's
    /// settings on top.
    /// </summary>
    public class GroupBlogInfoSerialized : ItemSerialized
    {
        public bool Enabled { get; set; }
        public string Endpoint { get; set; }
    }

    public class GroupBlogPostListSerialized : PagedListSerialized<GroupBlogPostSerialized>
    {
    }

    /// <summary>
    /// Shares most fields with BlogPostSerialized but does not derive from it. It has GroupInfo and
    /// lacks Name, Summary, Settings, Referrals and IsPublished, so code handling both kinds cannot
    /// treat them as one type.
    /// </summary>
    public class GroupBlogPostSerialized : PostInfoSerialized
    {
        public AttachmentInfoSerialized AttachmentInfo { get; set; }
        public GroupBlogInfoSerialized BlogInfo { get; set; }
        public string Body { get; set; }
        public EndpointSerialized Comments { get; set; }
        public DateTime? Date { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public string[] Keywords { get; set; }
        public EndpointSerialized Ratings { get; set; }
        public string RenderedBody { get; set; }
        public string Title { get; set; }
        public EndpointSerialized Trackbacks { get; set; }
        public string Url { get; set; }
        public UserInfoSerialized UserInfo { get; set; }
        public int ViewCount { get; set; }
    }

    public class GroupBlogSerialized : GroupBlogInfoSerialized
    {
        public bool? DisplayTrackbacks { get; set; }
        public bool? EnableComments { get; set; }
        public bool? EnableRatings { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public EndpointSerialized Posts { get; set; }
        public BlogStatisticsSerialized Statistics { get; set; }
    }

    public class GroupBlogTrackbackListSerialized : PagedListSerialized<GroupBlogTrackbackSerialized>
    {
    }

    /// <summary>
    /// Every field of GroupBlogPostSerialized plus one more PostInfo reference, the same pattern as
    /// TrackbackSerialized.
    /// </summary>
    public class GroupBlogTrackbackSerialized : GroupBlogPostSerialized
    {
        public PostInfoSerialized PostInfo { get; set; }
    }

    public class GroupCategoryInfoSerialized : InfoSerialized
    {
    }

    public class GroupCategoryListSerialized : List<GroupCategorySerialized>
    {
    }

    /// <summary>
    /// Categories holds a list of category references and ParentGroupCategoryInfo a single one,
    /// which lets categories nest.
    /// </summary>
    public class GroupCategorySerialized : GroupCategoryInfoSerialized
    {
        public List<GroupCategoryInfoSerialized> Categories { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public GroupCategoryInfoSerialized ParentGroupCategoryInfo { get; set; }
    }

    /// <summary>
    /// Same shape as GroupBlogInfoSerialized: an item with Enabled and Endpoint, which
    /// GroupForumSerialized extends.
    /// </summary>
    public class GroupForumInfoSerialized : ItemSerialized
    {
        public bool Enabled { get; set; }
        public string Endpoint { get; set; }
    }

    public class GroupForumPostListSerialized : PagedListSerialized<GroupForumPostSerialized>
    {
    }

    /// <summary>
    /// Mirrors ForumPostSerialized, but with a group forum reference in ForumInfo, a Url in place
    /// of SiteUrl, and a Thread summary of the derived group type.
    /// </summary>
    public class GroupForumPostSerialized : PostInfoSerialized
    {
        public AttachmentInfoSerialized AttachmentInfo { get; set; }
        public UserInfoSerialized AuthorInfo { get; set; }
        public string Body { get; set; }
        public DateTime? Date { get; set; }
        public string EditNotes { get; set; }
        public int EmoticonId { get; set; }
        public string Excerpt { get; set; }
        public GroupForumInfoSerialized ForumInfo { get; set; }
        public bool? IsPublished { get; set; }
        public string[] Keywords { get; set; }
        public PostInfoSerialized ParentPost { get; set; }
        public int PostLevel { get; set; }
        public PostTrackingSerialized PostTracking { get; set; }
        public string RenderedBody { get; set; }
        public GroupForumPostSettingsSerialized Settings { get; set; }
        public int SortOrder { get; set; }
        public SpamStatisticsSerialized Spam { get; set; }
        public GroupForumPostStatisticsSerialized Statistics { get; set; }
        public string Subject { get; set; }
        public GroupForumThreadSummarySerialized Thread { get; set; }
        public string Url { get; set; }
        public VideoSerialized Video { get; set; }
    }

    /// <summary>
    /// Empty subclasses: the group forum post settings and statistics keep exactly the forum
    /// members under their own type names.
    /// </summary>
    public class GroupForumPostSettingsSerialized : ForumPostSettingsSerialized
    {
    }

    public class GroupForumPostStatisticsSerialized : ForumPostStatisticsSerialized
    {
    }

    /// <summary>
    /// Group forum details. Its Statistics reuse ForumStatisticsSerialized, and Threads is an
    /// endpoint, not a list.
    /// </summary>
    public class GroupForumSerialized : GroupForumInfoSerialized
    {
        public bool? EnableModeration { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public bool? MembersCanCreateThreads { get; set; }
        public ForumStatisticsSerialized Statistics { get; set; }
        public EndpointSerialized Threads { get; set; }
    }

    public class GroupForumThreadInfoSerialized : InfoSerialized
    {
    }

    public class GroupForumThreadListSerialized : PagedListSerialized<GroupForumThreadSerialized>
    {
    }

    /// <summary>
    /// Like ThreadSerialized, but with group and group forum references and without a Status.
    /// </summary>
    public class GroupForumThreadSerialized : GroupForumThreadInfoSerialized
    {
        public DateTime? Date { get; set; }
        public GroupForumInfoSerialized ForumInfo { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public bool IsAnnouncement { get; set; }
        public bool? IsLocked { get; set; }
        public bool IsPopular { get; set; }
        public bool? IsSticky { get; set; }
        public PostInfoSerialized PostInfo { get; set; }
        public EndpointSerialized Ratings { get; set; }
        public DateTime? StickyDate { get; set; }
        public string Subject { get; set; }
        public string Url { get; set; }
    }

    public class GroupForumThreadSummarySerialized : ThreadSummarySerialized
    {
    }

    public class GroupInfoSerialized : InfoSerialized
    {
    }

    /// <summary>
    /// A plain List, not paged, like BlogGroupListSerialized and ForumGroupListSerialized.
    /// </summary>
    public class GroupListSerialized : List<GroupSerialized>
    {
    }

    public class GroupMediaGalleryCommentAuthorInfoSerialized : CommentAuthorInfoSerialized
    {
    }

    public class GroupMediaGalleryCommentListSerialized : PagedListSerialized<GroupMediaGalleryCommentSerialized>
    {
    }

    /// <summary>
    /// MediaMediaGalleryInfo holds this comment's gallery reference; gallery posts use a property
    /// named MediaGalleryInfo for the same type.
    /// </summary>
    public class GroupMediaGalleryCommentSerialized : PostInfoSerialized
    {
        public GroupMediaGalleryCommentAuthorInfoSerialized AuthorInfo { get; set; }
        public string Body { get; set; }
        public DateTime? Date { get; set; }
        public bool? IsPublished { get; set; }
        public GroupMediaGalleryInfoSerialized MediaMediaGalleryInfo { get; set; }
        public PostInfoSerialized PostInfo { get; set; }
        public string RenderedBody { get; set; }
        public string Title { get; set; }
    }

    public class GroupMediaGalleryInfoSerialized : ItemSerialized
    {
        public bool Enabled { get; set; }
        public string Endpoint { get; set; }
    }

    public class GroupMediaGalleryPostListSerialized : PagedListSerialized<GroupMediaGalleryPostSerialized>
    {
    }

    /// <summary>
    /// A gallery post. Unlike the other group posts, it carries a nullable TemporaryFileId
    /// alongside AttachmentInfo.
    /// </summary>
    public class GroupMediaGalleryPostSerialized : PostInfoSerialized
    {
        public AttachmentInfoSerialized AttachmentInfo { get; set; }
        public UserInfoSerialized AuthorInfo { get; set; }
        public string Body { get; set; }
        public EndpointSerialized Comments { get; set; }
        public DateTime? Date { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public bool? IsPublished { get; set; }
        public string[] Keywords { get; set; }
        public GroupMediaGalleryInfoSerialized MediaGalleryInfo { get; set; }
        public EndpointSerialized Ratings { get; set; }
        public string RenderedBody { get; set; }
        public Guid? TemporaryFileId { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class GroupMediaGallerySerialized : GroupMediaGalleryInfoSerialized
    {
        public bool? EnableModeration { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public bool? MembersCanUploadFiles { get; set; }
    }

    public class GroupPageListSerialized : PagedListSerialized<GroupPageSerialized>
    {
    }

    public class GroupPageSerialized : InfoSerialized
    {
        public string Body { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Section query for groups. IncludeMembers, SectionMemberId and SectionMemberUsername are
    /// plain values, so when unset they read false, 0 and null.
    /// </summary>
    public class GroupQuerySerialized : SectionQuerySerialized
    {
        public GroupQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public bool IncludeMembers { get; set; }
        public int SectionMemberId { get; set; }
        public string SectionMemberUsername { get; set; }

        /// <summary>The sort asked for, or null to keep the query's own.</summary>
        public new CommunityServer.Components.SectionSortBy? GetSectionSortBy()
        {
            // When the inherited SortBy is null the result is null; otherwise the base result is
            // returned. The method is declared with new, so a call through a
            // SectionQuerySerialized reference still runs the base version.
            return SortBy == null ? (CommunityServer.Components.SectionSortBy?)null : base.GetSectionSortBy();
        }
    }

    /// <summary>
    /// The full group record. GroupMembershipType's zero member is Unset, so a new instance reads
    /// Unset. Members is an endpoint, while MembersList can carry a MembershipListSerialized
    /// directly.
    /// </summary>
    public class GroupSerialized : GroupInfoSerialized
    {
        public EndpointSerialized ActivityMessages { get; set; }
        public GroupBlogInfoSerialized BlogInfo { get; set; }
        public DateTime? DateCreated { get; set; }
        public string Description { get; set; }
        public GroupForumInfoSerialized ForumInfo { get; set; }
        public GroupCategoryInfoSerialized GroupCategoryInfo { get; set; }
        public CommunityServer.WebServices.Groups.GroupMembershipType GroupMembershipType { get; set; }
        public string Key { get; set; }
        public GroupMediaGalleryInfoSerialized MediaGalleryInfo { get; set; }
        public EndpointSerialized Members { get; set; }
        public MembershipListSerialized MembersList { get; set; }
        public string Name { get; set; }
        public EndpointSerialized Pages { get; set; }
        public string Theme { get; set; }
        public string Url { get; set; }
    }
}
