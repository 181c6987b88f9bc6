/*
 * Declarative control that stores rating query settings in ViewState. ApplyQueryOverrides copies
 * only explicitly set values onto a components-layer RatingQuery, after taking the page index from
 * the pager found by PagerID. A separate QueryImplementation can be attached, and
 * HasQueryImplementation reports whether one is.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class RatingQuery : Control
	{
		/// <summary>
		/// An implementation that runs the query instead of the default one (009 RatingList).
		/// </summary>
		public virtual QueryImplementationBase QueryImplementation { get; set; }

		public bool HasQueryImplementation
		{
			get { return QueryImplementation != null; }
		}

		/// <summary>
		/// Unset reads as Thread, but an unset value is not copied, so the query keeps its own
		/// default.
		/// </summary>
		public RatingType RatingType
		{
			get
			{
				object o = ViewState["RatingType"];
				if (o != null)
					return (RatingType)o;
				else
					return RatingType.Thread;
			}
			set
			{
				ViewState["RatingType"] = value;
			}
		}

		public int ItemID
		{
			get
			{
				object o = ViewState["ItemID"];
				if (o != null)
					return (int)o;
				else
					return -1;
			}
			set
			{
				ViewState["ItemID"] = value;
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

		public string PagerID
		{
			get { return (string)(ViewState["PagerID"] ?? string.Empty); }
			set { ViewState["PagerID"] = value; }
		}

		private IPager _pager = null;
		/// <summary>
		/// Looked up once by PagerID and cached; setting a pager records its ID for later lookup.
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

		public virtual void ApplyQueryOverrides(CommunityServer.Components.RatingQuery query)
		{
			// The setter stores the pager's index in ViewState, so the check below copies it; a
			// pager at index 2 gives query.PageIndex 2.
			if (Pager != null)
				PageIndex = Pager.PageIndex;

			if (ViewState["ItemID"] != null)
				query.ItemID = ItemID;
			if (ViewState["RatingType"] != null)
				query.RatingType = RatingType;
			if (ViewState["PageIndex"] != null)
				query.PageIndex = PageIndex;
			if (ViewState["PageSize"] != null)
				query.PageSize = PageSize;
		}
	}
}
