using System;
using System.Collections;

namespace CommunityServer.Discussions.Components
{
    /// <summary>
    /// Forum permissions helper methods.
    /// </summary>
    public class ForumPermissions
    {
        /// <summary>
        /// Gets the specified forum permission.
        /// </summary>
        /// <param name="forumID"></param>
        /// <param name="roleID"></param>
        /// <returns>The ForumPermission object.</returns>
        public static ForumPermission GetForumPermission(int forumID, Guid roleID) {
            // The whole permission list for the forum is fetched and then searched in memory, so
            // the cost grows with the number of roles on the forum.
            ForumDataProvider dp = ForumDataProvider.Instance();
            ArrayList perms = dp.GetForumPermissions(forumID);

            // The first entry whose RoleID matches wins; if a role appears more than once, any
            // later entries are ignored.
            foreach ( ForumPermission perm in perms ) {
                if ( perm.RoleID.Equals(roleID) )
                    return perm;
            }

            // Null means the role has no explicit permission row for this forum. Callers must
            // handle null rather than assume a default permission.
            return null;
        }

        /// <summary>
        /// Gets the forum permissions.
        /// </summary>
        /// <param name="forumID"></param>
        /// <returns>An ArrayList of ForumPermissions</returns>
        public static ArrayList GetForumPermissions(int forumID) {
            ForumDataProvider dp = ForumDataProvider.Instance();
            return dp.GetForumPermissions(forumID);
        }

        /// <summary>
        /// Gets the specified forum group permission.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="roleID"></param>
        /// <returns>The ForumPermission object.</returns>
        public static ForumPermission GetForumGroupPermission(int groupID, Guid roleID) {
            // Same lookup as GetForumPermission, but over the permissions defined for a forum
            // group instead of a single forum.
            ForumDataProvider dp = ForumDataProvider.Instance();
            ArrayList perms = dp.GetGroupForumPermissions(groupID);

            foreach ( ForumPermission perm in perms ) {
                if ( perm.RoleID.Equals(roleID) )
                    return perm;
            }

            // Null means the role has no permission row for this group.
            return null;
        }

        /// <summary>
        /// Gets the forum groupt permissions.
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns>An ArrayList of ForumPermissions</returns>
        public static ArrayList GetForumGroupPermissions(int groupID) {
            ForumDataProvider dp = ForumDataProvider.Instance();
            return dp.GetGroupForumPermissions(groupID);
        }

        // the forum permissions by the names the web services (032) use
        public const CommunityServer.Components.Permission ViewPosts = CommunityServer.Components.Permission.View;
        public const CommunityServer.Components.Permission UpdatePosts = CommunityServer.Components.Permission.Edit;
        public const CommunityServer.Components.Permission CreateNewThread = CommunityServer.Components.Permission.Post;

        public static class OriginalForumPermissions
        {
            public const CommunityServer.Components.Permission NEW_THREAD = CommunityServer.Components.Permission.Post;
            public const CommunityServer.Components.Permission DEL_THREAD = CommunityServer.Components.Permission.Delete;
        }
    }
}
