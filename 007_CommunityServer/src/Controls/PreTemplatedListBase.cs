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
		/// When set (even to ""), the default templates render the items as a ul list with this class.
		/// </summary>
		public virtual string ListCssClass
		{
			get { return ViewState["ListCssClass"] as string; }
			set { ViewState["ListCssClass"] = value; }
		}

		protected override ITemplate DefaultHeaderTemplate
		{
			get
			{
				if (ListCssClass == null) return null;
				string tag = ListCssClass.Length == 0 ? "<ul>" : "<ul class=\"" + ListCssClass + "\">";
				return new CompiledTemplateBuilder(delegate(Control c) { c.Controls.Add(new LiteralControl(tag)); });
			}
		}

		protected override ITemplate DefaultFooterTemplate
		{
			get { return ListCssClass == null ? null : new CompiledTemplateBuilder(delegate(Control c) { c.Controls.Add(new LiteralControl("</ul>")); }); }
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
				if (_list.ListCssClass != null) container.Controls.Add(new LiteralControl("<li>"));
				container.Controls.Add(listItem);
				if (_list.ListCssClass != null) container.Controls.Add(new LiteralControl("</li>"));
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
