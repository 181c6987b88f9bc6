/*
 * Lets a user edit the name and description of the current media gallery. The fields are filled
 * from the gallery on the first request only. Clicking save writes both back through the media
 * gallery update call and shows a success message.
 */
namespace CommunityServer.ControlPanel.MediaGalleries
{
	public class TitleAndDescriptionOptions : CommunityServer.ControlPanel.UI.BaseMediaGalleryPage
	{
		protected System.Web.UI.WebControls.TextBox GalleryTitle;

		protected CommunityServer.Controls.Editor Description;

		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton SaveButton;

		protected CommunityServer.ControlPanel.Controls.StatusMessage Status;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// This runs only on the first request, so on postback the user's typed values are not
			// overwritten before the save handler reads them.
			if (!this.IsPostBack)
			{
				this.GalleryTitle.Text = this.CurrentMediaGallery.Name;
				this.Description.Text = this.CurrentMediaGallery.Description;
			}
		}

		private void Page_Save(object sender, System.EventArgs e)
		{
			// When validation fails, the gallery is left untouched and no status is shown.
			if (this.Page.IsValid)
			{
				this.CurrentMediaGallery.Name = this.GalleryTitle.Text;
				this.CurrentMediaGallery.Description = this.Description.Text;
				CommunityServer.MediaGalleries.Components.MediaGalleries.Update(this.CurrentMediaGallery);
				this.Status.Success = true;
				this.Status.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_MediaGalleries_TitleAndDescriptionOptions_SaveSuccessful");
				this.Status.Visible = true;
			}
		}

		protected override void OnInit(System.EventArgs e)
		{
			// The handlers are attached before base.OnInit, so Page_Load is already subscribed
			// when the Load event fires.
			this.InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			base.Load += new System.EventHandler(this.Page_Load);
			this.SaveButton.Click += new System.EventHandler(this.Page_Save);
		}
	}
}
