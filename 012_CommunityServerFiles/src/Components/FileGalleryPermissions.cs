using System;
using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Retrieves file gallery folder permissions.
	/// </summary>
	public class FileGalleryPermissions
	{
		private FileGalleryPermissions() {}

		#region Folder Permissions
		
		/// <summary>
		/// Returns a collection of FileGalleryPermissions objects (names provided for each role id).
		/// </summary>
		/// <param name="folderID">The ID of the folder you want permissions for.</param>
		/// <returns>Returns a collection of FileGalleryPermission objects.</returns>
		public static System.Collections.ArrayList GetFolderPermissions(int folderID)
		{
			return FileGalleryDataProvider.Instance().GetFileGalleryPermissions(folderID);
		}

		/// <summary>
		/// Returns the FileGalleryPermission object of a folder for the given role.
		/// </summary>
		/// <param name="folderID">The ID of the folder you want permissions for.</param>
		/// <param name="roleId">The role associated with the permissions</param>
		/// <returns>Returns the matching FileGalleryPermission object, or null if none is found.</returns>
		public static FileGalleryPermission GetFolderPermission(int folderID, Guid roleId)
		{
			// Loads every role's permissions for the folder and returns the first entry whose
			// RoleID matches.
			System.Collections.ArrayList foo = GetFolderPermissions(folderID);
			foreach( FileGalleryPermission p in foo )
			{
				if ( p.RoleID == roleId )
				{
					return p;
				}
			}
            // No matching role gives null rather than a default permission.
            return null;
        }

		#endregion
    }
}
