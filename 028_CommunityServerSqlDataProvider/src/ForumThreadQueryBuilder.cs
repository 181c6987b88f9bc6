/*
 * Builds SQL fragments for thread queries over forum sections, appending join, filter and order-by
 * text to the builder inherited from the base. Unlike the file and gallery builders, it puts the
 * application-type condition in ApplyPublished and leaves the date-filter and post-type hooks
 * empty.
 */
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.SqlDataProvider
{
	public class ForumThreadQueryBuilder : BaseThreadQueryBuilder
	{
		ForumThreadQuery query;

		public ForumThreadQueryBuilder(ThreadQuery query, string databaseOwner)
			: base(query, databaseOwner)
		{
			// Throws InvalidCastException unless a ForumThreadQuery is passed.
			this.query = (ForumThreadQuery)query;
		}

		protected override void AddAditionalTables()
		{
			switch (query.SortBy)
			{
				case SortThreadsBy.TotalReplies:
				case SortThreadsBy.TotalViews:
				case SortThreadsBy.AverageRating:
					// Only these sorts read thread columns, so only they pull in cs_Threads.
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
				case SortThreadsBy.PostedBy:
					sort = " order by P.PostAuthor";
					group = "P.PostAuthor";
					break;
				case SortThreadsBy.TotalReplies:
					sort = " order by T.TotalReplies";
					group = "T.TotalReplies";
					break;
				case SortThreadsBy.AverageRating:
					// Zero ratings sort as 0 instead of dividing by zero; e.g. RatingSum 12 over
					// TotalRatings 4 sorts as 3.
					sort = " order by case when T.TotalRatings > 0 then (convert(decimal,T.RatingSum) / convert(decimal,T.TotalRatings)) else 0 end";
					group = "T.TotalRatings, T.RatingSum";
					break;
				case SortThreadsBy.Subject:
					sort = " order by P.Subject";
					group = "P.Subject";
					break;
				case SortThreadsBy.TotalViews:
					sort = " order by T.TotalViews";
					group = "T.TotalViews";
					break;
				case SortThreadsBy.LastPosted:
				default:
					sort = " order by P.PostDate";
					group = "P.PostDate";
					break;
			}

			if (query.UncategorizedOnly)
			{
				// Post ID plus the sort columns form the group so the order-by stays valid; only
				// posts with no non-null PC.CategoryID rows survive the having clause.
				sb.Append(" group by P.PostID, " + group);
				sb.Append(" having count(PC.CategoryID) = 0");
			}

			sb.Append(sort + " " + sortDir);
		}

		/// <summary>
		/// Empty override: this builder adds no date condition.
		/// </summary>
		protected override void ApplyDateFilter()
		{
		}

		protected override void ApplyPublished()
		{
			if (query.OnlyApproved)
				sb.Append(" and P.IsApproved = 1 ");
			else if (query.OnlyUnapproved)
				sb.Append(" and P.IsApproved = 0 ");

			sb.Append(" and P.PostDate <= getdate() ");

			if (query.OnlySearchable)
				sb.Append(" and S.IsSearchable = 1 ");

			if (query.OnlyUnindexed)
				sb.Append(" and P.IsIndexed = 0 ");

			// The forum-type restriction is appended here because ApplyPostType adds nothing.
			sb.AppendFormat(" and S.ApplicationType = {0} ", (int)ApplicationType.Forum);
		}

		protected override void ApplyPostType()
		{
		}

		protected override List<Section> FilterByUserPermission(List<Section> sections)
		{
			List<Section> filteredForums = new List<Section>();
			// Each section is cast to Forum; a section of another type throws.
			foreach(Forum forum in sections)
			{
				if (Permissions.ValidatePermissions(forum, Permission.View, CSContext.Current.User))
					filteredForums.Add(forum);
			}

			return filteredForums;
		}
		protected override List<Section> FilterByUserPermission()
		{
			// Copies the Items returned by Forums.GetForums into a new list of sections.
			List<Section> filteredForums = new List<Section>(Forums.GetForums(false, true, false, false).Items);
			return filteredForums;
		}
	}
}
