/*
 * Base for wiki admin controls that exposes the hosting page as a BaseWikiAdminPage, or null.
 */
namespace CommunityServer.ControlPanel.UI
{
	public class BaseWikiAdminControl : BaseControl
	{
		protected BaseWikiAdminPage WikiAdminPage
		{
			get { return this.PanelPage as BaseWikiAdminPage; }
		}
	}
}
