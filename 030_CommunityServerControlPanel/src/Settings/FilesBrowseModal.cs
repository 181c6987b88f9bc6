/*
 * On load, sets the page title from a resource format string filled with the site name.
 */
namespace CommunityServer.ControlPanel.Settings
{
	public class FilesBrowseModal : CommunityServer.ControlPanel.UI.BaseSettingsPage
	{
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			this.SetTitle(string.Format(CommunityServer.Components.ResourceManager.GetString("SiteFilesBrowseableList_Name"), base.CurrentCSContext.SiteSettings.SiteName));
		}
	}
}
