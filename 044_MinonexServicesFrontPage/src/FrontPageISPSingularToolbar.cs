/*
 * Toolbar that adds two localized items in OnInit, linking to overviewFPSE.aspx and
 * configureFPSE.aspx, each with a matching identifier.
 */
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.FrontPage
{
	public class FrontPageISPSingularToolbar : IEToolbar
	{
		public FrontPageISPSingularToolbar(string singularobject) 
		{
		}

		protected override void OnInit(System.EventArgs e) 
		{
			AddItem(_("MSGID_WVH_13E478CA"), "overviewFPSE.aspx", "overviewFPSE"); 
			AddItem(_("MSGID_WVH_2E30124"), "configureFPSE.aspx", "configureFPSE");
		}
	}
}
