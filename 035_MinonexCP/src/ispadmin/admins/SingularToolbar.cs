/*
 * A toolbar for one admin's page. For systems logins it offers edit and password links, and when
 * the logged-in admin is not the master user it also offers suspend or resume and remove for
 * non-persistent admins. Clicking a command updates or deletes the admin through the provisioning
 * engine and redirects, or shows an error message.
 */
namespace Minonex.CP.ispadmin.admins {
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.FormTable.FormButton;
	using Minonex.Lib.UI.FormTable.HelpButton;
	using Minonex.Lib.Wizard;
	using Minonex.WVH;
	using Minonex.CP.Lib;

	public class SingularToolbar : IEToolbar {

		private UserData info;

		public SingularToolbar(UserData info) {
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);
			MenuPosition = Minonex.Lib.UI.IEToolbar.Position.Left;
			NeedSeparator = true;
			this.info = info;
		}
		
		private void OnToolbarCommand(object sender, CommandEventArgs e) {
			switch(e.CommandName) {
				// Suspend and resume save the whole held UserData with only Enabled changed, then
				// return to the overview page.
				case "suspendresume?suspend":
					try {
						info.Enabled = false;
						ConnectionManager.CurrentProvEngine().SetAdminUserData(info, null);
						Context.Response.Redirect("overview.aspx");
					} catch (Exception ex) {
						Page.SetErrorMessage( _("MSGID_282"), ex);
					}
					break;
				case "suspendresume?resume":
					try {
						info.Enabled = true;
						ConnectionManager.CurrentProvEngine().SetAdminUserData(info, null);
						Context.Response.Redirect("overview.aspx");
					} catch (Exception ex) {
						Page.SetErrorMessage( _("MSGID_563" ),ex);
					}
					break;
				case "removeadmin":
					try{
						ConnectionManager.CurrentProvEngine().DeleteAdminUser(new UserKey(info.UserID));
						Context.Response.Redirect("list.aspx", false);
					} catch (Exception ex) {
						Page.SetErrorMessage( _("MSGID_903"),ex);
					}
					break;
			}
		}

		protected override void OnInit(EventArgs e) {
			IProvEngineConn cpEngine = ConnectionManager.CurrentProvEngine();
			if(cpEngine.Login.IsSystems) {
				string level = (string)Minonex.CP.Lib.Globals.LoginLevelData["AdminName"];
				// When the logged-in admin name matches the master username ignoring case, the
				// password link goes to change_own_password.aspx and no suspend or remove items
				// are offered.
				bool isSelfMasterResellerEdit = level.ToLower() == Minonex.CP.Lib.Globals.MasterUsername.ToLower();
				AddItem(_("MSGID_31"), "edit.aspx", "edit");
				if(isSelfMasterResellerEdit){
					AddItem(_("MSGID_53"), "change_own_password.aspx", "password");
				}else{
					AddItem(_("MSGID_53"), "change_password.aspx", "password");
				
					// Persistent admins can't be suspended or removed, and the item shown matches
					// the current Enabled state.
					if(!info.IsPersistent){	
						if(info.Enabled) {
							AddItem(_("MSGID_412"), "suspendresume?suspend");
						} else {
							AddItem(_("MSGID_975"), "suspendresume?resume");
						}
						AddItem( _("MSGID_22"), "removeadmin");
					}
				}
			}
		}
	}
}
