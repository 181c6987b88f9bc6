using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.Data
{
	/// <summary>
	/// Builds the thread search SQL for media galleries (MediaGallerySqlDataProvider): the post kind
	/// and the gallery sorts.
	/// </summary>
	public class MediaGalleryThreadQueryBuilder : BaseThreadQueryBuilder
	{
		private MediaGalleryThreadQuery query;

		public MediaGalleryThreadQueryBuilder(ThreadQuery query, string databaseOwner)
			: base(query, databaseOwner)
		{
			// The cast throws InvalidCastException unless the query is a MediaGalleryThreadQuery.
			this.query = (MediaGalleryThreadQuery)query;
		}

		public MediaGalleryThreadQueryBuilder(ThreadQuery query, string databaseOwner, bool shouldBuildCountQuery)
			: this(query, databaseOwner)
		{
			this.shouldBuildCountQuery = shouldBuildCountQuery;
		}

		protected override void ApplyPostType()
		{
			sb.AppendFormat(" and S.ApplicationType = {0} ", (int)ApplicationType.MediaGallery);
			// Bitwise test: a post matches if it shares any flag with the requested post type.
			sb.AppendFormat(" and P.ApplicationPostType & {0} <> 0 ", (int)query.ApplicationPostType);
		}

		protected override void ApplySort()
		{
			switch (query.SortBy)
			{
				case MediaGalleryPostSortBy.Subject:
					ApplySort("P.Subject");
					break;
				case MediaGalleryPostSortBy.Author:
					ApplySort("P.PostAuthor");
					break;
				case MediaGalleryPostSortBy.Comments:
					ApplySort("T.TotalReplies");
					break;
				case MediaGalleryPostSortBy.Views:
					ApplySort("T.TotalViews");
					break;
				case MediaGalleryPostSortBy.Rating:
					ApplySort("case when T.TotalRatings > 0 then (convert(decimal,T.RatingSum) / convert(decimal,T.TotalRatings)) else 0 end");
					break;
				case MediaGalleryPostSortBy.Downloads:
					ApplySort("T.TotalDownloads");
					break;
				default:
					ApplySort("P.PostDate");
					break;
			}
		}

		/// <summary>
		/// The galleries of the list that the current user may view.
		/// </summary>
		protected override List<int> FilterByUserPermission(List<int> sections)
		{
			List<int> items = new List<int>();
			List<int> viewable = FilterByUserPermission();
			foreach (int i in sections)
			{
				if (viewable.Contains(i))
					items.Add(i);
			}
			return items;
		}

		protected override List<int> FilterByUserPermission()
		{
			List<int> items = new List<int>();
			foreach (MediaGallery gallery in MediaGalleries.Components.MediaGalleries.GetMediaGalleries(true, false).Items)
				items.Add(gallery.SectionID);
			return items;
		}
	}
}
