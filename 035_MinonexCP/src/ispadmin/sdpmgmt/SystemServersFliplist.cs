/*
 * Lists the panel's system servers with reboot, suspend and resume actions per row.
 * SystemServersDataSource builds a DataTable from the engine's list for the current search, and
 * SystemServersFliplist sets the columns whose names match that table and passes action commands
 * to its parent's handler.
 */
using System;
using System.Data;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.Fliplist;
using Minonex.CP.Lib;
using Action = Minonex.Lib.UI.Fliplist.Action;

namespace Minonex.CP.ispadmin.sdpmgmt
{
	/// <summary>
	/// The panel's own machines: name, outside name, type, whether it is on; a machine can be rebooted, and
	/// suspended or resumed (the list's Command gets "reboot", "suspendresume?suspend" or "suspendresume?resume"
	/// with the machine's id).
	/// </summary>
	public class SystemServersFliplist : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_1078");
			AddColumn("name", _("MSGID_1035"), true, true, true);
			AddColumn("externalname", _("MSGID_681"), true, true, false);
			AddColumn("type", _("MSGID_138"), true, false, false);
			AddColumn(new StatusColumn("enabled", _("MSGID_261"), Globals.LoginLevelData["IconPath"].ToString()), true, false, false);
			ActionsColumn actions = new ActionsColumn("id", _("MSGID_892"));
			// Reboot has no display field, suspend is tied to the enabled column and resume to
			// disabled.
			actions.Actions += Command("reboot", _("Reboot"), null);
			actions.Actions += Command("suspendresume?suspend", _("Suspend"), "enabled");
			actions.Actions += Command("suspendresume?resume", _("Resume"), "disabled");
			// Commands are not handled here; they go on to the parent's handler.
			actions.Command += new System.Web.UI.WebControls.CommandEventHandler(ParentCommandHandler);
			AddColumn(actions);
			base.OnInit(e);
		}

		private static Action Command(string commandName, string text, string shownWhen)
		{
			Action action = new Action(ActionType.Command, true);
			action.CommandName = commandName;
			action.Text = text;
			action.EnableDisplayField = shownWhen;
			return action;
		}
	}

	/// <summary>The panel's machines, as the engine lists them.</summary>
	public class SystemServersDataSource : DBDataSource
	{
		protected override DataView GetData(SearchObject search)
		{
			DataTable table = new DataTable("Fliplist Data Table");
			table.Columns.Add("id", typeof(int));
			table.Columns.Add("name", typeof(string));
			table.Columns.Add("externalname", typeof(string));
			table.Columns.Add("type", typeof(string));
			table.Columns.Add("enabled", typeof(bool));
			// Holds the negation of enabled, giving the resume action a field of its own that is
			// true for servers that are off.
			table.Columns.Add("disabled", typeof(bool));
			SystemServerList servers = ConnectionManager.CurrentProvEngine().GetSystemServerList(search);
			// A null list or result leaves the table empty and itemCount unchanged.
			if (servers != null && servers.list != null)
			{
				// Takes the engine's total count, not the number of rows added here.
				itemCount = servers.totalCount;
				foreach (SystemServerData server in servers.list)
					table.Rows.Add(server.SystemServerID.ID, server.Name, server.ExternalName,
						SystemServerHelper.ServerTypeName(server.Type), server.IsEnabled, !server.IsEnabled);
			}
			return table.DefaultView;
		}
	}
}
