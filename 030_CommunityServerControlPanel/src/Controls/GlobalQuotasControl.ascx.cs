/*
 * Shows and saves the site-wide gallery quotas for image count and disk space. On the first
 * request, Load fills the two text boxes from the gallery configuration. When the configuration is
 * file-only, it shows the file-only notice and hides the options instead. Save is public and is
 * not wired to any event here, so it runs only when something calls it.
 */
using System;
using CommunityServer.Galleries.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class GlobalQuotasControl : BaseGalleryAdminControl
	{
		protected HelpIcon Helpicon7;
		protected FormLabel Formlabel6;
		protected HelpIcon Helpicon8;
		protected FormLabel Formlabel8;
		protected System.Web.UI.WebControls.TextBox ImageQuota;
		protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator4;
		protected HelpIcon Helpicon9;
		protected FormLabel Formlabel9;
		protected System.Web.UI.WebControls.TextBox DiskQuota;
		protected CommunityServer.ControlPanel.Controls.FileOnlyStatusMessage FOStatus;
		protected System.Web.UI.WebControls.PlaceHolder OptionHolder;
		protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator5;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if( ! IsPostBack)
			{
				GalleryConfiguration config =  GalleryConfiguration.Instance(false);
				
				if(config.FileOnly)
				{
					FOStatus.Visible = true;
					this.OptionHolder.Visible = false;
				}
				else
				{
					ImageQuota.Text = config.GetFormattedImageQuota();
					DiskQuota.Text = config.GetFormattedDiskQuota();
				}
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
		}
		
		/// <summary>
		///		Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		public void Save()
		{
			// Access is checked before validation, so a non-administrator gets an AccessDenied
			// exception even when the input is invalid.
			if( ! CSContext.Current.User.IsGalleryAdministrator)
			{
				throw new CSException(CSExceptionType.AccessDenied);
			}

			if( ! Page.IsValid)
				return;

			GalleryConfiguration config =  GalleryConfiguration.Instance(false);

			// In file-only mode nothing is written, which matches the hidden option panel on load.
			if(config.FileOnly)
			{
				return;
			}
			else
			{
				// Each box is parsed by ParseQuota with the quota type it belongs to, and
				// config.Save then persists both values together.
				config.DiskQuota = config.ParseQuota(DiskQuota.Text, GalleryQuotaType.DiskQuota);
				config.ImageQuota = config.ParseQuota(ImageQuota.Text, GalleryQuotaType.ImageQuota);
			}

			config.Save();
		}
	}
}
