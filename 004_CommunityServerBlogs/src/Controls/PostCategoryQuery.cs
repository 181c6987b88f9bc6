/*
 * Holds optional post-category query settings in ViewState and copies them onto a
 * `CommunityServer.Components.PostCategoryQuery`. Each getter falls back to a default when nothing
 * is stored. `ApplyQueryOverrides` tests the raw ViewState keys rather than the getters, so only
 * values that were explicitly set ever reach the base query.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Provides override logic for PostCategoryQuery
	/// </summary>
	public class PostCategoryQuery : QueryOverrideBase
	{
		#region Properties

		public int ParentCategoryID
		{
			get
			{
				// Returns -1 when unset. `ApplyQueryOverrides` never copies this default because
				// it checks the key, not this value.
				object obj = ViewState["ParentCategoryID"];
				return obj != null 
					? (int) obj
					: -1;
			}
			set { ViewState["ParentCategoryID"] = value; }
		}
		
		public PostCategoryQueryType QueryType
		{
			// Defaults to `ForSection` when unset. `IsQueryTypeSet` tells a stored `ForSection`
			// apart from this fallback.
			get { return (PostCategoryQueryType) (ViewState["QueryType"] ?? PostCategoryQueryType.ForSection); }
			set { ViewState["QueryType"] = value; }
		}

		public bool IsQueryTypeSet
		{
			get { return (ViewState["QueryType"] != null); }
		}

		public SortOrder SortOrder
		{
			get
			{
				object obj = ViewState["SortOrder"];
				return obj != null 
					? (SortOrder)obj
					: SortOrder.Ascending;
			}
			set { ViewState["SortOrder"] = value; }
		}

		public PostCategorySortBy SortBy
		{
			get
			{
				object obj = ViewState["SortBy"];
				return obj != null 
					? (PostCategorySortBy)obj
					: PostCategorySortBy.SortOrder;
			}
			set { ViewState["SortBy"] = value; }
		}
		#endregion

		public override void ApplyQueryOverrides(object baseQuery)
		{
			// Any object that is not this query type is skipped without error.
			CommunityServer.Components.PostCategoryQuery query = baseQuery as CommunityServer.Components.PostCategoryQuery;
			if(query != null)
			{
				if(ViewState["ParentCategoryID"] != null)
				{
					query.ParentCategoryID = ParentCategoryID;
				}
				// Paging values are copied only when the base control reports them as present.
				if(this.HasPageIndex) query.PageIndex = PageIndex;
				if(this.HasPageSize) query.PageSize = PageSize;
                if (ViewState["SortOrder"] != null) query.SortOrder = SortOrder;
                if (ViewState["SortBy"] != null) query.SortBy = SortBy;
			}
		}
	}
}
