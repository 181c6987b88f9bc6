/*
 * Attaches an empty load handler to a moderation page, so the page's behaviour comes from its base
 * class.
 */
namespace CommunityServer.ControlPanel.Moderation
{
	public class MoveThread : CommunityServer.ControlPanel.UI.BaseModerationPage
	{
		protected override void OnInit(System.EventArgs e)
		{
			base.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
