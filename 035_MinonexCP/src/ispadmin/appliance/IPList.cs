/*
 * Fliplist layout for namebased IPs. Its columns ip and usagecount match the table IPsList builds,
 * and each row gets a delete action whose command goes to the parent's handler.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.SessionState;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;

namespace Minonex.CP.ispadmin.appliance
{
    /// <summary>
    /// Fliplist for managing namebased IP's.
    /// </summary>
    public class IPList : Fliplist
    {
        protected override void OnInit(System.EventArgs e)
        {
            ID = "namebasedip";
            Title = _("Namebased IP's");

            // IP
            AddColumn("ip", _("IP"), false, false, false);

            // Usage Count
            AddColumn("usagecount", _("Usage count"), false, false, false);

            // Actions Column
            ActionsColumn ipactions = new ActionsColumn("ip", _("Actions"));
            ipactions.Actions += new Action(ActionType.Delete, false);
            // Commands from the actions go to ParentCommandHandler, so the owning page decides
            // what a delete does.
            ipactions.Command += new CommandEventHandler(ParentCommandHandler);
            ipactions.ItemStyle.Width = new Unit(120, UnitType.Pixel);
            AddColumn(ipactions);
        }
    }
}
