/*
 * Defines the data shapes that the media gallery web services read and write: galleries, their
 * groups, settings and permissions, posts and comments, and the query objects that carry request
 * filters. Most full types extend a small Info type. An answer can therefore embed a brief
 * reference (a gallery inside a post, a group inside a gallery), while the full record shares the
 * same base. Lists come in two kinds: paged ones built on PagedListSerialized, and plain List
 * subclasses for groups and permissions. Nullable members let a value be absent instead of taking
 * false, zero or a default date.
 */
namespace CommunityServer.WebServices.Serialization.MediaGalleries
{
    using System;
    using System.Collections.Generic;
    using CommunityServer.WebServices.Serialization.Common;
    using CommunityServer.WebServices.Serialization.Blogs;
    using CommunityServer.WebServices.Serialization.Forums;
    using CommunityServer.WebServices.Serialization.Groups;
    using CommunityServer.WebServices.Serialization.Membership;

    public class MediaGalleryCommentAuthorInfoSerialized : CommentAuthorInfoSerialized
    {
    }

    public class MediaGalleryCommentListSerialized : PagedListSerialized<MediaGalleryCommentSerialized>
    {
    }

    /// <summary>
    /// Comment queries reuse every post query filter and add PostId. The post query has only a list
    /// constructor, so this type adds a parameterless one that passes null for the options.
    /// </summary>
    public class MediaGalleryCommentQuerySerialized : MediaGalleryPostQuerySerialized
    {
        /// <summary>
        /// Passes null as the options list to the base constructor.
        /// </summary>
        public MediaGalleryCommentQuerySerialized() : base(null) { }
        public MediaGalleryCommentQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public int? PostId { get; set; }
    }

    public class MediaGalleryCommentSerialized : PostInfoSerialized
    {
        public MediaGalleryCommentAuthorInfoSerialized AuthorInfo { get; set; }
        public string Body { get; set; }
        public DateTime? Date { get; set; }
        public bool? IsPublished { get; set; }
        public MediaGalleryInfoSerialized MediaGalleryInfo { get; set; }
        /// <summary>
        /// Besides being a PostInfoSerialized itself, a comment holds a second PostInfoSerialized
        /// in PostInfo, alongside MediaGalleryInfo for its gallery.
        /// </summary>
        public PostInfoSerialized PostInfo { get; set; }
        public string RenderedBody { get; set; }
        public string Title { get; set; }
    }

    public class MediaGalleryGroupInfoSerialized : InfoSerialized
    {
    }

    /// <summary>
    /// A plain List subclass rather than a PagedListSerialized, like the permission list below.
    /// </summary>
    public class MediaGalleryGroupListSerialized : List<MediaGalleryGroupSerialized>
    {
    }

    public class MediaGalleryGroupSerialized : MediaGalleryGroupInfoSerialized
    {
        public string Description { get; set; }
        public string Name { get; set; }
    }

    public class MediaGalleryInfoSerialized : InfoSerialized
    {
    }

    public class MediaGalleryListSerialized : PagedListSerialized<MediaGallerySerialized>
    {
    }

    public class MediaGalleryPermissionListSerialized : List<MediaGalleryPermissionSerialized>
    {
    }

    public class MediaGalleryPermissionSerialized : BasePermissionSerialized
    {
    }

    public class MediaGalleryPostListSerialized : PagedListSerialized<MediaGalleryPostSerialized>
    {
    }

    public class MediaGalleryPostQuerySerialized : SectionQuerySerialized
    {
        public MediaGalleryPostQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public int[] MediaGalleryIds { get; set; }
        public CommunityServer.MediaGalleries.Components.MediaGalleryPostSortBy MediaGalleryPostSortBy { get; set; }
        /// <summary>
        /// DateTime is not nullable here, so an unset filter holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime DateFilter { get; set; }
        public string[] Keywords { get; set; }

        /// <summary>
        /// True only for a non-null array with at least one id: null gives false, an empty array
        /// gives false, and { 7 } gives true. Check this before reading MediaGalleryIds.
        /// </summary>
        public bool HasMediaGalleryIds() { return MediaGalleryIds != null && MediaGalleryIds.Length > 0; }
    }

    public class MediaGalleryPostSerialized : PostInfoSerialized
    {
        public AttachmentInfoSerialized AttachmentInfo { get; set; }
        public UserInfoSerialized AuthorInfo { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Comments and Ratings are endpoints rather than inline collections of items.
        /// </summary>
        public EndpointSerialized Comments { get; set; }
        public DateTime? Date { get; set; }
        public bool? IsPublished { get; set; }
        public string[] Keywords { get; set; }
        public MediaGalleryInfoSerialized MediaGalleryInfo { get; set; }
        public EndpointSerialized Ratings { get; set; }
        public string RenderedBody { get; set; }
        public Guid? TemporaryFileId { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class MediaGalleryQuerySerialized : SectionQuerySerialized
    {
        public MediaGalleryQuerySerialized(List<string> queryOptions) : base(queryOptions) { }
    }

    /// <summary>
    /// The full gallery record; other types refer to a gallery through the bare
    /// MediaGalleryInfoSerialized base instead.
    /// </summary>
    public class MediaGallerySerialized : MediaGalleryInfoSerialized
    {
        public DateTime? DateCreated { get; set; }
        public string Description { get; set; }
        public string Key { get; set; }
        public MediaGalleryGroupInfoSerialized MediaGalleryGroupInfo { get; set; }
        public string Name { get; set; }
        public EndpointSerialized Owners { get; set; }
        public string Rss { get; set; }
        public MediaGallerySettingsSerialized Settings { get; set; }
        public string Url { get; set; }
    }

    public class MediaGallerySettingsSerialized
    {
        /// <summary>
        /// Allowed and restricted file extensions are each held as one string, not as an array.
        /// </summary>
        public string AllowedFileExtensions { get; set; }
        public bool? EnableCommentNotification { get; set; }
        public bool? EnableComments { get; set; }
        public bool? Enabled { get; set; }
        public bool? EnableDisclaimer { get; set; }
        public bool? EnableExternalLinks { get; set; }
        public bool? EnableMediaGalleryPostNotification { get; set; }
        public bool? EnableRatings { get; set; }
        public bool? EnableRssSyndication { get; set; }
        public bool? EnableTagsRss { get; set; }
        /// <summary>
        /// The size limit is a long? while the file quota is an int?, so each can be absent
        /// independently.
        /// </summary>
        public long? MediaGalleryFilesMaxSize { get; set; }
        public int? MediaGalleryFilesQuota { get; set; }
        public bool? ModerateComments { get; set; }
        public string RestrictedFileExtensions { get; set; }
        public bool? IsSearchable { get; set; }
    }
}
