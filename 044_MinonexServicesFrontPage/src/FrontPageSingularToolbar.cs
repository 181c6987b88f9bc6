/*
 * Toolbar for the site-level FrontPage pages; OnInit adds a single localized item that links to
 * configureFPSE.aspx.
 */
using System;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.FrontPage
{
	public class FrontPageSingularToolbar : IEToolbar {

		public FrontPageSingularToolbar(string singularobject)
		{
			
		}

		protected override void OnInit(EventArgs e) 
		{
			AddItem(_("MSGID_WVH_2E30124"),				"configureFPSE.aspx",	"configureFPSE");
		}
	}
}
