/*
 * Wiki control panel home page; its Load handler is empty, so only the base class and markup drive
 * it.
 */
using System;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.ControlPanel.ManageWikis
{
	public class WikisHome : BaseWikiPage
	{
		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);

			base.OnInit (e);
		}

		private void Page_Load(object sender, EventArgs ec)
		{
		}
	}
}
