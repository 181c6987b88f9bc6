using System;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;
using System.Collections.Generic;

namespace CommunityServer.Data
{
	/// <summary>
	/// Builds the thread search SQL for hub sections, adding hub-specific sort, approval and
	/// section filters to the base builder's text in sb.
	/// </summary>
	public class HubThreadQueryBuilder : BaseThreadQueryBuilder
	{
		/// <summary>
		/// For use in querying for threads in the hub section
		/// </summary>
        private HubThreadQuery query;
		
		public HubThreadQueryBuilder(ThreadQuery query, string databaseOwner)
			: base (query, databaseOwner)
		{
			// The cast throws InvalidCastException unless the query is a HubThreadQuery.
			this.query = (HubThreadQuery)query;
		}
        public HubThreadQueryBuilder(ThreadQuery query, string databaseOwner, bool shouldBuildCountQuery)
            :
            base(query, databaseOwner)
        {
            this.query = (HubThreadQuery)query;
            // When set, the sort clause is left out so the SQL can serve as a count query.
            this.shouldBuildCountQuery = shouldBuildCountQuery;
        }

		/// <summary>
		/// Applies the sorting logic to the query
		/// </summary>
		protected override void ApplySort()
		{
			string order = "desc";
            if (query.SortOrder == SortOrder.Ascending)
				order = "asc";

            string groupBy = string.Empty;
            string sortClause = string.Empty;
            
            switch (query.SortBy)
			{
                case HubPageSortBy.Author:
					sortClause = " order by P.PostAuthor";
                    groupBy = "P.PostAuthor";
					break;
				case HubPageSortBy.Subject:
                    sortClause = " order by P.Subject";
                    groupBy = "P.Subject";
					break;
				case HubPageSortBy.Views:
                    sortClause = " order by T.TotalViews";
                    groupBy = "T.TotalViews";
					break;
                case HubPageSortBy.PostDate:
                default:
                    sortClause = " order by P.PostDate";
                    groupBy = "P.PostDate";
					break;
			}

            //handle uncategorized flag
            if (query.UncategorizedOnly)
            {
                // Grouping by PostID and the sort column keeps that column valid in the ORDER BY
                // after grouping. HAVING count = 0 keeps only posts with no category row.
                sb.Append(" group by P.PostID, " + groupBy);
                sb.Append(" having count(PC.CategoryID) = 0");
            }

            //don't sort if this is a count
            if (!shouldBuildCountQuery)
            {
                // Sorting by Views uses T.TotalViews, which relies on the base query having a T
                // alias.
                sb.Append(sortClause + " " + order);
            }
			
		}

		/// <summary>
		/// Applies the filter based on if posts are approved
		/// </summary>
		protected override void ApplyPublished()
		{
			if(query.OnlyApproved)
			{
				sb.Append(" and P.IsApproved = 1 ");
			}
			else if (query.OnlyUnapproved)
			{
				sb.Append(" and P.IsApproved = 0 ");
			}


            //always exclude posts dated in the future
			sb.Append(" and P.PostDate <= getdate() ");

            //filter by sections marked As SearchableHub capable
			if(query.OnlySearchable)
                {
                    sb.Append(" and S.IsSearchable = 1 ");
			    }
				
			if(query.OnlyUnindexed)
			{
				sb.Append(" and P.IsIndexed = 0 ");
			}

			//filter by the hub application type
            sb.AppendFormat(" and S.ApplicationType = {0} ", (int)ApplicationType.Hub);
        }

        /// <summary>
		/// The hub thread query apply post type does nothing.
		/// </summary>
		protected override void ApplyPostType()
		{
			//this should be blank
			//the inherited method filter will take care of
			//the post type
		}

        /// <summary>
        /// A hub filter does not take a permission level; only sections that are visible hubs are kept.
        /// </summary>
		protected override List<int> FilterByUserPermission(List<int> sections)
        {
            // Keeps the caller's order and drops any section that is not among the hubs returned
            // by GetHubs.
            List<int> items = new List<int>();
            List<int> hubs = FilterByUserPermission();
            foreach (int i in sections)
            {
                if (hubs.Contains(i))
                {
                    items.Add(i);
                }
            }

            return items;
		}

		protected override List<int> FilterByUserPermission()
		{
            List<int> items = new List<int>();
            foreach (Section hub in CommunityServer.Hubs.Components.Hubs.GetHubs(true, false, false).Items)
            {
                items.Add(hub.SectionID);
            }

            return items;
		}
	}
}
