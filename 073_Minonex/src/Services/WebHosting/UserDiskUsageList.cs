/*
 * Fliplist with a fixed ID that shows user name and disk usage columns, named to match the columns
 * UserDiskUsageListData fills.
 */
using System;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.WVH;
using Minonex.Lib.Logging;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.WebHosting
{
	public class UserDiskUsageList : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			this.ID = "userdiskusagelist";
			AddColumn("username", _("MSGID_WVH_1FB7BC61"), true, true, false);
			AddColumn("diskusage", _("MSGID_WVH_322B676A"), true, true, false);
		}
	}
}
