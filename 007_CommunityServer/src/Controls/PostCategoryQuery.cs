/*
 * Declarative control that stores post-category query settings in ViewState and copies them onto a
 * components-layer PostCategoryQuery. Only settings that were set explicitly are copied, so the
 * query keeps its own defaults for the rest. The getters' fallbacks (-1, Ascending, SortOrder) are
 * only what unset properties report. The pager found by PagerID supplies the current page index
 * before copying.
 */
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class PostCategoryQuery : Control
	{
		public int ParentCategoryID
		{
			get
			{
				object o = ViewState["ParentCategoryID"];
				if (o != null)
					return (int)o;
				else
					return -1;
			}
			set
			{
				ViewState["ParentCategoryID"] = value;
			}
		}

		public int PageIndex
		{
			get
			{
				object o = ViewState["PageIndex"];
				if (o != null)
					return (int)o;
				else
					return -1;
			}
			set
			{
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
					return (int)o;
				else
					return -1;
			}
			set { ViewState["PageSize"] = value; }
		}

		public PostCategoryQueryType QueryType
		{
			// Unset reads as ForSection; IsQueryTypeSet tells that default apart from an explicit
			// ForSection. ApplyQueryOverrides does not copy QueryType.
			get { return (PostCategoryQueryType)(ViewState["QueryType"] ?? PostCategoryQueryType.ForSection); }
			set { ViewState["QueryType"] = value; }
		}

		public bool IsQueryTypeSet
		{
			get { return ViewState["QueryType"] != null; }
		}

		public SortOrder SortOrder
		{
			get
			{
				object o = ViewState["SortOrder"];
				if (o != null)
					return (SortOrder)o;
				else
					return SortOrder.Ascending;
			}
			set { ViewState["SortOrder"] = value; }
		}

		public PostCategorySortBy SortBy
		{
			get
			{
				object o = ViewState["SortBy"];
				if (o != null)
					return (PostCategorySortBy)o;
				else
					return PostCategorySortBy.SortOrder;
			}
			set { ViewState["SortBy"] = value; }
		}


		public string PagerID
		{
			get { return (string)(ViewState["PagerID"] ?? string.Empty); }
			set { ViewState["PagerID"] = value; }
		}

		private IPager _pager = null;
		/// <summary>
		/// Looked up once by PagerID and cached; setting a pager records its ID so it can be found
		/// again on a later request.
		/// </summary>
		public IPager Pager
		{
			get
			{
				if (_pager == null && !string.IsNullOrEmpty(PagerID))
					_pager = CSControlUtility.Instance().FindControl(this, PagerID) as IPager;
				return _pager;
			}
			set
			{
				_pager = value;
				PagerID = ((Control)_pager).ID;
			}
		}

		public virtual void ApplyQueryOverrides(CommunityServer.Components.PostCategoryQuery query)
		{
			// Going through the PageIndex setter stores the pager's index in ViewState, so the
			// check below copies it. For example, a pager on page 3 yields query.PageIndex 3 even
			// when PageIndex was never set.
			if (Pager != null)
				PageIndex = Pager.PageIndex;

			if (ViewState["ParentCategoryID"] != null)
				query.ParentCategoryID = ParentCategoryID;

			if (ViewState["PageIndex"] != null)
				query.PageIndex = PageIndex;
			if (ViewState["PageSize"] != null)
				query.PageSize = PageSize;

			if (ViewState["SortOrder"] != null)
				query.SortOrder = SortOrder;
			if (ViewState["SortBy"] != null)
				query.SortBy = SortBy;
		}
	}
}
