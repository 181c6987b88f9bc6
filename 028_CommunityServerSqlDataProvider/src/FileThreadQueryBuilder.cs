/*
 * Builds SQL fragments for thread queries over download sections: an optional thread-table join,
 * approval and visibility conditions, post-type flags and the order-by clause, all appended to the
 * builder inherited from the base. The query is cast once in the constructor, and two helpers
 * narrow sections to those the current user may view.
 */
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Files.Components;

namespace CommunityServer.SqlDataProvider
{
	public class FileThreadQueryBuilder : BaseThreadQueryBuilder
	{
		FileGalleryThreadQuery query;

		public FileThreadQueryBuilder(ThreadQuery query, string databaseOwner)
			: base(query, databaseOwner)
		{
			// Throws InvalidCastException unless the caller passes a FileGalleryThreadQuery.
			this.query = (FileGalleryThreadQuery)query;
		}

		protected override void AddAditionalTables()
		{
			switch (query.SortBy)
			{
				case EntriesSortBy.TotalReplies:
				case EntriesSortBy.TotalViews:
				case EntriesSortBy.AverageRating:
					// Joined only for sorts that read thread columns (replies, views, ratings);
					// the other sorts use post columns alone.
					sb.AppendFormat(" right join {0}.cs_Threads t on (P.ThreadID = T.ThreadID) ", databaseOwner);
					break;
			}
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
				case EntriesSortBy.PostedBy:
					sort = " order by P.PostAuthor";
					group = "P.PostAuthor";
					break;
				case EntriesSortBy.TotalReplies:
					sort = " order by T.TotalReplies";
					group = "T.TotalReplies";
					break;
				case EntriesSortBy.AverageRating:
					// Guards against division by zero: RatingSum 9 over TotalRatings 2 sorts as
					// 4.5, while a thread with no ratings sorts as 0.
					sort = " order by case when T.TotalRatings > 0 then (convert(decimal,T.RatingSum) / convert(decimal,T.TotalRatings)) else 0 end";
					group = "T.TotalRatings, T.RatingSum";
					break;
				case EntriesSortBy.Subject:
					sort = " order by P.Subject";
					group = "P.Subject";
					break;
				case EntriesSortBy.TotalViews:
					sort = " order by T.TotalViews";
					group = "T.TotalViews";
					break;
				case EntriesSortBy.TotalDownloads:
					sort = " order by (SELECT COUNT(fD.UserID) FROM files_Downloads fD (nolock) WHERE fD.PostID = P.PostID)";
					break;
				case EntriesSortBy.LastPosted:
				default:
					sort = " order by P.PostDate";
					group = "P.PostDate";
					break;
			}

			if (query.UncategorizedOnly)
			{
				// Grouping by PostID plus the sort columns keeps the order-by valid in a grouped
				// query; count ignores nulls, so only posts with no matching category row pass the
				// having test.
				sb.Append(" group by P.PostID, " + group);
				sb.Append(" having count(PC.CategoryID) = 0");
			}

			sb.Append(sort + " " + sortDir);
		}
		protected override void ApplyPublished()
		{
			if (query.OnlyApproved)
				sb.Append(" and P.IsApproved = 1 ");
			else if (query.OnlyUnapproved)
				sb.Append(" and P.IsApproved = 0 ");

			// Posts dated in the future are excluded whatever the approval flags say.
			sb.Append(" and P.PostDate <= getdate() ");

			if (query.OnlySearchable)
				sb.Append(" and S.IsSearchable = 1 ");

			if (query.OnlyUnindexed)
				sb.Append(" and P.IsIndexed = 0 ");
		}
		protected override void ApplyPostType()
		{
			sb.AppendFormat(" and S.ApplicationType = {0} ", (int)ApplicationType.Download);
			// Bitwise test: a post passes if it shares any flag bit with the requested post type.
			sb.AppendFormat(" and P.ApplicationPostType & {0} <> 0 ", (int)query.ApplicationPostType);
		}

		protected override List<Section> FilterByUserPermission(List<Section> sections)
		{
			List<Section> filteredFolders = new List<Section>();
			// The foreach casts each section to Folder and throws if one is not.
			foreach (Folder folder in sections)
			{
				if (Permissions.ValidatePermissions(folder, Permission.View, CSContext.Current.User))
					filteredFolders.Add(folder);
			}

			return filteredFolders;
		}
		protected override List<Section> FilterByUserPermission()
		{
			List<Section> filteredFolders = Folders.GetFolders(CSContext.Current.User.UserID, false, true, false);
			return filteredFolders;
		}
	}
}
