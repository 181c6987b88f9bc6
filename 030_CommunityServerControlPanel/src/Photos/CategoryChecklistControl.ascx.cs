/*
 * Shows a gallery's post categories as a checkbox tree and exposes which categories are checked.
 * Page_Load builds the tree on the first request from the category list, with rows linked by
 * ParentID. It then checks any categories assigned through SelectedNodes before that point. After
 * load, SelectedNodes reads and writes the live tree checkboxes, and before load it only holds the
 * list for Page_Load to apply. The single-selection helpers and name and ID accessors all go
 * through SelectedNodes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

using CommunityServer.Controls;
using CommunityServer.ControlPanel.UI;

using ComponentArt.Web.UI;

namespace CommunityServer.ControlPanel.Photos
{
	public class CategoryChecklistControl : BaseGalleryControl
	{
		List<PostCategory> selectedNodes = null;
		protected ComponentArt.Web.UI.TreeView TreeView1;
		/// <summary>
		/// Switches SelectedNodes from the stored list to the tree itself. It stays false until
		/// Page_Load finishes.
		/// </summary>
		bool pageHasLoaded = false;

		#region Properties

		public virtual List<PostCategory> SelectedNodes
		{
			get
			{
				if ( pageHasLoaded )
					return GetSelectedNodes();

				return selectedNodes;
			}
			set
			{
				selectedNodes = value;
				if ( pageHasLoaded )
					SetSelectedNodes( value );
			}
		}

		[DefaultValue( "" )]
		public virtual string TreeCommand
		{
			get
			{
				object s = this.ViewState["TreeCommand"];
				// An unset value reads as an empty string, matching the DefaultValue attribute.
				return ( s == null ) ? "" : (string)s;
			}

			set
			{
				this.ViewState["TreeCommand"] = value;
			}
		}

		#endregion

		private void Page_Load( object sender, System.EventArgs e )
		{
			if ( !Page.IsPostBack )
			{
				buildTree();
				if ( SelectedNodes != null )
					SetSelectedNodes( SelectedNodes );
			}

			// Set on postbacks too, so that later reads take the checked state from the tree
			// rather than from selectedNodes.
			pageHasLoaded = true;
		}

		#region Web Form Designer generated code
		protected override void OnInit( EventArgs e )
		{

			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit( e );
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler( this.Page_Load );

		}
		#endregion

		private void SetSelectedNodes( List<PostCategory> postCategories )
		{
			// Each top-level node is cleared first, so the new list replaces the earlier checks
			// rather than adding to them.
			foreach ( TreeViewNode node in TreeView1.Nodes )
			{
				node.UnCheckAll();

				ProcessNodeForSelected( node, postCategories );

				// If there are children, then process these children
				if ( node.Nodes.Count > 0 )
				{
					ProcessNodeForSelectedChildren( node, postCategories );
				}
			}
		}

		private void ProcessNodeForSelectedChildren( TreeViewNode node, List<PostCategory> postCategories )
		{
			foreach ( TreeViewNode sNode in node.Nodes )
			{
				ProcessNodeForSelected( sNode, postCategories );

				// If there are children, then process these children
				if ( sNode.Nodes.Count > 0 )
				{
					ProcessNodeForSelectedChildren( sNode, postCategories );
				}
			}

		}

		private void ProcessNodeForSelected( TreeViewNode node, List<PostCategory> postCategories )
		{
			foreach ( PostCategory postCategory in postCategories )
			{
				// Matching compares the node ID string with the category ID as text. A node is
				// checked when any category in the list matches, and it is never unchecked here.
				if ( node.ID == postCategory.CategoryID.ToString() )
				{
					node.Checked = true;
				}
			}
		}

		private List<PostCategory> GetSelectedNodes()
		{
			List<PostCategory> postCategories = new List<PostCategory>();
			PostCategory logView;

			foreach ( TreeViewNode node in TreeView1.CheckedNodes )
			{
				logView = new PostCategory();
				logView.Name = node.Text;
				logView.SectionID = CurrentGallery.SectionID;
				// A node ID that is not numeric yields -1. Only the name, section and ID are
				// filled on these rebuilt categories.
				logView.CategoryID = Globals.SafeInt( node.ID, -1 );
				postCategories.Add( logView );
			}

			return postCategories;
		}

		#region Public Support Routines ( Not part of IPostBackEventHandler )

		public void SetSingleSelectedNode( PostCategory pc )
		{
			if ( pc != null )
			{
				List<PostCategory> postCategories = new List<PostCategory>();
				postCategories.Add( pc );
				this.SelectedNodes = postCategories;
			}
		}

		public void SetSingleSelectedNode( int categoryID, int sectionID )
		{
			// IDs of zero or below are ignored and leave the selection unchanged. A lookup that
			// returns null is also ignored by the other overload.
			if ( categoryID <= 0 )
				return;

			this.SetSingleSelectedNode( PostCategories.GetCategory( categoryID, sectionID ) );
		}

		public int GetFirstSelectedNodeID()
		{
			foreach ( PostCategory pc in SelectedNodes )
				return pc.CategoryID;

			// -1 signals that no category is checked.
			return -1;
		}

		public string[] SelectedNodeNames()
		{
			ArrayList arr = new ArrayList();
			foreach ( PostCategory pc in SelectedNodes )
				arr.Add( pc.Name );

			return (string[])arr.ToArray( typeof( string ) );
		}

		#endregion

		private void buildTree()
		{
			List<PostCategory> postCategories = PostCategories.GetCategories( CurrentGallery.SectionID, false, true, -1 );

			PostCategory unCategorized = new PostCategory();
			// This extra category is added to the loaded list and takes part in the CategoryID 0
			// root handling below.
			unCategorized.Name = "\\";
			unCategorized.IsEnabled = true;
			postCategories.Add( unCategorized );

			DataTable dt = CADataConverter.ToDataTable( postCategories, typeof( PostCategory ) );

			foreach ( DataRow dr in dt.Rows )
			{
				// Any row with CategoryID 0 gets a null ParentID, so it becomes a root node rather
				// than a child.
				if ( dr["CategoryID"].ToString() == "0" )
				{
					dr["ParentID"] = DBNull.Value;
				}
			}

			DataSet ds = new DataSet();
			ds.Tables.Add( dt );
			// CategoryID is the parent key and ParentID the child key. Every non-null ParentID
			// must match a CategoryID in the table, or adding the relation throws.
			ds.Relations.Add(
				"NodeRelation",
				ds.Tables[0].Columns["CategoryID"],
				ds.Tables[0].Columns["ParentID"]
			);

			foreach ( DataRow dbRow in ds.Tables[0].Rows )
			{
				if ( dbRow.IsNull( "ParentID" ) )
				{
					// Root nodes are created without a checkbox, so only their descendants can be
					// checked.
					TreeViewNode newNode = CreateNode( dbRow["CategoryID"].ToString(), dbRow["Name"].ToString(), TreeView1.ParentNodeImageUrl, true, false, false );

					TreeView1.Nodes.Add( newNode );
					PopulateSubTree( dbRow, newNode );
				}
			}

		}

		private void PopulateSubTree( DataRow dbRow, TreeViewNode node )
		{
			// Walks the relation depth-first, adding each child row as a checkable leaf-styled
			// node under its parent node.
			foreach ( DataRow childRow in dbRow.GetChildRows( "NodeRelation" ) )
			{
				TreeViewNode childNode = CreateNode( childRow["CategoryID"].ToString(), childRow["Name"].ToString(), TreeView1.LeafNodeImageUrl, true, true, false );

				node.Nodes.Add( childNode );
				PopulateSubTree( childRow, childNode );
			}
		}

		private TreeViewNode CreateNode( string categoryID, string text, string imageurl, bool isExpanded, bool hasCheckmark, bool isChecked )
		{
			TreeViewNode ctvn = new TreeViewNode();
			ctvn.Text = text;
			ctvn.ImageUrl = imageurl;
			ctvn.Expanded = isExpanded;
			ctvn.ShowCheckBox = hasCheckmark;
			ctvn.Checked = isChecked;
			ctvn.ID = categoryID;
			return ctvn;
		}

		#region Events

		public event EventHandler TreeChanged;

		protected void OnPageChange( EventArgs e )
		{
			// TreeChanged is null when nothing has subscribed, and the check avoids calling it in
			// that case.
			if ( TreeChanged != null )
				TreeChanged( this, e );
		}

		#endregion
	}
}
