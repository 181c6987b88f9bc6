/*
 * Toolbar whose two items link to the FTP service overview and configure pages.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for MsftpSvcISPSingularToolbar.
	/// </summary>
	public class MsftpSvcISPSingularToolbar : IEToolbar
	{
		public MsftpSvcISPSingularToolbar(string singularobject)
		{
			
		}


		protected override void OnInit(EventArgs e)
		{
			// Items are added in this order, overview first.
			base.AddItem(_("MSGID_WVH_13E478CA"), "overviewMSFTPSVC.aspx", "overviewMSFTPSVC");
			base.AddItem(_("MSGID_WVH_3763DA31"), "configureMSFTPSVC.aspx", "configureMSFTPSVC");
		}
	}
}
