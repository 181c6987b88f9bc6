/*
 * A templated list control that shows a blog's archive months, one item per ArchiveDataItem, with
 * each item linking to that month's page.
 */
using System.Web.UI;
using System.Collections.Generic;

using CommunityServer.Controls;
using CommunityServer.Blogs.Components;
using System;
using System.Web.UI.WebControls;

namespace CommunityServer.Blogs.Controls
{
	public class ArchiveDataItemList : PreTemplatedListBase
	{
		private List<ArchiveDataItem> _archiveDataItems;

		public override object DataSource
		{
			get
			{
				// Loaded lazily from the current weblog on the first read. When no weblog is
				// found, the field stays null and the lookup runs again on the next read.
				if (_archiveDataItems == null)
				{
					Weblog blog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
					if (blog != null)
						_archiveDataItems = WeblogPosts.GetPostsByMonths(blog);
				}

				return _archiveDataItems;
			}
			set
			{
				if (value is List<ArchiveDataItem>)
				{
					_archiveDataItems = value as List<ArchiveDataItem>;
					return;
				}

				// Any other value, including null, is rejected.
				throw new InvalidCastException("DataSource must be a valid List<ArchiveDataItem> object");
			}
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			ArchiveDataItem dataItem = dataItemContainer.DataItem as ArchiveDataItem;
			if (dataItem != null)
			{
				var dataContainer = new ArchiveDataItemData();
				// Renders the full month name and four-digit year followed by the item's Count in
				// parentheses.
				dataContainer.Text = string.Format("{0} ({1})",dataItem.Date.ToString("MMMM yyyy"),dataItem.Count);
				dataContainer.DataSource = dataItem;
				dataContainer.LinkTo = ArchiveDataItemLinkTo.MonthPage;
				listItem.Controls.Add(dataContainer);
			}
		}
	}
}
