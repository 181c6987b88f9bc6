/*
 * Holds group-query settings in the control's view state and copies them onto a
 * CommunityServer.Components.GroupQuery through ApplyQueryOverrides. Each value is copied only
 * when it was explicitly set, with page index and size checked through the base class's
 * HasPageIndex and HasPageSize. As a result, the getters' fallbacks never overwrite the base
 * query.
 */
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.MediaGalleries.Controls
{
	#region GroupQuery

	public class GroupQuery : QueryOverrideBase
	{
		public ApplicationType ApplicationType
		{
			get
			{
				object o = ViewState["ApplicationType"];
				if (o != null)
					return (ApplicationType) o;

				// This fallback is only what the getter reports; ApplyQueryOverrides tests the
				// view state entry, so an unset ApplicationType never reaches the query.
				return (ApplicationType) 9999;
			}
			set
			{
				ViewState["ApplicationType"] = value;
			}
		}

		public int GroupID
		{
			get
			{
				object o = ViewState["GroupID"];
				if (o != null)
					return (int) o;

				return -1;
			}
			set
			{
				ViewState["GroupID"] = value;
			}
		}

		public int ParentGroupID
		{
			get
			{
				object o = ViewState["ParentGroupID"];
				if (o != null)
					return (int) o;

				return -1;
			}
			set
			{
				ViewState["ParentGroupID"] = value;
			}
		}

		public SortOrder SortOrder
		{
			get
			{
				object o = ViewState["SortOrder"];
				if (o != null)
					return (SortOrder) o;

				return SortOrder.Ascending;
			}

			set
			{
				ViewState["SortOrder"] = value;
			}
		}

		public GroupSortBy SortBy
		{
			get
			{
				object o = ViewState["SortBy"];
				if (o != null)
					return (GroupSortBy) o;

				return GroupSortBy.Name;
			}

			set
			{
				ViewState["SortBy"] = value;
			}
		}

		public bool ApplyUserGroupFilter
		{
			get
			{
				object o = ViewState["ApplyUserGroupFilter"];
				
                // Unset means true here, whereas IncludeOnlyTopLevelGroups treats unset as false.
                return (o == null || (bool)o);
			}

			set
			{
				ViewState["ApplyUserGroupFilter"] = value;
			}
		}

		public bool IncludeOnlyTopLevelGroups
		{
			get
			{
				object o = ViewState["IncludeOnlyTopLevelGroups"];
				return o != null && (bool) o;
			}
			set
			{
				ViewState["IncludeOnlyTopLevelGroups"] = value;
			}
		}

		/// <summary>
		/// A baseQuery of any other type is ignored. For example, if only SortBy was set,
		/// query.SortBy changes, while SortOrder keeps the query's own value rather than the
		/// Ascending fallback.
		/// </summary>
		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Components.GroupQuery query = baseQuery as CommunityServer.Components.GroupQuery;
			if (query != null)
			{
				if (ViewState["ApplicationType"] != null) 
					query.ApplicationType = ApplicationType;

				if (ViewState["GroupID"] != null)
					query.GroupID = GroupID;

				if (HasPageIndex)
					query.PageIndex = PageIndex;

				if (HasPageSize)
					query.PageSize = PageSize;

				if (ViewState["SortOrder"] != null)
					query.SortOrder = SortOrder;

				if (ViewState["SortBy"] != null) 
					query.SortBy = SortBy;

				if (ViewState["ApplyUserGroupFilter"] != null)
					query.ApplyUserGroupFilter = ApplyUserGroupFilter;

				if (ViewState["ParentGroupID"] != null)
					query.ParentGroupID = ParentGroupID;

				if (ViewState["IncludeOnlyTopLevelGroups"] != null)
					query.IncludeOnlyTopLevelGroups = IncludeOnlyTopLevelGroups;
			}
		}
	}

	#endregion
}
