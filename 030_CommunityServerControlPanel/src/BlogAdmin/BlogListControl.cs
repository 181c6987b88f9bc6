using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
namespace CommunityServer.ControlPanel.BlogAdmin
{
	/// <summary>
	/// Lists blogs in a grid with an optional group filter, and lets blog administrators delete a
	/// blog from the grid.
	/// </summary>
	public class BlogListControl : BaseBlogAdminGridControl
	{
		protected ComponentArt.Web.UI.Grid Grid1;
		protected CheckBox chkConfirmInsert;
		protected CheckBox chkConfirmUpdate; 
		protected CheckBox chkConfirmDelete;
		protected CommunityServer.ControlPanel.Controls.Modal Modal1;
		protected ResourceControl FeedbackFilterLabel;

		protected DropDownList AdminGroupList;
		protected ResourceControl Resourcecontrol1;

		/// <summary>
		/// Read once per control instance; -1 means no GroupID was given or it could not be read,
		/// and GetWeblogs then returns every blog.
		/// </summary>
		protected int groupID = CSContext.Current.GetIntFromQueryString("GroupID", -1);
		bool HasGroupFilter { get {return groupID != -1;} }
		bool IsEdit = true;


		private void Page_Load(object sender, System.EventArgs e)
		{
			// Only do this stuff the first time we load, otherwise this overrides our changes
			if (!Page.IsPostBack && !((CommunityServer.Components.CSPage)BlogAdminPage).IsCallBack)
			{
				BindGroupList();
				ConfigurePage();

				buildGrid();
				Grid.DataBind();
			}

		}

		protected override void OnInit(EventArgs e)
		{

			// InitializeComponent hooks Page_Load and turns on the search box before base.OnInit
			// runs.
			InitializeComponent();
			base.OnInit(e);

			AdminGroupList.SelectedIndexChanged += new EventHandler(AdminGroupList_SelectedIndexChanged);
			Grid.DeleteCommand += new ComponentArt.Web.UI.Grid.GridItemEventHandler(Grid_DeleteCommand);
		}


		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
			EnableSearchBox = true;
		}

		#endregion

		private void BindGroupList()
		{
			List<Group> groups = WeblogGroups.GetWeblogGroups(true, true, true);
			foreach (Group g in groups)
			{
				AdminGroupList.Items.Add(new ListItem(g.Name, g.GroupID.ToString()));
			}
			// Inserted after the loop so "all groups" is always first; its value -1 matches the
			// groupID default that turns the filter off.
			AdminGroupList.Items.Insert(0, new ListItem(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_BlogAdmin_Blogs_AllGroups"), "-1"));
		}

		private void ConfigurePage()
		{
			// FindByValue returns null when the GroupID from the query string names no listed
			// group, and then nothing is selected.
			ListItem selected = AdminGroupList.Items.FindByValue(groupID.ToString());
			if (selected != null)
				selected.Selected = true;
		}

		/// <summary>
		/// This method handles updates (inserts, update, deletes).
		/// </summary>
		private void UpdateDb(GridItem item, string command)
		{
			// Checked on every command, not just when the page is built, so a grid callback from a
			// non-administrator cannot reach the delete.
			if (!CSContext.Current.User.IsBlogAdministrator)
				throw new CSException(CSExceptionType.UnknownUser);

			IsEdit = true;

			switch (command)
			{
				case "DELETE":
					// SectionID is read back from the grid item's text and parsed, so a row
					// without a numeric SectionID throws FormatException before anything is
					// deleted.
					Weblog blog = Weblogs.GetWeblog(int.Parse(item["SectionID"].ToString()),false);
					Weblogs.Delete(blog);
					break;
				default:
					throw new NotImplementedException("The {0} command has not yet been implemented!" + command);
			}
		}

		#region Command Event Handlers

		private void Grid_DeleteCommand(object sender, GridItemEventArgs e)
		{
			UpdateDb(e.Item, "DELETE");
		}

		#endregion

		protected override void buildGrid()
		{
			List<Section> sections = GetWeblogs();

			// filter blogs by what permissions he has - only admin (72057594037927936) should have access to blogs in this panel
			sections = Sections.FilterByAccessControl(sections, (Permission.EditRemovePost), CSContext.Current.User);

			#region Convert to generic datatable
			// Convert to a generic DataTable
			System.Data.DataTable blogTable = CADataConverter.ToDataTable(sections, typeof(Weblog));

			// Make sure the collection is sorted by Application Name.
			blogTable.DefaultView.Sort = "ApplicationKey";
			#endregion

			Grid.DataSource = blogTable;

			// Cache the record count so we don't work again later
			RecordCount = blogTable.Rows.Count;
			ApplyUserSettings();

			// Sort correctly for each
			if (EnableGrouping)
			{
				// This runs after Grid.DataSource and RecordCount are set, so grouping replaces
				// the ApplicationKey sort on the same view and leaves the count unchanged.
				blogTable.DefaultView.Sort = "GroupName";
				Grid.GroupBy = "GroupName ASC";
			}

		}
		#region Event Handlers

		private void AdminGroupList_SelectedIndexChanged(object sender, EventArgs e)
		{
			string url = "{0}?GroupID={1}";
			url = String.Format(url, Request.Path, AdminGroupList.SelectedValue);
			// Redirecting puts the chosen group into the query string, so groupID is re-read on
			// the next request and the grid is built with that filter on first load.
			Response.Redirect(url);
		}


		#endregion

		#region Helper Functions

		protected List<Section> GetWeblogs()
		{
			if (HasGroupFilter)
			{
				return Weblogs.GetWeblogsByGroupID(groupID, true, true, IsEdit);
			}

			return new List<Section>(Weblogs.GetWeblogs(true, true, IsEdit).Items);
		}

		protected List<Group> GetGroups()
		{
			return WeblogGroups.GetWeblogGroups(false, true, true);
		}

		#endregion

		protected override void ConfigureGrid()
		{
			AddGridCheckMarkTemplate("IsActive");

			// This can only use the Name.  The ApplicationName is used as a primary key, and isn't editable
			string href = "SectionEdit.aspx?tab=weblog&amp;SectionID=## DataItem.GetMember(\"SectionID\").Text ##";

			AddGridHrefTemplate(href, "", "Name", "## DataItem.GetMember(\"Description\").Text ##");
			AddGridHrefTemplate(href, "ApplicationKey");

			AddGridPagerTemplate("Name", "GroupName", "IsActive");
		}
	}
}
