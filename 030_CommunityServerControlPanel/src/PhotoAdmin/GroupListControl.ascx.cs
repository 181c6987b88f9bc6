/*
 * Lists gallery groups in an admin grid and deletes them on request. Page_Load sets the add-new
 * link. On the first plain request only, it fills the grid through buildGrid, which takes the list
 * from GetGroups, converts it to a DataTable and passes it to the base grid class. ConfigureGrid
 * adds the pager and a link on each group name. Deletes arrive through the grid's DeleteCommand
 * event, which OnInit wires, and go to UpdateDb, which checks gallery-admin rights and refuses
 * groups that still hold sections.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;
using CommunityServer.Components;
using CommunityServer;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.PhotoAdmin
{
	/// <summary>
	///	  Summary description for GroupListControl.
	/// </summary>
	public class GroupListControl : CommunityServer.ControlPanel.UI.BaseGalleryAdminGridControl
	{
		private const string EditGroupUrl	= "GroupForm.aspx?GroupID={0}";

		protected System.Web.UI.WebControls.CheckBox chkConfirmInsert;
		protected System.Web.UI.WebControls.CheckBox chkConfirmUpdate;
		protected System.Web.UI.WebControls.CheckBox chkConfirmDelete;
		

		protected ComponentArt.Web.UI.Grid Grid1;
		protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol1;
		protected CommunityServer.ControlPanel.Controls.ModalLink NewGroup;

		private void Page_Load(object sender, System.EventArgs e)
		{
			NewGroup.Text = ResourceManager.GetString( "CP_PhotosAdmin_GroupList_AddNew" );
            // The add link passes GroupID -1 in the form URL in place of an existing group id.
            NewGroup.Url = String.Format( EditGroupUrl, "-1" );

			// Only the first plain request builds and binds the grid; postbacks and callbacks skip
			// it.
			if (!Page.IsPostBack && !GalleryAdminPage.IsCallBack)
			{
				buildGrid();
				Grid.DataBind();
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			
			base.OnInit(e);


			// Each delete raised by the grid goes through Grid_DeleteCommand to UpdateDb with the
			// command "DELETE".
			Grid.DeleteCommand += new ComponentArt.Web.UI.Grid.GridItemEventHandler(this.Grid_DeleteCommand);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Passed to GalleryGroups.GetGroups as its third argument; it starts true and UpdateDb
		/// sets it true again.
		/// </summary>
		private bool IsEdit = true;

		private void UpdateDb(ComponentArt.Web.UI.GridItem item, string command)
		{
			// Users who are not gallery administrators get an exception before anything is read or
			// changed.
			if(!CSContext.Current.User.IsGalleryAdministrator)
				throw new CSException( CSExceptionType.UnknownError );

			IsEdit = true;

			// Only the "DELETE" command is handled; any other command string does nothing.
			switch(command)
			{
				case "DELETE":

					Group galleryGroup = GalleryGroups.GetGroup( int.Parse( item["GroupID"].ToString() ), false, true, true );

					// A group that still has child sections is not deleted; the exception carries
					// the localized not-empty message instead.
					if( GalleryGroups.HasChildSections( galleryGroup.GroupID ) )
					{
						throw new ReadOnlyException( ResourceManager.GetString("CP_PhotosAdmin_GroupList_GroupNotEmptyException") );
					}
					else
					{
						Groups.DeleteGroup( galleryGroup );
					}
					break;
			}
		}


		private void Grid_DeleteCommand(object sender, ComponentArt.Web.UI.GridItemEventArgs e)
		{
			UpdateDb(e.Item, "DELETE");
		}

		protected override void buildGrid()
		{
            System.Collections.Generic.List<Group> dt = GetGroups();

			Grid.DataSource = CommunityServer.Components.CADataConverter.ToDataTable(dt, typeof(Group) );
			RecordCount = dt.Count;

			base.buildGrid();
		}

		protected override void ConfigureGrid()
		{
		    AddGridPagerTemplate("Name");
            // The ## ... ## part is filled per row with that row's GroupID, so each Name links to
            // gallerylist.aspx for its own group.
            AddGridHrefTemplate("gallerylist.aspx?GroupID=## DataItem.GetMember(\"GroupID\").Text ##", "Name");
		}

        protected System.Collections.Generic.List<Group> GetGroups()
        {
            return GalleryGroups.GetGroups(false, true, IsEdit);
        }
	}
}
