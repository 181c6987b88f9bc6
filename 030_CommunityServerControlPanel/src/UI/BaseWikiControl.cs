/*
 * Gives control-panel wiki controls their page as a BaseWikiPage and its current wiki; off such a
 * page, CurrentWiki dereferences null.
 */
using CommunityServer.Wikis.Components;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseWikiControl : BaseControl
	{
		public BaseWikiControl() : base()
		{
		}

		protected BaseWikiPage WikiPage
		{
			get
			{
				return PanelPage as BaseWikiPage;
			}
		}

		protected Wiki CurrentWiki
		{
			get
			{
				return WikiPage.CurrentWiki;
			}
		}
	}
}
