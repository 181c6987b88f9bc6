namespace CommunityServer.Galleries.Controls
{
	/// <summary>Link targets of GalleryData; Nothing renders no hyperlink.</summary>
	public enum GalleryLinkTo
	{
		Nothing,
		About,
		ControlPanel,
		AddGalleryPost,
		ManagePostCategories,
		EmailSubscriptions,
		RssCategories,
		RssPictures,
		TagsHome,
		ViewGallery,
		ViewSlideshow,
		ViewSlideshowPro,
		MostRecentPost,
		MostRecentPostAuthor
	}

	/// <summary>Link targets of GalleryPostData; Nothing renders no hyperlink.</summary>
	public enum GalleryPostLinkTo
	{
		Nothing,
		Edit,
		Image,
		ImageThumbnail,
		ImageMicro,
		ImageGallery,
		ImageSecondaryThumbnail,
		ImageDetails,
		ImageSlideshow,
		ImageOriginal,
		RssComments,
		ViewExif,
		ViewOrderPrints,
		ViewPicture
	}

	/// <summary>Link targets of GalleryPostFeedbackData; Nothing renders no hyperlink.</summary>
	public enum GalleryPostFeedbackLinkTo
	{
		Nothing,
		Feedback,
		User
	}

	/// <summary>Link targets of a gallery's PostCategoryData; Nothing renders no hyperlink.</summary>
	public enum PostCategoryLinkTo
	{
		Nothing,
		Edit,
		ViewCategory,
		ViewSlideshow,
		ViewSlideshowPro,
		RssCategories,
		RssPictures,
		SiteTagsBrowser,
		TagsBrowser
	}
}
