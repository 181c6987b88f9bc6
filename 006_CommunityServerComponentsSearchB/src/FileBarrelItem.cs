/*
 * Tags search hits as file gallery results and sets each hit's entry link and home link from the
 * folder its SectionID names.
 */
using CommunityServer.Files.Components;

namespace CommunityServer.Components.SearchBarrel
{
	public class FileBarrelItem : BarrelItem
	{
		public FileBarrelItem()
		{
		}

		public override ApplicationType ApplicationType
		{
			get
			{
				return ApplicationType.FileGallery;
			}
		}

		public override void Format(IndexPost post)
		{
			Folder p = Folders.GetFolder(post.SectionID, true);
			// If no folder is found, both URLs are left unchanged.
			if (p != null)
			{
				post.Url = FileGalleryUrls.Instance().ViewEntry(p.ApplicationKey, post.PostID);
				post.ApplicationUrl = FileGalleryUrls.Instance().Home;
			}
		}
	}
}
