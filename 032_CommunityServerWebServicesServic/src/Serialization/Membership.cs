/*
 * Defines the shapes for members and their social data in the web services. Users come at three
 * levels of detail (UserInfoSerialized, then MemberSerialized or the full UserSerialized), along
 * with their settings and status, roles, API keys, friendships, conversations, profile comments,
 * announcements and activity messages. Query types pass their options list through to
 * PagedQuerySerialized and add filters. FriendshipQuerySerialized keeps its filters as strings and
 * turns them into enum values on request. Full records point at related collections through
 * EndpointSerialized members instead of nesting them. Most members are nullable so a value can be
 * absent, while some, such as JoinDate or IsBanned, always carry a value.
 */
namespace CommunityServer.WebServices.Serialization.Membership
{
    using System;
    using System.Collections.Generic;
    using CommunityServer.WebServices.Serialization.Common;
    using CommunityServer.WebServices.Serialization.Blogs;
    using CommunityServer.WebServices.Serialization.Forums;
    using CommunityServer.WebServices.Serialization.Groups;
    using CommunityServer.WebServices.Serialization.MediaGalleries;

    public class ActivityMessageListSerialized : PagedListSerialized<ActivityMessageSerialized>
    {
    }

    /// <summary>
    /// A plain List with no paging, unlike the paged lists beside it.
    /// </summary>
    public class ApiKeyListSerialized : List<ApiKeySerialized>
    {
    }

    /// <summary>
    /// All members are non-nullable, so an unset Id or date takes its type's default value rather
    /// than null.
    /// </summary>
    public class ApiKeySerialized
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Enabled { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public class ConversationListSerialized : PagedListSerialized<ConversationSerialized>
    {
    }

    public class ConversationMessageListSerialized : PagedListSerialized<ConversationMessageSerialized>
    {
    }

    /// <summary>
    /// Has the same five members as ProfileAnnouncementSerialized and ProfileCommentSerialized, yet
    /// the three stay separate types.
    /// </summary>
    public class ConversationMessageSerialized
    {
        public UserInfoSerialized Author { get; set; }
        public string Body { get; set; }
        public DateTime? DateCreated { get; set; }
        public Guid? Id { get; set; }
        public string Subject { get; set; }
    }

    /// <summary>
    /// Messages and Participants are endpoints rather than nested lists, and Id is a Guid rather
    /// than an int.
    /// </summary>
    public class ConversationSerialized : ItemSerialized
    {
        public DateTime? DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
        public Guid? Id { get; set; }
        public UserInfoSerialized Initiator { get; set; }
        public EndpointSerialized Messages { get; set; }
        public EndpointSerialized Participants { get; set; }
    }

    /// <summary>
    /// Adds Pending beside the paged items; it is a plain int, so it reads 0 when unset.
    /// </summary>
    public class FriendshipListSerialized : PagedListSerialized<FriendshipSerialized>
    {
        public int Pending { get; set; }
    }

    public class FriendshipQuerySerialized : PagedQuerySerialized
    {
        public FriendshipQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        /// <summary>
        /// The three filters are kept as strings, so any request text can be stored; the Get
        /// methods below turn them into enums.
        /// </summary>
        public string State { get; set; }
        public string Order { get; set; }
        public string SortBy { get; set; }

        /// <summary>
        /// Each Get method hands its string, together with the enum's zero value default(T), to
        /// ParseEnum from the base. Call these rather than reading the raw strings when the enum is
        /// needed.
        /// </summary>
        public CommunityServer.Components.FriendshipState GetState() { return ParseEnum(State, default(CommunityServer.Components.FriendshipState)); }
        public CommunityServer.Components.SortOrder GetSortOrder() { return ParseEnum(Order, default(CommunityServer.Components.SortOrder)); }
        public CommunityServer.Components.FriendsSortBy GetSortBy() { return ParseEnum(SortBy, default(CommunityServer.Components.FriendsSortBy)); }
    }

    public class FriendshipSerialized
    {
        public DateTime CreatedDate { get; set; }
        public string Endpoint { get; set; }
        public CommunityServer.Components.FriendshipState FriendshipState { get; set; }
        public int Id { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public UserInfoSerialized Requestee { get; set; }
        public string RequestMessage { get; set; }
        public UserInfoSerialized Requestor { get; set; }
    }

    /// <summary>
    /// A user as a member of a section: the brief user fields plus the date the user was added and
    /// the membership type.
    /// </summary>
    public class MemberSerialized : UserInfoSerialized
    {
        public DateTime DateAdded { get; set; }
        public CommunityServer.Components.SectionMembershipType Type { get; set; }
    }

    public class MembershipInvitationSerialized
    {
        public string EmailAddress { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Nullable here, while MemberSerialized.Type is not, so an invitation may leave the type
        /// unset.
        /// </summary>
        public CommunityServer.Components.SectionMembershipType? Type { get; set; }
    }

    public class MembershipListSerialized : List<MemberSerialized>
    {
    }

    public class MembershipSettingsSerialized
    {
        /// <summary>
        /// Each bool, number and enum setting in this class is nullable, so any of them can be
        /// absent.
        /// </summary>
        public CommunityServer.Components.AccountActivation? AccountActivation { get; set; }
        public bool? AllowBannedUsersToLogin { get; set; }
        public bool? AllowGender { get; set; }
        public bool? AllowLogin { get; set; }
        public bool? AllowNewUserRegistration { get; set; }
        public bool? AllowSignatures { get; set; }
        public Dimensions AvatarDimensions { get; set; }
        public bool? EnableAdvancedUserSearching { get; set; }
        public bool? EnableAvatars { get; set; }
        public bool? EnableDisplayName { get; set; }
        public bool? EnableMemberList { get; set; }
        public bool? EnableRemoteAvatars { get; set; }
        public bool? EnableSignatures { get; set; }
        public bool? EnableUserAuditCounters { get; set; }
        public string Endpoint { get; set; }
        public bool? IsNewUserModerated { get; set; }
        public int? MaximumSignatureLength { get; set; }
        public int? MaximumUsernameLength { get; set; }
        public int? MembersPerPageInDisplayList { get; set; }
        public int? MinimumUsernameLength { get; set; }
        public string Name { get; set; }
        public CommunityServer.Components.PasswordRecovery? PasswordRecovery { get; set; }
        public string PasswordRegularExpression { get; set; }
        public bool? RequireAuthenticationToViewProfiles { get; set; }
        public bool? ShowContactCheckboxes { get; set; }
        public string UsernameRegularExpression { get; set; }
    }

    /// <summary>
    /// Participants come back as brief user infos in a plain, unpaged list.
    /// </summary>
    public class ParticipantListSerialized : List<UserInfoSerialized>
    {
    }

    public class ProfileAnnouncementListSerialized : PagedListSerialized<ProfileAnnouncementSerialized>
    {
    }

    public class ProfileAnnouncementSerialized
    {
        public UserInfoSerialized Author { get; set; }
        public string Body { get; set; }
        public DateTime? DateCreated { get; set; }
        public Guid? Id { get; set; }
        public string Subject { get; set; }
    }

    public class ProfileCommentListSerialized : PagedListSerialized<ProfileCommentSerialized>
    {
    }

    public class ProfileCommentQuerySerialized : PagedQuerySerialized
    {
        public ProfileCommentQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        /// <summary>
        /// Both filters are nullable, so a query may set either, both or neither.
        /// </summary>
        public int? AuthorId { get; set; }
        public int? UserId { get; set; }
    }

    public class ProfileCommentSerialized
    {
        public UserInfoSerialized Author { get; set; }
        public string Body { get; set; }
        public DateTime? DateCreated { get; set; }
        public Guid? Id { get; set; }
        public string Subject { get; set; }
    }

    public class RoleListSerialized : List<RoleSerialized>
    {
    }

    public class RoleSerialized : ItemSerialized
    {
        /// <summary>
        /// The parameterless constructor leaves Id as Guid.Empty and both strings null.
        /// </summary>
        public RoleSerialized() { }

        /// <summary>
        /// Copies the three values straight into the properties, with no checks on null or empty
        /// input.
        /// </summary>
        public RoleSerialized(Guid id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class UserInfoListSerialized : PagedListSerialized<CommunityServer.WebServices.Serialization.Membership.UserInfoSerialized>
    {
    }

    /// <summary>
    /// The briefest user shape; MemberSerialized and UserSerialized extend it, and other records
    /// embed it for authors, initiators and participants.
    /// </summary>
    public class UserInfoSerialized : InfoSerialized
    {
        public string DisplayName { get; set; }
        public string ProfileUrl { get; set; }
        public string Username { get; set; }
        public string Name { get; set; }
    }

    public class UserListSerialized : PagedListSerialized<CommunityServer.WebServices.Serialization.Membership.UserSerialized>
    {
    }

    public class UserQuerySerialized : PagedQuerySerialized
    {
        public UserQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public string AccountStatus { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// Pairs with JoinDate, which cannot be null and so holds DateTime.MinValue when unset.
        /// </summary>
        public bool HasJoinDate { get; set; }
        /// <summary>
        /// Id is an array, so one query can name several users; Usernames does the same by name.
        /// </summary>
        public int[] Id { get; set; }
        public DateTime JoinDate { get; set; }
        public string Role { get; set; }
        public string[] Usernames { get; set; }
    }

    public class UserSerialized : UserInfoSerialized
    {
        /// <summary>
        /// Related collections such as activity, announcements, comments, conversations and friends
        /// are endpoints, not nested lists.
        /// </summary>
        public EndpointSerialized ActivityMessages { get; set; }
        public EndpointSerialized Announcements { get; set; }
        public string AolIM { get; set; }
        public string AvatarUrl { get; set; }
        public string Biography { get; set; }
        public DateTime? Birthday { get; set; }
        public string BlogAddress { get; set; }
        public EndpointSerialized Comments { get; set; }
        public EndpointSerialized Conversations { get; set; }
        public EndpointSerialized Friends { get; set; }
        public string GalleryAddress { get; set; }
        public CommunityServer.Components.Gender? Gender { get; set; }
        public string IcqIM { get; set; }
        public string Interests { get; set; }
        /// <summary>
        /// JoinDate, Points and TotalPosts are not nullable, unlike Birthday and Gender.
        /// </summary>
        public DateTime JoinDate { get; set; }
        public string Location { get; set; }
        public string MsnIM { get; set; }
        public string Occupation { get; set; }
        public int Points { get; set; }
        public string PublicEmail { get; set; }
        public List<string> RecommendedReading { get; set; }
        /// <summary>
        /// Roles is one string, while RecommendedReading is a List of strings.
        /// </summary>
        public string Roles { get; set; }
        public UserSettingsSerialized Settings { get; set; }
        public string Signature { get; set; }
        public UserStatusSerialized Status { get; set; }
        public int TotalPosts { get; set; }
        public string UserRank { get; set; }
        public string WebAddress { get; set; }
        public string YahooIM { get; set; }
    }

    /// <summary>
    /// Each flag, number and enum here is nullable, so any setting can be left absent.
    /// </summary>
    public class UserSettingsSerialized
    {
        public string DateFormat { get; set; }
        public string Email { get; set; }
        public bool? EnableAvatar { get; set; }
        public bool? EnableCollapsingPanels { get; set; }
        public bool? EnableDisplayInMemberList { get; set; }
        public bool? EnableDisplayName { get; set; }
        public bool? EnableEmail { get; set; }
        public bool? EnableEmoticons { get; set; }
        public bool? EnableHelpTipsInControlPanel { get; set; }
        public bool? EnableHtmlEmail { get; set; }
        public bool? EnableNotifications { get; set; }
        public bool? EnablePostMouseOverPopup { get; set; }
        public bool? EnablePrivateMessages { get; set; }
        public bool? EnableUserAvatars { get; set; }
        public bool? EnableUserSignatures { get; set; }
        public int? FontSize { get; set; }
        public int? ItemsPerPageInControlPanel { get; set; }
        public CommunityServer.Components.SortOrder? PostSortOrder { get; set; }
        /// <summary>
        /// A double?, so the value can be non-whole as well as absent.
        /// </summary>
        public double? TimeZone { get; set; }
        public string Password { get; set; }
    }

    public class UserStatusSerialized
    {
        public CommunityServer.Components.UserAccountStatus? AccountStatus { get; set; }
        public DateTime? BannedUntil { get; set; }
        public CommunityServer.Components.UserBanReason? BanReason { get; set; }
        public bool? ForceLogin { get; set; }
        public bool? IsAvatarApproved { get; set; }
        /// <summary>
        /// IsBanned, LastActivity and LastLogin are not nullable, so they read false or
        /// DateTime.MinValue when unset, while the other status members may be null.
        /// </summary>
        public bool IsBanned { get; set; }
        public bool? IsIgnored { get; set; }
        public bool? IsModerated { get; set; }
        public string LastAction { get; set; }
        public DateTime LastActivity { get; set; }
        public DateTime LastLogin { get; set; }
        public int? MinimumTotalPosts { get; set; }
    }
}
