/*
 * Toolbar for one reseller. It adds links to that reseller's pages and handles suspend and resume
 * itself: it calls the engine with the reseller's OUID, then returns to the overview.
 */
namespace Minonex.CP.ispadmin.reseller
{
	using System;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.WVH;
	using Minonex.CP.Lib;

	/// <summary>
	/// Toolbar of one reseller (the reseller pages keep the chosen reseller): its services and resources; for
	/// operations logins also edit, access control, suspend or resume, and remove.
	/// </summary>
	public class SingularToolbar : IEToolbar
	{
		private ResellerInfo info;

		public SingularToolbar(ResellerInfo info)
		{
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);
			MenuPosition = Position.Left;
			NeedSeparator = true;
			this.info = info;
		}

		protected override void OnInit(EventArgs e)
		{
			// Without a reseller, no items are added.
			if (info == null)
				return;
			if (Globals.IsOperations)
				AddItem(_("MSGID_31"), "edit.aspx", "edit");
			AddItem(_("MSGID_23"), "service_list.aspx", "services");
			AddItem("Resources", "reseller_resources.aspx", "resources");
			if (Globals.IsOperations)
			{
				AddItem("Access Control", "access_control.aspx", "access");
				// The label and command follow the reseller's current state, so only the opposite
				// action is offered.
				if (info.Reseller.IsSuspended)
					AddItem(_("MSGID_975"), "suspendresume?resume");
				else
					AddItem(_("MSGID_412"), "suspendresume?suspend");
				AddItem(_("MSGID_22"), "removemsg.aspx", "remove");
			}
		}

		private void OnToolbarCommand(object sender, CommandEventArgs e)
		{
			bool suspend = e.CommandName == "suspendresume?suspend";
			// Only the two suspend and resume commands are handled here; every other command
			// returns at once.
			if (!suspend && e.CommandName != "suspendresume?resume")
				return;
			try
			{
				IProvEngine engine = (IProvEngine)ConnectionManager.CurrentProvEngine();
				if (suspend)
					engine.SuspendReseller(info.Reseller.OUID);
				else
					engine.ResumeReseller(info.Reseller.OUID);
				// Passing false lets the request run on instead of ending it at the redirect.
				Context.Response.Redirect("overview.aspx", false);
			}
			catch (Exception ex)
			{
				// The error message follows the action that was tried.
				Page.SetErrorMessage(_(suspend ? "MSGID_282" : "MSGID_563"), ex);
			}
		}
	}
}
