namespace CommunityServer.WebServices.Serialization.Common
{
    using Permission = CommunityServer.Components.Permission;

    /// <summary>
    /// What the caller may do with the files of a REST resource (FileService): None refuses, Update
    /// lets files be added, replaced and deleted, any other value lets them be read. The other names
    /// are those of the services' versions; the *ObjectFile values are the section permission a
    /// group file action needs (cast to Permission).
    /// </summary>
    public enum FilePermission : long
    {
        None = 0,
        Read = 1,
        Create = 2,
        Update = 3,
        NoAccess = None,
        ReadOnlyAccess = Read,
        GetFiles = Read,
        Write = Update,
        AttachOnly = Update,
        PostFile = Update,
        FullAccess = Update,
        ReadObjectFile = Permission.Read,
        ModifyObjectFile = Permission.LocalAttachment,
        CreateObjectFile = Permission.RemoteAttachment
    }

    /// <summary>
    /// What the caller may do with the members of a section (SectionMembershipService): None refuses,
    /// Admin lets members be added, changed and removed, any other value lets them be read.
    /// </summary>
    public enum SectionMembershipPermission
    {
        None = 0,
        Read = 1,
        Write = 2,
        Admin = 3,
        NoAccess = None,
        ReadOnly = Read,
        ReadOnlyAccess = Read,
        Administrator = Admin,
        FullAccess = Admin
    }
}

namespace CommunityServer.WebServices.Blogs
{
    /// <summary>Feedback mail of a blog post; Default (not supplied) keeps the post's own.</summary>
    public enum FeedbackNotificationType
    {
        Default = 0,
        None,
        Summary,
        All
    }

    /// <summary>Comment moderation of a blog post; Default is the site's default.</summary>
    public enum CommentApprovalType
    {
        Default = 0,
        Off,
        On,
        Closed
    }
}

namespace CommunityServer.WebServices.Forums
{
    /// <summary>Answer status of a forum thread, by name and value as CommunityServer.Components.ThreadStatus.</summary>
    public enum ThreadStatus
    {
        NotSet,
        Answered,
        NotAnswered,
        AnsweredNotVerified,
        None = NotSet,
        Normal = NotSet,
        NotQuestion = NotSet,
        QuestionNotAnswered = NotAnswered
    }
}

namespace CommunityServer.WebServices.Groups
{
    /// <summary>Who may join a group; Unset (not supplied) keeps the group's own.</summary>
    public enum GroupMembershipType
    {
        Unset = 0,
        Open,
        Closed,
        Secret
    }
}
