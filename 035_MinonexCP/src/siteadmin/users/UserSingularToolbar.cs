/*
 * Toolbar for a single user's page, built from that user's info; it keeps the user's key and a
 * userid query suffix for redirects. It handles three commands. Resume and suspend call the
 * provisioning engine and then return to the user overview. Dive-in logs in as the user, sets the
 * icon path from the parent's default skin and redirects to the user admin area. Failures are
 * shown as an error message on the page.
 */
using System;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.WVH;
using CommandEventArgs = System.Web.UI.WebControls.CommandEventArgs;
using CommandEventHandler = System.Web.UI.WebControls.CommandEventHandler;

namespace Minonex.CP.siteadmin.users
{
	internal class UserSingularToolbar : IEToolbar
	{
		private string _param;
		private UserInfo _userInfo;
		private UserKey _userID;

		public UserSingularToolbar(UserInfo info)
		{
			MenuPosition = IEToolbar.Position.Left;
			NeedSeparator = true;
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);

			_userInfo = info;
			_userID = info.User.UserID;
			// For example, a key with ID 42 gives "?userid=42".
			_param = String.Format("?userid={0}", ((Key)_userID).ID);
		}

		private void OnToolbarCommand(object sender, CommandEventArgs e)
		{
			// Command names other than the three below are ignored.
			switch (e.CommandName)
			{
				case "suspendresumeuser?resumeuser":
					SuspendResumeUser(true, _("MSGID_108"));
					break;
				case "suspendresumeuser?suspenduser":
					SuspendResumeUser(false, _("MSGID_827"));
					break;
				case "diveIn":
					AutoLogin();
					break;
			}
		}

		protected void SuspendResumeUser(bool enabled, string errorMsg)
		{
			try
			{
				IProvEngineConn ipe = ConnectionManager.CurrentProvEngine();
				if (enabled)
				{
					ipe.ResumeUser(_userID);
				}
				else
				{
					ipe.SuspendUser(_userID);
				}
				Context.Response.Redirect("overview.aspx" + _param);
			}
			catch (Exception ex)
			{
				Page.SetErrorMessage(errorMsg, ex);
			}
		}

		protected void AutoLogin()
		{
			// The redirect after this block runs whether or not the login succeeded.
			try
			{
				ConnectionManager.AutoLogin(_userInfo.User.UserName);

				IProvEngineConn ipe = ConnectionManager.CurrentProvEngine();
				int skinID = ipe.GetUsersParentsDefaultSkin();

				string skin;
				// Skin IDs 0 and 1 map to the system default skin; any other ID is used as the
				// folder name, so 5 gives ".../styles/5/images/icons/".
				if (skinID == 0 || skinID == 1)
				{
					skin = Constants.SYSTEMS_DEFAULT_SKIN;
				}
				else
				{
					skin = skinID.ToString();
				}

				Globals.LoginLevelData["IconPath"] = Globals.CssPath + "/styles/" + skin + "/images/icons/";
			}
			catch (Exception ex)
			{
				Page.SetErrorMessage(_("MSGID_325"), ex);
			}

			((System.Web.UI.Page)Page).Response.Redirect(Globals.UserAdminPath, false);
		}
	}
}
