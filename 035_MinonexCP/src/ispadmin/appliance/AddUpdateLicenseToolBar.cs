using System;
using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.appliance
{
	/// toolbar for the view license page: enter a new license key
	public class AddUpdateLicenseToolBar : IEToolbar
	{
		protected override void OnInit(EventArgs e)
		{
			AddItem(_("MSGID_187724F1"), "update_license.aspx", "update");
		}
	}
}
