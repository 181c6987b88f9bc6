/*
 * Lists the categories of the current media gallery and deletes one when a row sends a Delete
 * command, then reloads the page by redirecting to its own URL.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using System.Web.UI;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.ControlPanel.MediaGalleries
{
    public class FileCategories : BaseMediaGalleryPage
    {
        protected Repeater theCategories;

        private void Page_Load(object sender, EventArgs e)
        {
            IsInEdit = false;

            // Attached on every load, postbacks included, because the command event fires during a
            // postback after the first render.
            theCategories.ItemCommand += new RepeaterCommandEventHandler(theCategories_ItemCommand);
            
            if (!Page.IsPostBack && !IsCallBack)
            {
                this.buildGrid();    
                JavaScript.RegisterRefresh(Page);
            }   
        }

        protected void buildGrid()
        {
            theCategories.DataSource = PostCategories.GetCategories(CurrentMediaGallery.SectionID, false, true, -1);
            theCategories.DataBind();
        }

        private void theCategories_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                // A missing or non-numeric argument becomes -1 and is ignored.
                int CategoryID = Globals.SafeInt(e.CommandArgument.ToString(), -1);
                if (CategoryID > -1)
                {
                    PostCategories.DeleteCategory(CategoryID, CurrentMediaGallery.SectionID);
                }
            }

            // Every command, unknown ones included, ends in a redirect to the same URL, so the
            // list is rebuilt on a fresh request.
            Response.Redirect(Request.Url.ToString());
        }

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += new EventHandler(Page_Load);
        }
    }
}
