/*
 * Lists RSS feeds as a templated list, each item linking to its feed URL. DataSource builds the
 * list lazily, either through a custom query implementation or by choosing a URL source from
 * QueryOverrides.QueryType. The sources are the accessing user's feed URLs, a comma-separated
 * custom list, or by default the current user's URLs. Each URL is loaded through
 * TemporaryRssFeeds.GetRssFeed with FeedCacheSeconds, and the result is paged in memory. An
 * attached pager is synced and its page changes clear the cache for the next read.
 */
namespace CommunityServer.Controls
{
	using CommunityServer.Components;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Utility for rendering builtin and standard feed lists
	/// </summary>
	public class TemporaryRssFeedList : PreTemplatedListBase
	{
		private TemporaryRssFeedQuery _queryOverrides;
		private bool _isImplicitDataSource = true;
		private List<TemporaryRssFeed> _feeds;

		/// <summary>
		/// Overrides from the default implicit query
		/// </summary>
		[
		Browsable(false),
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Description("Overrides from the default implicit query")
		]
		public virtual TemporaryRssFeedQuery QueryOverrides
		{
			// Unlike the getter in TagList, this one may return null, so every use below checks
			// for null first.
			get { return _queryOverrides; }
			set
			{
				// Swaps the child control, so only the current override object stays in Controls.
				if (_queryOverrides != null)
					Controls.Remove(_queryOverrides);

				_queryOverrides = value;

				if (_queryOverrides != null)
					Controls.Add(_queryOverrides);
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
			{
				Controls.Add(QueryOverrides);
			}

			base.AddPropertyControls(dataBinding);
		}

		/// <summary>
		/// A list of feed
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_feeds == null)
				{
					CommunityServer.Components.TemporaryRssFeedQuery query = new CommunityServer.Components.TemporaryRssFeedQuery();
					if (QueryOverrides != null)
					{
						QueryOverrides.ApplyQueryOverrides(query);
					}

                    int totalRecords;

                    // A custom implementation returns a page and its total directly, so in-memory
                    // paging is skipped.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _feeds = QueryOverrides.QueryImplementation.GetQueryResults<TemporaryRssFeed>(query, out totalRecords);
                    }
                    else
                    {
                        // With no overrides the feeds come from the current user, which is why the
                        // custom-list case can use QueryOverrides without a check.
                        var queryType = TemporaryRssFeedQueryType.ForCurrentUser;
                        if (QueryOverrides != null)
                        {
                            queryType = QueryOverrides.QueryType;
                        }
                        switch (queryType)
                        {
                            case TemporaryRssFeedQueryType.ForAccessingUser:
                                _feeds = new List<TemporaryRssFeed>();
                                // Uses the user of the current request context, which can differ
                                // from the user found by GetCurrentUser in the default case.
                                var accessingUser = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
                                if (accessingUser != null)
                                {
                                    foreach (string url in accessingUser.GetRSSFeedUrls())
                                        _feeds.Add(TemporaryRssFeeds.GetRssFeed(url, FeedCacheSeconds));
                                }
                                break;
                            case TemporaryRssFeedQueryType.ForCustomFeedUrlList:
                                _feeds = new List<TemporaryRssFeed>();
                                // Splits on commas, trims and skips blanks, so "a, ,b" loads two
                                // feeds.
                                string[] urls = QueryOverrides.CustomFeedUrlList.Split(',');
                                foreach (string url in urls)
                                {
                                    if (!string.IsNullOrEmpty(url.Trim()))
                                        _feeds.Add(TemporaryRssFeeds.GetRssFeed(url.Trim(), FeedCacheSeconds));
                                }
                                break;
                            default:
                                _feeds = new List<TemporaryRssFeed>();
                                // Targets the user found for this control, not necessarily the one
                                // making the request.
                                User targetedUser = CSControlUtility.Instance().GetCurrentUser(this);
                                if (targetedUser != null)
                                {
                                    foreach (string url in targetedUser.GetRSSFeedUrls())
                                        _feeds.Add(TemporaryRssFeeds.GetRssFeed(url, FeedCacheSeconds));
                                }

                                break;
                        }

                        totalRecords = _feeds.Count;

                        // Pages in memory. With 25 feeds, PageSize 10 and PageIndex 2, the result
                        // is feeds 20 to 24; a start beyond the list falls back to the first page.
                        if (query.PageSize > 0 && _feeds.Count > query.PageSize)
                        {
                            int startIndex = query.PageSize * query.PageIndex;
                            if (startIndex > _feeds.Count)
                                startIndex = 0;
                            int length = query.PageSize;
                            if (startIndex + length > _feeds.Count)
                                length = _feeds.Count - startIndex;

                            _feeds = _feeds.GetRange(startIndex, length);
                        }
                    }

				    // Passes the page index, page size and total to the pager and subscribes so a
				    // page change clears this list.
				    if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = QueryOverrides.PageIndex;
						QueryOverrides.Pager.PageSize = QueryOverrides.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
					}
				}

				return _feeds;
			}
			set
			{
				if (value is List<TemporaryRssFeed>)
				{
					_feeds = value as List<TemporaryRssFeed>;

					// An explicit list turns off implicit reloading on pager page changes.
					_isImplicitDataSource = false;
					this.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_feeds = null;

					// Clearing the list returns to the implicit query, which the next DataSource
					// read rebuilds.
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<TemporaryRssFeed> object");
				}
			}
		}

		public override void FlagForDataBinding()
		{
			// Clearing the cached feeds here makes the next bind load them again.
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// Only an implicit list is rebuilt on a page change; an explicitly assigned list is
			// kept.
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		/// <summary>
		/// Binds a TemporaryRssFeed to a TemporaryRssFeedData
		/// </summary>
		/// <param name="listItem"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			TemporaryRssFeed feed = dataItemContainer.DataItem as TemporaryRssFeed;
			if (feed != null)
			{
				// Shows the feed URL as the text and links to the feed itself.
				TemporaryRssFeedData data = new TemporaryRssFeedData();
				data.DataSource = feed;
				data.Text = feed.Url;
				data.LinkTo = TemporaryRssFeedLinkTo.Feed;
				listItem.Controls.Add(data);
			}
		}

		/// <summary>
		/// Seconds to hold the cache before reloading the feeds
		/// </summary>
		public int FeedCacheSeconds
		{
			get 
            {
			    // Defaults to 30 seconds when unset; the value is passed to GetRssFeed for each
			    // URL.
			    return this.ViewState["FeedCacheSeconds"] == null ? 30 : (int)this.ViewState["FeedCacheSeconds"];
			}
			set
			{
			    // Negative values are ignored, and the previous setting stays in force.
			    if (value >= 0)
			         this.ViewState["FeedCacheSeconds"] = value;
			}
		}
    }
}
