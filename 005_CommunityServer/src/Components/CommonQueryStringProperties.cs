/*
 * Holds the query-string parameter names shared across applications, so pages that build URLs and
 * pages that read them use the same keys. They are compile-time constants, so other assemblies
 * embed the values when they are built.
 */
namespace CommunityServer.Components
{
    /// <summary>
    /// Summary description for QueryStringProperties.
    /// </summary>
    public static class CommonQueryStringProperties
    {
        public const string ApplicationType = "AppType";
        public const string GroupID = "GroupID";
        public const string SectionID = "SectionID";
        public const string ApplicationKey = "App";
        public const string CategoryID = "CategoryID";
        public const string ThreadID = "ThreadID";
        public const string PostID = "PostID";
        public const string PostName = "PostName";
        public const string UserID = "UserID";
        public const string UserName = "UserName";
        public const string ApiKeyValue = "ApiKeyValue";
        public const string UserFileName = "UserFileName";
        public const string UserFolderPath = "UserFolderPath";
        public const string RoleID = "RoleID";
        public const string MessageID = "MessageID";
        public const string InvitationKey = "InvitationKey";
        /// <summary>
        /// These two keys are lowercase, unlike the rest; keep the exact text wherever URLs are
        /// compared or built as plain strings.
        /// </summary>
        public const string ContentID = "contentid";
        public const string ContentName = "contentname";
		public const string ContactRequestID = "ContactRequestId";
    }
}
