using System;
using System.Collections;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Helper methods for interacting with blog permissions.
	/// </summary>
	public class WeblogPermissions
	{
		// the blog permission the web services (032) name WeblogPermissions.CreateComment
		public const Permission CreateComment = Permission.Reply;

		/// <summary>
		/// Private constructor: the class has only static members.
		/// </summary>
		private WeblogPermissions()
		{
		}

		/// <summary>
		/// Gets a list of blog permissions for a given blog id.
		/// </summary>
		/// <param name="weblogId">Blog ID to retrieve permissions for.</param>
		public static ArrayList GetBlogPermissions( int weblogId )
		{
            WeblogDataProvider data = WeblogDataProvider.Instance();
			return data.GetBlogPermissions( weblogId );
		}

		/// <summary>
		/// Gets a single blog permission based on the passed in blog id and role id.
		/// </summary>
		/// <param name="weblogId">Blog ID to retrieve the permissions of.</param>
		/// <param name="roleId">Role ID to retrieve the permissions of.</param>
		public static WeblogPermission GetBlogPermission( int weblogId, Guid roleId)
		{
			// Returns the first permission that matches the role, or null when the blog has no
			// entry for that role.
			ArrayList permissions = GetBlogPermissions(weblogId);
			foreach(WeblogPermission permission in permissions)
			{
				if (permission.RoleID == roleId)
					return permission;
			}
			return null;
		}

		/// <summary>
		/// Gets a single blog permission based on the passed in group id and role id.
		/// </summary>
		/// <param name="groupID">Group ID to retrieve the permissions of.</param>
		/// <param name="roleID">Role ID to retrieve the permissions of.</param>
		public static WeblogPermission GetGroupBlogPermission( int groupID, Guid roleID)
		{
			WeblogDataProvider data = WeblogDataProvider.Instance();
			// Same role lookup as for a single blog, but over the group's permissions; returns
			// null when nothing matches.
			ArrayList permissions = data.GetGroupBlogPermissions( groupID );
			foreach(WeblogPermission permission in permissions)
			{
				if (permission.RoleID == roleID)
					return permission;
			}
			return null;
		}

		/// <summary>
		/// Gets a list of blog permissions for a given group id.
		/// </summary>
		/// <param name="groupID">The group id to retrieve permissions for.</param>
		public static ArrayList GetGroupBlogPermissions( int groupID  )
		{
			WeblogDataProvider data = WeblogDataProvider.Instance();
			return data.GetGroupBlogPermissions( groupID  );
		}

	}
}
