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
				default: return type.ToString();
			}
		}
	}

	/// <summary>An action that opens a page: "{0}" in the address is the row's key.</summary>
	public class ActionLink : Action
	{
		public string UrlFormat;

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
			if (at > 0 && UrlFormat[at - 1] == '=')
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
