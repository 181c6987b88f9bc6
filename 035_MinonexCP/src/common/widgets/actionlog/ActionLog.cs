using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.I18N;
using Minonex.WVH;

namespace Minonex.CP.common.widgets.actionlog
{
	/// <summary>The engine's action log entries matching a search (the pages' time range); only actions, not their steps.</summary>
	public class ActionLogDataSource : DBDataSource
	{
		private SearchObject search;

		public ActionLogDataSource(SearchObject search)
		{
			this.search = search;
		}

		protected override DataView GetData(SearchObject filter)
		{
			SearchObject all = new SearchObject();
			all.Comparisons.AddRange(search.Comparisons);
			all.Comparisons.AddRange(filter.Comparisons);
			all.AddComparison(new Comparison("ParentActionID", 0));
			DataTable table = new DataTable("Fliplist Data Table");
			table.Columns.Add("id", typeof(string));
			table.Columns.Add("user", typeof(string));
			table.Columns.Add("action", typeof(string));
			table.Columns.Add("status", typeof(string));
			table.Columns.Add("starttime", typeof(DateTime));
			table.Columns.Add("endtime", typeof(DateTime));
			ActionLogList list = ConnectionManager.CurrentProvEngine().GetActionLogList(all);
			itemCount = list.totalCount;
			foreach (ActionLogData action in list.actions)
				table.Rows.Add(action.ActionID.ToString(), action.UserName, ActionLogCommon.Text(action), _(action.Status),
					ActionLogCommon.ClientTime(action.StartTime), ActionLogCommon.ClientTime(action.EndTime));
			return table.DefaultView;
		}
	}

	/// <summary>The action log list of the ISP's or a site's administrator; choosing an action raises Command with its id.</summary>
	public class ActionLogFliplist : Fliplist
	{
		private ActionLogListView view;
		/// <summary>The list shows the actions' ids.</summary>
		public bool DisplayIDColumn = true;

		public ActionLogFliplist(ActionLogListView view)
		{
			this.view = view;
		}

		protected override void OnInit(EventArgs e)
		{
			ID = view == ActionLogListView.ISPView ? "isp_actionlog" : "site_actionlog";
			if (DisplayIDColumn)
				AddColumn("id", _("ID"));
			AddColumn("starttime", _("Start time"), true, false, true);
			AddColumn("endtime", _("End time"), true, false, false);
			AddColumn("user", _("MSGID_179"), true, true, false);
			AddColumn("action", _("Action"), true, true, false);
			AddColumn("status", _("MSGID_261"), true, false, false);
			ActionsColumn actions = new ActionsColumn("id", _("MSGID_892"));
			actions.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Details);
			actions.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(actions);
			base.OnInit(e);
		}
	}

	/// <summary>
	/// The detail of one action of the action log: its own row, then its steps; steps that have steps of
	/// their own fold open by a click (tmpfunction gives the script).
	/// </summary>
	public class ActionLogCommon
	{
		/// <summary>The action name of the engine's import of users (its steps: one per user, each with its own steps).</summary>
		public const string ImportUsersAction = "ImportUsers";

		private static string _(string text)
		{
			return GlobalStrings.GetString(text);
		}

		/// <summary>A date as the range search takes it (year-month-day without leading zeros), from the date entered.</summary>
		public static string parsedate(string date)
		{
			return DateTime.Parse(date).ToString("yyyy-M-d");
		}

		/// <summary>An engine time in the browser's time zone (the offset the login page took).</summary>
		public static DateTime ClientTime(DateTime time)
		{
			return time.AddHours(Globals.ClientTimezoneOffset() / 60d);
		}

		/// <summary>What the action did, in the user's language.</summary>
		public static string Text(ActionLogData action)
		{
			return Minonex.ActionLog.Format(_(action.Action), action.Arguments);
		}

		public static ActionLogData GetAction(int actionID)
		{
			ActionLogData[] found = Find("ActionID", actionID);
			if (found.Length == 0)
				throw new InternalErrorException(_("MSGID_355"));
			return found[0];
		}

		public static ActionLogData[] GetSteps(int actionID)
		{
			return Find("ParentActionID", actionID);
		}

		private static ActionLogData[] Find(string field, int id)
		{
			SearchObject search = new SearchObject();
			search.AddComparison(new Comparison(field, id));
			return ConnectionManager.CurrentProvEngine().GetActionLogList(search).actions;
		}

		public static bool IsImportUser(int actionID)
		{
			return GetAction(actionID).Action == ImportUsersAction;
		}

		public static Control ActionDetailTable(int actionID)
		{
			Table table = NewTable(GetAction(actionID));
			foreach (ActionLogData step in GetSteps(actionID))
				AddRow(table, step, 1, null);
			return table;
		}

		internal static Table NewTable(ActionLogData action)
		{
			Table table = new Table();
			table.CssClass = "actionlog-detail";
			TableRow head = new TableRow();
			foreach (string title in new string[] { _("Action"), _("MSGID_179"), _("Start time"), _("End time"), _("MSGID_261") })
			{
				TableHeaderCell cell = new TableHeaderCell();
				cell.Text = HtmlUtil.Encode(title);
				head.Cells.Add(cell);
			}
			table.Rows.Add(head);
			AddRow(table, action, 0, null);
			return table;
		}

		/// <summary>A row of the table, indented by its level; a row under a folding row (parentRowID) starts hidden.</summary>
		internal static TableRow AddRow(Table table, ActionLogData action, int level, string parentRowID)
		{
			TableRow row = new TableRow();
			row.ID = "action" + action.ActionID;
			if (parentRowID != null)
			{
				row.Attributes["data-parent"] = parentRowID;
				row.Style["display"] = "none";
			}
			foreach (string text in new string[] { Text(action), action.UserName, ClientTime(action.StartTime).ToString(),
				ClientTime(action.EndTime).ToString(), _(action.Status) })
			{
				TableCell cell = new TableCell();
				cell.Text = HtmlUtil.Encode(text);
				row.Cells.Add(cell);
			}
			row.Cells[0].Style["padding-left"] = (level * 20) + "px";
			table.Rows.Add(row);
			return row;
		}

		/// <summary>The script that folds a row's steps open and shut (rows naming it in data-parent).</summary>
		public static Control tmpfunction()
		{
			return new LiteralControl("<script type=\"text/javascript\">function toggleActionSteps(id){var rows=document.getElementsByTagName('tr');"
				+ "for(var i=0;i<rows.length;i++)if(rows[i].getAttribute('data-parent')==id)"
				+ "rows[i].style.display=rows[i].style.display=='none'?'':'none';}</script>");
		}
	}

	/// <summary>
	/// The detail of an import of users: its steps (one per user) each fold open to that user's steps.
	/// With RecreateFirstLevel unset, the user steps fetched for the action before (in this login) are shown again.
	/// </summary>
	public class ActionLogCommonX
	{
		public static bool RecreateFirstLevel = true;

		public static Control ActionDetailTable(int actionID)
		{
			string key = "actionlog-firstlevel-" + actionID;
			ActionLogData[] users = RecreateFirstLevel ? null : Globals.LoginLevelData[key] as ActionLogData[];
			if (users == null)
			{
				users = ActionLogCommon.GetSteps(actionID);
				Globals.LoginLevelData[key] = users;
			}
			Table table = ActionLogCommon.NewTable(ActionLogCommon.GetAction(actionID));
			foreach (ActionLogData user in users)
			{
				TableRow row = ActionLogCommon.AddRow(table, user, 1, null);
				row.Attributes["onclick"] = "toggleActionSteps('" + row.ID + "')";
				foreach (ActionLogData step in ActionLogCommon.GetSteps(user.ActionID))
					ActionLogCommon.AddRow(table, step, 2, row.ID);
			}
			return table;
		}

		public static Control tmpfunction()
		{
			return ActionLogCommon.tmpfunction();
		}
	}
}
