/*
 * Control panel page that shows forum groups and their nested forums as a tree, and exposes Ajax
 * methods that store drag-and-drop reordering. On the first request, DataBind builds the tree:
 * groups in sort order, each holding its forums, with child forums added by recursion. Node values
 * encode kind and ID, g:GroupID for groups and s:SectionID for forums. GroupID and SectionID query
 * string values choose which node is expanded and selected. MoveOrderForum and OrderGroups receive
 * a target position from the client and call the Sections and Groups reorder methods.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Forums
{
    using DiscussionForums = CommunityServer.Discussions.Components.Forums;

    public class ForumsSortOrder : CommunityServer.ControlPanel.UI.BaseForumPage
    {
        CSContext csContext = CSContext.Current;
        protected Valbeto.Glow.Tree theTree;
        protected override void OnInit(EventArgs e)
        {
            // Registers this page's AjaxMethod members under the name ForumsSortOrder so client
            // script can call MoveOrderForum and OrderGroups.
            AjaxManager.Register(this, "ForumsSortOrder");

            // The section IDs of the forums returned by GetDeleteForum and GetReportedForum are
            // kept as strings; each stays "-1" when the lookup returns null.
            Forum f = DiscussionForums.GetDeleteForum();
            if (f != null)
                deletedForumId = f.SectionID.ToString();

            f = DiscussionForums.GetReportedForum();
            if (f != null)
                reportingForumId = f.SectionID.ToString();


            Load += new EventHandler(Page_Load);

            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
                // The tree is built only on the first request, not on postbacks.
                if (!Page.IsPostBack)
                {
                    DataBind();
                }
        }

        public override void DataBind()
        {
            base.DataBind();

            // Groups are sorted ascending by SortOrder so their nodes appear in stored order;
            // isAdmin is passed through to the lookup.
            List<Group> groups = ForumGroups.GetForumGroups(false, isAdmin, true);
            groups.Sort(new GroupSorter(GroupSortBy.SortOrder, SortOrder.Ascending));

            Valbeto.Glow.TreeNode node;
            foreach (Group g in groups)
            {
                node = new Valbeto.Glow.TreeNode();
                node.Text = g.Name;
                node.Html = "<b>" + Globals.HtmlEncode(node.Text) + "</b>";
                node.Value = String.Format("g:{0}", g.GroupID);
                node.IsExpanded = false;
                node.CanHaveChildren = true;
                this.theTree.Nodes.Add(node);

                // The group named by the GroupID query value is expanded. It is selected only when
                // no SectionID is given, since a forum node below it takes the selection
                // otherwise.
                if (g.GroupID == csContext.GetIntFromQueryString("GroupID", -1))
                {
                    node.IsExpanded = true;
                    if (csContext.GetIntFromQueryString("SectionID", -1) < 0)
                    {
                        theTree.SelectedNode = node;
                    }
                }

                // AddForums returns false for a group with no forums, and such a group is shown
                // expanded because it has no children to hide.
                if (!AddForums(g.GroupID, -1, node.Nodes))
                {
                    node.IsExpanded = true;
                }

            }


        }

        /// <summary>
        /// Adds forum nodes to nodes and returns whether any were added. With sectionID above zero
        /// it lists the child sections of that forum; otherwise it lists the top-level forums of
        /// groupID. Either way they are sorted by SortOrder, and each forum that has children is
        /// filled by a recursive call with its own SectionID.
        /// </summary>
        private bool AddForums(int groupID, int sectionID, Valbeto.Glow.TreeNodeCollection nodes)
        {
            List<Section> sections;
            if (sectionID > 0)
            {
                sections = DiscussionForums.GetForum(sectionID, false, isAdmin).Sections;
                sections.Sort(new SectionSorter(SectionSortBy.SortOrder, SortOrder.Ascending));
            }
            else
            {
                PagedSet<Forum> forums = DiscussionForums.GetForumsByForumGroupID(groupID, false, isAdmin, true, true);
                sections = new List<Section>();
                foreach (Forum f in forums.Items)
                {
                    sections.Add(f);
                }

                sections.Sort(new SectionSorter(SectionSortBy.SortOrder, SortOrder.Ascending));
            }
            if (sections.Count == 0)
                return false;

            Valbeto.Glow.TreeNode node;
            foreach (Forum f in sections)
            {
                node = new Valbeto.Glow.TreeNode();
                node.Text = f.Name;
                // Inactive forums are drawn in red; active ones render their plain Text.
                if (!f.IsActive)
                    node.Html = "<span style=\"color: #f00;\">" + Globals.HtmlEncode(node.Text) + "</span>";
                node.Value = String.Format("{0}:{1}", "s", f.SectionID);
                node.IsExpanded = false;
                node.CanHaveChildren = true;
                nodes.Add(node);
                if (f.Sections.Count > 0)
                {
                    AddForums(f.GroupID, f.SectionID, node.Nodes);
                }
                else
                {
                    // Leaf forums are marked expanded.
                    node.IsExpanded = true;
                }

                // The forum matching the SectionID query value becomes the selected node, so a
                // nested forum is visible when the page opens.
                if (f.SectionID == csContext.GetIntFromQueryString("SectionID", -1))
                {
                    theTree.SelectedNode = node;
                    // Expand the node selected
                    theTree.ExpandToNode(node);
                }
            }
            return true;
        }

        #region Ajax Functions
        /// <summary>
        /// Moves a forum to another group or parent when needed, then puts it at position index.
        /// When either changes, the forum is saved with its new GroupID and ParentID, and every
        /// descendant gets the new GroupID through MoveSubForum; descendants keep their ParentID
        /// since they stay under the moved forum. Example: a forum with SortOrder 2 dropped at
        /// index 5 passes 6 to MoveOrReOrder, while one with SortOrder 7 dropped at 5 passes 5.
        /// </summary>
        [AjaxMethod(IncludeControlValuesWithCallBack = false)]
        public string MoveOrderForum(int sectionID, int toGroupId, int toSectionId, int index)
        {
            Forum forum = DiscussionForums.GetForum(sectionID, false, isAdmin);
            // is the Forum move is to the same level, just changing the order
            if (forum.GroupID != toGroupId || forum.ParentID != toSectionId)
            {
                forum.GroupID = toGroupId;
                forum.ParentID = toSectionId;

                DiscussionForums.Update(forum);

                // if child forums exist re-create the group
                if (forum.Sections.Count > 0)
                {
                    foreach (Forum f in forum.Sections)
                    {
                        // recursive call for each sub/child forum
                        MoveSubForum(f, toGroupId);
                    }
                }
            }

            // if source sort order is < destination sort then increment destination by one
            if (forum.SortOrder < index)
                index++;


            // set the forum to its new parent and sort order
            Sections.MoveOrReOrder(toGroupId, sectionID, index);

            // The Ajax caller receives the fixed string success.
            return "success";
        }



        /// <summary>
        /// Moves a group to position index with the same adjustment as MoveOrderForum: a group with
        /// SortOrder 1 dropped at 3 is passed to ReOrder as 4, and one with SortOrder 4 dropped at
        /// 3 stays at 3.
        /// </summary>
        [AjaxMethod(IncludeControlValuesWithCallBack = false)]
        public string OrderGroups(int groupId, int index)
        {
            Group group = ForumGroups.GetForumGroup(groupId, false);

            // if source sort order is < destination sort then increment destination by one
            if (group.SortOrder < index)
                index++;


            Groups.ReOrder(groupId, index);

            return "success";
        }
        #endregion
        /// <summary>
        /// Sets groupID on this forum and, depth-first, on every forum below it, saving each one;
        /// ParentID is left unchanged.
        /// </summary>
        protected void MoveSubForum(Forum forum, int groupID)
        {
            forum.GroupID = groupID;
            DiscussionForums.Update(forum);
            if (forum.Sections.Count > 0)
            {
                foreach (Forum f in forum.Sections)
                {
                    // recursive call for each sub/child forum
                    MoveSubForum(f, groupID);
                }
            }
        }


        protected string reportingForumId = "-1";
        protected string deletedForumId = "-1";
        /// <summary>
        /// Read once when the page object is created and passed as the isAdmin argument to the
        /// forum and group lookups on this page.
        /// </summary>
        private bool isAdmin = CSContext.Current.User.IsForumAdministrator;
    }
}
