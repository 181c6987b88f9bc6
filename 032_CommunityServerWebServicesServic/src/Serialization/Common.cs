/*
 * Holds the shapes shared by the blog, forum and group payloads: post and author references,
 * attachments, activity messages, extended attributes, ratings, tracking flags, section settings,
 * spam and video details. Only BasePermissionSerialized has logic. Its GetBit and SetBit read and
 * edit a role's pair of Permission flag masks, and the blog and forum permission types inherit
 * them.
 */
namespace CommunityServer.WebServices.Serialization.Common
{
    using System;
    using System.Collections.Generic;
    using CommunityServer.WebServices.Serialization.Blogs;
    using CommunityServer.WebServices.Serialization.Forums;
    using CommunityServer.WebServices.Serialization.Groups;
    using CommunityServer.WebServices.Serialization.MediaGalleries;
    using CommunityServer.WebServices.Serialization.Membership;

    public class ActivityMessageSerialized : ItemSerialized
    {
        public UserInfoSerialized Author { get; set; }
        public string Body { get; set; }
        public DateTime? DateCreated { get; set; }
        public GroupInfoSerialized GroupInfo { get; set; }
        public Guid? Id { get; set; }
        public string Type { get; set; }
    }

    /// <summary>The file attached to a post: its name and where to get it.</summary>
    public class AttachmentInfoSerialized
    {
        public string FileName { get; set; }
        public string Endpoint { get; set; }
    }

    public class AuthorInfoSerialized : UserInfoSerialized
    {
        public string HostAddress { get; set; }
        public DateTime Time { get; set; }
    }

    public class BasePermissionSerialized : ItemSerialized
    {
        public CommunityServer.Components.Permission AllowMask { get; set; }
        public CommunityServer.Components.Permission DenyMask { get; set; }
        public string Endpoint { get; set; }
        public bool Implied { get; set; }
        public Guid RoleId { get; set; }
        public string RoleName { get; set; }
        public int? SectionId { get; set; }

        /// <summary>Whether the role is allowed the bit: true or false as the masks say, null when neither names it.</summary>
        public bool? GetBit(CommunityServer.Components.Permission permission)
        {
            // Every bit of permission must be present. With AllowMask holding A, asking for A|B
            // fails this test. Allow is tested first, so a bit found in both masks reads as true.
            if ((AllowMask & permission) == permission)
                return true;
            if ((DenyMask & permission) == permission)
                return false;
            return null;
        }

        /// <summary>Allowing a bit clears it from the deny mask, refusing it sets it there.</summary>
        public void SetBit(CommunityServer.Components.Permission permission, bool allow)
        {
            // Both branches leave the bit in one mask only, so a following GetBit returns the
            // answer just set.
            if (allow)
            {
                AllowMask |= permission;
                DenyMask &= ~permission;
            }
            else
            {
                // Clearing the allow bit matters because GetBit tests AllowMask first. If it
                // stayed set, GetBit would still report true after a refusal.
                AllowMask &= ~permission;
                DenyMask |= permission;
            }
        }
    }

    public class ExtendedAttributeListSerialized : List<ExtendedAttributeSerialized>
    {
    }

    public class ExtendedAttributeSerialized : ItemSerialized
    {
        /// <summary>
        /// Leaves Key, Value and Endpoint null; the three-argument form below sets all of them in
        /// one step.
        /// </summary>
        public ExtendedAttributeSerialized() { }

        public ExtendedAttributeSerialized(string key, string value, string endpoint)
        {
            Key = key;
            Value = value;
            Endpoint = endpoint;
        }

        public string Key { get; set; }
        public string Value { get; set; }
        public string Endpoint { get; set; }
    }

    /// <summary>
    /// Adds no members. It is the base of blog, forum and group posts and comments, and on its own
    /// serves as a reference to a post, as in ParentPost or PostInfo.
    /// </summary>
    public class PostInfoSerialized : InfoSerialized
    {
    }

    /// <summary>A message (profile comment, announcement, activity message) named by id in a REST path.</summary>
    public class MessageSerialized : ItemSerialized
    {
    }

    public class PostTrackingSerialized
    {
        public bool? HasRead { get; set; }
        public bool? IsTracked { get; set; }
    }

    /// <summary>
    /// A paged list of ratings that also carries an Average as a double and a Sum as an int;
    /// nothing in this type computes them.
    /// </summary>
    public class RatingListSerialized : PagedListSerialized<RatingSerialized>
    {
        public double Average { get; set; }
        public int Sum { get; set; }
    }

    public class RatingSerialized
    {
        public int ItemId { get; set; }
        public int OldValue { get; set; }
        public UserInfoSerialized UserInfo { get; set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Section-wide options shared by BlogSerialized and ForumSerialized. The two enum settings are
    /// non-nullable and read their zero member when unset; the rest are nullable.
    /// </summary>
    public class SectionSettingsSerialized
    {
        public bool? BlockSpamFeedbackNotifications { get; set; }
        public CommunityServer.Components.PostCategorySortBy CategorySortBy { get; set; }
        public int? CategorySortOrder { get; set; }
        public string DefaultLanguage { get; set; }
        public CommunityServer.Components.ThreadDateFilterMode DefaultThreadDateFilter { get; set; }
        public bool? EnableAnonymousPosting { get; set; }
        public bool? EnableAnonymousPostingForUsers { get; set; }
        public bool? EnablePostPoints { get; set; }
        public bool? EnablePostStatistics { get; set; }
        public bool? EnableThreadStatus { get; set; }
        public bool? HasIsPublic { get; set; }
        public bool? IsActive { get; set; }
        public bool? IsCommunityAggregated { get; set; }
        public bool? IsModerated { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsSearchable { get; set; }
        public bool? IsVisible { get; set; }
        public int? PostsToModerate { get; set; }
        public int? SortOrder { get; set; }
    }

    public class SpamStatisticsSerialized
    {
        public int Score { get; set; }
        public CommunityServer.Components.PostStatus Status { get; set; }
    }

    public class VideoSerialized
    {
        public string Url { get; set; }
        public string ContentType { get; set; }
        public string FileFormat { get; set; }
        public string ImageUrl { get; set; }
        public string Duration { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
