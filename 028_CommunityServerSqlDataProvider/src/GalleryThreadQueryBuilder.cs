/*
 * Builds SQL fragments for thread queries over gallery sections, appending joins, filters and
 * order-by text to the builder inherited from the base. Besides the optional thread join, it
 * always left-joins the EXIF original-date metadata row so pictures can be sorted by capture date.
 * A published filter on the query can take over the approval condition.
 */
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;
using Valbeto.CommunityServer.MetadataExtractor.Exif;
using Published = CommunityServer.Galleries.Components.GalleryPostPublishedFilter;

namespace CommunityServer.SqlDataProvider
{
	public class GalleryThreadQueryBuilder : BaseThreadQueryBuilder
	{
		GalleryThreadQuery query;

		public GalleryThreadQueryBuilder(ThreadQuery query, string databaseOwner)
			: base(query, databaseOwner)
		{
			// Throws InvalidCastException unless a GalleryThreadQuery is passed.
			this.query = (GalleryThreadQuery)query;
		}

		protected override void AddAditionalTables() 
		{
			switch (query.SortBy)
			{
				case GalleryThreadSortBy.TotalReplies:
				case GalleryThreadSortBy.TotalViews:
				case GalleryThreadSortBy.AverageRating:
					sb.AppendFormat(" right join {0}.cs_Threads t on (P.ThreadID = T.ThreadID) ", databaseOwner);
					break;
			}
			// The left join keeps posts lacking this metadata, which then have a null M.MetaValue;
			// the key is the ExifDirectory type name, a colon and the original-date tag number.
			sb.AppendFormat(" left join {0}.cs_PostMetadata M on (M.PostID = P.PostID and M.MetaKey = '{1}:{2}') ", databaseOwner, typeof(ExifDirectory).FullName, (int)ExifDirectory.TagDateTimeOriginal);
		}

		protected override void ApplySort()
		{
			string sortDir = "desc";
			if (query.SortOrder == SortOrder.Ascending)
				sortDir = "asc";

			string group = string.Empty;
			string sort = string.Empty;

			switch (query.SortBy)
			{
				case GalleryThreadSortBy.PostedBy:
					sort = " order by P.PostAuthor";
					group = "P.PostAuthor";
					break;
				case GalleryThreadSortBy.TotalReplies:
					sort = " order by T.TotalReplies";
					group = "T.TotalReplies";
					break;
				case GalleryThreadSortBy.AverageRating:
					// Average rating as decimal, 0 when unrated; e.g. RatingSum 7 over
					// TotalRatings 2 sorts as 3.5.
					sort = " order by case when T.TotalRatings > 0 then (convert(decimal,T.RatingSum) / convert(decimal,T.TotalRatings)) else 0 end";
					group = "T.TotalRatings, T.RatingSum";
					break;
				case GalleryThreadSortBy.Subject:
					sort = " order by P.Subject";
					group = "P.Subject";
					break;
				case GalleryThreadSortBy.TotalViews:
					sort = " order by T.TotalViews";
					group = "T.TotalViews";
					break;
				case GalleryThreadSortBy.PictureDate:
					// sortDir is placed after MetaValue here and appended again at the end, so
					// ascending yields " order by M.MetaValue asc, P.PostDate asc", with post date
					// breaking ties.
					sort = " order by M.MetaValue " + sortDir + ", P.PostDate";
					group = "M.MetaValue, P.PostDate";
					break;
				case GalleryThreadSortBy.LastPosted:
				default:
					sort = " order by P.PostDate";
					group = "P.PostDate";
					break;
			}

			if (query.UncategorizedOnly)
			{
				// Groups by post and sort columns so the order-by stays valid; only posts with no
				// non-null PC.CategoryID pass.
				sb.Append(" group by P.PostID, " + group);
				sb.Append(" having count(PC.CategoryID) = 0");
			}

			sb.Append(sort + " " + sortDir);
		}
		protected override void ApplyPublished()
		{
			if (query.PublishedFilter != Published.None)
			{
				// The filter's integer value is written straight into IsApproved, and only this
				// branch adds the future-date cutoff; OnlyApproved and OnlyUnapproved are then
				// ignored.
				sb.AppendFormat(" and P.IsApproved = {0} and P.PostDate <= getdate() ", (int)query.PublishedFilter);
			}
			else
			{ 
				if (query.OnlyApproved)
					sb.Append(" and P.IsApproved = 1 ");
				else if (query.OnlyUnapproved)
					sb.Append(" and P.IsApproved = 0 ");
			}
			if (query.OnlySearchable)
				sb.Append(" and S.IsSearchable = 1 ");

			if (query.OnlyUnindexed)
				sb.Append(" and P.IsIndexed = 0 ");
		}
		protected override void ApplyPostType()
		{
			sb.AppendFormat(" and S.ApplicationType = {0} ", (int)ApplicationType.Gallery);
			// A post passes if it shares any flag bit with the requested post type.
			sb.AppendFormat(" and P.ApplicationPostType & {0} <> 0 ", (int)query.ApplicationPostType);
		}

		protected override List<Section> FilterByUserPermission(List<Section> sections)
		{
			List<Section> filteredGalleries = new List<Section>();
			// Each section is cast to Gallery; any other type throws.
			foreach (Gallery gallery in sections)
			{
				if (Permissions.ValidatePermissions(gallery, Permission.View, CSContext.Current.User))
					filteredGalleries.Add(gallery);
			}

			return filteredGalleries;
		}
		protected override List<Section> FilterByUserPermission()
		{
			List<Section> filteredGalleries = Galleries.Galleries.GetGalleries(CSContext.Current.User.UserID, false, true, false);
			return filteredGalleries;
		}
	}
}
