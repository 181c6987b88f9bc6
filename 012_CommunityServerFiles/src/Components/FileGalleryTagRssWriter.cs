using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>The feed of a folder's entries with the given tags; its channel links to the tag browser.</summary>
	public class FileGalleryTagRssWriter : FileGalleryRssWriter
	{
		protected string[] Tags;

		public FileGalleryTagRssWriter(List<Post> posts, Folder folder, string baseUrl, string[] tags)
			: base(posts, folder, baseUrl)
		{
			Tags = tags;
		}

		protected override string Title
		{
			get { return base.Title + " : " + string.Join(", ", Tags); }
		}

		protected override void WriteChannel()
		{
			base.BuildChannel(FileGalleryUrls.Instance().TagsBrowser(CurrentFolder.ApplicationKey, Tags), string.Format("{0}: {1}", ResourceManager.GetString("Tags"), string.Join(", ", Tags)), CurrentFolder.DefaultLanguage);
		}
	}
}
