/*
 * Lists the items of a temporary RSS feed, either from a list assigned by the caller or from an
 * implicit query built lazily on the first read of DataSource. The implicit path applies the
 * nested QueryOverrides to a new query. It then either runs a custom query implementation or takes
 * the current feed's items and cuts out one page. After that it fills the overrides' pager with
 * the paging values and total, and subscribes to its page changes. A page change on an implicit
 * source clears the cached items so that the next bind queries again. By default each item renders
 * as a TemporaryRssFeedItemData showing the item title and linking to the item.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Displays the items of the current temporary RSS feed in a templated list, with optional paging.
	/// </summary>
	public class TemporaryRssFeedItemList : PreTemplatedListBase
	{
		/// <summary>
		/// True while the items come from the query rather than from a list set by the caller; page
		/// changes trigger a rebind only in that case.
		/// </summary>
		private bool _isImplicitDataSource = true;

		private TemporaryRssFeedItemQuery _queryOverrides;
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Browsable(false),
		Description("Overrides from the default implicit query")
		]
		public virtual TemporaryRssFeedItemQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				if (_queryOverrides != null)
				{
					Controls.Remove(_queryOverrides);
				}

				_queryOverrides = value;

				if (_queryOverrides != null)
				{
					Controls.Add(_queryOverrides);
				}
			}
		}


		#region Data retrieval

		private List<TemporaryRssFeedItem> _feedItems;

		/// <summary>
		/// Gets or sets the data source.
		/// </summary>
		/// <value>The data source.</value>
		public override object DataSource
		{
			get
			{
				// The result is cached in _feedItems until DataSource is set to null, as
				// FlagForDataBinding does.
				if (_feedItems == null)
				{
					CommunityServer.Components.TemporaryRssFeedItemQuery query = new CommunityServer.Components.TemporaryRssFeedItemQuery();

					if (QueryOverrides != null)
					{
						QueryOverrides.ApplyQueryOverrides(query);
					}

					int totalRecords = 0;

					if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
					{
						_feedItems =
							QueryOverrides.QueryImplementation.GetQueryResults<TemporaryRssFeedItem>(query,
																															 out totalRecords);
					}
						// Execute query from parameters
					else
					{
						TemporaryRssFeed currentRssFeed = CSControlUtility.Instance().GetCurrentTemporaryRssFeed(this);
						
						if (currentRssFeed != null)
						{
							_feedItems = currentRssFeed.RssFeedItems;

							#region select subset of items

							totalRecords = _feedItems.Count;

							// Pages only when a page size is set and the feed holds more than one
							// page. Example: 25 items, PageSize 10 and PageIndex 2 give start 20
							// and length 10, cut to 5, so items 20 to 24.
							if (query.PageSize > 0 && _feedItems.Count > query.PageSize)
							{
								// get the range from the total
								int startIndex = query.PageSize * query.PageIndex;

								if (startIndex > _feedItems.Count)
								{
									// Example: 25 items, PageSize 10 and PageIndex 3 give start
									// 30, which is reset to 0, so the first page is shown.
									startIndex = 0; // reset to first row. subsequent databind will fix
								}

								int length = query.PageSize;

								if (startIndex + length > _feedItems.Count)
								{
									length = _feedItems.Count - startIndex; // only return remaining rows.
								}

								// query
								_feedItems = _feedItems.GetRange(startIndex, length);
							}

							#endregion
						}
					}

					// Do info databinding on pager
					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						// The pager gets the override values, while the slice above used the query
						// after the overrides were applied to it.
						QueryOverrides.Pager.PageIndex = QueryOverrides.PageIndex;
						QueryOverrides.Pager.PageSize = QueryOverrides.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
						QueryOverrides.Pager.DataBind();
					}

					return _feedItems;
				}

				return _feedItems;
			}
			set
			{
				// Assigning a list marks the source as explicit, so pager changes no longer
				// rebind; assigning null returns to the implicit query.
				if (value is List<TemporaryRssFeedItem>)
				{
					_feedItems = value as List<TemporaryRssFeedItem>;
					_isImplicitDataSource = false;
					this.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_feedItems = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					this.RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<TemporaryRssFeedItem> object");
				}
			}
		}

		public override void FlagForDataBinding()
		{
			// Clearing the source drops the cached items, so the next read runs the query again.
			DataSource = null;
			base.FlagForDataBinding();
		}

		#endregion

		#region Child control content templating

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			// QueryOverrides is added back to the child controls before the base class adds its
			// own.
			if(QueryOverrides != null)
				Controls.Add(QueryOverrides);
			
			base.AddPropertyControls(dataBinding);
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			TemporaryRssFeedItem feedItem = dataItemContainer.DataItem as TemporaryRssFeedItem;
			if (feedItem != null)
			{
				TemporaryRssFeedItemData feedItemData = new TemporaryRssFeedItemData();

				//Set the DataSource property
				feedItemData.DataSource = feedItem;
				feedItemData.Text = feedItem.Title;
				feedItemData.LinkTo = TemporaryRssFeedItemLinkTo.FeedItem;
				listItem.Controls.Add(feedItemData);
			}
		}

		
		#endregion
	}
}
