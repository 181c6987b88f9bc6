/*
 * Exposes the hosting page as a BaseGalleryAdminPage, or null otherwise.
 */
namespace CommunityServer.ControlPanel.UI
{
	public class BaseGalleryAdminControl : BaseControl
	{
		protected BaseGalleryAdminPage GalleryAdminPage
		{
			get { return Page as BaseGalleryAdminPage; }
		}
	}
}
