using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
	/// <summary>
	/// Produces a gallery RSS feed filtered by tags, adding the tags to the inherited title and
	/// description and linking the channel to the gallery's tag browser. For a base title "Photos"
	/// and tags {"a","b"}, the title becomes "Photos : a, b" and the description is the localized
	/// "Tags" label followed by ": a, b".
	/// </summary>
	public class MediaGalleryTagRssWriter : MediaGalleryRssWriter
	{
		protected string[] Tags;
		protected string Description = string.Empty;

		public MediaGalleryTagRssWriter(List<Post> posts, MediaGallery mediaGallery, string baseUrl, string[] tags)
			: base(posts, mediaGallery, baseUrl) 
		{
			Tags = tags;
			Description = string.Format("{0}: {1}", ResourceManager.GetString("Tags"), string.Join(", ", Tags));
		}

		protected override string Title
		{
			get
			{
				return base.Title + " : " + string.Join(", ", Tags);
			}
		}

		protected override void WriteChannel()
		{
			// The channel link points at the gallery's tag browser for these tags rather than at
			// the gallery home.
			base.BuildChannel(MediaGalleryUrls.Instance().TagsBrowser(base.CurrentSection.ApplicationKey, Tags), Description, CurrentMediaGallery.DefaultLanguage);
		}
	}
}
