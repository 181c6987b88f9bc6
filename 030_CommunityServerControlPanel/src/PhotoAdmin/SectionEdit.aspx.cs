/*
 * Creates or edits a photo gallery in the admin area. Load reads SectionID and GroupID from the
 * query string, loads the gallery or makes a new one, and sets the page title and navigation item.
 * It then passes the IDs and the gallery to the shared section editor. Save lets that editor
 * persist the data and then redirects. When no gallery groups exist, the editor and save button
 * are hidden and an error status is shown.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Discussions.Components;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.PhotoAdmin
{
	public class SectionEdit : BaseGalleryAdminPage
	{

		protected CommunityServer.ControlPanel.Controls.Content DescriptionRegion;
		protected CommunityServer.ControlPanel.Controls.Content TaskRegion;
		protected ResourceLinkButton SaveButton;
		protected SectionEditControl SectionEdit1;
		protected ControlPanelSelectedNavigation SelectedNavigation1;
		protected System.Web.UI.WebControls.Literal RegionTitle;
		protected ResourceControl RegionDescription;
		protected Container Mpcontainer1;
		protected StatusMessage Status;
		
		private Gallery currentGallery = null;
		private int sectionID;
		private int groupID;
		private CSContext context;
		/// <summary>
		/// A missing SectionID defaults to -1, so it counts as new, as does any value up to 0.
		/// </summary>
		private bool isNew {get{return sectionID <= 0;}}
		/// <summary>
		/// Queries the gallery groups again each time it is read.
		/// </summary>
		private bool hasGroups {get{return GalleryGroups.GetGroups(true, true, true).Count > 0;}}

		private void Page_Load(object sender, System.EventArgs e)
		{
			context = CSContext.Current;
			sectionID = context.GetIntFromQueryString("SectionID", -1);
			groupID = context.GetIntFromQueryString("GroupID", -1);


			// Load continues after this block, so the title and editor are still prepared even
			// though they stay hidden.
			if(!hasGroups)
			{
				Status.Success = false;
				Status.Text = ResourceManager.GetString("CP_PhotosAdmin_SectionEdit_NoGalleryGroups");
				Status.Visible = true;
				
				SectionEdit1.Visible = false;
				RegionDescription.Visible = false;
				SaveButton.Visible = false;
			}
			
			if(isNew)
			{
				SelectedNavigation1.SelectedNavItem = "gallery";
				currentGallery = new Gallery();
				RegionTitle.Text = ResourceManager.GetString("CP_PhotosAdmin_SectionEdit_NewGallery");

				SectionEdit1.GroupID = this.groupID;
			}
			else
			{
				currentGallery = CommunityServer.Galleries.Galleries.GetGallery(this.sectionID);
				SelectedNavigation1.SelectedNavItem = "galleries";
				RegionTitle.Text = String.Format(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_PhotosAdmin_SectionEdit_EditGallery"), currentGallery.Name);
			}

			RegionTitle.DataBind();

			SectionEdit1.SectionID = this.sectionID;
			// The gallery object is handed to the editor only on the first request. On postbacks
			// only SectionID is set again.
			if(!Page.IsPostBack)
				SectionEdit1.Gallery = currentGallery;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
		}

		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		public void SaveButton_Click(object sender, EventArgs e)
		{
			if(!Page.IsValid)
				return;
			

			if(!SectionEdit1.Save())
			{
				return;
			}

			// A nonempty ReturnUrl takes priority; otherwise the gallery list is the target. This
			// point is reached only after the editor's Save returns true.
			if( ( context.ReturnUrl != null) && (context.ReturnUrl.Length > 0) )
			{
				context.Context.Response.Redirect(context.ReturnUrl);
			}
			else
			{
				context.Context.Response.Redirect(GalleryUrls.Instance().ControlPanel_PhotosAdmin_GalleryList);
			}

		}
	}
}
