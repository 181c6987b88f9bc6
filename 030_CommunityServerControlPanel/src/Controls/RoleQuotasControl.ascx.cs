/*
 * Shows one grid row per distinct role name, with that role's gallery image quota and disk quota.
 * buildGrid collects the roles and uses the stored quota where one exists, or a new
 * GalleryRoleQuota for the role otherwise, then binds them all on a single page. As each row
 * binds, Grid_ItemDataBound shows a localized "none" text in place of any quota equal to -1. Disk
 * quotas are formatted through the gallery configuration.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;
using CommunityServer.ControlPanel.Components;
using ComponentArt.Web.UI;


namespace CommunityServer.ControlPanel.Controls
{
	public class RoleQuotasControl : BaseGalleryAdminGridControl
	{
		protected CheckBox chkConfirmInsert;
		protected CheckBox chkConfirmUpdate;
		protected Grid Grid1;
		protected CheckBox chkConfirmDelete;		
		protected ArrayList permissionChanges;

		/// <summary>
		/// The resource file that holds the "none" text for quotas of -1.
		/// </summary>
		private string resourceFile = "ControlPanelResources.xml";
        GalleryConfiguration config = GalleryConfiguration.Instance();

		private void Page_Load(object sender, System.EventArgs e)
		{
			if( !Page.IsPostBack && !GalleryAdminPage.IsCallBack){
				
				buildGrid();
				
				Grid.DataBind();
			}
		}
        private void Grid_ItemDataBound(object sender, GridItemDataBoundEventArgs e)
        {
            Literal imageTotal = (Literal)e.Content.FindControl("imageText");
            Literal diskTotal = (Literal)e.Content.FindControl("diskText");

            string noneText = CommunityServer.Components.ResourceManager.GetString("CP_PhotosAdmin_Quotas_None", resourceFile);

            // An image quota of -1 shows the "none" text. Any other value is shown as its plain
            // number.
            if (imageTotal != null)
                imageTotal.Text = Convert.ToInt32(e.Item["ImageQuota"]) == -1
                                      ? noneText
                                      : e.Item["ImageQuota"].ToString();

            // A disk quota of -1 shows the "none" text. Any other value is formatted by
            // GetFormattedDiskQuota.
            if (diskTotal != null)
                diskTotal.Text = Convert.ToInt32(e.Item["DiskQuota"]) == -1
                                     ? noneText
                                     : config.GetFormattedDiskQuota(Convert.ToInt32(e.Item["DiskQuota"]));
        }

        #region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);

            Grid.ItemDataBound += new ComponentArt.Web.UI.Grid.ItemDataBoundEventHandler(this.Grid_ItemDataBound);

		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler (this.Page_Load);
		}
		#endregion

		/// <summary>
		/// buildGrid: this method actually configures the grid for the desired view of the dataStore.
		/// </summary>
		protected override void buildGrid()
		{
			System.Collections.ArrayList roles = Roles.GetRoles();
			// Keyed by role name, so rows come out in name order. A later role with the same name
			// is skipped by the ContainsKey check.
			SortedList hashRoleQuotas = new SortedList();
			foreach( Role role in roles )
			{
				if ( !hashRoleQuotas.ContainsKey( role.Name ) )
				{
					if ( GalleryRoleQuotas.Exists( role.RoleID ) )
						hashRoleQuotas.Add( role.Name, GalleryRoleQuotas.GetRoleQuota( role.RoleID ) );
					else
						hashRoleQuotas.Add( role.Name, new GalleryRoleQuota( role.RoleID ) );
				}
			}

            // The quota objects are taken in key order, so the grid follows the role-name order.
            Grid.DataSource = CADataConverter.ToDataTable(new ArrayList(hashRoleQuotas.Values), typeof(GalleryRoleQuota));
            
			RecordCount = hashRoleQuotas.Count;

			ApplyUserSettings();
			// The very large page size keeps every role on one page, and the footer is hidden.
			Grid.PageSize = 99999;
			Grid.ShowFooter = false;
		}

		
	}
}
