/*
 * A moderation-history page that only registers an empty Page_Load before base initialisation.
 */
using System;

namespace CommunityServer.ControlPanel.Moderation
{
	public class QuickModerationHistory : UI.BaseModerationPage
	{
		protected override void OnInit(System.EventArgs e)
		{
			Load += new EventHandler(Page_Load);

			base.OnInit(e);
		}



		private void Page_Load(object sender, EventArgs e)
		{
		}
	}
}
