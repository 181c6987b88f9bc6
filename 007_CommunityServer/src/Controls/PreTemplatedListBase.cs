using System;
using System.ComponentModel;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Base of the platform's lists (users, sections, links, tags ...): a wrapped repeater whose
	/// default item is built by the inheriting list in BindDefaultItemContent.
	/// </summary>
	public abstract class PreTemplatedListBase : PreTemplatedWrappedRepeaterBase
	{
		/// <summary>
		/// The control the default item template puts in each item; the list adds the item's
		/// default content to it.
		/// </summary>
		public class ListItemTemplateListItem : Control
		{
		}

		/// <summary>
		/// A plain naming container for content a list adds around its items.
		/// </summary>
		public class ControlContainer : Control, INamingContainer
		{
		}

		/// <summary>
		/// Number of items shown per row by lists that lay their items out in rows (0: not set).
		/// </summary>
		[DefaultValue(0)]
		public virtual int ItemsPerRow
		{
			get { return (int)(ViewState["ItemsPerRow"] ?? 0); }
			set { ViewState["ItemsPerRow"] = value; }
		}

		/// <summary>
		/// Adds the default content of one item (its data item is dataItemContainer.DataItem).
		/// </summary>
		protected abstract void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer);

		protected override ITemplate DefaultItemTemplate
		{
			get { return new DefaultListItemTemplate(this); }
		}

		/// <summary>
		/// Instantiates a ListItemTemplateListItem and fills it through BindDefaultItemContent when
		/// the repeater item binds.
		/// </summary>
		private class DefaultListItemTemplate : ITemplate
		{
			private readonly PreTemplatedListBase _list;

			public DefaultListItemTemplate(PreTemplatedListBase list)
			{
				_list = list;
			}

			public void InstantiateIn(Control container)
			{
				ListItemTemplateListItem listItem = new ListItemTemplateListItem();
				listItem.DataBinding += ListItem_DataBinding;
				container.Controls.Add(listItem);
			}

			private void ListItem_DataBinding(object sender, EventArgs e)
			{
				ListItemTemplateListItem listItem = (ListItemTemplateListItem)sender;
				IDataItemContainer dataItemContainer = listItem.NamingContainer as IDataItemContainer;
				if (dataItemContainer != null)
					_list.BindDefaultItemContent(listItem, dataItemContainer);
			}
		}
	}
}
