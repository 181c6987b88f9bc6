/*
 * Lists forums in a control panel grid, optionally limited to one forum group chosen from a
 * dropdown. Page_Load resolves the group ID from the dropdown or the GroupID query string, and
 * then, on a first non-callback request, fills the dropdown and builds and binds the grid. Picking
 * a group redirects to the same path with GroupID in the query string, so each group is shown on a
 * fresh request. buildGrid filters the forums by group and by the current user's access, then
 * feeds them to the grid as a table sorted by group name. ConfigureGrid defines the link and
 * checkmark columns, and Grid_DeleteCommand removes forums when their rows are deleted.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ComponentArt.Web.UI;

using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Discussions.Components;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Urls;

using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Forums
{
	public class ForumListControl : BaseForumGridControl
	{		
		protected ComponentArt.Web.UI.Grid Grid1;
		protected CommunityServer.ControlPanel.Controls.ResourceControl FeedbackFilterLabel;
		protected DropDownList AdminGroupList;

		/// <summary>
		/// -1 means all groups. Any other value keeps only forums whose GroupID matches.
		/// </summary>
		int groupID = 0;
		protected string DeleteWarning;
		
		#region Event Handlers

		protected override void OnInit( EventArgs e )
		{
			this.Load += new System.EventHandler( this.Page_Load );
			AdminGroupList.SelectedIndexChanged += new EventHandler( AdminGroupList_SelectedIndexChanged );
			EnableSearchBox = true;

			base.OnInit( e );
			this.Grid.DeleteCommand += new ComponentArt.Web.UI.Grid.GridItemEventHandler(Grid_DeleteCommand);
		}

		private void Page_Load( object sender, System.EventArgs e )
		{
			// On a plain GET the dropdown has no items yet when this runs, so the query string
			// decides. For example, "?GroupID=3" gives 3, and a missing parameter gives -1.
			if ( !Globals.IsNullorEmpty( AdminGroupList.SelectedValue ) )
				groupID = Globals.SafeInt( AdminGroupList.SelectedValue.ToString(), -1 );
			else
				groupID = CSContext.Current.GetIntFromQueryString( "GroupID", -1 );

			// Filled on every load, postbacks included, so the value is always set.
			DeleteWarning = ResourceManager.GetString("CP_Forums_SectionEdit_DeleteForumVerify");

			if ( !Page.IsPostBack && !ForumPage.IsCallBack )
			{
				BindGroupList();
				ConfigurePage();
				buildGrid();
				Grid.DataBind();
			}
		}

		private void BindGroupList()
		{
			List<Group> forumGroups = ForumGroups.GetForumGroups( true, true, false );

			foreach ( Group g in forumGroups )
				this.AdminGroupList.Items.Add( new ListItem( g.Name, g.GroupID.ToString() ) );

			// Add the Forum Group List item
			this.AdminGroupList.Items.Insert( 0, new ListItem( ResourceManager.GetString( "CP_Forums_Home_ForumGroup" ), "-1" ) );
		}

		private void ConfigurePage()
		{
			ListItem li = this.AdminGroupList.Items.FindByValue( groupID.ToString() );
			if ( li != null )
				li.Selected = true;
		}


			protected override void buildGrid()
			{
				List<Section> forums = GetForums();
				// Keeps only the forums for which the current user passes the access check with
				// this permission value.
				forums = Sections.FilterByAccessControl(forums, (Permission)72057594037927936L, CSContext.Current.User);

				DataTable dt = CADataConverter.ToDataTable( forums, typeof( Section ) );

				dt.DefaultView.Sort = "GroupName";

				this.Grid.DataSource = dt;
				RecordCount = dt.Rows.Count;
				ApplyUserSettings();
			
			// The grid's GroupBy is set only when grouping is enabled; the GroupName sort above
			// applies either way.
			if (EnableGrouping)
				{
					Grid.GroupBy = "GroupName ASC";
				}	
			}

		#endregion

		#region Event Handlers

		void AdminGroupList_SelectedIndexChanged( object sender, EventArgs e )
		{
			string url = "{0}?GroupID={1}";

			// Redirecting rather than rebinding makes the chosen group arrive as GroupID on a
			// non-postback request, where Page_Load rebuilds the grid.
			url = string.Format( url, Request.Path, this.AdminGroupList.SelectedValue );
			Response.Redirect( url );
		}

		#endregion

		#region Data Access

		protected List<Section> GetForums()
		{

			List<Section> forums = new List<Section>(Discussions.Components.Forums.GetForums( true, false, false, false ).Items);
			List<Section> filteredForums = new List<Section>();

			// With all groups selected, entries with SectionID 0 are still excluded.
			if ( groupID == -1 )
			{
				foreach ( Forum f in forums )
				{
					if ( f.SectionID != 0 )
						filteredForums.Add( f );
				}
			}
			else
			{
				foreach ( Forum f in forums )
				{
					if ( f.GroupID == groupID )
						filteredForums.Add( f );
				}
			}

			return filteredForums;
		}

		protected List<Group> GetGroups()
		{
			return ForumGroups.GetForumGroups( false, true, false );
		}

		protected override void ConfigureGrid()
		{

			AddGridCheckMarkTemplate( "IsActive" );
			UrlsData globalUrl = Globals.GetSiteUrls().UrlData;
			// The "## ... ##" parts are client-side grid expressions evaluated per row, so each
			// Edit link gets that row's SectionID.
			string formatUrl = globalUrl.FormatUrl("forums_ControlPanel_EditForum", "##  DataItem.GetMember('SectionID').Text ##");
			this.AddGridHrefTemplate( formatUrl, "Name" );
			// The three links (edit, view, delete) are paired by position with the captions and
			// style classes in the next two arrays. Delete calls the client deleteRow with the
			// row's client ID, which leads to DeleteCommand.
			string[] globalTemplates1 = new string[] { formatUrl, "## DataItem.GetMember('Url').Text ##", "javascript:deleteRow(\"## DataItem.ClientId ##\");" };
			string[] globalTemplates1Class = new string[] { ResourceManager.GetString( "CP_Blog_GridCol_Edit" ), ResourceManager.GetString( "CP_Blog_GridCol_View" ), ResourceManager.GetString( "CP_Blog_GridCol_Delete" ) };
			string[] globalTemplates1Style = new string[] { "CommonTextButton", "CommonTextButton", "CommonTextButton" };
			AddGridHrefTemplate( globalTemplates1, globalTemplates1Class, globalTemplates1Style, "Url", " " );
			AddGridPagerTemplate("Name","GroupName","IsActive");
			}

		private void Grid_DeleteCommand(object sender, GridItemEventArgs e)
		{
			// A SectionID that does not parse gives 0. Solution forums and album feedback forums
			// are never deleted here, even if their row is removed.
			Forum f = Discussions.Components.Forums.GetForum( Globals.SafeInt( e.Item["SectionID"].ToString(), 0 ), false, true );
			if ( f != null && f.ForumType != ForumType.ForumSolution && f.ForumType != ForumType.AlbumFeedbackForum )
				Sections.DeleteSection( f );
		}


		#endregion
	}
}
