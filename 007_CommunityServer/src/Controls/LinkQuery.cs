using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Summary description for LinkQuery.
	/// </summary>
	public class LinkQuery : Control
	{
		#region Properties
		/// <summary>
		/// Gets/Sets the page index of the query
		/// </summary>
		public int PageIndex
		{
			get
			{
				// -1 means unset; ApplyQueryOverrides checks ViewState directly, so -1 is never
				// copied onto a query.
				object pageIndex = ViewState["PageIndex"];
				if (pageIndex != null)
					return (int)pageIndex;
				else
					return -1;
			}
			set
			{
				ViewState["PageIndex"] = value;
				// Keeps an attached pager showing the same page index.
				if (Pager != null)
					Pager.PageIndex = value;
			}
		}

		/// <summary>
		/// Gets/Sets the page size of the query
		/// </summary>
		public int PageSize
		{
			get
			{
				object pageSize = ViewState["PageSize"];
				if (pageSize != null)
					return (int)pageSize;
				else
					return -1;
			}
			set { ViewState["PageSize"] = value; }
		}

		/// <summary>
		/// Gets/Sets the sort orrder
		/// </summary>
		public SortOrder SortOrder
		{
			get
			{
				object sortOrder = ViewState["SortOrder"];
				if (sortOrder != null)
					return (SortOrder)sortOrder;
				else
					return SortOrder.Ascending;
			}
			set { ViewState["SortOrder"] = value; }
		}

		/// <summary>
		/// Gets/Sets the sort by option
		/// </summary>
		public LinkSortBy SortBy
		{
			get
			{
				object sortBy = ViewState["SortBy"];
				if (sortBy != null)
					return (LinkSortBy)sortBy;
				else
					return LinkSortBy.Title;
			}
			set { ViewState["SortBy"] = value; }
		}

		private IPager _pager = null;
		/// <summary>
		/// Gets/Sets the control ID of the pager
		/// </summary>
		public string PagerID
		{
			get { return (string)ViewState["PagerID"] ?? string.Empty; }
			set { ViewState["PagerID"] = value; }
		}

		/// <summary>
		/// Gets/Set the actual pager entry
		/// </summary>
		public IPager Pager
		{
			get
			{
				// The pager is looked up by ID only once; a failed lookup is retried on the next
				// read because the field stays null.
				if (_pager == null && !string.IsNullOrEmpty(this.PagerID))
					_pager = CSControlUtility.Instance().FindControl(this, this.PagerID) as IPager;
				return _pager;
			}
			set
			{
				_pager = value;
				// Setting null throws, because the ID is read through the cast value.
				this.PagerID = ((Control)_pager).ID;
			}
		}
		#endregion


		#region Operations

		/// <summary>
		/// Applies local overrides to the query
		/// </summary>
		/// <param name="query"></param>
		public virtual void ApplyQueryOverrides(CommunityServer.Components.LinkQuery query)
		{
			// The pager's current index wins over any stored PageIndex, so a page change made in
			// the pager reaches the query.
			if (this.Pager != null)
				this.PageIndex = this.Pager.PageIndex;

			// Only values that were explicitly set override the query's own defaults.
			if (ViewState["PageIndex"] != null)
				query.PageIndex = this.PageIndex;
			if (ViewState["PageSize"] != null)
				query.PageSize = this.PageSize;
			if (ViewState["SortOrder"] != null)
				query.SortOrder = this.SortOrder;
			if (ViewState["SortBy"] != null)
				query.SortBy = this.SortBy;
		}
		#endregion
	}
}
