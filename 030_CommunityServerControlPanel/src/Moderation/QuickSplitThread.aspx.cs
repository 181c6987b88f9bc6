/*
 * Moderation page with an empty Load handler. Authorization and location setup come from
 * BaseModerationPage.
 */
using System;
using CommunityServer.ControlPanel.UI;

namespace CommunityServer.ControlPanel.Moderation
{
	public class QuickSplitThread : BaseModerationPage
    {

		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
		}
	}
}
