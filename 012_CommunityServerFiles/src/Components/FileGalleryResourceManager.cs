using CommunityServer.Components;
using System.Resources;
using ResourceManager = CommunityServer.Components.ResourceManager;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Retrieves strings from the file gallery resource file.
	/// </summary>
	public class FileGalleryResourceManager
	{
		#region GetString

		private FileGalleryResourceManager() {}

		/// <summary>
		/// Looks the name up in the file gallery resource file.
		/// </summary>
		public static string GetString(string name)
		{
			return ResourceManager.GetString(name, "FileGallery.xml");
		}
		#endregion
	}
}
