/*
 * Shows the options panel for the user's selected service: RenderCanvas creates the panel, and
 * InitializePageData fills it with that service's configuration on first load.
 */
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.users
{
	public class service_overview : UserServiceBasePage
	{
		private VirtualServiceUserOptions _options;

		protected override void InitializePageData()
		{
			_options.SetConfig(VirtualServiceUserInfo);
		}

		protected override void RenderCanvas()
		{
			Html html = new Html();

			_options = new VirtualServiceUserOptions(VirtualServiceUserInfo, SiteInfo);
			HelpId = "list_service_components";

			html += _options;
			SetHtml(html);
		}
	}
}
