/*
 * Lists file folders in an admin grid, optionally narrowed to one group picked from a drop-down.
 * Picking a group redirects to the same page with GroupID in the query string, and that value is
 * read again when the control is created. On the first non-callback load, the list is filled, the
 * current group is selected and the grid is bound. buildGrid drops folders the user may not
 * select, turns the rest into a table sorted by ApplicationKey, and groups by GroupName when
 * grouping is on. Delete commands from the grid require a file administrator.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

using ComponentArt.Web.UI;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Files.Components;
using CommunityServer.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.FileAdmin
{
  public class FolderListControl : BaseFilesAdminGridControl
	{
    /// <summary>
    /// Read when the control is constructed; -1, also the default, means all groups.
    /// </summary>
    private int groupID = CSContext.Current.GetIntFromQueryString("GroupID", -1);
    protected Grid Grid1;
    protected CheckBox chkConfirmInsert;
    protected CheckBox chkConfirmUpdate;
    protected CheckBox chkConfirmDelete;
    protected Modal Modal1;
    protected ResourceControl FeedbackFilterLabel;
    protected DropDownList AdminGroupList;
    private bool HasGroupFilter
    {
      get
      {
        return !(groupID == -1);
      }
    }
    protected ResourceControl Resourcecontrol1;

    #region Event Handler
    private void Page_Load(object sender, System.EventArgs e)
    {
      // Callbacks skip this, so the list, the selection and the grid data are set up only on a
      // normal first request.
      if( !Page.IsPostBack && !FilesAdminPage.IsCallBack)
      {
        BindGroupList();
        ConfigurePage();
        buildGrid();
        Grid.DataBind();
      }
    }

    protected override void OnInit(EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);

      AdminGroupList.SelectedIndexChanged += new EventHandler(AdminGroupList_SelectedIndexChanged);
      Grid.DeleteCommand += new Grid.GridItemEventHandler(Grid_DeleteCommand);
    }

    private void InitializeComponent()
    {
      Load += new EventHandler(Page_Load);
      EnableSearchBox = true;
    }

    private void BindGroupList()
    {
      var groups = Folders.GetFolderGroups(false, true, false);

      foreach (Group group in groups)
      {
        AdminGroupList.Items.Add(new ListItem(group.Name, group.GroupID.ToString()));
      }

      // Inserted after the groups at index 0, so "all groups" (value -1) comes first and matches
      // the unfiltered GroupID.
      AdminGroupList.Items.Insert(0, new ListItem(ResourceManager.GetString("CP_FilesAdmin_FolderListControl_AllGroups"), "-1"));
    }

    private void ConfigurePage()
    {
      // An ID that is not in the list leaves the list's default selection unchanged.
      ListItem li = AdminGroupList.Items.FindByValue(groupID.ToString());

      if (li != null)
      {
        li.Selected = true;
      }

    }

    private void UpdateDb(GridItem item, string command)
    {
      // The permission check runs before any command is looked at.
      if (!CSContext.Current.User.IsFileAdministrator)
      {
        throw new CSException(CSExceptionType.AccessDenied);
      }

      switch (command)
      {
        case "DELETE":

          // The folder is loaded from the row's SectionID and then deleted by its own SectionID.
          Folder folder = Folders.GetFolder(int.Parse(item["SectionID"].ToString()), false);
          Folders.Delete(folder.SectionID);
          break;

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
      List<Section> list = GetFolders();

      // Folders the user lacks Select permission on are removed before counting, so RecordCount
      // reflects only visible rows.
      list = Sections.FilterByAccessControl(list, CommunityServer.Components.Permission.Select, CSContext.Current.User);
      var table = CommunityServer.Components.CADataConverter.ToDataTable(list, typeof(Folder));
      table.DefaultView.Sort = "ApplicationKey";

      Grid.DataSource = table;
      RecordCount = table.Rows.Count;

      ApplyUserSettings();

      //Group by remove sorting options
      if (EnableGrouping)
      {
        table.DefaultView.Sort = "GroupName";
        Grid.GroupBy = "GroupName ASC";
      }
    }

    private void AdminGroupList_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Redirects to the same path, e.g. "?GroupID=7"; choosing "all groups" sends -1, which
      // removes the filter.
      string devRedirect = "{0}?GroupID={1}";

      devRedirect = string.Format(devRedirect,
          Request.Path,
          AdminGroupList.SelectedValue);
      Response.Redirect(devRedirect);
    }

    protected List<Section> GetFolders()
    {
      if (HasGroupFilter)
      {
        return Folders.GetFoldersByGroupID(groupID, true, true, true);
      }

      return Folders.GetFolders(CSContext.Current.User.UserID, true, false, true);
    }

    protected List<Group> GetGroups()
    {
      return Folders.GetFolderGroups(false, true, false);
    }
    #endregion

    protected override void ConfigureGrid()
    {
      AddGridCheckMarkTemplate("IsActive");

      // The Name and ApplicationKey columns both link to the folder editor with the row's
      // SectionID, and the Name link shows the Description as its tooltip.
      string edit = "CreateEditFolder.aspx?SelectedNavItem=FileFolders&amp;SectionID=## DataItem.GetMember(\"SectionID\").Text ##";

      AddGridHrefTemplate(edit, "", "Name", "## DataItem.GetMember(\"Description\").Text ##");
      AddGridHrefTemplate(edit, "ApplicationKey");

      AddGridPagerTemplate("Name", "GroupName", "IsActive");
    }
	}
}
