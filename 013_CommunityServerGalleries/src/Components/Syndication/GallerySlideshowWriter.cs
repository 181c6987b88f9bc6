/*
 * Writes a gallery's published pictures as slideshow XML. Build queries every published image of
 * the gallery, or of one category, in the gallery's own sort order. It then scales a copy of the
 * slideshow size to each picture's proportions. One img element is written per picture, with
 * absolute links from GalleryUrls.
 */
using System.Collections.Generic;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Components.Syndication
{
	/// <summary>
	/// The slideshow XML of a gallery (or one of its categories) for a Flash slideshow player:
	/// &lt;gallery&gt;&lt;album title description&gt;&lt;img src tn title caption link/&gt;...&lt;/album&gt;&lt;/gallery&gt;.
	/// Pictures are scaled to the asked width and height (the gallery's slideshow size when -1),
	/// thumbnails at the gallery's thumbnail size.
	/// </summary>
	public class GallerySlideshowWriter : BaseSyndicationWriter
	{
		/// <summary>
		/// Passed to the query as is. The query decides what zero or a negative value means.
		/// </summary>
		private readonly int categoryID;
		/// <summary>
		/// Only values above zero replace the gallery's slideshow width, so -1, or 0, keeps the
		/// gallery's own setting. The same holds for height.
		/// </summary>
		private readonly int width;
		private readonly int height;

		public GallerySlideshowWriter(Gallery gallery, string baseUrl, int categoryID, int width, int height)
			: base(null, gallery, baseUrl)
		{
			this.categoryID = categoryID;
			this.width = width;
			this.height = height;
		}

		protected Gallery CurrentGallery
		{
			get { return CurrentSection as Gallery; }
		}

		/// <summary>
		/// Enclosures point at their post's original picture, made absolute by FormatUrl.
		/// </summary>
		protected override string EnclosureUrl(PostAttachment postAttachment)
		{
			return FormatUrl(GalleryUrls.Instance().AttachmentUrl(CurrentGallery, postAttachment));
		}

		protected override void Build()
		{
			GalleryThreadQuery query = new GalleryThreadQuery();
			query.SectionID = CurrentGallery.SectionID;
			query.CategoryID = categoryID;
			query.ApplicationPostType = GalleryPostType.Image;
			query.PublishedFilter = GalleryPostPublishedFilter.Published;
			query.SortBy = CurrentGallery.ThreadSortBy;
			query.SortOrder = CurrentGallery.ThreadSortOrder;
			// A page size of int.MaxValue brings back every match in a single page, so the
			// slideshow is not cut off.
			query.PageSize = int.MaxValue;
			List<Post> pictures = GalleryPosts.GetPictures(query).Threads;

			GalleryImageSettings size = CurrentGallery.GetSlideshowSettings();
			if (width > 0)
				size.Width = width;
			if (height > 0)
				size.Height = height;

			WriteStartElement("gallery");
			WriteStartElement("album");
			WriteAttributeString("title", Globals.HtmlDecode(CurrentGallery.Name));
			WriteAttributeString("description", Globals.HtmlDecode(CurrentGallery.Description));
			foreach (Post p in pictures)
			{
				GalleryPost picture = p as GalleryPost;
				if (picture == null || !picture.IsPicture)
					continue;
				// Each picture gets its own clone, because GetMaintainedRatio adjusts the settings
				// it receives. Without the clone, one picture's adjusted size would carry over to
				// the next.
				GalleryImageSettings scaled = (GalleryImageSettings)size.Clone();
				ImageHandling.GetMaintainedRatio(picture, scaled);
				WriteStartElement("img");
				WriteAttributeString("src", FormatUrl(GalleryUrls.Instance().PictureUrl(CurrentGallery.ApplicationKey, picture.PostID, scaled.Width, scaled.Height)));
				WriteAttributeString("tn", FormatUrl(GalleryUrls.Instance().ThumbnailURL(picture)));
				WriteAttributeString("title", Globals.HtmlDecode(picture.Subject));
				// The caption is the body as plain text, passed through RemoveHtml with a limit of
				// 500.
				WriteAttributeString("caption", Formatter.RemoveHtml(picture.FormattedBody, 500));
				WriteAttributeString("link", FormatUrl(GalleryUrls.Instance().ViewPicture(CurrentGallery.ApplicationKey, picture)));
				WriteEndElement();
			}
			// Closes album and then gallery, the reverse of the order in which they were opened.
			WriteEndElement();
			WriteEndElement();
		}
	}
}
