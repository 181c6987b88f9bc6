/*
 * Keeps the paging state of a list in ViewState, with a 0-based PageIndex and a 1-based
 * CurrentPage. When no index is stored, PageIndex falls back to GetInitialPageIndex. During a
 * bind, BindDefaultContent resets the separator flag, adds the total summary, and then adds the
 * links in a fixed order: first, previous, page window, next, last. Each link goes through
 * AddLink, which builds its url from the inheriting pager and puts a separator before every link
 * except the first. Links appear only when there are at least two pages.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Base of the pagers: keeps the paging state (IPager) and renders a total summary and the
	/// first / previous / individual page / next / last links. Each link is a CSLink data item
	/// (text, url) given to the matching template, or a plain link when no template is set.
	/// The url of a page comes from the inheriting pager (GetPageNavigateUrl, 1-based page number).
	/// </summary>
	public abstract class PreTemplatedPagerBase : PreTemplatedWrappedContentBase, IPager
	{
		private ITemplate _firstLinkTemplate;
		private ITemplate _previousLinkTemplate;
		private ITemplate _pageLinkTemplate;
		private ITemplate _currentPageLinkTemplate;
		private ITemplate _nextLinkTemplate;
		private ITemplate _lastLinkTemplate;
		private ITemplate _separatorTemplate;
		private ITemplate _totalSummaryTemplate;
		/// <summary>
		/// Set by AddLink once a link has been added in the current bind, so separators only go
		/// between links; BindDefaultContent clears it at the start of each bind.
		/// </summary>
		private bool _linkAdded;

		#region IPager

		public virtual int PageIndex
		{
			get
			{
				// A stored index is returned as stored; only the fallback from GetInitialPageIndex
				// is clamped to 0.
				object o = ViewState["PageIndex"];
				if (o != null)
					return (int)o;
				int initial = GetInitialPageIndex();
				return initial < 0 ? 0 : initial;
			}
			set { ViewState["PageIndex"] = value; }
		}

		public virtual int PageSize
		{
			get { return (int)(ViewState["PageSize"] ?? 0); }
			set { ViewState["PageSize"] = value; }
		}

		public virtual int TotalRecords
		{
			get { return (int)(ViewState["TotalRecords"] ?? 0); }
			set { ViewState["TotalRecords"] = value; }
		}

		public virtual double Duration
		{
			get { return (double)(ViewState["Duration"] ?? 0d); }
			set { ViewState["Duration"] = value; }
		}

		public virtual int TotalPages
		{
			get
			{
				if (TotalRecords <= 0 || PageSize <= 0)
					return 0;
				// This is ceiling division: 45 records at 20 per page gives (45 + 19) / 20 = 3
				// pages. A zero or negative count or size gives 0 pages.
				return (TotalRecords + PageSize - 1) / PageSize;
			}
		}

		public virtual int CurrentPage
		{
			// CurrentPage is the 1-based number used for display, for the window arithmetic and
			// for urls.
			get { return PageIndex + 1; }
		}

		public event PagerEventHandler OnPageIndexChanged;

		/// <summary>
		/// Raises OnPageIndexChanged.
		/// </summary>
		protected virtual void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (OnPageIndexChanged != null)
				OnPageIndexChanged(sender, e);
		}

		#endregion

		#region Options

		public virtual bool ShowTotalSummary
		{
			get { return (bool)(ViewState["ShowTotalSummary"] ?? false); }
			set { ViewState["ShowTotalSummary"] = value; }
		}

		public virtual bool ShowPagerItems
		{
			get { return (bool)(ViewState["ShowPagerItems"] ?? true); }
			set { ViewState["ShowPagerItems"] = value; }
		}

		public virtual bool ShowFirst
		{
			get { return (bool)(ViewState["ShowFirst"] ?? true); }
			set { ViewState["ShowFirst"] = value; }
		}

		public virtual bool ShowPrevious
		{
			get { return (bool)(ViewState["ShowPrevious"] ?? true); }
			set { ViewState["ShowPrevious"] = value; }
		}

		public virtual bool ShowIndividualPages
		{
			get { return (bool)(ViewState["ShowIndividualPages"] ?? true); }
			set { ViewState["ShowIndividualPages"] = value; }
		}

		public virtual bool ShowNext
		{
			get { return (bool)(ViewState["ShowNext"] ?? true); }
			set { ViewState["ShowNext"] = value; }
		}

		public virtual bool ShowLast
		{
			get { return (bool)(ViewState["ShowLast"] ?? true); }
			set { ViewState["ShowLast"] = value; }
		}

		/// <summary>
		/// How many individual page links are shown around the current page.
		/// </summary>
		public virtual int IndividualPagesDisplayedCount
		{
			get { return (int)(ViewState["IndividualPagesDisplayedCount"] ?? 5); }
			set { ViewState["IndividualPagesDisplayedCount"] = value; }
		}

		public virtual string FirstText
		{
			get { return ViewState["FirstText"] as string ?? "&laquo;"; }
			set { ViewState["FirstText"] = value; }
		}

		public virtual string PreviousText
		{
			get { return ViewState["PreviousText"] as string ?? "&lsaquo;"; }
			set { ViewState["PreviousText"] = value; }
		}

		public virtual string NextText
		{
			get { return ViewState["NextText"] as string ?? "&rsaquo;"; }
			set { ViewState["NextText"] = value; }
		}

		public virtual string LastText
		{
			get { return ViewState["LastText"] as string ?? "&raquo;"; }
			set { ViewState["LastText"] = value; }
		}

		/// <summary>
		/// Format of the total summary: {0} current page, {1} total pages, {2} total records.
		/// </summary>
		public virtual string TotalSummaryText
		{
			get { return ViewState["TotalSummaryText"] as string ?? "Page {0} of {1} ({2} items)"; }
			set { ViewState["TotalSummaryText"] = value; }
		}

		#endregion

		#region Templates

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual ITemplate FirstLinkTemplate { get { return _firstLinkTemplate; } set { _firstLinkTemplate = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual ITemplate PreviousLinkTemplate { get { return _previousLinkTemplate; } set { _previousLinkTemplate = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual ITemplate PageLinkTemplate { get { return _pageLinkTemplate; } set { _pageLinkTemplate = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual ITemplate CurrentPageLinkTemplate { get { return _currentPageLinkTemplate; } set { _currentPageLinkTemplate = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual ITemplate NextLinkTemplate { get { return _nextLinkTemplate; } set { _nextLinkTemplate = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual ITemplate LastLinkTemplate { get { return _lastLinkTemplate; } set { _lastLinkTemplate = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual ITemplate SeparatorTemplate { get { return _separatorTemplate; } set { _separatorTemplate = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual ITemplate TotalSummaryTemplate { get { return _totalSummaryTemplate; } set { _totalSummaryTemplate = value; } }

		#endregion

		/// <summary>
		/// The url (or script link) that shows the page with the given 1-based number.
		/// </summary>
		protected abstract string GetPageNavigateUrl(int pageIndex);

		/// <summary>
		/// The page index used while none is set; a negative value means page 0.
		/// </summary>
		protected virtual int GetInitialPageIndex()
		{
			return 0;
		}

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			_linkAdded = false;

			// The summary needs only one page, while the links need at least two.
			if (ShowTotalSummary && TotalPages > 0)
				BindTotalSummary(control);

			if (ShowPagerItems && TotalPages > 1)
			{
				if (ShowFirst)
					BindFirst(control);

				if (ShowPrevious)
					BindPrevious(control);

				if (ShowIndividualPages)
					BindPages(control);

				if (ShowNext)
					BindNext(control);

				if (ShowLast)
					BindLast(control);
			}
		}

		protected virtual void BindTotalSummary(Control control)
		{
			// The template item gets the pager itself as its data item, so it can bind to
			// CurrentPage, TotalPages and TotalRecords.
			string text = string.Format(TotalSummaryText, CurrentPage, TotalPages, TotalRecords);
			if (TotalSummaryTemplate != null)
			{
				WrappedControlDataItem item = new WrappedControlDataItem(this, 0, 0);
				TotalSummaryTemplate.InstantiateIn(item);
				control.Controls.Add(item);
			}
			else
				control.Controls.Add(new LiteralControl("<span class=\"PagerTotalSummary\">" + text + "</span>"));
		}

		protected virtual void BindFirst(Control control)
		{
			// The first link is hidden on page 1 and always targets page 1.
			if (PageIndex > 0)
				AddLink(control, FirstLinkTemplate, FirstText, 1, false);
		}

		protected virtual void BindPrevious(Control control)
		{
			// The 0-based PageIndex equals the 1-based number of the previous page: PageIndex 3
			// (page 4) links to page 3.
			if (PageIndex > 0)
				AddLink(control, PreviousLinkTemplate, PreviousText, PageIndex, false);
		}

		protected virtual void BindPages(Control control)
		{
			// A window of `shown` pages is roughly centred on the current page. With 5 shown and
			// 10 pages, current page 2 gives 1..5. Current page 9 gives first 7 and last min(10,
			// 11) = 10; first is then pulled back to 6, giving 6..10.
			int shown = Math.Max(1, IndividualPagesDisplayedCount);
			int first = Math.Max(1, CurrentPage - shown / 2);
			int last = Math.Min(TotalPages, first + shown - 1);
			// This keeps a full window when it hits the last page. With fewer pages than `shown`,
			// for example 2 pages, it clamps to 1..2.
			first = Math.Max(1, last - shown + 1);

			for (int page = first; page <= last; page++)
			{
				bool current = page == CurrentPage;
				// The current page uses CurrentPageLinkTemplate when one is set, else
				// PageLinkTemplate; with neither, AddLink renders it as a span, not a link.
				AddLink(control, current && CurrentPageLinkTemplate != null ? CurrentPageLinkTemplate : PageLinkTemplate, page.ToString(), page, current);
			}
		}

		protected virtual void BindNext(Control control)
		{
			// Next and last are hidden on the last page; last targets TotalPages.
			if (CurrentPage < TotalPages)
				AddLink(control, NextLinkTemplate, NextText, CurrentPage + 1, false);
		}

		protected virtual void BindLast(Control control)
		{
			if (CurrentPage < TotalPages)
				AddLink(control, LastLinkTemplate, LastText, TotalPages, false);
		}

		/// <summary>
		/// Adds a separator (after the first link) and the link to the page pageNumber: through
		/// the template with a CSLink data item, or as a plain link (the current page as text).
		/// </summary>
		protected virtual void AddLink(Control control, ITemplate template, string text, int pageNumber, bool isCurrent)
		{
			// A separator goes before every link except the first of this bind; without a
			// template, a single space is used.
			if (_linkAdded)
			{
				if (SeparatorTemplate != null)
				{
					WrappedControlDataItem separator = new WrappedControlDataItem(this, 0, 0);
					SeparatorTemplate.InstantiateIn(separator);
					control.Controls.Add(separator);
				}
				else
					control.Controls.Add(new LiteralControl(" "));
			}
			_linkAdded = true;

			// The url is built even when the current page is rendered as plain text.
			CSLink link = new CSLink(text, GetPageNavigateUrl(pageNumber));
			if (template != null)
			{
				// The item index is the 0-based page index, matching PageIndex.
				WrappedControlDataItem item = new WrappedControlDataItem(link, pageNumber - 1, pageNumber - 1);
				template.InstantiateIn(item);
				control.Controls.Add(item);
			}
			else if (isCurrent)
			{
				// The text goes into the markup as is, so entity texts such as the default
				// "&laquo;" render as characters.
				control.Controls.Add(new LiteralControl("<span class=\"CurrentPage\">" + text + "</span>"));
			}
			else
			{
				HyperLink hyperLink = new HyperLink();
				hyperLink.NavigateUrl = link.NavigateUrl;
				// HyperLink.Text is written without encoding, so entity texts render here too.
				hyperLink.Text = text;
				control.Controls.Add(hyperLink);
			}
		}
	}
}
