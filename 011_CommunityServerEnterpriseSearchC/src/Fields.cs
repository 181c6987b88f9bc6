/*
 * Holds the lowercase field-name strings for indexed search documents as shared static values, so
 * callers refer to one name instead of repeating string literals.
 */
namespace CommunityServer.EnterpriseSearch.Components
{
    /// <summary>
    /// Abstraction for EnterpriseSearch field names.
    /// </summary>
    public class Fields
    {
        /// <summary>
        /// The private constructor prevents instances; only the static fields are meant to be used.
        /// </summary>
        private Fields()
        {
        }

        /// <summary>
        /// These are static readonly rather than const, so callers read the values at run time
        /// instead of having them copied into their own compiled code.
        /// </summary>
        public static readonly string Body = "body";
        public static readonly string RawBody = "rawbody";
        public static readonly string Role = "role";
        public static readonly string Url = "url";
        public static readonly string Link = "link";
        public static readonly string Name = "name";
        public static readonly string App = "app";
        public static readonly string SectionID = "sectionid";
        public static readonly string PostID = "postid";
        /// <summary>
        /// The property and the string differ here: PostDate is stored as "date", so callers must
        /// use the field rather than build the name from the property.
        /// </summary>
        public static readonly string PostDate = "date";
        /// <summary>
        /// Author maps to "user" and AuthorID to "userid", again not matching the property names.
        /// </summary>
        public static readonly string Author = "user";
        public static readonly string AuthorID = "userid";
        public static readonly string Title = "title";
        public static readonly string SettingsID = "settingsid";
        public static readonly string ApplicationType = "applicationtype";
        public static readonly string ApplicationKey = "applicationkey";
        public static readonly string GroupID = "groupid";
        public static readonly string ParentID = "parentid";
        public static readonly string ThreadID = "threadid";
        public static readonly string Exact = "exact";
        public static readonly string AttachmentName = "attachmentname";
        public static readonly string AttachmentText = "attachmenttext";
        public static readonly string Tag = "tag";
        public static readonly string TagKeyword = "tagkeyword";
        public static readonly string HubSectionID = "hubsectionid";
        public static readonly string ApplicationContentID = "applicationcontentid";
        public static readonly string Wiki = "wiki";

    }
}
