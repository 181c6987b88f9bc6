/*
 * Supplies a feed item to the data display base class and, when LinkTo asks for it, a link to the
 * item's own page.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Shows an item of an RSS feed from the current data item, linked to the item's page when
	/// LinkTo is FeedItem.
	/// </summary>
	public class TemporaryRssFeedItemData : ObjectDataBase
	{
		private TemporaryRssFeedItem _item;

		protected override HyperLink GetHyperLink()
		{
			TemporaryRssFeedItem item = DataSource as TemporaryRssFeedItem;
			// No link is built unless there is an item, LinkTo is FeedItem (it defaults to
			// Nothing) and the item has a non-empty Link.
			if (item == null || LinkTo != TemporaryRssFeedItemLinkTo.FeedItem || string.IsNullOrEmpty(item.Link))
				return null;

			HyperLink hyperLink = new HyperLink();
			hyperLink.NavigateUrl = item.Link;
			return hyperLink;
		}

		public override object DataSource
		{
			get
			{
				if (_item == null)
					_item = CSControlUtility.Instance().GetCurrentTemporaryRssFeedItem(this);
				return _item;
			}
			set
			{
				// Only a TemporaryRssFeedItem is accepted; null and any other type throw, so the
				// cached item cannot be cleared through this setter.
				if (value is TemporaryRssFeedItem)
					_item = (TemporaryRssFeedItem)value;
				else
					throw new InvalidCastException("DataSource must be a valid TemporaryRssFeedItem object");
			}
		}

		public TemporaryRssFeedItemLinkTo LinkTo
		{
			get { return (TemporaryRssFeedItemLinkTo)(ViewState["LinkTo"] ?? TemporaryRssFeedItemLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
