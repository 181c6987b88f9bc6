using System;
using ComponentArt.Web.UI;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Discussions;
using CommunityServer.Galleries;

namespace CommunityServer.ControlPanel.Photos
{
	/// <summary>
	/// Summary description for ManageCategoriesControl.
	/// </summary>
	public class ManageCategoriesControl : BaseGalleryControl
	{
        protected ManageCategoriesTreeControl ManageCategoriesTreeControl1;
        protected ManageCategoryDetailsControl ManageCategoryDetailsControl1;
        protected ComponentArt.Web.UI.Splitter Splitter1;
		protected System.Web.UI.WebControls.Label debugComment;
		
		/// <summary>
		/// The tree and the details pane start on the same CategoryID; 0 is used when the query
		/// string does not give one.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			ManageCategoriesTreeControl1.CategoryID = ManageCategoryDetailsControl1.CategoryID = CSContext.Current.GetIntFromQueryString("CategoryID", 0);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        /// <summary>
        /// Keeps the details pane on the category picked in the tree. Nothing shown here wires this
        /// handler up.
        /// </summary>
        private void ManageCategoriesTreeControl1_TreeChanged(object sender, EventArgs e)
        {
			debugComment.Text = "Caught TreeChanged Event! (" + ((ManageCategoriesTreeControl)sender).CategoryID.ToString() + ")";
            ManageCategoryDetailsControl1.CategoryID = ((ManageCategoriesTreeControl)sender).CategoryID;
		}
	}
}
