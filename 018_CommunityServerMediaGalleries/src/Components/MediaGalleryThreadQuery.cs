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

		/// <summary>The gallery's application key (posts found by name within that gallery).</summary>
		[CacheKey("AK")]
		public string ApplicationKey;

		/// <summary>The query spans all galleries (aggregate lists and feeds), not one gallery.</summary>
		[CacheKey("AG")]
		public bool IsAggregate = false;

		/// <summary>The galleries (several) or the group whose posts are wanted, as the web services (032) ask.</summary>
		[CacheKey(false)]
		public System.Collections.Generic.List<int> FilterBySectionList;

		[CacheKey("HUB", -1)]
		public int HubSectionID = -1;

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

		/// <summary>The base key with the gallery fields marked [CacheKey] above.</summary>
		public override string Key(int settingsID, ApplicationType applicationType)
		{
			return string.Format("{0}-ESB:{1}-ELT:{2}-PT:{3}-AK:{4}-AG:{5}", base.Key(settingsID, applicationType),
				SortBy, ThreadType, ApplicationPostType, ApplicationKey, IsAggregate);
		}

		#endregion
	}
}
