/*
 * Web control that holds optional settings for a group listing query in view state and copies them
 * onto a CommunityServer.Components.GroupQuery. Each getter returns a fallback when its view state
 * key is empty. ApplyQueryOverrides copies a value only when its key was actually set, so those
 * fallbacks never overwrite the base query's own values. Page index and size come from the base
 * class and are copied only when it reports them present. Arguments of any other type are left
 * untouched.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using CommunityServer.Controls;

#region Query override classes

namespace CommunityServer.Discussions.Controls
{
	public class GroupQuery : QueryOverrideBase
	{
		#region Query override properties

        public ApplicationType ApplicationType
        {
            get
            {
                object applicationType = ViewState["ApplicationType"];
                // The enum is stored boxed in view state, so the cast unboxes it. Unknown is
                // returned when nothing has been set.
                return (applicationType != null) ? (ApplicationType)applicationType : ApplicationType.Unknown;
            }
            set { ViewState["ApplicationType"] = value; }
        }

        public int GroupID
        {
            get
            {
                object obj = ViewState["GroupID"];
                // Returns -1 when unset. ApplyQueryOverrides tests the key rather than this value,
                // so -1 reaches the query only when it was assigned explicitly.
                return (obj != null) ? (int)obj : -1;
            }
            set { ViewState["GroupID"] = value; }
        }

        public int ParentGroupID
        {
            get
            {
                object obj = ViewState["ParentGroupID"];
                // Same pattern as GroupID. The -1 fallback is never copied unless it was set.
                return (obj != null) ? (int)obj : -1;
            }
            set { ViewState["ParentGroupID"] = value; }
        }


        public CommunityServer.Components.SortOrder SortOrder
        {
            get
            {
                object obj = ViewState["SortOrder"];
                // Ascending is only the value reported when unset. An unset SortOrder leaves the
                // query's own sort order in place.
                return (obj != null) ? (CommunityServer.Components.SortOrder)obj : CommunityServer.Components.SortOrder.Ascending;
            }
            set { ViewState["SortOrder"] = value; }
        }


        public GroupSortBy SortBy
        {
            get
            {
                object obj = ViewState["SortBy"];
                // Date is the reported fallback. As with the other properties, it is not copied
                // unless set.
                return (obj != null) ? (GroupSortBy)obj : GroupSortBy.Date;
            }
            set { ViewState["SortBy"] = value; }
        }

        public bool ApplyUserGroupFilter
        {
            get
            {
                object obj = ViewState["ApplyUserGroupFilter"];
                // This flag falls back to true, while IncludeOnlyTopLevelGroups falls back to
                // false.
                return (obj != null) ? (bool)obj : true;
            }
            set { ViewState["ApplyUserGroupFilter"] = value; }
        }

        public bool IncludeOnlyTopLevelGroups
        {
            get
            {
                object obj = ViewState["IncludeOnlyTopLevelGroups"];
                return (obj != null) ? (bool)obj : false;
            }
            set { ViewState["IncludeOnlyTopLevelGroups"] = value; }
        }

		#endregion

		#region QueryOverrideBase override

		public override void ApplyQueryOverrides(object baseQuery)
		{
            // The as cast yields null for any other query type, so such arguments are ignored
            // without an error.
            CommunityServer.Components.GroupQuery groupQuery = baseQuery as CommunityServer.Components.GroupQuery;

            if (groupQuery != null)
            {
                // Testing the raw view state key tells "unset" apart from "set to the default".
                // For example, SortOrder assigned Ascending is copied, while an unset SortOrder is
                // not, even though both getters return Ascending.
                if (ViewState["ApplicationType"] != null)
                {
                    groupQuery.ApplicationType = this.ApplicationType;
                }
                if (ViewState["GroupID"] != null)
                {
                    groupQuery.GroupID = this.GroupID;
                }

                // Paging follows the base class's presence flags instead of view state keys.
                if (HasPageIndex)
                {
                    groupQuery.PageIndex = PageIndex;
                }
                if (HasPageSize)
                {
                    groupQuery.PageSize = PageSize;
                }
                if (ViewState["SortOrder"] != null)
                {
                    groupQuery.SortOrder = this.SortOrder;
                }
                if (ViewState["SortBy"] != null)
                {
                    groupQuery.SortBy = this.SortBy;
                }
                if (ViewState["ApplyUserGroupFilter"] != null)
                {
                    groupQuery.ApplyUserGroupFilter = this.ApplyUserGroupFilter;
                }
                if (ViewState["ParentGroupID"] != null)
                {
                    groupQuery.ParentGroupID = this.ParentGroupID;
                }
                if (ViewState["IncludeOnlyTopLevelGroups"] != null)
                {
                    groupQuery.IncludeOnlyTopLevelGroups = this.IncludeOnlyTopLevelGroups;
                }
            }
		}

		#endregion
	}
}
#endregion
