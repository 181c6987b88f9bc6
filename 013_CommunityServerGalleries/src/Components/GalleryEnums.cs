using System;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// The kind of a gallery post, stored in the post's ApplicationPostType column. Queries combine
	/// values (Image | Video, Comment | Image) and the SQL tests them bitwise, so each kind is one
	/// bit; the other names callers use stand for the same kinds.
	/// </summary>
	[Flags]
	public enum GalleryPostType
	{
		Undefined = 0,
		Image = 1,
		Comment = 2,
		Trackback = 4,
		Video = 8,
		Picture = Image,
		Community = Comment
	}

	/// <summary>Options of a gallery post (PostConfiguration column); combined as flags.</summary>
	[Flags]
	public enum GalleryPostConfig
	{
		Empty = 0,
		Aggregated = 1,
		Syndicated = 2,
		SyndicateExcerpt = 4,
		Featured = 8
	}

	/// <summary>The orders a gallery's pictures can be listed in (GalleryThreadQueryBuilder).</summary>
	public enum GalleryThreadSortBy
	{
		LastPosted = 0,
		PostedBy = 1,
		TotalReplies = 2,
		AverageRating = 3,
		Subject = 4,
		TotalViews = 5,
		PictureDate = 6,
		LastUpdate = LastPosted,
		ThreadDate = LastPosted
	}

	/// <summary>Which slice of a gallery a thread query lists.</summary>
	public enum GalleryThreadType
	{
		Recent = 0
	}

	/// <summary>Which pictures a listing shows: all, or only approved ones already due.</summary>
	public enum GalleryPostPublishedFilter
	{
		All = 0,
		Published = 1,
		// the name the SQL query builder (028) uses: no publish filter
		None = All
	}

	/// <summary>The sizes a picture is scaled to; each has its settings on the gallery.</summary>
	public enum GalleryImageType
	{
		Other = 0,
		Original = 1,
		Thumbnail = 2,
		SecondaryThumbnail = 3,
		Details = 4,
		Slideshow = 5,
		Micro = 6,
		Gallery = 7
	}

	/// <summary>Where a watermark is drawn on a scaled picture.</summary>
	public enum WatermarkPosition
	{
		TOP_LEFT = 0,
		TOP_RIGHT = 1,
		MIDDLE = 2,
		BOTTOM_LEFT = 3,
		BOTTOM_RIGHT = 4
	}

	/// <summary>The two quotas of a gallery: disk space (KB) and number of images.</summary>
	public enum GalleryQuotaType
	{
		Disk = 0,
		Image = 1,
		DiskSpace = Disk,
		DiskQuota = Disk,
		ImageQuota = Image
	}

	/// <summary>The gallery feeds: pictures, or the gallery's categories (albums).</summary>
	public enum RssType
	{
		Pictures = 0,
		Categories = 1
	}

	/// <summary>How an EXIF value is shown: as a fraction, a decimal or a date.</summary>
	public enum PropertyFormat
	{
		Fraction = 0,
		Decimal = 1,
		DateTime = 2
	}
}

namespace CommunityServer.Galleries.Components
{
	/// <summary>What a gallery draws on its scaled pictures.</summary>
	public enum WatermarkType
	{
		None = 0,
		Text = 1,
		Image = 2
	}

	/// <summary>How a gallery's pictures are grouped: by tags or by albums (categories).</summary>
	public enum CategorizationType
	{
		Tag = 0,
		Album = 1,
		GalleryCategory = Album
	}
}
