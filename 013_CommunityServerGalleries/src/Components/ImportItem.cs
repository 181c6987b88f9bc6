using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>A picture file waiting in the "GalleryImportItems" queue to be added to a gallery (in a category, for a user).</summary>
	public class ImportItem
	{
		public ImportItem(Gallery gallery, string categoryName, string fileName, User user)
		{
			Gallery = gallery;
			CategoryName = categoryName;
			FileName = fileName;
			User = user;
		}

		public Gallery Gallery { get; private set; }
		public string CategoryName { get; private set; }
		public string FileName { get; private set; }
		public User User { get; private set; }
	}
}
