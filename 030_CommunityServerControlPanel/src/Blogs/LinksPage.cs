/*
 * Lists a weblog's link categories in a drop-down and shows the links of one selected category.
 * The category comes from the CategoryID query value, or the first category when that value is
 * absent, and a client-side selectCategory() script runs when the choice changes. BindLinks binds
 * the link list and points the new-link, edit-category and delete-category modal buttons at the
 * chosen id. When the weblog has no categories, the code hides the drop-down and flips those
 * buttons' visibility.
 */
using System;

using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;

namespace CommunityServer.ControlPanel.Blogs
{
    public class LinksPage : CommunityServer.ControlPanel.UI.BaseBlogPage
    {
	    protected System.Web.UI.WebControls.Repeater LinkList;
        protected System.Web.UI.WebControls.DropDownList CategoryList;
        /// <summary>
        /// Holds the id chosen in Page_Load; BindLinks sets it again, and it stays protected so the
        /// page markup can read it.
        /// </summary>
        protected int CurrentCategoryID;
        protected CommunityServer.ControlPanel.Controls.ModalButton NewLink;
        protected CommunityServer.ControlPanel.Controls.ModalButton EditCategory;
        protected CommunityServer.ControlPanel.Controls.ModalButton DeleteCategory;

        protected override void OnInit(EventArgs e)
        {
            Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            JavaScript.RegisterRefresh(Page);

            List<LinkCategory> categories = LinkCategories.GetCategories(CurrentWeblog.SectionID, true, false);
            if ( categories.Count > 0 )
            {
                foreach(LinkCategory category in categories )
                    CategoryList.Items.Add(new ListItem(category.Name, category.LinkCategoryID.ToString()));

            	// A CategoryID that matches no list item still gets parsed and bound; only the
            	// drop-down highlight is skipped. Non-numeric text makes int.Parse throw.
            	if(Request.QueryString["CategoryID"] != null)
            	{
            	    ListItem li = CategoryList.Items.FindByValue(Request.QueryString["CategoryID"]);
            	    if (li != null)
            	        li.Selected = true;

            		CurrentCategoryID = int.Parse(Request.QueryString["CategoryID"]);
            		BindLinks( CurrentCategoryID, null );
            	}
            	else
            	{
            		LinkCategory currentCategory = categories[0];
            		CurrentCategoryID = currentCategory.LinkCategoryID;
            		BindLinks( CurrentCategoryID, null);
            	}
            }
            else
            {
				CategoryList.Style.Add("display","none");
				// Each call inverts the buttons' current Visible value, so buttons that start out
				// visible end up hidden here; a second call would show them again.
				ToggleModalLinks();
            }

            //Create the event for when the drop down is changed.
            CategoryList.Attributes.Add("onchange","selectCategory();");
        }

        private void BindLinks(int categoryID,HtmlTextWriter writer)
        {
            CurrentCategoryID = categoryID;

            List<Link> links = CommunityServer.Components.Links.GetLinks(categoryID, true, false);

            LinkList.DataSource = links;
            // Page-level DataBind binds every control on the page, the link repeater included,
            // after its source is set.
            DataBind();

            // Each button may be absent from the markup, so every URL is set only when the control
            // exists. For category 7 the new-link URL becomes "LinkForm.aspx?CategoryID=7".
            if (NewLink != null)
	            NewLink.Url = "LinkForm.aspx?CategoryID=" + categoryID.ToString();
	        if (EditCategory != null)
	            EditCategory.Url = "LinkCategoryForm.aspx?CategoryID=" + categoryID.ToString();
	        if (DeleteCategory != null)
	            DeleteCategory.Url = "BlogCommand.aspx?Command=" + typeof(DeleteLinkCategoryCommand).FullName + "&CategoryID=" + categoryID.ToString();
        }

        private void ToggleModalLinks()
        {
            if (NewLink != null)
	            NewLink.Visible = !NewLink.Visible;
	        if (EditCategory != null)
	            EditCategory.Visible= !EditCategory.Visible;
	        if (DeleteCategory != null)
	            DeleteCategory.Visible = !DeleteCategory.Visible;
        }
    }
}
