using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;



namespace CommunityServer.ControlPanel.ManageWikis
{
	/// <summary>
	/// Lists the pages of the current wiki, with a filter for all or unpublished pages and per-row
	/// delete and undelete buttons. The filter travels in the "ip" query string: the filter button
	/// and every row command redirect with ip taken from the dropdown. The next first-time load
	/// reads ip again to preselect the dropdown and choose the query. CurrentWiki is resolved by
	/// BaseWikiPage's Authorize before Load runs.
	/// </summary>
	public class WikiPages : BaseWikiPage
	{


		protected DropDownList filterStatus;
		protected CommunityServer.ControlPanel.Controls.ResourceButton filterButton;
		protected Repeater	WikiPageList;
		protected Pager thePager;

		protected override void OnInit(EventArgs e)
		{
			this.filterButton.Click += new EventHandler(this.filterButton_Click);
			this.WikiPageList.ItemCommand += new RepeaterCommandEventHandler(this.WikiPageList_ItemCommand);
			this.WikiPageList.ItemDataBound += new RepeaterItemEventHandler(WikiPageList_ItemDataBound);
			this.Load += new EventHandler(this.Page_Load);

			base.OnInit(e);
		}

		private void WikiPageList_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Header, footer and separator rows have no data item, so only Item and
			// AlternatingItem rows are filled.
			if (e.Item.ItemType != ListItemType.AlternatingItem && e.Item.ItemType != ListItemType.Item)
				return;

			// p is null when the data item is not a wiki Page; both buttons are then hidden, and
			// the link and status are left untouched.
			CommunityServer.Wikis.Components.Page p = e.Item.DataItem as CommunityServer.Wikis.Components.Page;

			ControlPanel.Controls.ResourceButton deleteButton = e.Item.FindControl("DeleteButton") as ControlPanel.Controls.ResourceButton;
			if (deleteButton != null)
			{
				//hide if unpublished, as it means it's already deleted
				if (p != null && p.IsPublished)
					deleteButton.Visible = true;
				else
					deleteButton.Visible = false;
			}

			ControlPanel.Controls.ResourceButton undeleteButton = e.Item.FindControl("UndeleteButton") as ControlPanel.Controls.ResourceButton;
			if (undeleteButton != null)
			{
				//hide if published, as it means it isn't deleted
				if (p != null && !p.IsPublished)
					undeleteButton.Visible = true;
				else
					undeleteButton.Visible = false;
			}

			ControlPanel.Controls.Hyperlink theLink = e.Item.FindControl("TitleLink") as ControlPanel.Controls.Hyperlink;
			if (theLink != null && p != null)
			{
				theLink.Text = p.Title;
				theLink.NavigateUrl = WikiUrls.Instance().View(p);
			}

			Literal theStatus = e.Item.FindControl("PageStatus") as Literal;
			if (theStatus != null && p != null)
			{
				string img = string.Empty;
				// The checks run in this order: unpublished first, then locked, then published. A
				// page that is both unpublished and locked shows the deleted icon.
				if (!p.IsPublished)
					img = string.Format("<img src=\"{0}images/comment/unpublished.png\" title=\"{1}\" />", SiteUrls.Instance().Locations["ControlPanel"], ControlPanel.Components.ResourceManager.GetString("CP_Wiki_Status_Deleted"));
				else if (p.IsLocked)
					img = string.Format("<img src=\"{0}images/common/locked.gif\" title=\"{1}\" />", SiteUrls.Instance().Locations["ControlPanel"], ControlPanel.Components.ResourceManager.GetString("CP_Wiki_Status_Locked"));
				else
					img = string.Format("<img src=\"{0}images/comment/published.png\" title=\"{1}\" />", SiteUrls.Instance().Locations["ControlPanel"], ControlPanel.Components.ResourceManager.GetString("CP_Wiki_Status_Published"));

				theStatus.Text = img;
			}
		}

		/// <summary>
		/// Handles the Load event of the Page control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Binding happens only on a GET; every postback handler ends in a redirect, so the
			// following GET rebinds with the new filter.
			if (!Page.IsPostBack)
			{
				this.BindFilters();
				this.ConfigurePage();
				this.BuildGrid();
			}
		}


		private void BindFilters()
		{
			// The values -1 and 0 are what Redirect writes into ip and what BuildGrid parses as a
			// WikiPagePublishedFilter.
			this.filterStatus.Items.Add(new ListItem(ControlPanel.Components.ResourceManager.GetString("CP_Wiki_WikiPageList_SelectAll"), (-1).ToString()));
			this.filterStatus.Items.Add(new ListItem(ControlPanel.Components.ResourceManager.GetString("CP_Wiki_WikiPageList_FilterUnpublished"), (0).ToString()));
		}

		private void ConfigurePage()
		{
			CSContext context = CSContext.Current;
			int ip = context.GetIntFromQueryString("ip", (-1));

			// When ip is missing it is -1, which selects the "select all" item; an ip with no
			// matching item leaves the default selection.
			ListItem li = this.filterStatus.Items.FindByValue(ip.ToString());
			if (li != null)
				li.Selected = true;

		}


		/// <summary>
		/// Binds the grid with any filter changes.
		/// </summary>
		protected void BuildGrid()
		{

			CSContext context = CSContext.Current;
			int pageIndex = context.PageIndex;
			int pageSize = Globals.SafeInt(context.User.GetExtendedAttribute("CPPageSize"), 10);

			// Enum.Parse accepts any numeric string, even one not defined in the enum. For
			// example, ip=7 parses, is not All, and takes the unpublished-only branch.
			WikiPagePublishedFilter ip = (WikiPagePublishedFilter)Enum.Parse(typeof(WikiPagePublishedFilter), context.GetIntFromQueryString("ip", (-1)).ToString());
			PagedSet<CommunityServer.Wikis.Components.Page> pages = null;
			
			if (ip == WikiPagePublishedFilter.All)
				pages = CommunityServer.Wikis.Components.Wikis.GetPages(CurrentWiki, pageIndex, pageSize);
			else
				pages = CommunityServer.Wikis.Components.Wikis.GetPages(CurrentWiki, false, pageIndex, pageSize);

			
			// The pager is given the same index and size as the query, with the total from the
			// paged set, so its page links match the rows.
			WikiPageList.DataSource = pages.Items;
			WikiPageList.DataBind();
			thePager.PageIndex = pageIndex;
			thePager.PageSize = pageSize;

			thePager.TotalRecords = pages.TotalItems;

		}


		#region Control Events
		private void WikiPageList_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "Delete":
					// CommandArgument holds the page ID; a non-numeric value becomes 0, and a
					// lookup that returns null is ignored.
					CommunityServer.Wikis.Components.Page del = CommunityServer.Wikis.Components.Wikis.GetPage(Globals.SafeInt(e.CommandArgument.ToString(), 0));
					if (del != null)
						CommunityServer.Wikis.Components.Wikis.DeletePage(del);
					break;
				case "Undelete":
					CommunityServer.Wikis.Components.Page um = CommunityServer.Wikis.Components.Wikis.GetPage(Globals.SafeInt(e.CommandArgument.ToString(), 0));
					if (um != null)
					{
						// Undelete republishes the page and saves it, since unpublished is how
						// this list represents deleted.
						um.IsPublished = true;
						CommunityServer.Wikis.Components.Wikis.UpdatePage(um);
					}
					break;
			}

			// Any command, including an unrecognised name, ends with a redirect that keeps the
			// filter and carries no PageIndex.
			this.Redirect(false);
		}

		private void filterButton_Click(object sender, System.EventArgs e)
		{
			this.Redirect(false);
		}

		#endregion

		#region Data Binding Methods

		/// <summary>
		/// ip is the dropdown's SelectedValue, or -1 if that is not numeric. With includePage set,
		/// PageIndex is written as the current index plus one; for example, index 2 becomes
		/// PageIndex=3.
		/// </summary>
		private void Redirect(bool includePage)
		{
			string uri = "{0}?ip={1}";
			uri = string.Format(uri, Request.Path, Globals.SafeInt(this.filterStatus.SelectedValue, (-1)));
			if (includePage)
				Response.Redirect(uri + "&PageIndex=" + (CSContext.Current.PageIndex + 1).ToString());
			else
				Response.Redirect(uri);
		}		
		#endregion
	}
}
