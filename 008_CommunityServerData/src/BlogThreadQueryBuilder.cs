using System;
using System.Collections.Generic;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Data
{
	/// <summary>
	/// Builds the thread search SQL for blogs (WeblogSqlDataProvider): entry kinds and options,
	/// the day, month or year listed, the publish state and the blog sort.
	/// </summary>
	public class BlogThreadQueryBuilder : BaseThreadQueryBuilder
	{
		private BlogThreadQuery query;

		public BlogThreadQueryBuilder(ThreadQuery query, string databaseOwner)
			: base(query, databaseOwner)
		{
			// The cast throws InvalidCastException unless the query is a BlogThreadQuery.
			this.query = (BlogThreadQuery)query;
		}

		public BlogThreadQueryBuilder(ThreadQuery query, string databaseOwner, bool shouldBuildCountQuery)
			: this(query, databaseOwner)
		{
			this.shouldBuildCountQuery = shouldBuildCountQuery;
		}

		/// <summary>
		/// Day, month and year listings take the period that starts at DateFilter.
		/// </summary>
		protected override void ApplyDateFilter()
		{
			DateTime start = query.DateFilter.Date;
			DateTime end;
			switch (query.BlogThreadType)
			{
				case BlogThreadType.Day:
					end = start.AddDays(1);
					break;
				case BlogThreadType.Month:
					start = new DateTime(start.Year, start.Month, 1);
					end = start.AddMonths(1);
					break;
				case BlogThreadType.Year:
					start = new DateTime(start.Year, 1, 1);
					end = start.AddYears(1);
					break;
				default:
					base.ApplyDateFilter();
					return;
			}
			sb.AppendFormat(" and P.PostDate >= '{0:yyyy-MM-dd}' and P.PostDate < '{1:yyyy-MM-dd}' ", start, end);
		}

		protected override void ApplyPublished()
		{
			switch (query.PublishedFilter)
			{
				case BlogPostPublishedFilter.PublishedPostsOnly:
					sb.Append(" and P.IsApproved = 1 and P.PostDate <= getdate() ");
					break;
				case BlogPostPublishedFilter.UnpublishedPostsOnly:
					sb.Append(" and (P.IsApproved = 0 or P.PostDate > getdate()) ");
					break;
				case BlogPostPublishedFilter.All:
					break;
				default:
					base.ApplyPublished();
					return;
			}
			if (query.OnlySearchable)
				sb.Append(" and S.IsSearchable = 1 ");
			if (query.OnlyUnindexed)
				sb.Append(" and P.IsIndexed = 0 ");
		}

		protected override void ApplyPostType()
		{
			sb.AppendFormat(" and S.ApplicationType = {0} ", (int)ApplicationType.Weblog);
			// Bitwise test: a post matches if it shares any flag with the requested entry kinds.
			sb.AppendFormat(" and P.ApplicationPostType & {0} <> 0 ", (int)query.BlogPostType);
			// Every requested option must be set on the post.
			if (query.PostConfig != BlogPostConfig.Empty)
				sb.AppendFormat(" and P.PostConfiguration & {0} = {0} ", (int)query.PostConfig);
		}

		protected override void ApplySort()
		{
			ApplySort(query.SortBy == BlogThreadSortBy.ID ? "P.PostID" : "P.PostDate");
		}

		/// <summary>
		/// The blogs of the list that the current user may read.
		/// </summary>
		protected override List<int> FilterByUserPermission(List<int> sections)
		{
			List<int> items = new List<int>();
			List<int> readable = FilterByUserPermission();
			foreach (int i in sections)
			{
				if (readable.Contains(i))
					items.Add(i);
			}
			return items;
		}

		protected override List<int> FilterByUserPermission()
		{
			List<int> items = new List<int>();
			foreach (Weblog weblog in Weblogs.GetWeblogs(true, false, false).Items)
				items.Add(weblog.SectionID);
			return items;
		}
	}
}
