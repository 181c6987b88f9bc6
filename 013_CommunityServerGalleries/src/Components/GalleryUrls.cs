/*
 * Builds every URL of the photo galleries by handing a "gallery_*" entry name and its arguments to
 * FormatUrl. One instance is made in the static constructor and returned by Instance; the
 * configured provider type may override any of the virtual members. The page and control panel
 * members mostly map one-to-one onto entries. Picture URLs name either a size keyword ("original",
 * "thumbnail" and so on) or an explicit width and height. Tag URLs share JoinTags.
 */
using System;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// The photo galleries' URLs, from the "gallery_*" entries of SiteUrls.config (the provider
	/// "GalleryUrlsProvider" in communityserver.config may replace the class). Pictures are served
	/// by GalleryPicturesHttpHandler, which reads App, PostID, ImageType, Width and Height.
	/// </summary>
	public class GalleryUrls : ApplicationUrls
	{
		public static readonly string GalleryUrlsProviderName = "GalleryUrlsProvider";

		private static GalleryUrls _defaultInstance = null;

		/// <summary>
		/// Runs once, before the first use of the class, so Instance hands out the same object on
		/// every call. If the configured type does not derive from GalleryUrls, the as cast leaves
		/// the instance null.
		/// </summary>
		static GalleryUrls()
		{
			Provider dataProvider = (Provider)CSConfiguration.GetConfig().Providers[GalleryUrlsProviderName];
			_defaultInstance = dataProvider != null ? CreateInstance(dataProvider) as GalleryUrls : new GalleryUrls();
		}

		public static GalleryUrls Instance()
		{
			return _defaultInstance;
		}

		#region Pages

		/// <summary>The galleries' home page, and the list of all galleries.</summary>
		public virtual string Home { get { return FormatUrl("gallery_Home"); } }
		public virtual string GalleryListing { get { return FormatUrl("gallery_Listing"); } }

		public virtual string ViewGallery(string applicationKey) { return FormatUrl("gallery_ViewGallery", applicationKey); }
		public virtual string About(string applicationKey) { return FormatUrl("gallery_About", applicationKey); }
		public virtual string EmailSubscriptions(string applicationKey) { return FormatUrl("gallery_EmailSubscriptions", applicationKey); }
		public virtual string CustomCSS(string applicationKey) { return FormatUrl("gallery_CustomCSS", applicationKey); }
		public virtual string TagsHome(string applicationKey) { return FormatUrl("gallery_TagsHome", applicationKey); }
		public virtual string ViewCategory(string applicationKey, int categoryID) { return FormatUrl("gallery_ViewCategory", applicationKey, categoryID); }
		public virtual string ViewSlideshow(string applicationKey) { return FormatUrl("gallery_ViewSlideshow", applicationKey); }
		public virtual string ViewSlideshow(string applicationKey, int categoryID) { return FormatUrl("gallery_ViewCategorySlideshow", applicationKey, categoryID); }
		public virtual string ViewSlideshowPro(string applicationKey) { return FormatUrl("gallery_ViewSlideshowPro", applicationKey); }
		public virtual string ViewSlideshowPro(string applicationKey, int categoryID) { return FormatUrl("gallery_ViewCategorySlideshowPro", applicationKey, categoryID); }

		public virtual string TagsBrowser(string applicationKey, string tag)
		{
			return TagsBrowser(applicationKey, new string[] { tag });
		}

		/// <summary>Tags are URL-encoded one by one and joined with "/".</summary>
		public virtual string TagsBrowser(string applicationKey, string[] tags)
		{
			return FormatUrl("gallery_TagsBrowser", applicationKey, JoinTags(tags));
		}

		/// <summary>
		/// Reads only the picture's PostID, so the picture must not be null.
		/// </summary>
		public virtual string ViewPicture(string applicationKey, GalleryPost picture)
		{
			return ViewPicture(applicationKey, picture.PostID);
		}

		public virtual string ViewPicture(string applicationKey, int postID)
		{
			return FormatUrl("gallery_ViewPicture", applicationKey, postID);
		}

		/// <summary>
		/// A category ID of zero or below, such as -1 for "no category", falls back to the plain
		/// picture URL. A positive ID selects the entry that keeps the picture inside the
		/// category's listing.
		/// </summary>
		public virtual string ViewPicture(string applicationKey, int categoryID, GalleryPost picture)
		{
			if (categoryID <= 0)
				return ViewPicture(applicationKey, picture);
			return FormatUrl("gallery_ViewCategoryPicture", applicationKey, categoryID, picture.PostID);
		}

		public virtual string ViewExif(string applicationKey, GalleryPost picture)
		{
			return FormatUrl("gallery_ViewExif", applicationKey, picture.PostID);
		}

		public virtual string ViewOrderPrints(string applicationKey, int postID, int width, int height, int thumbnailWidth, int thumbnailHeight)
		{
			return FormatUrl("gallery_OrderPrints", applicationKey, postID, width, height, thumbnailWidth, thumbnailHeight);
		}

		#endregion

		#region Control panel

		public virtual string ControlPanel_Photos_Gallery(int sectionID) { return FormatUrl("gallery_cp_Gallery", sectionID); }
		public virtual string ControlPanel_Photos_NewPost(int sectionID) { return FormatUrl("gallery_cp_NewPost", sectionID); }
		/// <summary>The post editor of the current gallery (the caller appends the query).</summary>
		public virtual string ControlPanel_Photos_NewPost() { return FormatUrl("gallery_cp_PostEditor"); }
		public virtual string ControlPanel_Photos_PostList { get { return FormatUrl("gallery_cp_PostList"); } }
		public virtual string ControlPanel_Photos_CommentList { get { return FormatUrl("gallery_cp_CommentList"); } }
		public virtual string ControlPanel_PhotosAdmin_GalleryList { get { return FormatUrl("gallery_cp_Admin_GalleryList"); } }
		public virtual string ControlPanel_Photos_CategoryManager_Gallery(int sectionID) { return FormatUrl("gallery_cp_Categories", sectionID); }
		public virtual string ControlPanel_Photos_CategoryManager_Category(int sectionID, int categoryID) { return FormatUrl("gallery_cp_Category", sectionID, categoryID); }

		/// <summary>
		/// A null returnUrl is replaced by an empty string, so only a string is ever passed to
		/// UrlEncode. Encoding lets a return URL that carries its own query travel as one value.
		/// </summary>
		public virtual string ControlPanel_Photos_EditPost(int postID, string returnUrl)
		{
			return FormatUrl("gallery_cp_EditPost", postID, Globals.UrlEncode(returnUrl ?? string.Empty));
		}

		#endregion

		#region Feeds

		public virtual string Rss(RssType type, string applicationKey)
		{
			return FormatUrl("gallery_Rss", applicationKey, type);
		}

		public virtual string Rss(RssType type, string applicationKey, int categoryID)
		{
			return FormatUrl("gallery_CategoryRss", applicationKey, type, categoryID);
		}

		/// <summary>
		/// The tag list goes into one path segment group, and andTags becomes 1 or 0. For example,
		/// {"cats", "dogs"} with true gives the arguments "cats/dogs" and 1.
		/// </summary>
		public virtual string Rss(string applicationKey, string[] tags, bool andTags)
		{
			return FormatUrl("gallery_TagsRss", applicationKey, JoinTags(tags), Convert.ToInt32(andTags));
		}

		public virtual string CommentRss(string applicationKey, int postID)
		{
			return FormatUrl("gallery_CommentRss", applicationKey, postID);
		}

		#endregion

		#region Pictures (GalleryPicturesHttpHandler)

		/// <summary>
		/// Reads picture.Section.ApplicationKey, so the picture needs its Section set.
		/// </summary>
		public virtual string PictureUrl(GalleryPost picture)
		{
			return PictureUrl(picture.Section.ApplicationKey, picture.PostID);
		}

		/// <summary>The stored original.</summary>
		public virtual string PictureUrl(string applicationKey, int postID)
		{
			return FormatUrl("gallery_Picture", applicationKey, postID, "original");
		}

		/// <summary>The picture scaled to the size.</summary>
		public virtual string PictureUrl(string applicationKey, int postID, int width, int height)
		{
			return FormatUrl("gallery_PictureSized", applicationKey, postID, width, height);
		}

		/// <summary>A named size (thumbnail, details, ...) or the original; any other type by its size.</summary>
		public virtual string PictureUrl(GalleryPost picture, GalleryImageType imageType, int width, int height)
		{
			switch (imageType)
			{
				case GalleryImageType.Other:
				case GalleryImageType.Gallery:
					return PictureUrl(picture.Section.ApplicationKey, picture.PostID, width, height);
				default:
					return FormatUrl("gallery_Picture", picture.Section.ApplicationKey, picture.PostID, imageType.ToString().ToLower());
			}
		}

		public virtual string ThumbnailURL(GalleryPost picture)
		{
			return ThumbnailURL(picture.Section.ApplicationKey, picture.PostID);
		}

		public virtual string ThumbnailURL(string applicationKey, int postID)
		{
			return FormatUrl("gallery_Picture", applicationKey, postID, "thumbnail");
		}

		public virtual string SecondaryThumbnailURL(GalleryPost picture)
		{
			return FormatUrl("gallery_Picture", picture.Section.ApplicationKey, picture.PostID, "secondarythumbnail");
		}

		public virtual string ViewWatermark(string applicationKey)
		{
			return FormatUrl("gallery_Watermark", applicationKey);
		}

		public virtual string ViewTempAttachment(string applicationKey, Guid attachmentID)
		{
			return FormatUrl("gallery_TempPicture", applicationKey, attachmentID);
		}

		/// <summary>The original picture of an attachment (its post's picture in the gallery).</summary>
		public virtual string AttachmentUrl(Gallery gallery, PostAttachment attachment)
		{
			return PictureUrl(gallery.ApplicationKey, attachment.PostID);
		}

		#endregion

		/// <summary>
		/// Each tag is encoded as a path component before joining, so a "/" inside a tag cannot be
		/// read as a separator. A separator is added only once something has been written. An empty
		/// array gives an empty string; a null array throws when foreach reads it.
		/// </summary>
		private static string JoinTags(string[] tags)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string tag in tags)
			{
				if (sb.Length > 0)
					sb.Append("/");
				sb.Append(Globals.UrlEncodePathComponent(tag));
			}
			return sb.ToString();
		}
	}
}
