/*
 * Builds one system server's toolbar with an edit link and reboot, suspend or resume commands, and
 * runs the chosen command on the provisioning engine. OnInit builds the items from the server
 * given to the constructor, and OnToolbarCommand sends the command and then returns to the server
 * list.
 */
namespace Minonex.CP.ispadmin.sdpmgmt
{
	using System;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.WVH;
	using Minonex.CP.Lib;

	/// <summary>
	/// Toolbar of one system server: edit, and the reboot, suspend and resume commands of the servers list
	/// (the same messages when the engine refuses).
	/// </summary>
	public class SingularToolbar : IEToolbar
	{
		private SystemServerData server;

		public SingularToolbar(SystemServerData server)
		{
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);
			MenuPosition = Position.Left;
			NeedSeparator = true;
			this.server = server;
		}

		protected override void OnInit(EventArgs e)
		{
			AddItem(_("MSGID_31"), "server_edit.aspx?id=" + server.SystemServerID.ID, "edit");
			AddItem("Reboot", "reboot");
			// Offers suspend or resume, not both, by whether the server is enabled now.
			if (server.IsEnabled)
				AddItem(_("MSGID_412"), "suspendresume?suspend");
			else
				AddItem(_("MSGID_975"), "suspendresume?resume");
		}

		private void OnToolbarCommand(object sender, CommandEventArgs e)
		{
			IProvEngine engine = (IProvEngine)ConnectionManager.CurrentProvEngine();
			// Picked before the call so the catch shows the failed command's message; any name but
			// reboot and suspend maps to the resume message.
			string error = e.CommandName == "reboot" ? "MSGID_440" : e.CommandName == "suspendresume?suspend" ? "MSGID_135" : "MSGID_1165";
			try
			{
				if (e.CommandName == "reboot")
					engine.RebootSystemServer(server.SystemServerID);
				else if (e.CommandName == "suspendresume?suspend")
					engine.SuspendSystemServer(server.SystemServerID);
				else if (e.CommandName == "suspendresume?resume")
					engine.ResumeSystemServer(server.SystemServerID);
				else
					return;
				Context.Response.Redirect("server_list.aspx", false);
			}
			catch (Exception ex)
			{
				Page.SetErrorMessage(_(error), ex);
			}
		}
	}
}
