/*
 * Models a gallery section whose options are stored as string extended attributes. Each property
 * reads its key through GetInt, GetBool or GetString, with a default used while the key is unset,
 * and its setter writes the value back as a string. The constructor marks the section as the
 * Gallery application, and the permission members hand GalleryPermission's checks to the section
 * machinery. Rule methods combine gallery options with a picture's own flags or with role quotas,
 * and the size properties are bundled into GalleryImageSettings for each picture type.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// A photo gallery: a section of the Gallery application. Its options live in the section's
	/// extended attributes; access follows GalleryPermission.
	/// </summary>
	public class Gallery : Section, IViewableContent
	{
		/// <summary>
		/// This runs after the base constructor, so every instance starts with the Gallery
		/// application type whatever the base set.
		/// </summary>
		public Gallery()
		{
			ApplicationType = ApplicationType.Gallery;
		}

		/// <summary>
		/// A new GalleryPermission is made on each read, so no two callers share one object.
		/// </summary>
		public override PermissionBase DefaultRolePermission
		{
			get { return new GalleryPermission(); }
		}

		/// <summary>
		/// Both delegates bind GalleryPermission's static methods, and a new delegate is made on
		/// each read.
		/// </summary>
		public override AccessCheckDelegate AccessCheck
		{
			get { return new AccessCheckDelegate(GalleryPermission.AccessCheck); }
		}

		public override ValidatePermissionsDelegate ValidatePermissions
		{
			get { return new ValidatePermissionsDelegate(GalleryPermission.Validate); }
		}

		#region Counts (from the data provider)

		/// <summary>
		/// PostCount and DiskUsage are plain properties, not extended attributes, so setting them
		/// stores nothing in the section's attributes.
		/// </summary>
		public int PostCount { get; set; }

		/// <summary>Bytes the gallery's pictures take.</summary>
		public long DiskUsage { get; set; }

		#endregion

		#region Rules

		/// <summary>Comments on a picture are taken when the gallery allows them and the picture is not locked.</summary>
		public bool EnableComments
		{
			// Reads only EnableCommentsOverride, which is true while its attribute is unset; no
			// picture is consulted here.
			get { return EnableCommentsOverride; }
		}

		/// <summary>Whether feedback by this user on the picture waits for moderation (anonymous users only, or everyone).</summary>
		public bool IsPostModerated(GalleryPost post, User user)
		{
			// With no picture, the gallery's ModerationTypeDefault decides; ModerationTypeOverride
			// is not read here.
			CommentModerationType type = post != null ? post.ModerationType : ModerationTypeDefault;
			switch (type)
			{
				case CommentModerationType.All:
					return true;
				// Example: with Anonymous, a signed-in user gives false, while a null or anonymous
				// user gives true. Any type besides All and Anonymous, None included, gives false.
				case CommentModerationType.Anonymous:
					return user == null || user.IsAnonymous;
				default:
					return false;
			}
		}

		/// <summary>Ratings of a picture are taken when the gallery and the picture allow them.</summary>
		public bool ValidateRatings(GalleryPost post)
		{
			// All three must hold, checked left to right: a gallery with ratings off never reads
			// the picture, and a null picture gives false.
			return EnableRatingsOverride && post != null && post.EnableRatings;
		}

		/// <summary>
		/// The limit of a quota (-1 = none): the largest quota of the owners' roles when one is set,
		/// else the site's.
		/// </summary>
		public int GetActiveQuota(GalleryQuotaType quotaType)
		{
			// Only a positive role quota wins. With a largest role quota of 500 the result is 500,
			// while 0 or -1 falls through to the site setting.
			int roleQuota = GalleryRoleQuotas.GetMaxRoleQuota(this, quotaType);
			if (roleQuota > 0)
				return roleQuota;
			GalleryConfiguration config = GalleryConfiguration.Instance();
			// Any quota type other than Disk reads ImageQuota; both site quotas default to -1 in
			// GalleryConfiguration.
			return quotaType == GalleryQuotaType.Disk ? config.DiskQuota : config.ImageQuota;
		}

		#endregion

		#region Picture sizes

		public GalleryImageSettings GetThumbnailSettings()
		{
			// Only the thumbnail settings carry a brightness; the other picture types use the
			// constructor's values alone.
			GalleryImageSettings settings = new GalleryImageSettings(GalleryImageType.Thumbnail, ThumbnailX, ThumbnailY, ThumbnailQuality);
			settings.Brightness = ThumbnailBrightness;
			return settings;
		}

		public GalleryImageSettings GetSecondaryThumbnailSettings()
		{
			return new GalleryImageSettings(GalleryImageType.SecondaryThumbnail, SecondaryThumbnailX, SecondaryThumbnailY, SecondaryThumbnailQuality);
		}

		public GalleryImageSettings GetPictureDetailsSettings()
		{
			return new GalleryImageSettings(GalleryImageType.Details, PictureDetailsX, PictureDetailsY, PictureDetailsQuality);
		}

		public GalleryImageSettings GetSlideshowSettings()
		{
			return new GalleryImageSettings(GalleryImageType.Slideshow, SlideshowX, SlideshowY, SlideshowQuality);
		}

		public GalleryImageSettings GetMaxSettings()
		{
			// The original's settings use MaxX and MaxY, which stay 0 until set, with Quality
			// defaulting to 90.
			return new GalleryImageSettings(GalleryImageType.Original, MaxX, MaxY, Quality);
		}

		/// <summary>
		/// Each size reads its own key with the default shown, e.g. an unset ThumbnailX gives 100;
		/// the setter stores value.ToString().
		/// </summary>
		public int ThumbnailX { get { return GetInt("ThumbnailX", 100); } set { SetExtendedAttribute("ThumbnailX", value.ToString()); } }
		public int ThumbnailY { get { return GetInt("ThumbnailY", 100); } set { SetExtendedAttribute("ThumbnailY", value.ToString()); } }
		public int ThumbnailQuality { get { return GetInt("ThumbnailQuality", 75); } set { SetExtendedAttribute("ThumbnailQuality", value.ToString()); } }
		public int ThumbnailBrightness { get { return GetInt("ThumbnailBrightness", -1); } set { SetExtendedAttribute("ThumbnailBrightness", value.ToString()); } }
		public int SecondaryThumbnailX { get { return GetInt("SecondaryThumbnailX", 200); } set { SetExtendedAttribute("SecondaryThumbnailX", value.ToString()); } }
		public int SecondaryThumbnailY { get { return GetInt("SecondaryThumbnailY", 200); } set { SetExtendedAttribute("SecondaryThumbnailY", value.ToString()); } }
		public int SecondaryThumbnailQuality { get { return GetInt("SecondaryThumbnailQuality", 75); } set { SetExtendedAttribute("SecondaryThumbnailQuality", value.ToString()); } }
		/// <summary>
		/// Unset, details pictures are 640 by 640 at quality 85.
		/// </summary>
		public int PictureDetailsX { get { return GetInt("PictureDetailsX", 640); } set { SetExtendedAttribute("PictureDetailsX", value.ToString()); } }
		public int PictureDetailsY { get { return GetInt("PictureDetailsY", 640); } set { SetExtendedAttribute("PictureDetailsY", value.ToString()); } }
		public int PictureDetailsQuality { get { return GetInt("PictureDetailsQuality", 85); } set { SetExtendedAttribute("PictureDetailsQuality", value.ToString()); } }
		/// <summary>
		/// Unset, slideshow pictures are 800 by 600 at quality 85.
		/// </summary>
		public int SlideshowX { get { return GetInt("SlideshowX", 800); } set { SetExtendedAttribute("SlideshowX", value.ToString()); } }
		public int SlideshowY { get { return GetInt("SlideshowY", 600); } set { SetExtendedAttribute("SlideshowY", value.ToString()); } }
		public int SlideshowQuality { get { return GetInt("SlideshowQuality", 85); } set { SetExtendedAttribute("SlideshowQuality", value.ToString()); } }

		/// <summary>Largest size an original is served at (0 = as uploaded), and its quality.</summary>
		public int MaxX { get { return GetInt("MaxX", 0); } set { SetExtendedAttribute("MaxX", value.ToString()); } }
		public int MaxY { get { return GetInt("MaxY", 0); } set { SetExtendedAttribute("MaxY", value.ToString()); } }
		public int Quality { get { return GetInt("Quality", 90); } set { SetExtendedAttribute("Quality", value.ToString()); } }
		/// <summary>
		/// A zero or negative size counts as no limit. HasMaxSize holds when either side is
		/// limited, e.g. MaxX 1024 with MaxY 0 gives true.
		/// </summary>
		public bool HasMaxX { get { return MaxX > 0; } }
		public bool HasMaxY { get { return MaxY > 0; } }
		public bool HasMaxSize { get { return HasMaxX || HasMaxY; } }

		#endregion

		#region Watermark

		public WatermarkType WatermarkType
		{
			// Enum properties store the member's integer value, and the read casts whatever
			// integer is stored without checking that it is a defined member. Unset, the type is
			// None, so HasWatermark is false.
			get { return (WatermarkType)GetInt("WatermarkType", (int)WatermarkType.None); }
			set { SetExtendedAttribute("WatermarkType", ((int)value).ToString()); }
		}

		public WatermarkPosition WatermarkPosition
		{
			// Unset, the position is BOTTOM_RIGHT.
			get { return (WatermarkPosition)GetInt("WatermarkPosition", (int)WatermarkPosition.BOTTOM_RIGHT); }
			set { SetExtendedAttribute("WatermarkPosition", ((int)value).ToString()); }
		}

		public string WatermarkText { get { return GetString("WatermarkText", string.Empty); } set { SetExtendedAttribute("WatermarkText", value); } }
		/// <summary>Pictures no wider and no higher than these get no watermark.</summary>
		public int WatermarkMinWidth { get { return GetInt("WatermarkMinWidth", 200); } set { SetExtendedAttribute("WatermarkMinWidth", value.ToString()); } }
		/// <summary>
		/// Both minimums default to 200.
		/// </summary>
		public int WatermarkMinHeight { get { return GetInt("WatermarkMinHeight", 200); } set { SetExtendedAttribute("WatermarkMinHeight", value.ToString()); } }
		/// <summary>
		/// Depends on the type alone; an empty WatermarkText does not turn it off.
		/// </summary>
		public bool HasWatermark { get { return WatermarkType != WatermarkType.None; } }

		#endregion

		#region Options

		/// <summary>
		/// Booleans are stored as bool.ToString() text. Unset, these are true except the RSS
		/// comments default and both order-prints options, which are false.
		/// </summary>
		public bool EnableRss { get { return GetBool("EnableRss", true); } set { SetExtendedAttribute("EnableRss", value.ToString()); } }
		public bool EnableAbout { get { return GetBool("EnableAbout", true); } set { SetExtendedAttribute("EnableAbout", value.ToString()); } }
		public bool EnableExif { get { return GetBool("EnableExif", true); } set { SetExtendedAttribute("EnableExif", value.ToString()); } }
		public bool EnableCommentsOverride { get { return GetBool("EnableCommentsOverride", true); } set { SetExtendedAttribute("EnableCommentsOverride", value.ToString()); } }
		public bool EnableRatingsOverride { get { return GetBool("EnableRatingsOverride", true); } set { SetExtendedAttribute("EnableRatingsOverride", value.ToString()); } }
		public bool EnableRatingsDefault { get { return GetBool("EnableRatingsDefault", true); } set { SetExtendedAttribute("EnableRatingsDefault", value.ToString()); } }
		public bool EnableTrackbacksOverride { get { return GetBool("EnableTrackbacksOverride", true); } set { SetExtendedAttribute("EnableTrackbacksOverride", value.ToString()); } }
		public bool EnableTrackbacksDefault { get { return GetBool("EnableTrackbacksDefault", true); } set { SetExtendedAttribute("EnableTrackbacksDefault", value.ToString()); } }
		public bool EnableRssCommentsOverride { get { return GetBool("EnableRssCommentsOverride", true); } set { SetExtendedAttribute("EnableRssCommentsOverride", value.ToString()); } }
		public bool EnableRssCommentsDefault { get { return GetBool("EnableRssCommentsDefault", false); } set { SetExtendedAttribute("EnableRssCommentsDefault", value.ToString()); } }
		public bool EnableOrderPrintsOverride { get { return GetBool("EnableOrderPrintsOverride", false); } set { SetExtendedAttribute("EnableOrderPrintsOverride", value.ToString()); } }
		public bool EnableOrderPrintsDefault { get { return GetBool("EnableOrderPrintsDefault", false); } set { SetExtendedAttribute("EnableOrderPrintsDefault", value.ToString()); } }

		/// <summary>
		/// Unset, comments are on by default for pictures.
		/// </summary>
		public bool EnableCommentsDefault { get { return GetBool("EnableCommentsDefault", true); } set { SetExtendedAttribute("EnableCommentsDefault", value.ToString()); } }
		/// <summary>Days after a picture's posting that it takes comments (0 = no limit).</summary>
		public int CommentExpirationDays { get { return GetInt("CommentExpirationDays", 0); } set { SetExtendedAttribute("CommentExpirationDays", value.ToString()); } }
		/// <summary>
		/// Both meta tag values are null while unset, not empty strings.
		/// </summary>
		public string MetaTagDescription { get { return GetString("MetaTagDescription", null); } set { SetExtendedAttribute("MetaTagDescription", value); } }
		public string MetaTagKeywords { get { return GetString("MetaTagKeywords", null); } set { SetExtendedAttribute("MetaTagKeywords", value); } }

		public GalleryPostConfig DefaultPostConfig
		{
			// The flags combine into one stored integer; unset, the config is Aggregated and
			// Syndicated together.
			get { return (GalleryPostConfig)GetInt("DefaultPostConfig", (int)(GalleryPostConfig.Aggregated | GalleryPostConfig.Syndicated)); }
			set { SetExtendedAttribute("DefaultPostConfig", ((int)value).ToString()); }
		}

		public CommentModerationType ModerationTypeOverride
		{
			// Both moderation types default to None; of the two, only ModerationTypeDefault feeds
			// IsPostModerated.
			get { return (CommentModerationType)GetInt("ModerationTypeOverride", (int)CommentModerationType.None); }
			set { SetExtendedAttribute("ModerationTypeOverride", ((int)value).ToString()); }
		}

		public CommentModerationType ModerationTypeDefault
		{
			get { return (CommentModerationType)GetInt("ModerationTypeDefault", (int)CommentModerationType.None); }
			set { SetExtendedAttribute("ModerationTypeDefault", ((int)value).ToString()); }
		}

		public FeedbackNotificationType FeedbackNotificationType
		{
			// Unset, the notification type is None.
			get { return (FeedbackNotificationType)GetInt("FeedbackNotificationType", (int)FeedbackNotificationType.None); }
			set { SetExtendedAttribute("FeedbackNotificationType", ((int)value).ToString()); }
		}

		public CategorizationType CategorizationType
		{
			// Unset, categorization is Album and categories sort by Name.
			get { return (CategorizationType)GetInt("CategorizationType", (int)CategorizationType.Album); }
			set { SetExtendedAttribute("CategorizationType", ((int)value).ToString()); }
		}

		public PostCategorySortBy CategorySortBy
		{
			get { return (PostCategorySortBy)GetInt("CategorySortBy", (int)PostCategorySortBy.Name); }
			set { SetExtendedAttribute("CategorySortBy", ((int)value).ToString()); }
		}

		public GalleryThreadSortBy ThreadSortBy
		{
			// Unset, pictures sort by PictureDate in descending order, newest first.
			get { return (GalleryThreadSortBy)GetInt("ThreadSortBy", (int)GalleryThreadSortBy.PictureDate); }
			set { SetExtendedAttribute("ThreadSortBy", ((int)value).ToString()); }
		}

		public SortOrder ThreadSortOrder
		{
			get { return (SortOrder)GetInt("ThreadSortOrder", (int)CommunityServer.Components.SortOrder.Descending); }
			set { SetExtendedAttribute("ThreadSortOrder", ((int)value).ToString()); }
		}

		/// <summary>
		/// Unset, listings use 4 columns and 3 rows.
		/// </summary>
		public int PictureListingColumns { get { return GetInt("PictureListingColumns", 4); } set { SetExtendedAttribute("PictureListingColumns", value.ToString()); } }
		public int PictureListingRows { get { return GetInt("PictureListingRows", 3); } set { SetExtendedAttribute("PictureListingRows", value.ToString()); } }

		/// <summary>EXIF tags shown with a picture (names or "DirectoryType:tag"); none = all.</summary>
		public string[] DisplayExifProperties
		{
			// Splits on commas, dropping empty entries without trimming: "a,,b" gives two names,
			// "a, b" gives "a" and " b", and an unset key gives an empty array. A name that
			// contains a comma comes back split.
			get { return GetString("DisplayExifProperties", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
			// A null array is stored as an empty string, which reads back as an empty array.
			set { SetExtendedAttribute("DisplayExifProperties", value == null ? string.Empty : string.Join(",", value)); }
		}

		/// <summary>Referrers not recorded (a regular expression; empty = all recorded).</summary>
		public string ReferralFilter { get { return GetString("ReferralFilter", string.Empty); } set { SetExtendedAttribute("ReferralFilter", value); } }

		/// <summary>
		/// The default argument is evaluated on every read, so an unset theme follows
		/// GalleryConfiguration's current DefaultTheme.
		/// </summary>
		public string Theme { get { return GetString("Theme", GalleryConfiguration.Instance().DefaultTheme); } set { SetExtendedAttribute("Theme", value); } }
		/// <summary>
		/// Both stylesheet values are null while unset.
		/// </summary>
		public string SecondaryCSS { get { return GetString("SecondaryCSS", null); } set { SetExtendedAttribute("SecondaryCSS", value); } }
		public string CSSOverride { get { return GetString("CSSOverride", null); } set { SetExtendedAttribute("CSSOverride", value); } }

		#endregion
	}
}
