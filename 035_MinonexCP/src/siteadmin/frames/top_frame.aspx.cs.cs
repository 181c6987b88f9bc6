/*
 * Shows only the top band of the site-admin frameset. PrepareFrame hides the left, content and
 * footer regions of the two-column frame, and RenderForm supplies an empty Html body.
 * DefaultTarget returns "_top", the HTML target for the whole browser window rather than this
 * frame.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;

using Minonex.Win32;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.CP.Lib.UI;
using Minonex.CP.Lib.UI.Fliplist;
using Minonex.CP.Lib.UI.Controls;
using Minonex.CP.Lib.UI.FormTable;
using Minonex.CP.CommonPages;
using Minonex.CP.desktop;

using Minonex.CP.control;
using Minonex.Lib;
using Minonex.Lib.CP;
using Minonex.Lib.NLib;

using Minonex.WVH;
using Minonex.CP.siteadmin;


namespace Minonex.CP.siteadmin.frames
{
	public class top_frame : SiteAdminPage 
	{
		protected override void PrepareFrame(IBasePageFrame frame, Html html)
		{
			TwoColumnPageFrame	pFrame;

			// Assumes the frame passed in is a TwoColumnPageFrame, since the hiding below uses its
			// Left, Content and Footer regions.
			pFrame = frame as TwoColumnPageFrame;

			pFrame.Left.Visible = false;
			pFrame.Content.Visible = false;
			pFrame.Footer.Visible = false;
		}

		public override void RenderForm()
		{
			Html html = new Html ();

			SetHtml (html);
		}

        protected override string DefaultTarget
        {
            get { return "_top"; }
        }
	}
}
