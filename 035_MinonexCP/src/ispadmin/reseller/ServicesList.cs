/*
 * Fliplist of services with name and component columns; operations users also get a ViewUsage
 * action keyed by `ServiceID`.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;

namespace Minonex.CP.ispadmin.reseller
{
	public class ServicesList : Minonex.Lib.UI.Fliplist.Fliplist
	{
		public ServicesList()
		{ }
		protected override void OnInit (EventArgs e)
		{
			ID = "services";
			Title = _("MSGID_23");

			AddColumn ("ServiceName", _("MSGID_980"));
			AddColumn ("servicecomp", _("MSGID_39"));

			if (Globals.IsOperations) 
			{
				ActionsColumn actionsColumn = new ActionsColumn ("ServiceID", _("MSGID_892"));
				actionsColumn.Actions += new Action (ActionType.ViewUsage);
				actionsColumn.Command += new CommandEventHandler (this.Action_Command);
				actionsColumn.ItemStyle.Width = new Unit (90, UnitType.Pixel);
				AddColumn (actionsColumn);
			}
		}
		protected void Action_Command (object sender, CommandEventArgs e)
		{
			// Raises the action as this list's own command event, so the containing page handles
			// it.
			OnCommand (e);
		}
	}
}
