using System;
using System.Collections;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Gallery permissions helper methods.
	/// </summary>
	public class GalleryPermissions
	{
		/// <summary>The permissions stored for a gallery; section -1 holds the defaults of new galleries.</summary>
		public static ArrayList GetGalleryPermissions(int sectionID)
		{
			return GalleryDataProvider.Instance().GetGalleryPermissions(sectionID);
		}

		/// <summary>The role's permission on the gallery, or null when the role has none stored.</summary>
		public static GalleryPermission GetGalleryPermission(int sectionID, Guid roleID)
		{
			foreach (GalleryPermission permission in GetGalleryPermissions(sectionID))
			{
				if (permission.RoleID == roleID)
					return permission;
			}
			return null;
		}
	}
}
