using System.Collections;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP.Lib.Commands
{
	/// <summary>
	/// A task of the panel offered as a link (dashboard rows name it by its ID, the help ID of its
	/// page): its text, its page, the frame it opens in, and Status, whether it is offered now.
	/// </summary>
	public class Command
	{
		public delegate bool Condition();

		private readonly string nameId;
		private readonly Condition condition;

		public Command(string id, string nameId, string navigationUrl, Condition condition)
		{
			ID = id;
			this.nameId = nameId;
			NavigationUrl = navigationUrl;
			this.condition = condition;
		}

		public readonly string ID;
		public readonly string NavigationUrl;
		/// <summary>Frame the page opens in; null keeps the frame of the link.</summary>
		public string Target;

		public string Name { get { return GlobalStrings.GetString(nameId); } }

		public bool Status() { return condition == null || condition(); }
	}

	/// <summary>Commands by ID; an unknown ID gives null.</summary>
	public class CommandCollection
	{
		private readonly Hashtable commands = new Hashtable();

		public void Add(Command command) { commands[command.ID] = command; }

		public Command this[string id] { get { return (Command)commands[id]; } }
	}

	public partial class CommandGlobals
	{
		/// <summary>The site administrator's commands, their pages under the site admin root.</summary>
		public static CommandCollection Commands
		{
			get
			{
				string root = Globals.OrgAdminPath + "/";
				CommandCollection commands = new CommandCollection();
				commands.Add(new Command("list_users", "MSGID_234", root + "users/list.aspx", null));
				commands.Add(new Command("add_user", "MSGID_1027", root + "users/add_user.aspx", null));
				// As the users list offers it: only where the panel has services.
				commands.Add(new Command("import_users", "MSGID_94", root + "users/import_users.aspx", Globals._HasServices));
				commands.Add(new Command("list_user_templates", "MSGID_310", root + "usertemplates/list_user_templates.aspx", null));
				commands.Add(new Command("email_templates", "Email Templates", root + "email_templates/list_templates.aspx", null));
				commands.Add(new Command("action_log", "Action Log", root + "logs/actionlog_list.aspx", null));
				return commands;
			}
		}
	}
}
