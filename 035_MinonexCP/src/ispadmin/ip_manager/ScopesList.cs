/*
 * Defines the IP scope list shown to ISP admins. It has an Add link to addScope.aspx, a name
 * column linking by id to the scope's address page, read-only columns for start, end, total and
 * free addresses, and an actions column with delete and view. Commands from the actions column go
 * to ParentCommandHandler, and rows sort by name.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.CP;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.ip_manager
{
    using Minonex.Lib.UI;
    using Minonex.Lib.UI.Fliplist;
    using Minonex.WVH;

    class ScopesList : Fliplist
    {
        protected override void OnInit(EventArgs e)
        {
            ID = "scopes";
			this.Title = _("MSGID_65");

			this.GlobalActions.Add(new ToolbarLink(_("MSGID_67"), "addScope.aspx"));
			HLinkColumn column = new HLinkColumn("name", _("MSGID_1035"));
			column.DataNavigateUrlField = "id";
			column.DataNavigateUrlFormatString = "scope_IPs.aspx?scopeid={0}";
			this.AddColumn(column, true, true, false);
			this.AddColumn("startip", _("MSGID_472"), false, false, false);
			this.AddColumn("endip", _("MSGID_635"), false, false, false);
			this.AddColumn("total_ip_addresses", _("MSGID_527"), false, false, false);
			this.AddColumn("Free", _("MSGID_243"), false, false, false);
                        
            ActionsColumn ac = new ActionsColumn("ID", _("MSGID_892"));

            // The delete action raises a command rather than navigating, and it is handled through
            // ParentCommandHandler below.
            ac.Actions += new Action(ActionType.DELETE);
                
            ActionLink link2 = new ActionLink(ActionType.VIEW, "scope_IPs.aspx?scopeid={0}");
            link2.Init("user_actions", _("MSGID_1132"));
            ac.Actions += link2;
            
            ac.Command += new CommandEventHandler(this.ParentCommandHandler);
            ac.ItemStyle.Width = new Unit(120, UnitType.Pixel);
            this.AddColumn(ac); 

            this.SortField = "name";
        }
    }
}
