/*
 * Lists blogs in a grid for feed management, optionally narrowed to one weblog group taken from
 * the GroupID query string. On the first full request it fills the group drop-down, selects the
 * current group, builds the data table and binds the grid. Choosing another group redirects to the
 * same path with a new GroupID, so a change of filter always arrives as a fresh request. Deleting
 * a grid row goes through UpdateDb, which checks that the user is a blog administrator before
 * removing the weblog.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Blogs;
using CommunityServer.Blogs.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;
using ComponentArt.Web.UI;
using System.Collections.Generic;



namespace CommunityServer.ControlPanel.BlogAdmin
{
    /// <summary>
    ///		The list blogs content grid.
    /// </summary>
    public class BlogListControlForFeeds : BaseBlogAdminGridControl
    {

        protected ComponentArt.Web.UI.Grid Grid1;
        protected System.Web.UI.WebControls.CheckBox chkConfirmInsert;
        protected System.Web.UI.WebControls.CheckBox chkConfirmUpdate;
        protected System.Web.UI.WebControls.CheckBox chkConfirmDelete;
        protected CommunityServer.ControlPanel.Controls.Modal Modal1;
        protected CommunityServer.ControlPanel.Controls.ResourceControl FeedbackFilterLabel;
        protected System.Web.UI.WebControls.DropDownList AdminGroupList;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol1;


                    
        /// <summary>
        /// Read from the query string when the control is created. A value of -1 means no group
        /// filter, which is also the value of the "All Groups" entry.
        /// </summary>
        protected int groupID = CSContext.Current.GetIntFromQueryString("GroupID", -1);
        /// <summary>
        /// Passed as the last argument of the weblog lookups in GetWeblogs. It starts as true.
        /// </summary>
        private bool IsEdit = true;
        private bool HasGroupFilter
        {
            get
            {
                return (groupID != -1);
            }
        }

        #region Web Form Designer generated code

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
            // A group change leads to a redirect. Grid deletes are routed to UpdateDb.
            AdminGroupList.SelectedIndexChanged += new EventHandler(AdminGroupList_SelectedIndexChanged);
            Grid.DeleteCommand +=new ComponentArt.Web.UI.Grid.GridItemEventHandler(Grid_DeleteCommand);
        }
 
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
            EnableSearchBox = true;
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Data is built and bound only on the first full request. Postbacks and grid callbacks
            // do not rebuild anything here.
            if( !Page.IsPostBack && !BlogAdminPage.IsCallBack)
            {
                BindGroupList();
                ConfigurePage();
                buildGrid();
                Grid.DataBind();
            }
        }
        
        private void BindGroupList()
        {
            List<Group> groups = WeblogGroups.GetWeblogGroups(true, true, true);
            foreach (Group group in groups)
            {
                AdminGroupList.Items.Add(new ListItem(group.Name, group.GroupID.ToString()));
            }

            // Inserted at index 0 after the loop so "All Groups" is the first entry. Its value
            // "-1" matches the no-filter value of groupID.
            AdminGroupList.Items.Insert(0, new ListItem("All Groups", "-1"));
        }

        private void ConfigurePage()
        {
            // If GroupID names a group that is not in the list, no item is marked selected.
            ListItem item = AdminGroupList.Items.FindByValue(groupID.ToString()) as ListItem;
            if (item != null) item.Selected = true;
        }

        private void UpdateDb(GridItem item, string command)
        {
            // Users who are not blog administrators get an exception before any weblog is looked
            // up.
            if (!CSContext.Current.User.IsBlogAdministrator)
                throw new CSException(CSExceptionType.UnknownAuthLevel);

            IsEdit = true;

            Weblog OldWeb;

            switch(command)
            {
                case "DELETE":
                    // SectionID is read from the grid row as text and parsed. A non-numeric value
                    // makes Int32.Parse throw.
                    OldWeb = Weblogs.GetWeblog(Int32.Parse(item["SectionID"].ToString()), false);
                    Weblogs.Delete(OldWeb);
                    break;
                // Any command other than "DELETE" ends in an exception.
                default:
                    throw new NotImplementedException("The {0} command has not yet been implemented!" + command);
            }
        }

        private void Grid_DeleteCommand(object sender, GridItemEventArgs e)
        {
            UpdateDb(e.Item, "DELETE");
        }
                
        protected override void buildGrid()
        {
            List<Section> blogs = GetWeblogs();
            
            //Filter based on the User
            blogs = Sections.FilterByAccessControl(blogs, Permission.Manage_Apply_Spam_Score, CSContext.Current.User );

            // The sections that pass the access filter become rows shaped like Weblog. The default
            // view is sorted by ApplicationKey.
            DataTable dt = CADataConverter.ToDataTable(blogs, typeof(Weblog));
            dt.DefaultView.Sort = "ApplicationKey";

            Grid.DataSource = dt;
            // Counted after access filtering, so the total covers only blogs this user may manage.
            RecordCount = dt.Rows.Count;

            ApplyUserSettings();

            // With grouping on, the sort switches to GroupName so that rows of one group sit
            // together, matching GroupBy.
            if (EnableGrouping)
            {
                dt.DefaultView.Sort = "GroupName";
                Grid.GroupBy = "GroupName ASC";
            }

        }

        private void AdminGroupList_SelectedIndexChanged(object sender, EventArgs e)
        {
            string url = "{0}?GroupID={1}";
            // Example: with request path /BlogAdmin/List.aspx and selected value 5, the redirect
            // goes to "/BlogAdmin/List.aspx?GroupID=5". Picking "All Groups" gives GroupID=-1,
            // which removes the filter.
            url = string.Format(url, Request.Path, AdminGroupList.SelectedValue);

            Response.Redirect(url);
        }

        protected List<Section> GetWeblogs()
        {
            // With a filter, only that group's weblogs are fetched. Otherwise every weblog
            // returned by GetWeblogs is copied into a new list.
            if (HasGroupFilter)
            {
                return Weblogs.GetWeblogsByGroupID(groupID, true, true, IsEdit);                
            }
            else
            {
                return new List<Section>(Weblogs.GetWeblogs(true, true, IsEdit).Items);                
            }
        }

        protected List<Group> GetGroups()
        {
            return WeblogGroups.GetWeblogGroups(false, true, true);
        }

        protected override void ConfigureGrid()
        {
            //Display check marks
            AddGridCheckMarkTemplate("IsActive");

            //HREF Template to go View Weblog Feeds
            string editItemHref = "BlogFeedsManage.aspx?tab=weblog&amp;SectionID=## DataItem.GetMember(\"SectionID\").Text ##";
            // The Name and ApplicationKey columns both link to the feed management page for the
            // row's SectionID. The ## ... ## parts are grid template expressions that are filled
            // in for each row.
            AddGridHrefTemplate(editItemHref, "", "Name", "## DataItem.GetMember(\"Description\").Text ##");
            AddGridHrefTemplate(editItemHref, "ApplicationKey");
            AddGridPagerTemplate("Name", "GroupName", "IsActive");
        }

    }

}
