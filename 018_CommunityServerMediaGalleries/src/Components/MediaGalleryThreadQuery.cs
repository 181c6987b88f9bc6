namespace CommunityServer.MediaGalleries.Components
{
	using CommunityServer.Components;

	/// <summary>
	/// Thread query for galleries. Fields marked with CacheKey take part in building the cache key;
	/// fields marked false do not.
	/// </summary>
	public class MediaGalleryThreadQuery : ThreadQuery
	{
		#region Instance Variables

		[CacheKey("ESB", MediaGalleryPostSortBy.Subject)]
		public MediaGalleryPostSortBy SortBy;

		[CacheKey("ELT", MediaGalleryPostListType.Recent)]
		public MediaGalleryPostListType ThreadType;

		[CacheKey("PT", MediaGalleryPostType.File)]
		public MediaGalleryPostType ApplicationPostType = MediaGalleryPostType.File;

		#endregion

		#region Properties

		[CacheKey(false)]
		public bool HasCategory
		{
			get
			{
				// A category ID of 0 or less means no category filter.
				return (this.CategoryID > 0);
			}
		}

		[CacheKey(false)]
		public bool HasMediaGallery
		{
			get
			{
				// -1 means no gallery, so a section ID of 0 still counts as a gallery being set.
				return (this.SectionID > -1);
			}
		}

		[CacheKey(false)]
		public bool HasGroup
		{
			get
			{
				return (this.GroupID > -1);
			}
		}

		[CacheKey("AT")] 
		public override ApplicationType ApplicationType
		{
			get
			{
				return ApplicationType.MediaGallery;
			}
		}

		#endregion
	}
}
