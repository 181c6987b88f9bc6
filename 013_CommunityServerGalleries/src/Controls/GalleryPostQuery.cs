/*
 * Adds gallery filters to the post query control, keeping each one in ViewState so it survives
 * postbacks. Only the filters that were explicitly set are copied onto a GalleryThreadQuery.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;


namespace CommunityServer.Galleries.Controls
{
	public class GalleryPostQuery : PostQuery
	{
		public GalleryPostPublishedFilter PublishedFilter
		{
			get
			{
				// An unset value reads as All, and the getter does not store that default.
				return ( GalleryPostPublishedFilter ) ( ViewState["PublishedFilter"] ?? GalleryPostPublishedFilter.All );
			}
			set
			{
				ViewState["PublishedFilter"] = value;
			}
		}

		public GalleryThreadType GalleryThreadType
		{
			get
			{
				return ( GalleryThreadType ) ( ViewState["GalleryThreadType"] ?? GalleryThreadType.Recent );
			}
			set 
			{
				ViewState["GalleryThreadType"] = value;
			}
		}

		public GalleryThreadSortBy SortBy
		{
			get
			{
				return ( GalleryThreadSortBy ) ( ViewState["SortBy"] ?? GalleryThreadSortBy.PictureDate );
			}
			set
			{
				ViewState["SortBy"] = value;
			}
		}

		public GalleryPostType ApplicationPostType
		{
			get
			{
				// The default is the image and video flags combined.
				return ( GalleryPostType ) ( ViewState["ApplicationPostType"] ?? GalleryPostType.Image | GalleryPostType.Video );
			}
			set
			{
				ViewState["ApplicationPostType"] = value;
			}
		}

		public override void ApplyQueryOverrides( ThreadQuery query )
		{
			GalleryThreadQuery galleryQuery = query as GalleryThreadQuery;
			if( galleryQuery != null )
			{
				// ViewState is tested directly because the getters return defaults for unset
				// filters, which would overwrite the query's own defaults.
				if( ViewState["PublishedFilter"] != null )
				{
					galleryQuery.PublishedFilter = PublishedFilter;
				}

				if( ViewState["GalleryThreadType"] != null )
				{
					galleryQuery.GalleryThreadType = GalleryThreadType;
				}

				if( ViewState["SortBy"] != null )
				{
					galleryQuery.SortBy = SortBy;
				}

				if( ViewState["ApplicationPostType"] != null )
				{
					galleryQuery.ApplicationPostType = ApplicationPostType;
				}
			}
			// The base overrides run for every query type, including those that are not gallery
			// queries.
			base.ApplyQueryOverrides( query );
		}
	}
}
