/*
 * Moderation base page with no role check of its own. It runs only the base Authorize and then
 * SetLocation.
 */
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseModerationPage : PanelPage
    {
	    public BaseModerationPage()
        { }

		protected override void Authorize()
		{
			base.Authorize();
		    SetLocation();
		}
	}
}
