using System.IO;

namespace CommunityServer.Components
{
	/// <summary>
	/// Folders of the site named by their virtual paths (e.g. a blog's or gallery's folder under its location),
	/// mapped to the file system through the current CSContext.
	/// </summary>
	public static class WebDirectory
	{
		public static void Create(string virtualPath)
		{
			Directory.CreateDirectory(CSContext.Current.MapPath(virtualPath));
		}

		public static void Move(string oldVirtualPath, string newVirtualPath)
		{
			Directory.Move(CSContext.Current.MapPath(oldVirtualPath), CSContext.Current.MapPath(newVirtualPath));
		}

		/// <summary>Deletes the folder and what it holds; nothing happens when it does not exist.</summary>
		public static void Delete(string virtualPath)
		{
			string path = CSContext.Current.MapPath(virtualPath);
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}
	}
}
