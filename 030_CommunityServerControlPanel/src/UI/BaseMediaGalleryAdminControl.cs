/*
 * Base control for media gallery admin screens that exposes the hosting page as a
 * BaseMediaGalleryAdminPage, or null otherwise.
 */
using CommunityServer.Controls;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseMediaGalleryAdminControl : BaseControl
	{
		public BaseMediaGalleryAdminControl()
		{

		}

		protected BaseMediaGalleryAdminPage MediaGalleryAdminPage
		{
			get	{return PanelPage as BaseMediaGalleryAdminPage;}
		}


	}
}
