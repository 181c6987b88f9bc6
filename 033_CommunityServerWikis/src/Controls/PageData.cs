using System;
using CommunityServer.Controls;
using System.Web.UI.WebControls;
using CommunityServer.Wikis.Components;
using CommunityServer.Components;
using System.ComponentModel;
using System.Web.UI;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
	public enum PageLinkTo { Nothing, Page, EditPage, AddChildPage, History, Comments, RSS, CommentsRSS }

	public class PageData : ObjectDataBase
	{
		Page _page = null;

		/// <summary>
		/// Exposes a wiki page's properties to templates. Tags and body are computed here and every
		/// other property falls through to the base class. GetHyperLink turns LinkTo into a URL,
		/// choosing hub or non-hub routes by whether the page's wiki has a Hub and, for add-child
		/// and edit links, checking the current user's permissions. DataSource falls back to the
		/// page found in the current request.
		/// </summary>
		protected override object GetPropertyValue(string property)
		{
			if (!String.IsNullOrEmpty(property) && this.DataSource != null)
			{
				Page page = this.DataSource as Page;

				// Property names are matched case-insensitively by lowercasing.
				switch(property.ToLower())
				{
					case "tags":
						// Tags are joined with ", ", so tags {"a","b"} give "a, b".
						return string.Join(", ", page.Tags);
					case "formattedbody":
					case "body":
						// A view is counted only when IncrementViewCount is true and TruncateAt is
						// negative. Both "formattedbody" and "body" return the body rendered for
						// PostTarget.Site.
						if (IncrementViewCount && TruncateAt < 0)
							WikiControlUtility.Instance().IncrementViewsCount(this.Page, page);
						return page.RenderedBody(PostTarget.Site);
				}
			}

			return base.GetPropertyValue(property);
		}

		protected override HyperLink GetHyperLink()
		{
			HyperLink h = null;

			if (LinkTo != PageLinkTo.Nothing)
			{
				Page page = this.DataSource as Page;
				if (page != null)
				{
					// The wiki is fetched by WikiID only to pick hub versus non-hub URLs. The
					// permission checks use page.Wiki.
					Wiki wiki = CommunityServer.Wikis.Components.Wikis.GetWiki(page.WikiID);
					CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(this.Page);

					switch (LinkTo)
					{
						case PageLinkTo.AddChildPage:
							// Without permission no link is built and AutomatedVisible is set to
							// false, which hides the control. IgnoreLinkPermissions skips the
							// check.
							if (IgnoreLinkPermissions || WikiPermissions.Validate(page.Wiki, Permission.Pages_AddPage, context.User))
							{
								h = new HyperLink();
								if (wiki.Hub == null)
									h.NavigateUrl = WikiUrls.Instance().AddChildPage(page);
								else
									h.NavigateUrl = WikiUrls.Instance().HubAddChildPage(page);
							}
							else
								AutomatedVisible = false;
							break;

						case PageLinkTo.Comments:
							h = new HyperLink();
							if (wiki.Hub == null)
								h.NavigateUrl = WikiUrls.Instance().Comments(page);
							else
								h.NavigateUrl = WikiUrls.Instance().HubComments(page);
							break;

						case PageLinkTo.CommentsRSS:
							h = new HyperLink();
							if (wiki.Hub == null)
								h.NavigateUrl = WikiUrls.Instance().CommentsRSS(page);
							else
								h.NavigateUrl = WikiUrls.Instance().HubCommentsRSS(page);
							break;

						case PageLinkTo.EditPage:
							// Editing needs the edit permission and, in addition, either an
							// unlocked page or a wiki administrator.
							if (IgnoreLinkPermissions || (WikiPermissions.Validate(page.Wiki, Permission.Page_EditPage, context.User) && (!page.IsLocked || context.User.IsWikiAdministrator)))
							{
								h = new HyperLink();
								if (wiki.Hub == null)
									h.NavigateUrl = WikiUrls.Instance().Edit(page);
								else
									h.NavigateUrl = WikiUrls.Instance().HubEdit(page);
							}
							else
								AutomatedVisible = false;
							break;

						case PageLinkTo.History:
							h = new HyperLink();
							if (wiki.Hub == null)
								h.NavigateUrl = WikiUrls.Instance().History(page);
							else
								h.NavigateUrl = WikiUrls.Instance().HubHistory(page);
							break;

						case PageLinkTo.Page:
							h = new HyperLink();
							if (wiki.Hub == null)
								h.NavigateUrl = WikiUrls.Instance().View(page);
							else
								h.NavigateUrl = WikiUrls.Instance().HubView(page);
							break;

						case PageLinkTo.RSS:
							h = new HyperLink();
							if (wiki.Hub == null)
								h.NavigateUrl = WikiUrls.Instance().RSS(page);
							else
								h.NavigateUrl = WikiUrls.Instance().HubRSS(page);
							// The RSS link also registers RSS auto-discovery in the page head,
							// using the absolute form of the feed URL.
							Head.AddRssAutoDiscovery(page.Title, Globals.FullPath(h.NavigateUrl), this.Context);
							break;
					}
				}
			}

			return h;
		}

		[
		DefaultValue(PageLinkTo.Nothing)
		]
		public PageLinkTo LinkTo
		{
			get
			{
				object linkTo = ViewState["LinkTo"];
				// ViewState-backed with a fallback, so an unset LinkTo behaves as Nothing and
				// GetHyperLink returns null.
				return linkTo != null ? (PageLinkTo)linkTo : PageLinkTo.Nothing;
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}

		[
		DefaultValue(false)
		]
		public bool IncrementViewCount
		{
			get
			{
				object incrementViewCount = ViewState["IncrementViewCount"];
				return incrementViewCount != null ? (bool)incrementViewCount : false;
			}
			set
			{
				ViewState["IncrementViewCount"] = value;
			}
		}

		[
		Browsable(false)
		]
		public override object DataSource
		{
			get
			{
				if (_page == null)
					_page = WikiControlUtility.Instance().GetCurrentPage(this);
				return _page;
			}
			set
			{
				if (value is Page)
				_page = value as Page;
				else
				throw new InvalidCastException("DataSource must be a valid Page object");
			}
		}
	}
}
