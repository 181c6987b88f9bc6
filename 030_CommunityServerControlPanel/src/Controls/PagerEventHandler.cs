using CommunityServer.Controls;
namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// Attach this handler to handle paging events and have paging settings stored
	/// and displayed
	/// </summary>
	public delegate void PagerEventHandler(object sender, PagerEventArgs e);
}
