/*
 * Keeps a tree of nodes in view state and renders it as nested lists of its expanded branches,
 * plus a hidden field holding the whole tree as text and a client script settings object. On
 * postback, LoadViewState first restores the old nodes and selected value. LoadPostData then
 * parses the hidden field and builds a new node list in its place. Markup and CanHaveChildren are
 * carried over from old nodes found by value. The selection is held only as a node value, so it
 * outlives each rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Valbeto.Glow
{
    /// <summary>A node of a Glow Tree: text (and optional markup shown instead), value and child nodes.</summary>
    [Serializable]
    public class TreeNode
    {
        private string text;
        private string html;
        private string value;
        private bool isExpanded;
        private bool canHaveChildren;
        /// <summary>
        /// True by default, so nodes made in code count as having their children unless set
        /// otherwise.
        /// </summary>
        private bool isLoaded = true;
        private readonly TreeNodeCollection nodes = new TreeNodeCollection();

        public TreeNode() { }

        public TreeNode(string text, string value)
        {
            this.text = text;
            this.value = value;
        }

        public string Text { get { return text; } set { text = value; } }

        /// <summary>Markup shown for the node; when empty the encoded Text is shown.</summary>
        public string Html { get { return html; } set { html = value; } }

        public string Value { get { return value; } set { this.value = value; } }
        public bool IsExpanded { get { return isExpanded; } set { isExpanded = value; } }

        /// <summary>Whether nodes may be placed under it (by the user or loaded on demand).</summary>
        public bool CanHaveChildren { get { return canHaveChildren; } set { canHaveChildren = value; } }

        /// <summary>False when its children are to be fetched on demand (GetSubNodesClientFunction).</summary>
        public bool IsLoaded { get { return isLoaded; } set { isLoaded = value; } }

        public TreeNodeCollection Nodes { get { return nodes; } }
    }

    /// <summary>The child nodes of a tree or node.</summary>
    [Serializable]
    public class TreeNodeCollection : IEnumerable
    {
        private readonly List<TreeNode> nodes = new List<TreeNode>();
        /// <summary>
        /// Dropped when the collection is serialized into view state, so a restored collection has
        /// a null Tree.
        /// </summary>
        [NonSerialized]
        private readonly Tree tree;

        public TreeNodeCollection() { }

        /// <summary>A list of nodes for the given tree that is not (yet) part of it, e.g. sub nodes built for a call-back.</summary>
        public TreeNodeCollection(Tree tree)
        {
            this.tree = tree;
        }

        /// <summary>The tree the nodes are made for (null when not given).</summary>
        public Tree Tree { get { return tree; } }

        public int Count { get { return nodes.Count; } }
        public TreeNode this[int index] { get { return nodes[index]; } }
        public void Add(TreeNode node) { nodes.Add(node); }
        public void Insert(int index, TreeNode node) { nodes.Insert(index, node); }
        public void Remove(TreeNode node) { nodes.Remove(node); }
        public void Clear() { nodes.Clear(); }

        /// <summary>Index of the first node (of this level) with that value; -1 if none.</summary>
        public int IndexOfValue(string value)
        {
            // Looks only at this level, not at child nodes. It compares with ==, so a null value
            // matches the first node whose Value is null.
            return nodes.FindIndex(delegate(TreeNode n) { return n.Value == value; });
        }

        public IEnumerator GetEnumerator() { return nodes.GetEnumerator(); }
    }

    /// <summary>
    /// A tree of nodes the user may expand, select and (with EnableDragAndDrop) rearrange in the
    /// browser. The tree as the browser holds it comes back in a hidden field: the first line
    /// "selected:" + the selected node's value, then one line per node, depth first:
    /// depth ":" value ":" text ":" expanded(1/0), value and text URL-encoded. On postback the
    /// nodes are rebuilt from it (markup of nodes that were there before is kept).
    /// </summary>
    public class Tree : WebControl, IPostBackDataHandler
    {
        /// <summary>
        /// Not readonly because LoadViewState and LoadPostData replace the whole collection; a
        /// reference to Nodes taken before postback data is loaded goes stale.
        /// </summary>
        private TreeNodeCollection nodes = new TreeNodeCollection();
        private string selectedValue;

        public Tree() : base(HtmlTextWriterTag.Div) { }

        public TreeNodeCollection Nodes { get { return nodes; } }

        public TreeNode SelectedNode
        {
            // Searched anew on each get, depth first over all levels. When values repeat, the
            // first node in pre-order wins; a value no longer present gives null.
            get { return selectedValue == null ? null : Find(nodes, selectedValue); }
            set { selectedValue = value == null ? null : value.Value; }
        }

        public bool EnableDragAndDrop
        {
            // Defaults to false when never set.
            get { object v = ViewState["EnableDragAndDrop"]; return v != null && (bool)v; }
            set { ViewState["EnableDragAndDrop"] = value; }
        }

        public string GetSubNodesClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "GetSubNodesClientFunction", string.Empty); }
            set { ViewState["GetSubNodesClientFunction"] = value; }
        }

        public string OnNodeSelectedClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnNodeSelectedClientFunction", string.Empty); }
            set { ViewState["OnNodeSelectedClientFunction"] = value; }
        }

        public string OnNodeMovedClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnNodeMovedClientFunction", string.Empty); }
            set { ViewState["OnNodeMovedClientFunction"] = value; }
        }

        /// <summary>Expands every node on the way from the root down to node.</summary>
        public void ExpandToNode(TreeNode node)
        {
            ExpandPath(nodes, node);
        }

        /// <summary>
        /// Returns whether target is in level or below. On the way back up, each ancestor is marked
        /// expanded and the target is left as it is. E.g. A &gt; B &gt; C with target C: C matches,
        /// then B and A are expanded. Nodes are compared by reference, so a node outside this tree
        /// expands nothing.
        /// </summary>
        private static bool ExpandPath(TreeNodeCollection level, TreeNode target)
        {
            foreach (TreeNode n in level)
            {
                if (n == target || ExpandPath(n.Nodes, target))
                {
                    if (n != target)
                        n.IsExpanded = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pre-order, depth first; returns the first node with that value at any depth.
        /// </summary>
        private static TreeNode Find(TreeNodeCollection level, string value)
        {
            foreach (TreeNode n in level)
            {
                if (n.Value == value)
                    return n;
                TreeNode found = Find(n.Nodes, value);
                if (found != null)
                    return found;
            }
            return null;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Asks the page to call LoadPostData on every postback, whether or not the field's key
            // was posted.
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override object SaveViewState()
        {
            // The full node objects go into view state, so Html, CanHaveChildren and IsLoaded
            // survive to the next postback. The order must match LoadViewState.
            return new object[] { base.SaveViewState(), nodes, selectedValue };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] state = (object[])savedState;
            base.LoadViewState(state[0]);
            nodes = (TreeNodeCollection)state[1];
            selectedValue = (string)state[2];
        }

        /// <summary>The hidden field text for the current nodes and selection.</summary>
        internal string Serialize()
        {
            // A null selection is written as an empty value; LoadPostData maps empty back to null.
            StringBuilder sb = new StringBuilder("selected:" + HttpUtility.UrlEncode(selectedValue ?? string.Empty));
            Serialize(nodes, 0, sb);
            return sb.ToString();
        }

        private static void Serialize(TreeNodeCollection level, int depth, StringBuilder sb)
        {
            foreach (TreeNode n in level)
            {
                // Value and text are URL-encoded, so colons or newlines in them cannot break the
                // split. E.g. value "7", text "Home", depth 0, expanded gives "\n0:7:Home:1". A
                // null Value is written empty and so comes back as an empty string.
                sb.Append('\n').Append(depth).Append(':').Append(HttpUtility.UrlEncode(n.Value ?? string.Empty)).Append(':')
                  .Append(HttpUtility.UrlEncode(n.Text ?? string.Empty)).Append(':').Append(n.IsExpanded ? '1' : '0');
                Serialize(n.Nodes, depth + 1, sb);
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // Without the field, the nodes are kept and no change is reported.
            string posted = postCollection[postDataKey];
            if (posted == null)
                return false;
            // Taken from the restored nodes and selection before anything changes. Comparing it
            // with the text after the rebuild makes the result true when anything the field
            // carries differs.
            string before = Serialize();

            TreeNodeCollection old = nodes;
            TreeNodeCollection rebuilt = new TreeNodeCollection();
            // levels[d] is the list a node of depth d is added to; levels[0] is the new root list.
            List<TreeNodeCollection> levels = new List<TreeNodeCollection>();
            levels.Add(rebuilt);
            // Strips carriage returns so CRLF line ends split like LF.
            string[] lines = posted.Replace("\r", "").Split('\n');
            if (lines[0].StartsWith("selected:"))
            {
                // 9 is the length of "selected:".
                string selected = HttpUtility.UrlDecode(lines[0].Substring(9));
                selectedValue = selected.Length == 0 ? null : selected;
            }
            for (int i = 1; i < lines.Length; i++)
            {
                string[] parts = lines[i].Split(':');
                int depth;
                // Drops a line without four fields or a numeric depth, or one deeper than one past
                // the last accepted node. E.g. with levels [root, A's children], depth 2 is
                // skipped. Later lines are still read.
                if (parts.Length != 4 || !int.TryParse(parts[0], out depth) || depth < 0 || depth >= levels.Count)
                    continue;
                // Found by value at any depth of the old tree, so a node moved under another
                // parent keeps its old data.
                TreeNode previous = Find(old, HttpUtility.UrlDecode(parts[1]));
                TreeNode node = new TreeNode(HttpUtility.UrlDecode(parts[2]), HttpUtility.UrlDecode(parts[1]));
                node.IsExpanded = parts[3] == "1";
                if (previous != null)
                {
                    // Markup is kept only if the text is unchanged, so a renamed node shows its
                    // encoded new text. IsLoaded is not copied and is true again.
                    node.Html = previous.Text == node.Text ? previous.Html : null;
                    node.CanHaveChildren = previous.CanHaveChildren;
                }
                levels[depth].Add(node);
                levels.RemoveRange(depth + 1, levels.Count - depth - 1);
                levels.Add(node.Nodes);
            }
            // Old nodes whose lines were not posted are gone.
            nodes = rebuilt;
            return Serialize() != before;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Only expanded branches appear in the markup; the hidden field still carries every
            // node.
            RenderNodes(writer, nodes);
            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "hidden");
            // The id matches stateField in the script object; the name is the postDataKey
            // LoadPostData reads.
            writer.WriteAttribute("id", ClientID + "_state");
            writer.WriteAttribute("name", UniqueID);
            // Attribute-encoded, since the value contains newlines and any characters of node
            // text.
            writer.WriteAttribute("value", Serialize(), true);
            writer.Write(HtmlTextWriter.SelfClosingTagEnd);
            // Stored on window under ClientID; an empty function name becomes JavaScript null.
            ClientScripts.RegisterStartupScript(this, typeof(Tree), ClientID, string.Format(
                "window['{0}'] = {{ stateField : '{0}_state', enableDragAndDrop : {1}, getSubNodes : {2}, onNodeSelected : {3}, onNodeMoved : {4} }};",
                WebControlUtils.EncodeForJavaScript(ClientID), EnableDragAndDrop.ToString().ToLower(),
                GetSubNodesClientFunction == string.Empty ? "null" : GetSubNodesClientFunction,
                OnNodeSelectedClientFunction == string.Empty ? "null" : OnNodeSelectedClientFunction,
                OnNodeMovedClientFunction == string.Empty ? "null" : OnNodeMovedClientFunction), true);
        }

        private void RenderNodes(HtmlTextWriter writer, TreeNodeCollection level)
        {
            // A level with no nodes writes no empty list.
            if (level.Count == 0)
                return;
            writer.Write("<ul>");
            foreach (TreeNode n in level)
            {
                writer.WriteBeginTag("li");
                // E.g. "expanded selected"; a node with a null Value is never marked selected.
                writer.WriteAttribute("class", (n.IsExpanded ? "expanded" : "collapsed") + (n.Value != null && n.Value == selectedValue ? " selected" : string.Empty));
                writer.Write(HtmlTextWriter.TagRightChar);
                // Html is written as is; only Text is HTML-encoded.
                writer.Write(string.IsNullOrEmpty(n.Html) ? HttpUtility.HtmlEncode(n.Text) : n.Html);
                if (n.IsExpanded)
                    RenderNodes(writer, n.Nodes);
                writer.WriteEndTag("li");
            }
            writer.Write("</ul>");
        }
    }
}
