using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// The categories (albums) feed of a gallery: one item per category, linking to the category's
	/// page, dated by its newest picture.
	/// </summary>
	public class GalleryCategoryRssWriter : BaseGalleryRssWriter
	{
		private readonly List<PostCategory> categories;

		public GalleryCategoryRssWriter(List<PostCategory> categories, Gallery gallery, string baseUrl)
			: base(new List<Post>(), gallery, baseUrl)
		{
			this.categories = categories;
		}

		protected override void WriteChannel()
		{
			BuildChannel(GalleryUrls.Instance().ViewGallery(CurrentGallery.ApplicationKey), CurrentGallery.Description, CurrentGallery.DefaultLanguage);
			foreach (PostCategory category in categories)
			{
				StartItem();
				WriteElementString("title", Globals.HtmlDecode(category.Name));
				WriteElementString("link", FormatUrl(GalleryUrls.Instance().ViewCategory(CurrentGallery.ApplicationKey, category.CategoryID)));
				WriteElementString("pubDate", category.MostRecentPostDate.ToUniversalTime().ToString("r"));
				WriteElementString("description", category.Description);
				EndItem();
			}
		}
	}
}
