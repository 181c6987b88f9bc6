/*
 * Defines a database-tools grid with a View action column and columns for tool name and tool type.
 * It also defines a data source that fetches the tool list from the current provisioning engine
 * and returns its default view. Commands from the actions column go to ParentCommandHandler.
 */
using System;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;

using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;

using Minonex.CP.Lib;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.appliance{	
	internal class dbtoolsDatabaseList : Minonex.Lib.UI.Fliplist.Fliplist
	{
        protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
                        this.ID = "DatabaseTools";
                        base.ShowAlwaysAllItems = true;
                        base.Title = _("MSGID_23E1A272");
                        // The actions column is keyed on the "id" field, so each View command
                        // carries that row's id.
                        Minonex.Lib.UI.Fliplist.ActionsColumn actionsColumn = new Minonex.Lib.UI.Fliplist.ActionsColumn("id");
                        actionsColumn.Actions += new Minonex.Lib.UI.Fliplist.Action(Minonex.Lib.UI.Fliplist.ActionType.View,false);
                        actionsColumn.Command += new CommandEventHandler(this.ParentCommandHandler);
                        AddColumn(actionsColumn);
                        // These column names ("toolname", "tooltype", and "id" above) must exist
                        // in the bound table, or the columns cannot bind.
                        AddColumn("toolname", _("MSGID_247F7E65"),true, false ,false);
                        AddColumn("tooltype", _("MSGID_18FC52CD"),true, false ,false);
                }
	}

        internal class DatabaseToolsListData: Minonex.Lib.DataSource
        {
            protected override DataView GetData()
            {
                IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
                // The whole table comes back as its DefaultView, with no sorting or filtering
                // applied here.
                DataTable DatabaseToolsData = provEngine.GetDBToolsList("" , null );
                return DatabaseToolsData.DefaultView;
            }
        }
} // namespace Minonex.CP.ispadmin.appliance
