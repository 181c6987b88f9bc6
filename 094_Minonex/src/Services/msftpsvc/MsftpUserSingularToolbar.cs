/*
 * Toolbar with two entries added in OnInit, each given a localized label, a target page
 * (overview.aspx, then edit.aspx) and a short key.
 */
using System;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.msftpsvc
{
	public class MsftpUserSingularToolbar : IEToolbar
	{
		public MsftpUserSingularToolbar ()
		{
		}

    	protected override void OnInit(EventArgs e)
   		{
			base.AddItem(_("MSGID_WVH_13E478CA"), "overview.aspx", "overview");
			base.AddItem (_("MSGID_WVH_3763DA31"), "edit.aspx", "edit");
   		}	
	}

}
