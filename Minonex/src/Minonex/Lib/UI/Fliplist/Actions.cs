using System;
using System.Collections;

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>
	/// What an action of a list row does. Several names stand for one command (the spellings the pages
	/// use); CommandName gives the command a page's handler receives ("remove", "edit", ...).
	/// </summary>
	public enum ActionType
	{
		Remove, REMOVE, ACTION_REMOVE, Delete, DELETE, DeleteJavaScript, ConfirmDeleteAction, DeleteMultiple,
		Edit, EditAction, Update,
		View, VIEW, ViewJavaScript, Details, Properties,
		Overview, Add, Command, Post, Action, Domains, Deviate, ViewUsage, D, S,
		Separator
	}

	/// <summary>An action shown in a list row (ActionsColumn); choosing it raises the column's Command.</summary>
	public class Action
	{
		public ActionType Type;
		/// <summary>Command name the handler receives.</summary>
		public string CommandName;
		/// <summary>Caption of the action.</summary>
		public string Text;
		/// <summary>The browser asks before the action is sent.</summary>
		public bool Confirm;
		private string confirmationMsg;
		/// <summary>Name of a yes/no column: the action shows only in rows where it is true (null: in every row).</summary>
		public string EnableDisplayField;
		/// <summary>Column whose value the action hands on (or puts into its address) instead of the list's key.</summary>
		public string DataField;
		/// <summary>
		/// Name of a yes/no column for an action that turns something off or on (ActionType.D): in rows where it
		/// is true the action reads OnText and sends "suspendresume?suspend", elsewhere OffText and "suspendresume?resume".
		/// </summary>
		public string StatusField;
		public string OnText;
		public string OffText;

		/// <summary>What the browser asks before the action is sent (setting it makes the action ask).</summary>
		public string ConfirmationMsg
		{
			get { return confirmationMsg != null ? confirmationMsg : Text + "?"; }
			set { confirmationMsg = value; Confirm = value != null; }
		}

		public Action(ActionType type) : this(type, IsRemove(type)) { }

		public Action(ActionType type, bool confirm)
		{
			Type = type;
			CommandName = GetCommandName(type);
			Text = GetText(type);
			Confirm = confirm || type == ActionType.DeleteJavaScript || type == ActionType.ConfirmDeleteAction;
		}

		/// <summary>An action shown only in rows whose enableDisplayField is true.</summary>
		public Action(string enableDisplayField, ActionType type) : this(type)
		{
			EnableDisplayField = enableDisplayField;
		}

		/// <summary>An off/on action: onText in rows whose statusField is true, offText in the others.</summary>
		public Action(string statusField, ActionType type, string onText, string offText) : this(type)
		{
			StatusField = statusField;
			OnText = onText;
			OffText = offText;
		}

		public Action(string enableDisplayField, string statusField, ActionType type, string onText, string offText)
			: this(statusField, type, onText, offText)
		{
			EnableDisplayField = enableDisplayField;
		}

		public static Action Overview
		{
			get { return new Action(ActionType.Overview); }
		}

		public static Action Edit
		{
			get { return new Action(ActionType.Edit); }
		}

		public static Action Remove
		{
			get { return new Action(ActionType.Remove); }
		}

		/// <summary>Shows the row's summary (command "overview").</summary>
		public static Action VIEW_SUMMARY
		{
			get
			{
				Action action = new Action(ActionType.Overview);
				action.Text = "View summary";
				return action;
			}
		}

		/// <summary>Manages the row's item (command "edit").</summary>
		public static Action MANAGE
		{
			get
			{
				Action action = new Action(ActionType.Edit);
				action.Text = "Manage";
				return action;
			}
		}

		/// <summary>A remove action (pages give it to a column as its only action: Actions = Action.DELETE).</summary>
		public static Action DELETE
		{
			get { return new Action(ActionType.DELETE); }
		}

		/// <summary>One action as a column's whole set of actions.</summary>
		public static implicit operator ActionCollection(Action action)
		{
			ActionCollection actions = new ActionCollection();
			actions.Add(action);
			return actions;
		}

		public bool IsSeparator
		{
			get { return Type == ActionType.Separator; }
		}

		public static bool IsRemove(ActionType type)
		{
			return GetCommandName(type) == "remove";
		}

		public static string GetCommandName(ActionType type)
		{
			switch (type)
			{
				case ActionType.Remove: case ActionType.REMOVE: case ActionType.ACTION_REMOVE:
				case ActionType.Delete: case ActionType.DELETE: case ActionType.DeleteJavaScript:
				case ActionType.ConfirmDeleteAction: case ActionType.DeleteMultiple:
					return "remove";
				case ActionType.Edit: case ActionType.EditAction: case ActionType.Update:
					return "edit";
				case ActionType.View: case ActionType.VIEW: case ActionType.ViewJavaScript:
				case ActionType.Details: case ActionType.Properties:
					return "view";
				case ActionType.Separator:
					return "";
				case ActionType.S:
					return "overview";
				case ActionType.D:
					return "suspendresume";
				default:
					return type.ToString().ToLower();
			}
		}

		private static string GetText(ActionType type)
		{
			switch (GetCommandName(type))
			{
				case "remove": return "Remove";
				case "edit": return "Edit";
				case "view": return "View";
				case "viewusage": return "View usage";
				case "overview": return type == ActionType.S ? "Shortcuts" : "Overview";
				default: return type.ToString();
			}
		}
	}

	/// <summary>An action that opens a page: "{0}" in the address is the row's key.</summary>
	public class ActionLink : Action
	{
		public string UrlFormat;
		/// <summary>The key is URL-encoded where it is a query value (the column's EncodeUrl sets it).</summary>
		public bool EncodeUrl = true;
		/// <summary>The frame (or window) the page opens in; null: the list's own.</summary>
		public string TargetFrame;

		public ActionLink(ActionType type, string urlFormat) : base(type, false)
		{
			UrlFormat = urlFormat;
		}

		public ActionLink(string commandName, string text, string urlFormat) : base(ActionType.Command, false)
		{
			CommandName = commandName;
			Text = text;
			UrlFormat = urlFormat;
		}

		/// <summary>Names the link's command and text.</summary>
		public void Init(string commandName, string text)
		{
			CommandName = commandName;
			Text = text;
		}

		/// <summary>The address pattern ({0} = the row's key); the same as UrlFormat.</summary>
		public string NavigateUrl
		{
			get { return UrlFormat; }
			set { UrlFormat = value; }
		}

		/// <summary>
		/// The link of one row (val: the row's key, row: its data), as the list renders it. Subclasses pick
		/// the address per row (setting NavigateUrl) and then call this.
		/// </summary>
		public virtual string RenderJavascriptValue(System.Web.UI.Control commandHandler, string val, System.Data.DataRowView row)
		{
			return GetUrl(val);
		}

		/// <summary>The address for a row: the key fills {0}, URL-encoded where it is a query value.</summary>
		public string GetUrl(object key)
		{
			string value = Convert.ToString(key);
			int at = UrlFormat.IndexOf("{0}");
			if (EncodeUrl && at > 0 && UrlFormat[at - 1] == '=')
				value = System.Web.HttpUtility.UrlEncode(value);
			return String.Format(UrlFormat, value);
		}
	}

	/// <summary>The actions of a column; pages add with +=.</summary>
	public class ActionCollection : CollectionBase
	{
		public void Add(Action action)
		{
			List.Add(action);
		}

		public Action this[int index]
		{
			get { return (Action)List[index]; }
		}

		public static ActionCollection operator +(ActionCollection actions, Action action)
		{
			actions.Add(action);
			return actions;
		}
	}
}
