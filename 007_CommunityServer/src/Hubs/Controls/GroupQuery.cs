using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Configuration;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// Returns a filtered, paged list of groups.
	/// </summary>
	public class GroupQuery : QueryOverrideBase
	{
		/// <summary>
		/// Gets or sets the application type.
		/// </summary>
		/// <value>The application type.</value>
		public ApplicationType ApplicationType
		{
			// An unset value reads as a 9999 cast, but it is only pushed into the query when it
			// was explicitly set.
			get
			{
				object o = ViewState["ApplicationType"];
				return o == null ? (ApplicationType)9999 : (ApplicationType)o;
			}
			set
			{
				ViewState["ApplicationType"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a groupID
		/// </summary>
		/// <value>The Group ID.</value>
		public int GroupID
		{
			get
			{
				object o = ViewState["GroupID"];
				return o == null ? -1 : (int)o;
			}
			set
			{
				ViewState["GroupID"] = value;
			}
		}

        /// <summary>
        /// Gets or sets the ParentGroupID.
        /// </summary>
        /// <value>The Group ID.</value>
        public int ParentGroupID
        {
            get
            {
                object o = ViewState["ParentGroupID"];
                return o == null ? -1 : (int)o;
            }
            set
            {
                ViewState["ParentGroupID"] = value;
            }
        }

		/// <summary>
		/// Gets or sets the sort order.
		/// </summary>
		/// <value>The sort order.</value>
		public SortOrder SortOrder
		{
			get
			{
				object o = ViewState["SortOrder"];
				return o == null ? SortOrder.Ascending : (SortOrder)o;
			}
			set
			{
				ViewState["SortOrder"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the sort by.
		/// </summary>
		/// <value>The sort by.</value>
		public GroupSortBy SortBy
		{
			get
			{
				object o = ViewState["SortBy"];
				return o == null ? GroupSortBy.Date : (GroupSortBy)o;
			}
			set
			{
				ViewState["SortBy"] = value;
			}
		}

		/// <summary>
		///Gets or sets whether or not to limit the group selection to those only groups of the current user
		/// </summary>
		public bool ApplyUserGroupFilter
		{
			get
			{
				object o = ViewState["ApplyUserGroupFilter"];
				// Defaults to true when unset. Like the others, it only overrides the base query
				// once set.
				return o == null ? true : (bool)o;
			}
			set
			{
				ViewState["ApplyUserGroupFilter"] = value;
			}
		}

		/// <summary>
		/// Gets or sets whether or not to limit the groups to only those that are top level (Parent groups)
		/// </summary>
		public bool IncludeOnlyTopLevelGroups
		{
			get
			{
				object o = ViewState["IncludeOnlyTopLevelGroups"];
				return (o != null && (bool)o);
			}
			set
			{
				ViewState["IncludeOnlyTopLevelGroups"] = value;
			}
		}

		/// <summary>
		/// Applies the query overrides.
		/// </summary>
		public override void ApplyQueryOverrides(object baseQuery)
		{
			// Only values explicitly stored in ViewState, or a page index and size that are
			// present, override the base query. Every unset property keeps the base query's value,
			// and a non-GroupQuery argument is ignored.
			CommunityServer.Components.GroupQuery groupQuery = baseQuery as CommunityServer.Components.GroupQuery;

			if (groupQuery != null)
			{
				if (ViewState["ApplicationType"] != null) groupQuery.ApplicationType = ApplicationType;
				if (ViewState["GroupID"] != null) groupQuery.GroupID = GroupID;
				if (HasPageIndex) groupQuery.PageIndex = PageIndex;
				if (HasPageSize) groupQuery.PageSize = PageSize;
				if (ViewState["SortOrder"] != null) groupQuery.SortOrder = SortOrder;
				if (ViewState["SortBy"] != null) groupQuery.SortBy = SortBy;
				if (ViewState["ApplyUserGroupFilter"] != null) groupQuery.ApplyUserGroupFilter = ApplyUserGroupFilter;
				if (ViewState["ParentGroupID"] != null) groupQuery.ParentGroupID = ParentGroupID;
				if (ViewState["IncludeOnlyTopLevelGroups"] != null) groupQuery.IncludeOnlyTopLevelGroups = IncludeOnlyTopLevelGroups;
			}
		}
	}
}
