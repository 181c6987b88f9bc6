/*
 * Sets up the host header table for list_hostheader: a remove-only action column keyed "hhinfo",
 * then name and port columns, all built in OnInit with ShowAlwaysAllItems on.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using admin;
namespace Minonex.Services.w3svc 
{
	internal class HostHeaderList : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			ID = "hostheaders";
			Title = _("MSGID_WVH_34C20A3B");
			ShowAlwaysAllItems = true;
			// The key matches the "hhinfo" data column in HostHeaderListData, so the remove
			// command concerns that row's HostHeaderInfo.
			ActionsColumn ac = new ActionsColumn ("hhinfo");
			ac.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Remove, false);
			ac.Command += new CommandEventHandler (ParentCommandHandler);
			AddColumn (ac);
			AddColumn ("name", _("MSGID_WVH_3021DD02"), true, false, false);
			AddColumn ("port", _("MSGID_WVH_D63445"), false, false, false);
		}
	}
}
