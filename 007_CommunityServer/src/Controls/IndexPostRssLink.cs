/*
 * Control that renders an RSS link for the current search. DataSource is the SearchQuery the page
 * set, or one built lazily from the request's query string. DataBind hides the control when the
 * query has no text or site settings disable RSS search; otherwise the base class binds content
 * inside the hyperlink from GetContentTemplateWrapper. That method also registers the feed URL for
 * RSS auto-discovery in the page head. The default content is the localized "Rss" text.
 */
using System;
using CommunityServer.Components;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	public class IndexPostRssLink : PreTemplatedWrappedContentBase
	{
		#region Private Properties

		private SearchQuery _searchQuery;

		#endregion

		#region Overrides Public

		public override object DataSource
		{
			get
			{
				if (_searchQuery == null)
				{
					// Built once per control instance and cached. The setter replaces it, but any
					// value that isn't a SearchQuery, null included, throws.
					_searchQuery = SearchProvider.Instance().GetSearchQueryFromQueryString(Page.Request.QueryString);
				}
				return _searchQuery;
			}
			set
			{
				if (value is SearchQuery)
				{
					_searchQuery = value as SearchQuery;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid SearchQuery");
				}
			}
		}

		public override void DataBind()
		{
			SearchQuery query = DataSource as SearchQuery;

			//make sure the search query has text, i.e. an actual search is being performed
			if (query == null || string.IsNullOrEmpty(query.QueryText))
			{
				AutomatedVisible = false;
				return;
			}

			if (!CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.EnableRssSearch)
			{
				AutomatedVisible = false;
				return;
			}

			base.DataBind();
		}

		#endregion

		#region Overrides Protected

		protected override Control GetContentTemplateWrapper()
		{
			HyperLink link = null;

			SearchQuery query = DataSource as SearchQuery;
			if (query == null)
			{
				return link;
			}

			string url = Globals.GetSiteUrls().SearchRss(SearchProvider.Instance().SearchQueryString(query));
			if (!string.IsNullOrEmpty(url))
			{
				link = new HyperLink();
				link.NavigateUrl = url;
				Head.AddRssAutoDiscovery(ResourceManager.GetString("Search"), url, Context);
			}

			return link;
		}

		protected override void BindDefaultContent(Control control, System.Web.UI.IDataItemContainer dataItemContainer)
		{
			//only has one default option, use the Rss text
			control.Controls.Add(new LiteralControl(ResourceManager.GetString("Rss")));
		}

		#endregion
	}
}
