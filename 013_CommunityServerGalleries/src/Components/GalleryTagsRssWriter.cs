using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Writes an RSS  feed for a given Gallery based on its tags.
	/// </summary>
	public class GalleryTagsRssWriter : GalleryRssWriter
	{
		protected string[] Tags;
		protected string Description = string.Empty;

		/// <summary>
		/// Creates a new instance of the <see cref="GalleryTagsRssWriter" />.
		/// </summary>
		public GalleryTagsRssWriter(List<Post> posts, Gallery gallery, string baseUrl, string[] tags) : base( posts, gallery, baseUrl )
		{
            Tags = tags;

			// Example: tags "cats" and "dogs" give a description of the localized "Tags" label
			// followed by ": cats, dogs".
			Description = string.Format("{0}: {1}", ResourceManager.GetString("Tags"), String.Join(", ", Tags));
		}

		protected override string Title
		{
			get
			{
				// The tag list is appended to the gallery's title, for example "Base : cats,
				// dogs".
				return base.Title + " : " + String.Join(", ", Tags);
			}
		}

		protected override void WriteChannel()
		{
			// The channel link points at the gallery's tag browser for the same tag set.
			BuildChannel(GalleryUrls.Instance().TagsBrowser(CurrentGallery.ApplicationKey, Tags), Description, CurrentGallery.DefaultLanguage);
		}
	}
}
