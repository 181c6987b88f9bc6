/*
 * Lists the current weblog's post categories through the Repeater "Categories", one link per
 * category labelled with its name and thread count. AttachChildControls finds the repeater, hooks
 * ItemCreated, optionally replaces the title resource, and then calls DataBind itself. The list is
 * therefore bound as soon as the child controls are attached. A weblog with no categories hides
 * the whole control.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class CategoryList : WeblogThemedControl
    {
        string _resourceTitleName;
        private Repeater Categories;
        BlogUrls siteUrls = BlogUrls.Instance();

        public override void DataBind()
        {
            base.DataBind();

            var list = PostCategories.GetCategories(CurrentWeblog.SectionID, true, false);
            // A null or empty result hides the control rather than rendering an empty list.
            if (list != null && list.Count > 0)
            {
                this.Categories.DataSource = list;
                this.Categories.DataBind();
            }
            else
                this.Visible = false;
        }

        protected override void AttachChildControls()
        {
            this.Categories = this.FindControl("Categories") as Repeater;
            // ItemCreated also fires when rows are rebuilt without binding. In that case DataItem
            // is null, and the category check below leaves the link untouched.
            this.Categories.ItemCreated	+= new RepeaterItemEventHandler(this.Categories_ItemCreated);

            ResourceControl categories = this.FindControl("CategoryTitle") as ResourceControl;
            // The title resource is replaced only when ResourceTitleName has been set.
            if( categories != null && this.ResourceTitleName != null )
                categories.ResourceName = this.ResourceTitleName;

            this.DataBind();
        }

        public string ResourceTitleName
        {
            get { return _resourceTitleName; }
            set { _resourceTitleName = value; }
        }

        private void Categories_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            switch(e.Item.ItemType)
            {
                case ListItemType.Item:
                case ListItemType.AlternatingItem:
                case ListItemType.SelectedItem:

                    PostCategory category = e.Item.DataItem as PostCategory;

                    HyperLink link = e.Item.FindControl("Link") as HyperLink;
                    HyperLink rss = e.Item.FindControl("rss") as HyperLink;

                    // Any per-category RSS link in the template is always hidden.
                    if (rss != null)
                        rss.Visible = false;

                    if ( category != null && link != null )
                    {
                        // A category named Design with 4 threads renders as "Design (4)", linking
                        // to that category's page within this weblog.
                        link.Text = category.Name + " (" + category.TotalThreads + ")";
                        link.NavigateUrl = siteUrls.IndividualCategoryPage(CurrentWeblog.ApplicationKey, category.CategoryID);
                    }
                    break;
            }
        }
    }
}
