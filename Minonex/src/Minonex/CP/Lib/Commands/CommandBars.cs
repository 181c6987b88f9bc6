/*
 * Home-page panels are built as trees of CommandBar groups: a level's root bar holds its groups in
 * CommandBars, and each group holds its Command links. CommandControlPanel turns one group into a
 * ControlPanel row of icons and skips any command whose Status is false when the panel is built.
 * ISPAdminControlPanel creates its commands inline, while OrgAdminControlPanel looks them up by ID
 * in CommandGlobals.Commands. Both properties build a new tree on every read.
 */
using System.Collections;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP.Lib.Commands
{
	/// <summary>
	/// A group of commands under a title (a panel of a home page); the panel of a whole level holds its groups
	/// in CommandBars.
	/// </summary>
	public class CommandBar
	{
		public readonly string ID;
		private readonly string titleId;
		/// <summary>
		/// Links shown in this group's own panel.
		/// </summary>
		public readonly ArrayList Commands = new ArrayList();
		/// <summary>
		/// Nested groups; only a level's root bar fills this list, and CommandControlPanel never
		/// reads it.
		/// </summary>
		public readonly ArrayList CommandBars = new ArrayList();

		public CommandBar(string id, string titleId)
		{
			ID = id;
			this.titleId = titleId;
		}

		/// <summary>
		/// Looked up again from titleId on every read.
		/// </summary>
		public string Title { get { return GlobalStrings.GetString(titleId); } }

		/// <summary>
		/// Returns the bar so that calls can be chained; a null command is dropped, so an ID
		/// missing from a CommandCollection (which gives null) leaves no empty slot.
		/// </summary>
		public CommandBar Add(Command command)
		{
			if (command != null)
				Commands.Add(command);
			return this;
		}

		/// <summary>
		/// Returns void, so nested groups cannot be chained and are added one statement at a time.
		/// </summary>
		public void Add(CommandBar bar)
		{
			CommandBars.Add(bar);
		}
	}

	/// <summary>The panel of a CommandBar: its title and an icon for each command offered now (Command.Status).</summary>
	public class CommandControlPanel : ControlPanel
	{
		public CommandControlPanel(CommandBar bar)
		{
			ID = bar.ID;
			Title = bar.Title;
			ControlPanelRow row = AddItemRow();
			foreach (Command command in bar.Commands)
			{
				// Commands built with a null condition are always shown; the others are checked
				// here, once per panel build.
				if (!command.Status())
					continue;
				ControlPanelIcon icon = new ControlPanelIcon();
				icon.Text = command.Name;
				icon.NavigationUrl = command.NavigationUrl;
				icon.Target = command.Target;
				// No separator is inserted, so with IconPath "/cp/icons/" the command "action_log"
				// gets "/cp/icons/action_log.gif".
				icon.Image = Globals.IconPath + command.ID + ".gif";
				row.AddItem(icon);
			}
		}
	}

	public partial class CommandGlobals
	{
		/// <summary>The home page panels of the hosting provider's administrator, pages under the ISP admin root.</summary>
		public static CommandBar ISPAdminControlPanel
		{
			get
			{
				// With an application path of "/cp", links become for example
				// "/cp/ispadmin/reseller/list.aspx".
				string root = Globals.ISPAdminPath + "/";
				CommandBar panel = new CommandBar("ispadmin", "Home");
				// The resellers group exists only when the current login has the Administrator
				// role.
				if (Globals.IsISP)
					panel.Add(new CommandBar("resellers", "Resellers")
						.Add(new Command("list_resellers", "Resellers", root + "reseller/list.aspx", null))
						.Add(new Command("list_reseller_plans", "Reseller Plans", root + "resellerplans/list.aspx", null)));
				panel.Add(new CommandBar("organizations", "Organizations")
					.Add(new Command("list_organizations", "Organizations", root + "sites/list.aspx", null))
					.Add(new Command("list_org_templates", "Organization Plans", root + "site_plans/list_org_templates.aspx", null)));
				panel.Add(new CommandBar("servers", "Servers")
					.Add(new Command("server_resources_list", "Servers", root + "rm/server/resource_list.aspx", Globals._SupportsHostingServers))
					.Add(new Command("adding_scopes", "IP Addresses", root + "ip_manager/scope_list.aspx", null))
					.Add(new Command("sdm_system_servers", "System Servers", root + "sdpmgmt/server_list.aspx", null)));
				panel.Add(new CommandBar("settings", "Settings")
					.Add(new Command("list_admins", "Administrators", root + "admins/list.aspx", null))
					.Add(new Command("contact_information_page", "Contact Information", root + "settings/contact_info_overview.aspx", null))
					.Add(new Command("settings", "Settings", root + "resellersettings/overviewsettings.aspx", null))
					.Add(new Command("isp_email_templates_list", "Email Templates", root + "email_templates/list_templates.aspx", null))
					.Add(new Command("branding", "Branding", root + "branding/default.aspx", null))
					.Add(new Command("appliance_view_license", "License", root + "appliance/view_license.aspx", null)));
				panel.Add(new CommandBar("reports", "Reports")
					.Add(new Command("usage_reports_summary_information", "Usage", root + "usage/overview.aspx", null))
					.Add(new Command("action_log", "Action Log", root + "logs/actionlog_list.aspx", null))
					.Add(new Command("appliance_sending_mass_email", "Mass Email", root + "appliance/massemail_notifn.aspx", null)));
				return panel;
			}
		}

		/// <summary>The home page panels of the site administrator: the groups of Commands; the services come before "reports".</summary>
		public static CommandBar OrgAdminControlPanel
		{
			get
			{
				// Commands builds a new collection on each get, so it is read once into a local.
				CommandCollection commands = Commands;
				CommandBar panel = new CommandBar("siteadmin", "Home");
				// import_users carries the _HasServices condition and drops out of the panel when
				// that feature is off.
				panel.Add(new CommandBar("users", "MSGID_92").Add(commands["list_users"]).Add(commands["add_user"]).Add(commands["import_users"]));
				panel.Add(new CommandBar("templates", "MSGID_310").Add(commands["list_user_templates"]).Add(commands["email_templates"]));
				panel.Add(new CommandBar("reports", "Reports").Add(commands["action_log"]));
				return panel;
			}
		}
	}
}
