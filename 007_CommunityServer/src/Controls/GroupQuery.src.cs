/*
 * Holds optional group query settings in ViewState and copies the explicitly set ones onto a group
 * query object. The page index can be synchronised with a pager that is found by id.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class GroupQuery : Control
	{
		
		private IPager _pager = null;
		public ApplicationType ApplicationType
		{
			get
			{
				object o = ViewState["ApplicationType"];
				if (o != null)
					return (ApplicationType)o;
				return ApplicationType.ControlPanel;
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
					return(int)o;
				return(-1);
			}
			set
			{
				ViewState["GroupID"] = value;
			}
		}
		
		public int PageIndex
		{
			get
			{
				object o = ViewState["PageIndex"];
				if (o != null)
					return(int)o;
				return(-1);
			}
			set
			{
				// Setting the page index also pushes it to the attached pager, if there is one.
				ViewState["PageIndex"] = value;
				if (Pager != null)
					Pager.PageIndex = value;
			}
		}
		
		public int PageSize
		{
			get
			{
				object o = ViewState["PageSize"];
				if (o != null)
					return(int)o;
				return(-1);
			}
			set
			{
				ViewState["PageSize"] = value;
			}
		}
		
		public SortOrder SortOrder
		{
			get
			{
				object o = ViewState["SortOrder"];
				if (o != null)
					return(SortOrder)o;
				return default(SortOrder);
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
					return(GroupSortBy)o;
				return default(GroupSortBy);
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
				if (o != null)
					return(bool)o;
				return true;
			}
			set
			{
				ViewState["ApplyUserGroupFilter"] = value;
			}
		}
		
		public string PagerID
		{
			get
			{
				return ViewState["PagerID"] as string ?? string.Empty;
			}
			set
			{
				ViewState["PagerID"] = value;
			}
		}
		
		public IPager Pager
		{
			get
			{
				// Resolved lazily from PagerID and cached in the field; an empty id means no
				// pager.
				if (_pager == null && !string.IsNullOrEmpty(PagerID))
					_pager = CSControlUtility.Instance().FindControl(this, PagerID) as IPager;
				return _pager;
			}
			set
			{
				_pager = value;
				// Only the id is stored in ViewState, so after a postback the pager is found again
				// by id; the value assigned must be a Control.
				PagerID = ((Control)_pager).ID;
			}
		}
		
		public virtual void ApplyQueryOverrides(CommunityServer.Components.GroupQuery query)
		{
			// The pager's index is read and stored first, so whenever a pager exists its page
			// index is always copied. Each later setting is copied only if its ViewState key was
			// set, so unset properties keep the query's own values rather than defaults such as
			// -1.
			if (Pager != null)
			{
				PageIndex = Pager.PageIndex;
			}
			if (ViewState["ApplicationType"] != null)
			{
				query.ApplicationType = ApplicationType;
			}
			if (ViewState["GroupID"] != null)
			{
				query.GroupID = GroupID;
			}
			if (ViewState["PageIndex"] != null)
			{
				query.PageIndex = PageIndex;
			}
			if (ViewState["PageSize"] != null)
			{
				query.PageSize = PageSize;
			}
			if (ViewState["SortOrder"] != null)
			{
				query.SortOrder = SortOrder;
			}
			if (ViewState["SortBy"] != null)
			{
				query.SortBy = SortBy;
			}
			if (ViewState["ApplyUserGroupFilter"] != null)
			{
				query.ApplyUserGroupFilter = ApplyUserGroupFilter;
			}
		}

	}

}
