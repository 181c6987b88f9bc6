using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Base feed writer of a gallery: items link to the picture pages, enclosures to the pictures.
	/// </summary>
	public abstract class BaseGalleryRssWriter : BaseRssWriter
	{
		public BaseGalleryRssWriter(List<Post> posts, Gallery gallery, string baseUrl)
			: base(posts, gallery, baseUrl)
		{
		}

		protected Gallery CurrentGallery
		{
			get { return CurrentSection as Gallery; }
		}

		protected override string Title
		{
			get { return CurrentGallery.Name; }
		}

		/// <summary>Remote attachments keep their own URL; stored ones link to the gallery's picture URL.</summary>
		protected override string EnclosureUrl(PostAttachment pa)
		{
			if (pa.IsRemote)
				return pa.FileName;
			return FormatUrl(GalleryUrls.Instance().AttachmentUrl(CurrentGallery, pa));
		}

		protected override string BuildLink(Post p)
		{
			return GalleryUrls.Instance().ViewPicture(CurrentGallery.ApplicationKey, p as GalleryPost);
		}

		protected override string GetUserName(Post p)
		{
			GalleryPost post = p as GalleryPost;
			return post == null ? base.GetUserName(p) : Globals.HtmlDecode(post.DisplayName);
		}
	}

	/// <summary>
	/// The pictures feed of a gallery; the channel links to the gallery's home page.
	/// </summary>
	public class GalleryRssWriter : BaseGalleryRssWriter
	{
		public GalleryRssWriter(List<Post> posts, Gallery gallery, string baseUrl)
			: base(posts, gallery, baseUrl)
		{
		}

		protected override void WriteChannel()
		{
			BuildChannel(GalleryUrls.Instance().ViewGallery(CurrentGallery.ApplicationKey), CurrentGallery.Description, CurrentGallery.DefaultLanguage);
		}
	}
}
