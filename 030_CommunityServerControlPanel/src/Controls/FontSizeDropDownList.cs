/*
 * Fills a drop-down list with four font-size choices when it is constructed, so pages can use it
 * without adding items themselves.
 */
namespace CommunityServer.ControlPanel.Controls
{
	public class FontSizeDropDownList : System.Web.UI.WebControls.DropDownList
	{
		public FontSizeDropDownList()
		{
			// Item values run from -1 (small) to 2 (largest), with normal at 0. The visible text
			// comes from resource strings.
			base.Items.Add(new System.Web.UI.WebControls.ListItem(CommunityServer.Components.ResourceManager.GetString("Font_Small"), "-1"));
			base.Items.Add(new System.Web.UI.WebControls.ListItem(CommunityServer.Components.ResourceManager.GetString("Font_Normal"), "0"));
			base.Items.Add(new System.Web.UI.WebControls.ListItem(CommunityServer.Components.ResourceManager.GetString("Font_Large"), "1"));
			base.Items.Add(new System.Web.UI.WebControls.ListItem(CommunityServer.Components.ResourceManager.GetString("Font_Largest"), "2"));
		}
	}
}
