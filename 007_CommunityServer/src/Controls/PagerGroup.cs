/*
 * Keeps several pager controls, named in a comma-separated ID list, in step with one shared paging
 * state held in view state. During init the group subscribes to each pager it finds. When one
 * pager changes page, the group takes that pager's index and, if it is already bound, rebinds
 * every pager and re-raises the event to its own listeners. DataBind pushes index, size, totals,
 * duration and visibility into each pager and binds it. OnPreRender binds once if nothing else
 * has.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class PagerGroup : Control, IPager
	{
		public string PagerIds
		{
			get { return (ViewState["PagerIds"] as string) ?? string.Empty; }
			set { ViewState["PagerIds"] = value; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// IDs are used exactly as split, with no trimming, and any ID that does not resolve to
			// an IPager is ignored.
			string[] pagerIds = PagerIds.Split(',');
			foreach (string pagerId in pagerIds)
			{
				IPager p = CSControlUtility.Instance().FindControl(this, pagerId) as IPager;

				if (p != null)
				{
					p.OnPageIndexChanged += PagerGroup_OnPageIndexChanged;
				}
			}
		}
		protected override void OnPreRender(EventArgs e)
		{
			// Binding here covers pages that never call DataBind themselves; the flag prevents a
			// second bind in the same request.
			if (!_isDataBound)
				DataBind();

			base.OnPreRender(e);
		}

		public override void DataBind()
		{
			_isDataBound = true;

			if (!string.IsNullOrEmpty(PagerIds))
			{
				string[] pagerIds = PagerIds.Split(',');
				foreach (string pagerId in pagerIds)
				{
					IPager p = CSControlUtility.Instance().FindControl(this, pagerId) as IPager;

					if (p != null)
					{
						// Every member pager gets the group's values, so they all show the same
						// page and the same visibility.
						p.PageIndex = PageIndex;
						p.PageSize = PageSize;
						p.TotalRecords = TotalRecords;
						p.Duration = Duration;
						p.Visible = Visible;

						p.DataBind();
					}
				}
			}

			base.DataBind();
		}

		private void PagerGroup_OnPageIndexChanged(IPager pager, PagerEventArgs e)
		{
			// The index of the pager that changed becomes the group's index before the rebind
			// pushes it out to the others.
			PageIndex = pager.PageIndex;

			// pager already in memory has done a databind
			// need to get this control to perform databind
			//!setting RequiresDataBinding=true is not enough
			if (_isDataBound)
			{
				DataBind();

				// trigger this event for the listeners of this pager control
				if (OnPageIndexChanged != null)
				{
					OnPageIndexChanged(this, e);
				}
			}
			else
			{
				_isDataBound = false; // set it true during databind
			}
		}

		private bool _isDataBound;

		public int PageIndex
		{
			get { return (int) (ViewState["PageIndex"] ?? 0); }
			set { ViewState["PageIndex"] = value; }
		}

		public int TotalRecords
		{
			get { return (int) (ViewState["TotalRecords"] ?? 0); }
			set { ViewState["TotalRecords"] = value; }
		}

		public int PageSize
		{
			get { return (int) (ViewState["PageSize"] ?? 0); }
			set { ViewState["PageSize"] = value; }
		}

		public virtual int TotalPages
		{
			get
			{
				// Zero records or a zero page size gives zero pages and avoids a division by zero.
				// Example: 25 records at 10 per page is 2 full pages plus a remainder of 5, so 3
				// pages.
				if (TotalRecords == 0 || PageSize == 0)
				{
					return 0;
				}

				int pages = TotalRecords / PageSize;
				if ((TotalRecords % PageSize) > 0)
				{
					pages++;
				}

				return pages;
			}
		}

		public virtual double Duration
		{
			get { return (double) (ViewState["Duration"] ?? 0D); }
			set { ViewState["Duration"] = value; }
		}

		public virtual int CurrentPage
		{
			// PageIndex counts from zero, so this gives the one-based page number.
			get { return PageIndex + 1; }
		}

		public event PagerEventHandler OnPageIndexChanged;
	}
}
