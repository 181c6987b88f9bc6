namespace CommunityServer.MediaGalleries.Components
{
	using System;
	using System.Collections;

	/// <summary>
	/// Provides methods for the manipulation of MediaGallery permission sets.
	/// </summary>
	public static class MediaGalleryPermissions
	{
		/// <summary>The right to edit any post of a gallery (moderators): approves a user's uploads at once.</summary>
		public const CommunityServer.Components.Permission EditPosts = CommunityServer.Components.Permission.Moderate;

		/// <summary>
		/// Gets the permissions associated with a specific mediagallery.
		/// </summary>
		/// <param name="sectionID">The SectionID of the mediagallery to get the permissions of.</param>
		/// <returns></returns>
		public static ArrayList GetMediaGalleryPermissions(int sectionID)
		{
			return MediaGalleryDataProvider.Instance().GetMediaGalleryPermissions(sectionID);
		}

		/// <summary>
		/// Returns the permission for a specific role.
		/// </summary>
		/// <param name="sectionID"></param>
		/// <param name="roleId"></param>
		/// <returns></returns>
		public static MediaGalleryPermission GetMediaGalleryPermission(int sectionID, Guid roleId)
		{
			// The first permission whose role matches is returned, or null when the role has none.
			// The permissions are loaded from the provider on each call.
			ArrayList permissions = GetMediaGalleryPermissions(sectionID);
			foreach (MediaGalleryPermission permission in permissions)
			{
				if (permission.RoleID == roleId)
				{
					return permission;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the permission for a specific role.
		/// </summary>
		/// <param name="groupID"></param>
		/// <param name="roleID"></param>
		/// <returns></returns>      
		public static MediaGalleryPermission GetGroupMediaGalleryPermission(int groupID, Guid roleID)
		{
			// This is the same lookup as GetMediaGalleryPermission but over group-level
			// permissions, with null when the role is not found.
			MediaGalleryDataProvider provider = MediaGalleryDataProvider.Instance();
			ArrayList permissions = provider.GetGroupMediaGalleryPermissions(groupID);
			foreach (MediaGalleryPermission permission in permissions)
			{
				if (permission.RoleID == roleID)
				{
					return permission;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the permissions associated with a specific group.
		/// </summary>
		/// <param name="groupID">The groupID of the group to get the permissions of.</param>
		/// <returns></returns>
		public static ArrayList GetGroupMediaGalleryPermissions(int groupID)
		{
			MediaGalleryDataProvider provider = MediaGalleryDataProvider.Instance();
			return provider.GetGroupMediaGalleryPermissions(groupID);
		}
	}
}
