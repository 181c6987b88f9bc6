/*
 * Control-panel page that shows hub groups as a two-level tree: groups with parent 0 are roots,
 * and groups with a positive parent sit beneath their parent's root node. BuildGrid fills the tree
 * on first load. Two Ajax callbacks, each limited to administrators, follow. DeleteGroup removes a
 * group that has no sections or child groups. NodeMoved records a new parent after a node is
 * dragged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Hubs.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;

using CommunityServer.Controls;

using Valbeto.Glow;
using System.Web.UI;
using ResourceManager = CommunityServer.Components.ResourceManager;

namespace CommunityServer.ControlPanel.HubAdmin {
    public class GroupsPage : BaseHubAdminPage {
        protected CommunityServer.ControlPanel.Controls.ModalButton NewGroup;
        protected System.Web.UI.WebControls.Repeater HubGroupList;
        protected CommunityServer.Controls.Pager GroupsPager;
        protected Valbeto.Glow.Tree CategoriesTree;

        private void Page_Load(object sender, System.EventArgs e) {
            JavaScript.RegisterRefresh( this );
            AjaxManager.Register( this, "GroupsPage", AjaxDebug.Default | AjaxDebug.UICallbacks );

            if( !Page.IsPostBack ) {
                this.BuildGrid();
            }
        }

        protected override void OnInit( EventArgs e ) {
            InitializeComponent();
            base.OnInit( e );

            // The tree is located explicitly after base initialisation; if it is not found,
            // BuildGrid leaves the page without a tree.
            CategoriesTree = (Valbeto.Glow.Tree) CSControlUtility.Instance().FindControl( this, "CategoriesTree" );
        }

        private void InitializeComponent() {
            this.Load += new System.EventHandler(Page_Load);
        }

        [AjaxMethod( IncludeControlValuesWithCallBack = false )]
        public void DeleteGroup( int groupId ) {
            CSContext csContext = CSContext.Current;
            if( !csContext.User.IsAdministrator )
                return;

            Group group = HubGroups.GetHubGroup( groupId, false, true, true );

            // A group that no longer exists is not an error: the list is reloaded and the grid
            // rebuilt so the stale node disappears.
            if( group == null ) {
                HubGroups.GetHubGroups( false, true, true );
                BuildGrid();
                HubGroupList.DataBind();
                return;
            }

            // Sections are checked before child groups. Each refusal throws with a localized
            // message, and nothing is deleted.
            if (HasChildSections(group.GroupID))
                throw new Exception(ResourceManager.GetString("CP_Hub_GroupList_GroupNotEmptyException", "ControlPanelResources.xml"));
            if (HasChildGroups(group.GroupID))
                throw new Exception(ResourceManager.GetString("CP_Hub_GroupList_CategoryNotEmptyException", "ControlPanelResources.xml"));

            Groups.DeleteGroup( group );

            HubGroups.GetHubGroups(false, true, true);
            BuildGrid();
        }

        [AjaxMethod( IncludeControlValuesWithCallBack = true )]
        public void NodeMoved( int groupId ) {
            CSContext csContext = CSContext.Current;
            if( !csContext.User.IsAdministrator )
                return;

            Group group = HubGroups.GetHubGroup( groupId, false, true, true );

            if( group == null )
                return;

            int index = this.CategoriesTree.Nodes.IndexOfValue( groupId.ToString() );

            // A node found among the roots is moved to the top level by setting the parent to 0;
            // it is saved only if it was not already a root.
            if( index >= 0 ) { // root category
                if( group.ParentGroupID == 0 )
                    return;

                group.ParentGroupID = 0;

                Groups.UpdateGroup( group );
                return;
            }

            // Only one level below the roots is searched, and the first root containing the node
            // becomes its parent. A node found nowhere leaves the group unchanged.
            foreach( TreeNode categoryNode in this.CategoriesTree.Nodes ) {
                index = categoryNode.Nodes.IndexOfValue( groupId.ToString() );

                if( index >= 0 ) {
                    // Root node values hold group IDs as strings, as BuildGrid assigns them, so
                    // parsing recovers the new parent's ID.
                    int newParentId = int.Parse( categoryNode.Value );

                    if( group.ParentGroupID == newParentId )
                        break;

                    group.ParentGroupID = newParentId;

                    Groups.UpdateGroup( group );
                    break;
                }
            }
        }

        protected void BuildGrid() {
            List<Group> categories = GetGroups();
            List<Group> unparentedGroups = new List<Group>();
            
            if (CategoriesTree != null) {
                //Setup the Categories tree.
                foreach (Group category in categories) {
                    // Roots are added in a first pass so that children can find their parent
                    // regardless of list order. For example, group 7 with parent 3 lands under
                    // node "3" only if group 3 is a root.
                    if (category.ParentGroupID > 0) {
                        unparentedGroups.Add(category);
                        continue;
                    }

                    this.CategoriesTree.Nodes.Add(new TreeNode(category.Name, category.GroupID.ToString()));
                }

                foreach (Group category in unparentedGroups) {
                    int index = this.CategoriesTree.Nodes.IndexOfValue(category.ParentGroupID.ToString());

                    // A child whose parent is not a root, such as a grandchild, has no node to
                    // attach to and is left out of the tree.
                    if (index >= 0) {
                        TreeNode node = new TreeNode(category.Name, category.GroupID.ToString());
                        // Child nodes cannot take children, which keeps drag-and-drop within the
                        // two levels that NodeMoved understands.
                        node.CanHaveChildren = false;

                        this.CategoriesTree.Nodes[index].Nodes.Add(node);
                    }
                }

                this.CategoriesTree.DataBind();
            }
        }
        protected bool HasChildSections(int groupID)
        {
            return CommunityServer.Hubs.Components.Hubs.GetHubsByGroupID(groupID, true, false, false).Items.Count > 0;
        }
        /// <summary>
        /// Scans every hub group for one whose parent is the given ID; this reads with different
        /// flags from GetGroups.
        /// </summary>
        protected bool HasChildGroups(int groupID)
        {
            foreach (Group child in HubGroups.GetHubGroups(true, false, false))
            {
                if (child.ParentGroupID == groupID)
                    return true;
            }
            return false;
        }


        protected List<Group> GetGroups() {
            return HubGroups.GetHubGroups(false, true, true);
        }
    }
}
