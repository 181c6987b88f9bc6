using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Fliplist;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// The records of a zone (or, with isRevPtr, the pointers of a reverse zone) with edit and remove
	/// actions; the pages (msdns_list, msdns_revlist) get the row's DNSRecord ("myDNSRecords", filled
	/// by DNSRecordListData) as the command argument. Named by those pages, declared nowhere.
	/// </summary>
	internal class DNSRecordList : Fliplist
	{
		public string zonename = "";
		public bool isRevPtr;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			ID = isRevPtr ? "dnsrevrecords" : "dnsrecords";
			Title = zonename;
			ShowAlwaysAllItems = true;

			ActionsColumn actionsColumn = new ActionsColumn("myDNSRecords");
			actionsColumn.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Edit);
			actionsColumn.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Remove);
			actionsColumn.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(actionsColumn);

			AddColumn("Host", _("MSGID_1035"), true, true, false);
			AddColumn("Type", "Type", true, false, false);
			AddColumn("Data", "Data", false, true, false);
		}
	}
}
