/*
 * Lists every content article on an admin tools page. Each row shows its name and last-modified
 * time, plus view and edit links with tooltips. Binding happens once per first request, and rows
 * are filled in the ItemDataBound handler wired during OnInit. Access rules come from
 * BaseToolsPage.
 */
namespace CommunityServer.ControlPanel.Tools
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using CommunityServer.Components;
	using CommunityServer.ControlPanel.UI;
	
	using CommunityServer.ControlPanel.Components;
	using CommunityServer.ControlPanel.Controls;
	using CommunityServer.Controls;
	
    public class ManageArticles : BaseToolsPage
    {
        protected CommunityServer.ControlPanel.Controls.StatusMessage Status;
		protected ControlPanelSelectedNavigation SelectedNavigation1;
		protected CommunityServer.ControlPanel.Controls.ResourceControl RegionTitle;
		protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol1;
		protected System.Web.UI.WebControls.Repeater articleslist;
    

        protected override void OnInit(System.EventArgs e)
        {
			this.Load += new System.EventHandler(this.Page_Load);
			
			// Wired before base.OnInit so the handler is attached before any binding can occur.
			articleslist.ItemDataBound += new RepeaterItemEventHandler(articleslist_ItemDataBound);
            base.OnInit(e);
        }

        
		private void Page_Load(object sender, System.EventArgs e)
        {
			if (!Page.IsPostBack)
			{
				BindArticles();
			}
        }

		private void BindArticles()
		{
			// Binds the full content list without paging or filtering.
			articleslist.DataSource = Contents.GetAllContent();
			articleslist.DataBind();
		}

        private void InitializeComponent()
        {
        
        }


		private void articleslist_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Only data rows carry a Content item; header, footer and separator rows are skipped,
			// as are rows whose item is not Content.
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				CommunityServer.Components.Content currentRow = e.Item.DataItem as CommunityServer.Components.Content;
				if(currentRow != null)
				{
					Literal time = e.Item.FindControl("LastModified") as Literal;
					if(time != null)
					{
						// The user's DateFormat is followed by ", hh:mm tt", a 12-hour time with
						// an AM/PM designator, so the date part is user-specific but the time part
						// is always in that form.
						time.Text = currentRow.LastModified.ToString(CSContext.Current.User.Profile.DateFormat + ", hh:mm tt");
					}
					Literal nameLiteral = e.Item.FindControl("ContentName") as Literal;
					if(nameLiteral != null)
					{
						nameLiteral.Text = currentRow.Name;
					}
					HyperLink viewLink = e.Item.FindControl("ViewLink") as HyperLink;
					if(viewLink != null)
					{
						// The view link is built from the article's name and the edit link from
						// its ID, so both must be set on the Content item.
						viewLink.NavigateUrl = Contents.ArticleUrl(currentRow.Name);
						viewLink.ToolTip = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Tools_ManageArticle_View_Tip");
					}
					HyperLink editLink = e.Item.FindControl("EditLink") as HyperLink;
					if(editLink != null)
					{
						editLink.NavigateUrl = Contents.EditArticleUrl(currentRow.ID);
						editLink.ToolTip = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Tools_ManageArticle_Edit_Tip");
					}
				}
			}
		}
	}
}
