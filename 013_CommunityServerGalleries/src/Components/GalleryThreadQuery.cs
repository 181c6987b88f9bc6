/*
 * Extends the shared thread query with gallery filters for publish state, thread type, sort order
 * and post type. Key builds a cache key from the query's fields.
 */
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Query object used to create gallery thread listings.
	/// </summary>
	public class GalleryThreadQuery : ThreadQuery
	{	
		public GalleryThreadType GalleryThreadType;		

		public GalleryPostPublishedFilter PublishedFilter = GalleryPostPublishedFilter.All;

		public GalleryThreadSortBy SortBy = GalleryThreadSortBy.PictureDate;

		/// <summary>
		/// The default is the flag combination of images and videos.
		/// </summary>
		public GalleryPostType ApplicationPostType = GalleryPostType.Image | GalleryPostType.Video;

		public bool HasGallery
		{
			// A SectionID of -1 or below means no single gallery is targeted.
			get => SectionID > -1;
		}

		public string Key
		{
			get
			{
				const string keyFormat = "Pictures-S:{0}-PI{1}-PS:{2}-C:{3}-GSB:{4}-SO:{5}-IC:{6}-U:{7}-GID:{8}-F:{9}-IPI:{10}-L:{11}-PT:{12}-PID:{13}-OT:{14}-T:{15}";

				// The language filter key goes in only when no section is set, and tags are
				// newline-joined only when FilterByTags is true, so tags that are not used add
				// nothing to the key.
				return string.Format( keyFormat, SectionID, PageIndex, PageSize, CategoryID, SortBy, SortOrder, IncludeCategories, UserID, GroupID, FilterKey, IncludePageIndex, ( SectionID < 0 ? CSContext.Current.User.FilterLanguagesCacheKey : "" ), ApplicationPostType, ParentID, LogicallyOrTags.ToString(), FilterByTags ? string.Join( "\n", Tags ) : "" );
			}
		}
	}
}
