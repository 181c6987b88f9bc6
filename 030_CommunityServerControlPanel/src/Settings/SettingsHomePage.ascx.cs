/*
 * Settings home page code that only attaches an empty Load handler before base initialization
 * runs.
 */
using System;

using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;

namespace CommunityServer.ControlPanel.Settings
{
	public class SettingsHomePage : BaseSettingsPage
	{
		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);

			base.OnInit (e);
		}

		private void Page_Load(object sender, EventArgs e)
		{

		}
	}
}
