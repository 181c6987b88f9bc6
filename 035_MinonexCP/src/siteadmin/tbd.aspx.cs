/*
 * Placeholder site-admin page that shows one localized message. Its second-level navigation
 * renders the given content into controls and adds them straight to the parent.
 */
using System.Collections;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.CP;
using Minonex.CP.Lib.Controls;

namespace Minonex.CP.siteadmin
{
	public class tbd : SiteAdminPage
	{
		protected override void PrepareSecondLevelNav(System.Web.UI.Control parent , Minonex.Lib.UI.Html content)
		{
			// Each rendered control is added to the parent in the order it was returned.
			System.Collections.ICollection controls = content.RenderToControls();
			foreach (System.Web.UI.Control control in controls)
			{
				parent.Controls.Add(control);
			}
		}

		public override void RenderForm()
		{
			Html h = new Minonex.Lib.UI.Html();
			h += new EncLabel( _("MSGID_962") );
			SetHtml( h );
		}
	}
}
