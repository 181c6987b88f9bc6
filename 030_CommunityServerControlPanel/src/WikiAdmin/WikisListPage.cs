/*
 * Lists wikis one page at a time, with a pager, an add button and a per-row delete. OnInit wires
 * the handlers. Page_Load builds the grid only on a first request, and a delete rebuilds it. The
 * page size comes from the user's CPPageSize attribute, with 10 passed to Globals.SafeInt as the
 * default.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Globals = CommunityServer.Components.Globals;
using CSContext = CommunityServer.Components.CSContext;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;
using ResourceButton = CommunityServer.ControlPanel.Controls.ResourceButton;

namespace CommunityServer.ControlPanel.WikiAdmin
{
	public class WikisListPage : BaseWikiAdminPage
	{
		protected ResourceLinkButton AddButton;
		protected Repeater WikiList;
		protected Pager thePager;

		protected override void OnInit(EventArgs e)
		{
			AddButton.Click += new EventHandler(AddButton_Click);
			WikiList.ItemCommand += new RepeaterCommandEventHandler(WikiList_ItemCommand);
			WikiList.ItemDataBound += new RepeaterItemEventHandler(WikiList_ItemDataBound);

			Load += new EventHandler(Page_Load);

			base.OnInit(e);
		}

		private void WikiList_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Only data rows carry a delete button; header, footer and separator items are
			// skipped.
			if (e.Item.ItemType != ListItemType.AlternatingItem && e.Item.ItemType != ListItemType.Item) return;

			ResourceButton btn = e.Item.FindControl("DeleteButton") as ResourceButton;
			
			CommunityServer.Wikis.Components.Wiki wiki = e.Item.DataItem as CommunityServer.Wikis.Components.Wiki;

			if (btn == null)
				return;

			// Delete is enabled only when the row is bound to a Wiki.
			if (wiki != null)
			{
				btn.Enabled = true;
			}
			else
			{
				btn.Enabled = false;
			}

		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				BuildGrid();
			}
		}

		protected void BuildGrid()
		{
			CSContext context = CSContext.Current;
			int PageIndex = context.PageIndex;
			int PageSize = Globals.SafeInt( context.User.GetExtendedAttribute("CPPageSize"), 10);

			CommunityServer.Components.PagedSet<Wiki> wikis = CommunityServer.Wikis.Components.Wikis.GetWikis(PageIndex, PageSize);
			WikiList.DataSource = wikis.Items;
			WikiList.DataBind();

			// The pager receives the same index and size plus the total count, so its links match
			// the rows shown.
			thePager.PageIndex = PageIndex;
			thePager.PageSize = PageSize;
			thePager.TotalRecords = wikis.TotalItems;

		}

		#region Data Grid event handlers

		private void AddButton_Click(object sender, EventArgs e)
		{
			// Redirects to the new-wiki form rather than creating anything here.
			CSContext.Current.Context.Response.Redirect(WikiUrls.Instance().ControlPanel_NewWiki);
		}

		private void WikiList_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			if (e.CommandName != "Delete")
				return;

			//delete wiki and refresh grid.
			Wiki w = CommunityServer.Wikis.Components.Wikis.GetWikiIncludeDisabled(Globals.SafeInt(e.CommandArgument.ToString(),0));
			if (w != null)
			{
				CommunityServer.Wikis.Components.Wikis.DeleteWiki(w);
				BuildGrid();
			}
		}
		#endregion
	}
}
