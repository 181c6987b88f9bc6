/*
 * Shows blog groups and their blogs as a tree for administrators, and serves Ajax calls that add,
 * rename, reorder, move, enable or disable, and delete groups and blogs. Every node's ID and Value
 * hold "groupID:sectionID", with -1 standing for no blog, so the client script and the server
 * agree on which item a node means. Page_Load first checks for a query-string request for one
 * subtree; if it matches, it writes that subtree as XML and ends the response. Otherwise it
 * registers the control for Ajax calls and builds the full tree on the first request only. Most
 * Ajax methods answer with caret-separated strings that echo the IDs they acted on, and use "-1"
 * or "0" to signal a refusal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.IO;
using System.Security;

using ComponentArt.Web.UI;
using CommunityServer.Blogs.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.BlogAdmin
{
  public class GroupTreeViewControl : BaseBlogAdminControl
  {
    protected ContextMenu GroupContextMenu;
    protected ContextMenu SectionContextMenu;
    protected TreeView Tree;

    private String addGroupButtonClientID;
    private String addSectionButtonClientID;
    private String deleteButtonClientID;
    private bool IsAdministrator;
    protected ResourceControl Resourcecontrol1;
    private bool IsEdit;
    /// <summary>
    /// Format of the subtree request value, e.g. "5:12" for group 5, blog 12; the pattern below
    /// parses it back.
    /// </summary>
    protected String AjaxQueryStringValue = "{0}:{1}";
    /// <summary>
    /// The pattern is not anchored, so it can match anywhere in the value; the second part allows a
    /// minus sign, so "5:-1" is accepted, but a non-numeric part such as "5:abc" still matches and
    /// then makes int.Parse throw.
    /// </summary>
    protected String AjaxQueryStringValuePattern = @"(\d+):([\w\.-]*)";

    /// <summary>
    /// Prefixing the ClientID gives each instance of the control its own query-string key.
    /// </summary>
    protected string AjaxQueryStringKey
    {
      get
      {
        return "___" + ClientID;
      }
    }

    public String AddGroupButtonClientID
    {
      get { return addGroupButtonClientID; }
      set { addGroupButtonClientID = value; }
    }

    public String AddSectionButtonClientID
    {
      get { return addSectionButtonClientID; }
      set { addSectionButtonClientID = value; }
    }

    public String DeleteButtonClientID
    {
      get { return deleteButtonClientID; }
      set { deleteButtonClientID = value; }
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
      // This check must come first, because HandleXmlRequest ends the response when the value
      // matches, and nothing below then runs.
      if (Page.Request.QueryString[AjaxQueryStringKey] != null)
        HandleXmlRequest(Page.Request.QueryString[AjaxQueryStringKey]);

      AjaxManager.Register(this, "GroupTreeViewControl");

      // Read on every load; the Ajax methods below test this flag before changing or deleting
      // anything.
      IsAdministrator = CSContext.Current.User.IsBlogAdministrator;

      // The tree is built only on the first request, not on postbacks.
      if (!Page.IsPostBack)
      {
        EnsureChildControls();
        BuildGroupTree();
      }
    }

    protected override void OnInit(EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);
    }

    private void InitializeComponent()
    {
      Load += new EventHandler(Page_Load);
    }

    #region Private Methods

    /// <summary>
    /// Long names are cut so the label stays at 30 characters: a 35-character name becomes its
    /// first 27 characters plus "...".
    /// </summary>
    private TreeViewNode BuildNode(string name)
    {
      TreeViewNode node = new TreeViewNode();
      if (name.Length > 30)
      {
        node.Text = name.Substring(0, 27) + "...";
      }
      else
      {
        node.Text = name;
      }

      return node;
    }

    /// <summary>
    /// The root accepts drops but cannot be dragged or edited, so groups can be dropped at the top
    /// level; "-1:-1" marks it as neither a group nor a blog.
    /// </summary>
    private TreeViewNode BuildRootnode()
    {
      TreeViewNode node = new TreeViewNode();
      node.Text = "Groups";
      node.DraggingEnabled = false;
      node.DroppingEnabled = true;
      node.EditingEnabled = false;
      node.ImageUrl = "folders.gif";
      node.Value = "-1:-1";
      node.Expanded = true;
      //we need IDs for the first two levels in the tree.
      node.ID = "RootNode";

      return node;
    }

    /// <summary>
    /// Adds the root node, then one node per group with value "groupID:-1". The group that matches
    /// the current context's GroupID is expanded, and it is also highlighted when no blog is
    /// selected. Each group's blogs are then added beneath it.
    /// </summary>
    private void BuildGroupTree()
    {
      // With no tree control present, nothing is built.
      if (Tree == null) return;

      List<CommunityServer.Components.Group> groups = WeblogGroups.GetWeblogGroups(false, true, IsEdit);
      TreeViewNode root = BuildRootnode();
      Tree.Nodes.Add(root);

      TreeViewNode node;
      foreach (CommunityServer.Components.Group group in groups)
      {
        node = BuildNode(group.Name);
        node.ImageUrl = "folders.gif";
        node.DraggingEnabled = true;
        node.DroppingEnabled = true;
        node.EditingEnabled = true;
        node.ID = string.Format("{0}:-1", group.GroupID);
        node.Value = string.Format("{0}:-1", group.GroupID);
        if (group.HasSections)
          node.Text += "(" + group.Sections.Count.ToString() + ")";

        root.Nodes.Add(node);
        CSContext csContext = CSContext.Current;

        if (group.GroupID == csContext.GroupID)
        {
          node.Expanded = true;
          if (csContext.SectionID < 0)
          {
            node.CssClass = Tree.SelectedNodeCssClass;
            node.HoverCssClass = Tree.SelectedNodeCssClass;
          }
        }
        // Passing -1 as the section makes BuildSectionTree list the group's blogs rather than a
        // blog's children.
        BuildSectionTree(group.GroupID, -1, node.Nodes);
      }
    }

    /// <summary>
    /// A positive sectionID lists the sub-blogs of that blog; any other value lists the blogs of
    /// the group. Each node's check state and icon show whether the blog is active. The node opens
    /// in the "sectionEditFrame" target, and it is highlighted when it is the context's current
    /// section.
    /// </summary>
    private void BuildSectionTree(int groupID, int sectionID, TreeViewNodeCollection nodes)
    {
      List<Section> sections;
      if (sectionID > 0)
      {
        sections = ((Weblog)Weblogs.GetWeblog(sectionID, false)).Sections;
      }
      else
      {
        sections = Weblogs.GetWeblogsByGroupID(groupID, IsAdministrator, true, IsEdit);
      }

      TreeViewNode sectionNode;
      foreach (Section section in sections)
      {
        sectionNode = BuildNode(section.Name);
        sectionNode.Target = "sectionEditFrame";
        sectionNode.EditingEnabled = false;
        sectionNode.DraggingEnabled = true;
        sectionNode.DroppingEnabled = true;
        sectionNode.Checked = section.IsActive;
        if (section.IsActive)
        {
          sectionNode.ImageUrl = "notes.gif";
        }
        else
        {
          sectionNode.ImageUrl = "notesdisabled.gif";
        }
        sectionNode.ID = string.Format("{0}:{1}", section.GroupID, section.SectionID);
        sectionNode.Value = string.Format("{0}:{1}", section.GroupID, section.SectionID);
        nodes.Add(sectionNode);

        if (section.SectionID == CSContext.Current.SectionID)
        {
          sectionNode.CssClass = Tree.SelectedNodeCssClass;
          sectionNode.HoverCssClass = Tree.SelectedNodeCssClass;
        }
      }
    }
    #endregion

    /// <summary>
    /// Flips IsActive and saves, but only for a positive sectionID; non-administrators get "-1".
    /// Otherwise the result echoes the inputs, e.g. "4^17".
    /// </summary>
    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public String ChangeSectionEnabled(int groupID, int sectionID)
    {

      if (!IsAdministrator) return "-1";

      if (sectionID > 0)
      {
        Weblog weblog = Weblogs.GetWeblog(sectionID, false);
        weblog.IsActive = !weblog.IsActive;
        Weblogs.Update(weblog);
      }

      return string.Format("{0}^{1}", groupID, sectionID);
    }

    /// <summary>
    /// Only proposes a name, nothing is created: NextSectionName checks the localized base name
    /// against every blog, and the result comes back as "groupID^name".
    /// </summary>
    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public String GetNextName(int groupID)
    {
      string newSectionName = ResourceManager.GetString("CP_BlogAdmin_NewBlog");
      List<Section> allSections = new List<Section>(Weblogs.GetWeblogs(false, true, true).Items);
      newSectionName = Sections.NextSectionName(allSections, newSectionName);

      return string.Format("{0}^{1}", groupID, newSectionName);
    }

    /// <summary>
    /// Setting the context IDs before building makes BuildSectionTree highlight the requested blog.
    /// The nodes go into a throwaway TreeView whose XML alone is sent. "3:12" returns the children
    /// of blog 12, while "3:-1" returns the blogs of group 3. A value that does not match returns
    /// without touching the response.
    /// </summary>
    protected void HandleXmlRequest(String value)
    {
      Match m = Regex.Match(value, AjaxQueryStringValuePattern);
      if (m.Success)
      {
        CSContext context = CSContext.Current;
        context.GroupID = int.Parse(m.Groups[1].Value);
        context.SectionID = int.Parse(m.Groups[2].Value);

        TreeView tree = new TreeView();
        BuildSectionTree(context.GroupID, context.SectionID, tree.Nodes);
        Page.Response.Clear();
        Page.Response.ContentType = "text/xml";
        Page.Response.Write(tree.GetXml());
        Page.Response.End();
      }
    }

    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public void ReorderForumOrGroup(int groupID, int sectionID, int index)
    {
      // A negative sectionID means a group node was dragged, so the group order changes; otherwise
      // the blog is moved or reordered within groupID.
      if (sectionID < 0)
      {
        Groups.ReOrder(groupID, index);
      }
      else
      {
        Sections.MoveOrReOrder(groupID, sectionID, index);
      }
    }

    /// <summary>
    /// Within the same group, a drop on the group itself or on the current parent returns "-1".
    /// Only a drop into a different group changes data: the blog takes the new group, its parent
    /// becomes the target blog (or 0 for the group level), and every descendant gets the new group.
    /// The result is "groupID^targetGroupID^sectionID^targetSectionID".
    /// </summary>
    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public String MoveSection(int groupID, int sectionID, int targetGroupID, int targetSectionID)
    {
      IsEdit = true;
      CommunityServer.Blogs.Components.Weblog section = CommunityServer.Blogs.Components.Weblogs.GetWeblog(sectionID, false);

      if (section.GroupID == targetGroupID)
      {
        if (targetSectionID < 0 || section.ParentID == targetSectionID)
          return "-1";
      }
      else
      {
        section.GroupID = targetGroupID;

        if (targetSectionID < 0)
          section.ParentID = 0;
        else
          section.ParentID = targetSectionID;

        if (section.Sections.Count > 0)
        {
          // Descendants are updated before the moved blog itself is saved.
          foreach (CommunityServer.Blogs.Components.Weblog subWeblog in section.Sections)
          {
            MoveSubSection(subWeblog, targetGroupID);
          }
        }
        CommunityServer.Blogs.Components.Weblogs.Update(section);
      }

      return string.Format("{0}^{1}^{2}^{3}",
        groupID, targetGroupID,
        sectionID, targetSectionID);
    }

    /// <summary>
    /// Depth-first recursion that saves each blog before descending into its children; only GroupID
    /// changes, so parent links inside the moved branch stay as they were.
    /// </summary>
    protected void MoveSubSection(CommunityServer.Blogs.Components.Weblog section, int groupID)
    {
      section.GroupID = groupID;
      CommunityServer.Blogs.Components.Weblogs.Update(section);

      if (section.Sections.Count > 0)
      {
        foreach (CommunityServer.Blogs.Components.Weblog subWeblog in section.Sections)
        {
          MoveSubSection(subWeblog, groupID);
        }
      }
    }

    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public Int32 RenameGroup(int groupID, string newName)
    {
      CommunityServer.Components.Group group = WeblogGroups.GetWeblogGroup(groupID, false, true, true);
      group.Name = newName.Trim();

      //发现要重命名的groupname和列表中的项目重了，就跳出
      foreach (CommunityServer.Components.Group g in WeblogGroups.GetWeblogGroups(false, true, true))
      {
        if (g.Name == group.Name && g.GroupID != group.GroupID)
        {
          return -1;
        }
      }

      //这个时候修改群组名称就不会有麻烦了
      CommunityServer.Components.Groups.UpdateGroup(group);

      return groupID;
    }

    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public String AddGroup()
    {
      string newGroupName = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_GroupManager_NewGroup");
      List<CommunityServer.Components.Group> allGroups = WeblogGroups.GetWeblogGroups(true, true, true);
      newGroupName = CommunityServer.Components.Groups.NextGroupName(allGroups, newGroupName);

      CommunityServer.Components.Group group = new CommunityServer.Components.Group();
      group.ApplicationType = ApplicationType.Weblog;
      group.Name = newGroupName.Trim();

      int groupID = CommunityServer.Components.Groups.AddGroup(group);

      allGroups = WeblogGroups.GetWeblogGroups(true, true, true);

      return string.Format("{0}^{1}", groupID, newGroupName);
    }

    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public Int32 DeleteGroup(int groupID)
    {
      if (!IsAdministrator) return 0;

      CommunityServer.Components.Group group = WeblogGroups.GetWeblogGroup(groupID, false, true, true);

      if (WeblogGroups.HasChildSections(group.GroupID)) return 0;

      CommunityServer.Components.Groups.DeleteGroup(group);
      return groupID;
    }

    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public String AddSection(int groupID, string name)
    {
      if (name.Trim() == string.Empty)
        return "-1";

      List<Section> allSections = new List<Section>(CommunityServer.Blogs.Components.Weblogs.GetWeblogs(true, true, true).Items);
      if (CommunityServer.Components.Sections.HasSection(allSections, name))
        return "0";

      Weblog weblog = new Weblog();
      string applicationKey;
      // The blog's application key is produced from its name through the out parameter.
      CommunityServer.Components.Globals.ValidateApplicationKey(name, out applicationKey);

      weblog.GroupID = groupID;
      weblog.Name = name;
      weblog.ApplicationKey = applicationKey;
      weblog.IsActive = false;
      weblog.SettingsID = CSContext.Current.SiteSettings.SettingsID;
      weblog.ApplicationType = ApplicationType.Weblog;
      weblog.IsSearchable = true;
      weblog.SectionID = CommunityServer.Blogs.Components.Weblogs.Add(weblog);

      // The blog already exists at this point, so a failure to create its folder is logged for IO
      // and security errors and ignored otherwise, and the call still succeeds.
      try
      {
        if (WeblogConfiguration.Instance().CreateBlogDirectories)
        {
          // The folder path is the site's "weblogs" location followed by the application key.
          WebDirectory.Create(Globals.GetSiteUrls().Locations["weblogs"] + weblog.ApplicationKey);
        }
      }
      catch (IOException ioex)
      {
        new CSException(CSExceptionType.UnknownError, "CreateBlog: Permission to add the folder on filesystem denied.", ioex).Log();
      }
      catch (SecurityException secex)
      {
        new CSException(CSExceptionType.UnknownError, "CreateBlog: Permission to add the folder on filesystem denied.", secex).Log();
      }
      catch
      {
      }

      allSections = new List<Section>(CommunityServer.Blogs.Components.Weblogs.GetWeblogs(true, true, true).Items);

      return string.Format("{0}^{1}^{2}", groupID, weblog.SectionID, name);
    }

    [CommunityServer.Components.AjaxMethod(IncludeControlValuesWithCallBack = false)]
    public String DeleteSection(int groupID, int sectionID)
    {
      // Non-administrators get "0"; otherwise the blog is deleted and the inputs are echoed as
      // "groupID^sectionID".
      if (!IsAdministrator) return "0";
      Weblog weblog = Weblogs.GetWeblog(sectionID);
      Weblogs.Delete(weblog);
      return string.Format("{0}^{1}", groupID, sectionID);
    }
  }
}
