/*
 * A confirmation page that looks up a shared command object by the "Command" query value and lets
 * it supply the button texts, the title and the message. OK runs the command's action and
 * registers the command's closing script.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Photos
{
	/// <summary>
	/// Confirmation page for the GalleryCommand whose type name is the "Command" query value.
	/// </summary>
	public class GalleryCommandPage : BaseGalleryPage
	{
		protected Literal CommandMessage;
		protected System.Web.UI.WebControls.Button OK_Button;
		protected HtmlInputButton Cancel_Button;

		protected override void OnInit(EventArgs e)
		{
			OK_Button.Click += new EventHandler(OK_Button_Click);
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			GalleryCommand command = Command();
			OK_Button.Text = command.OK;
			Cancel_Button.Value = command.Cancel;
			Head.AddTitle(command.Title, Context);
			CommandMessage.Text = command.Message(this);
		}

		protected GalleryCommand Command()
		{
			// The same type name returns the same cached instance; a type that is unknown or not a
			// GalleryCommand throws here.
			return CommandCache<GalleryCommand>.Get(Request.QueryString["Command"]);
		}

		void OK_Button_Click(object sender, EventArgs e)
		{
			GalleryCommand command = Command();
			command.Action(this);
			// The closing script runs in the browser once the postback's page loads.
			ClientScript.RegisterStartupScript(typeof(GalleryCommandPage), "Close", command.CloseScript(this), true);
		}
	}
}
