/*
 * Defines a list of forwarding addresses with one address column and a delete action, whose
 * command is passed on to the parent's command handler.
 */
using System;
using Minonex.Lib.UI.Fliplist;
using System.Web.UI.WebControls;

namespace Minonex.Services.mail
{
	public class EmailForwardList : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			ID = "emailforwards";
			this.Title = _("MSGID_MAIL_20225F4F");

			//Name
			this.AddColumn("ForwardAddress", _("MSGID_MAIL_34B57795"), true, false, false);

			//Actions column
			ActionsColumn column = new ActionsColumn("ForwardAddress");
			column.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Delete);
			// Delete clicks surface as commands of the hosting control rather than being handled
			// here.
			column.Command += new System.Web.UI.WebControls.CommandEventHandler(this.ParentCommandHandler);
			column.ItemStyle.Width = new Unit(120, UnitType.Pixel);

			this.AddColumn(column);
		}
	}
}
