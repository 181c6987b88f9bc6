/*
 * Base page for pages about one user. OnInit takes the user ID from the "userid" request value, or
 * else from the ID remembered in login-level data, and refreshes the remembered display name when
 * the user changes. UserInfo is loaded from the provisioning engine on first access and cached for
 * the page instance. Subclasses fill in InitializePageData, which runs on first load only, and
 * RenderCanvas, which RenderForm calls while turning exceptions into an error message.
 */
using System;
using Minonex.CP.Lib;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.users
{
	public class UserPage : SiteAdminPage
	{
		protected int UserID = -1;

		private UserInfo _UserInfo;

		protected override void OnInit(EventArgs e)
		{
			try
			{
				bool userChanged = false;

				if (Request["userid"] != null)
				{
					// A non-numeric userid throws FormatException, which the catch swallows,
					// leaving UserID at -1 and the remembered selection unchanged.
					UserID = int.Parse(Request["userid"]);
					if (Globals.LoginLevelData["SelectedUserID"] == null || (int)Globals.LoginLevelData["SelectedUserID"] != UserID)
					{
						Globals.LoginLevelData["SelectedUserID"] = UserID;
						userChanged = true;
					}
				}
				else
				{
					UserID = (int)Globals.LoginLevelData["SelectedUserID"];
				}

				if (Globals.LoginLevelData["SelectedUserName"] == null || userChanged)
				{
					string userName = UserInfo.User.FullName;
					// Falls back to the login name when the full name is null or empty.
					if (userName == null || userName == "")
					{
						userName = UserInfo.User.UserName;
					}
					Globals.LoginLevelData["SelectedUserName"] = userName;
				}
			}
			catch (FormatException)
			{
			}

			this.Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				EnsureChildControls();
				InitializePageData();
			}
		}

		protected virtual void InitializePageData()
		{
		}

		protected virtual void RenderCanvas()
		{
		}

		protected UserInfo UserInfo
		{
			get
			{
				if (_UserInfo == null)
				{
					_UserInfo = ProvEngine.GetUserInfo(UserKey);
				}
				return _UserInfo;
			}
		}

		protected UserKey UserKey
		{
			get { return new UserKey(UserID); }
		}

		public override void RenderForm()
		{
			try
			{
				RenderCanvas();
			}
			catch (Exception ex)
			{
				SetErrorMessage(ex);
			}
		}
	}
}
