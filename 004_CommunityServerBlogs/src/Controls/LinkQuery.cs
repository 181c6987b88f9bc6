/*
 * Holds page-level overrides for a link query, with sort order and sort field kept in ViewState
 * and defaulting to Ascending and LinkID. ApplyQueryOverrides ignores any query that is not a link
 * query. It copies page index, page size and each sort setting only when that value was explicitly
 * set, so the defaults never overwrite the query's own values.
 */
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	public class LinkQuery : QueryOverrideBase
	{
		public SortOrder SortOrder
		{
			get
			{
				object value = ViewState["SortOrder"];
				if(value != null)
				{
					return (SortOrder) value;
				}

				return SortOrder.Ascending;
			}
			set {ViewState["SortOrder"] = value;}
		}

		public LinkSortBy SortBy
		{
			get
			{
				object value = ViewState["SortBy"];
				if(value != null)
				{
					return (LinkSortBy) value;
				}

				return LinkSortBy.LinkID;
			}
			set {ViewState["SortBy"] = value;}
		}

		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Components.LinkQuery q = baseQuery as CommunityServer.Components.LinkQuery;
			if(q != null)
			{
				if(HasPageIndex)
				{
					q.PageIndex = PageIndex;
				}

				if(HasPageSize)
				{
					q.PageSize = PageSize;
				}

				if(ViewState["SortOrder"] != null)
				{
					q.SortOrder = SortOrder;
				}

				if(ViewState["SortBy"] != null)
				{
					q.SortBy = SortBy;
				}
			}
		}
	}
}
