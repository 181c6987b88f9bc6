/*
 * Menu item condition that shows the item only while the forum application is enabled.
 */
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Controls
{
	#region Forms
	public class ForumsItemValidator : IMenuItem
	{
		public bool IsValid(System.Web.HttpContext context)
		{
			bool forumEnabled = ApplicationSet.Applications[ApplicationType.Forum].Enabled;

			return(forumEnabled);
		}
	}
	#endregion
}
