// Stand-in for ComponentArt.Web.UI.TreeView (commercial control suite, not served by any registry):
// a tree of nodes rendered as nested HTML lists of links, and as <SiteMap><item .../></SiteMap> XML
// for branches loaded on demand (ContentCallbackUrl).
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
	public class TreeViewNode
	{
		private readonly TreeViewNodeCollection nodes = new TreeViewNodeCollection();

		public string ID { get; set; }
		public string Text { get; set; }
		public string Value { get; set; }
		public string ImageUrl { get; set; }
		public string Target { get; set; }
		public bool ShowCheckBox { get; set; }
		public bool Checked { get; set; }
		public bool EditingEnabled { get; set; }
		public bool DraggingEnabled { get; set; }
		public bool DroppingEnabled { get; set; }
		public string NavigateUrl { get; set; }
		/// <summary>URL answering the node's children as XML, asked when the node is opened.</summary>
		public string ContentCallbackUrl { get; set; }
		public string CssClass { get; set; }
		public string HoverCssClass { get; set; }
		public bool Expanded { get; set; }
		public TreeViewNodeCollection Nodes { get { return nodes; } }

		/// <summary>Clears the check of this node and of every node below it.</summary>
		public void UnCheckAll()
		{
			Checked = false;
			foreach (TreeViewNode child in nodes)
				child.UnCheckAll();
		}

		internal void WriteXml(StringBuilder sb)
		{
			sb.Append("<item");
			Attribute(sb, "Text", Text);
			Attribute(sb, "NavigateUrl", NavigateUrl);
			Attribute(sb, "ContentCallbackUrl", ContentCallbackUrl);
			Attribute(sb, "CssClass", CssClass);
			if (Expanded)
				Attribute(sb, "Expanded", "true");
			if (nodes.Count == 0)
			{
				sb.Append("/>");
				return;
			}
			sb.Append(">");
			foreach (TreeViewNode child in nodes)
				child.WriteXml(sb);
			sb.Append("</item>");
		}

		private static void Attribute(StringBuilder sb, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
				sb.Append(' ').Append(name).Append("=\"").Append(HttpUtility.HtmlAttributeEncode(value)).Append('"');
		}
	}

	public class TreeViewNodeCollection : List<TreeViewNode>
	{
	}

	public class TreeView : WebControl, IPostBackDataHandler
	{
		private readonly TreeViewNodeCollection nodes = new TreeViewNodeCollection();
		private HashSet<string> postedChecks;

		public TreeViewNodeCollection Nodes { get { return nodes; } }
		public string SelectedNodeCssClass { get; set; }
		public string ParentNodeImageUrl { get; set; }
		public string LeafNodeImageUrl { get; set; }

		/// <summary>The checked nodes at any depth; after a post back, the check boxes the browser sent.</summary>
		public TreeViewNodeCollection CheckedNodes
		{
			get
			{
				TreeViewNodeCollection list = new TreeViewNodeCollection();
				CollectChecked(nodes, list);
				return list;
			}
		}

		private void CollectChecked(TreeViewNodeCollection list, TreeViewNodeCollection into)
		{
			foreach (TreeViewNode node in list)
			{
				if (postedChecks != null && node.ShowCheckBox)
					node.Checked = postedChecks.Contains(node.ID);
				if (node.Checked)
					into.Add(node);
				CollectChecked(node.Nodes, into);
			}
		}

		public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
		{
			postedChecks = new HashSet<string>(postCollection.GetValues(UniqueID) ?? new string[0]);
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			if (Page != null)
				Page.RegisterRequiresPostBack(this);
		}

		/// <summary>The nodes as XML: &lt;SiteMap&gt;&lt;item Text NavigateUrl ...&gt;...&lt;/SiteMap&gt;.</summary>
		public string GetXml()
		{
			StringBuilder sb = new StringBuilder("<SiteMap>");
			foreach (TreeViewNode node in nodes)
				node.WriteXml(sb);
			return sb.Append("</SiteMap>").ToString();
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			RenderNodes(writer, nodes);
		}

		private void RenderNodes(HtmlTextWriter writer, TreeViewNodeCollection list)
		{
			if (list.Count == 0)
				return;
			writer.RenderBeginTag(HtmlTextWriterTag.Ul);
			foreach (TreeViewNode node in list)
			{
				if (!string.IsNullOrEmpty(node.CssClass))
					writer.AddAttribute(HtmlTextWriterAttribute.Class, node.CssClass);
				writer.RenderBeginTag(HtmlTextWriterTag.Li);
				if (node.ShowCheckBox)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
					writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
					writer.AddAttribute(HtmlTextWriterAttribute.Value, node.ID ?? string.Empty);
					if (node.Checked)
						writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
					writer.RenderBeginTag(HtmlTextWriterTag.Input);
					writer.RenderEndTag();
				}
				if (!string.IsNullOrEmpty(node.NavigateUrl))
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Href, node.NavigateUrl);
					writer.RenderBeginTag(HtmlTextWriterTag.A);
					writer.WriteEncodedText(node.Text ?? string.Empty);
					writer.RenderEndTag();
				}
				else
					writer.WriteEncodedText(node.Text ?? string.Empty);
				// Every node's children are written into the page at once, and Expanded,
				// ContentCallbackUrl, ImageUrl and Target are not rendered, unlike ComponentArt's
				// TreeView, which keeps collapsed branches closed and loads a branch from its
				// ContentCallbackUrl when it is opened.
				RenderNodes(writer, node.Nodes);
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}
	}
}
