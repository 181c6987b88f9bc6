/*
 * Renders a weblog's category tags as a repeater of links, each pointing either to the tag browser
 * or to the category's own page. DataBind binds DataSource only when it holds items, and
 * OnPreRender hides the control when the repeater or the data is missing or empty.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Renders a list of category tags as links.
	/// </summary>
	public class CategoryTagControl : WeblogThemedControl
	{
		Repeater categories;
		ArrayList _data;
		bool _linkToTagBrowswer = true;

		public CategoryTagControl()
		{
		}
		
		public bool LinkToTagBrowser
		{
			get { return _linkToTagBrowswer; }
			set { _linkToTagBrowswer = value; }
		}

		public ArrayList DataSource
		{
			get { return _data; }
			set { _data = value; }
		}

		public override void DataBind()
		{
			base.DataBind();
			if(categories != null && DataSource != null && DataSource.Count > 0)
			{
				categories.DataSource = DataSource;
				categories.DataBind();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			if(categories == null || DataSource == null || DataSource.Count == 0)
				Visible = false;
		}

		protected override void AttachChildControls()
		{
			categories = FindControl("Categories") as Repeater;
			if(categories != null)
			{
				categories.ItemDataBound += new RepeaterItemEventHandler(categories_ItemDataBound);
			}
		}

		/// <summary>
		/// Items that are not CategoryTag objects are left as they are; the link target depends on
		/// LinkToTagBrowser and on CurrentWeblog's application key.
		/// </summary>
		private void categories_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if( e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem )
			{
				HyperLink link = e.Item.FindControl("Link") as HyperLink;
				if(link != null)
				{
					CategoryTag tag = e.Item.DataItem as CategoryTag;
					if(tag != null)
					{
						link.Text = tag.Name;
					    // The tag browser gets a one-element tag array holding this tag's name,
					    // while the category page is addressed by CategoryID.
					    if(LinkToTagBrowser)
					        link.NavigateUrl = BlogUrls.Instance().TagsBrowser(CurrentWeblog.ApplicationKey, new string[]{tag.Name});
					    else
					        link.NavigateUrl = BlogUrls.Instance().IndividualCategoryPage(CurrentWeblog.ApplicationKey, tag.CategoryID);
						//Tag it!
						link.Attributes.Add("rel","tag");
					}
				}
			}
		}
	}
}
