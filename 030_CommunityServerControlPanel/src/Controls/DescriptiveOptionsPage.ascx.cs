/*
 * Edits a gallery's name, description and meta tag text. The first request copies CurrentGallery's
 * values into the text boxes, and the save button writes them back and persists the gallery
 * through the gallery update call. Postbacks skip the copy, so the user's edits are still in the
 * boxes when the click handler runs.
 */
namespace CommunityServer.ControlPanel.Controls
{
	using System;
	using ComponentArt.Web.UI;
	using CommunityServer.Components;
	using CommunityServer.ControlPanel.Components;
	using CommunityServer.ControlPanel.UI;
	using CommunityServer.Galleries;
	using CommunityServer.Galleries.Components;


	/// <summary>
	///	"General Settings" Control used for the Photo Gallery Admin
	///	</summary>
	public class DescriptiveOptionsPage : BaseGalleryPage
	{
		protected System.Web.UI.WebControls.TextBox Name;
		protected System.Web.UI.WebControls.TextBox Description,News;

        protected System.Web.UI.WebControls.TextBox MetaTagDescription, MetaTagKeywords;
        protected ResourceLinkButton SaveButton;

		protected StatusMessage Status;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!Page.IsPostBack)
			{
				Name.Text = CurrentGallery.Name;
				Description.Text = CurrentGallery.Description;
				MetaTagDescription.Text = CurrentGallery.MetaTagDescription;
				MetaTagKeywords.Text = CurrentGallery.MetaTagKeywords;
			}
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
			// The click handler is attached after base.OnInit and still fires, because postback
			// events are raised after Init and Load.
			this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
		}
		#endregion


		private void SaveButton_Click( object sender, EventArgs e )
        {
			if (!Page.IsValid)
				return;
			
			CurrentGallery.Name = Name.Text;
			CurrentGallery.Description = Description.Text;
			// Only the two meta fields have HTML and XML tags stripped. Name and description are
			// stored as typed.
			CurrentGallery.MetaTagDescription = Transforms.StripHtmlXmlTags(MetaTagDescription.Text);
            CurrentGallery.MetaTagKeywords = Transforms.StripHtmlXmlTags(MetaTagKeywords.Text);

            CommunityServer.Galleries.Galleries.Update(CurrentGallery);

        }
	}
}
