/*
 * Plain holder for a client-side menu item's display and navigation strings; every field except
 * Icon starts empty.
 */
namespace CommunityServer.Controls
{
	public class ClientMenuItemFormat
	{
		public string Icon;
		public string ClientSideDisplayFunction = string.Empty;
		public string Text = string.Empty;
		public string NavigateUrl = string.Empty;
		public string ClientSideCommand = string.Empty;
		public string Target = string.Empty;
	}
}
