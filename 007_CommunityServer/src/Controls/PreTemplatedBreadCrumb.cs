using System.Collections.Generic;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A bread crumb trail: lists the CSLink crumbs of its DataSource (built by the inheriting
	/// control), each as a link, joined by Separator.
	/// </summary>
	public abstract class PreTemplatedBreadCrumb : PreTemplatedListBase
	{
		/// <summary>
		/// Text between two crumbs (default "&amp;raquo;").
		/// </summary>
		public virtual string Separator
		{
			get { return ViewState["Separator"] as string ?? " &raquo; "; }
			set { ViewState["Separator"] = value; }
		}

		/// <summary>
		/// Whether the last crumb (the current page) is a link too (default true).
		/// </summary>
		public virtual bool LinkLastCrumb
		{
			get { return (bool)(ViewState["LinkLastCrumb"] ?? true); }
			set { ViewState["LinkLastCrumb"] = value; }
		}

		protected override ITemplate DefaultSeparatorTemplate
		{
			get { return new SeparatorTextTemplate(this); }
		}

		public override void FlagForDataBinding()
		{
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			CSLink link = dataItemContainer.DataItem as CSLink;
			if (link == null)
				return;

			List<CSLink> crumbs = DataSource as List<CSLink>;
			bool isLast = crumbs != null && crumbs.Count > 0 && crumbs[crumbs.Count - 1] == link;

			CSLinkData linkData = new CSLinkData();
			linkData.DataSource = link;
			linkData.Property = "Text";
			linkData.LinkTo = (isLast && !LinkLastCrumb) ? CSLinkLinkTo.Nothing : CSLinkLinkTo.Link;
			listItem.Controls.Add(linkData);
		}

		private class SeparatorTextTemplate : ITemplate
		{
			private readonly PreTemplatedBreadCrumb _owner;

			public SeparatorTextTemplate(PreTemplatedBreadCrumb owner)
			{
				_owner = owner;
			}

			public void InstantiateIn(Control container)
			{
				container.Controls.Add(new LiteralControl(_owner.Separator));
			}
		}
	}
}
