/*
 * Defines the mailing list table: a name column plus an actions column keyed on the "MailingList"
 * field, with an edit link to the member list page and a delete action passed to the parent's
 * command handler.
 */
using System;
using Minonex.Lib.UI.Fliplist;

namespace Minonex.Services.mail
{
	public class MailingListList : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			this.ID = "mailinglist";
			this.Title = _("MSGID_MAIL_312E8CC5");
			this.ShowAlwaysAllItems = true;

			//Name
			this.AddColumn("MailingList",_("MSGID_MAIL_3239D6E7"),true, false, false);

			//Actions column
			ActionsColumn column = new ActionsColumn("MailingList");

			column.Actions += new ActionLink(ActionType.Edit, "ListMailingListMembers.aspx?selectedMailingList={0}");
			column.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Delete);
			column.Command += new System.Web.UI.WebControls.CommandEventHandler(this.ParentCommandHandler);

			this.AddColumn(column);
		}
	}
}
