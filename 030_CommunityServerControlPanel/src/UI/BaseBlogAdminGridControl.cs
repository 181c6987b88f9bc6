/*
 * Base for blog-admin grid controls. It exposes the host page as BaseBlogAdminPage, or null.
 */
namespace CommunityServer.ControlPanel.UI
{
	public class BaseBlogAdminGridControl : BaseGridControl
	{
		public BaseBlogAdminGridControl()
		{
		}
		
		protected BaseBlogAdminPage BlogAdminPage
		{
			get { return this.PanelPage as BaseBlogAdminPage; }
		}
	}
}
