/*
 * Shows a password form for the signed-in admin, prefilled with the admin's full and short names.
 * Save writes the new password to that admin's record through the provisioning engine and returns
 * to the return URL; cancel returns without saving.
 */
using System;
using System.Web.UI;
using Minonex.WVH;
using Minonex.Lib.UI;
using System.Web.UI.WebControls;
using Minonex.CP;

namespace Minonex.CP.ispadmin.admins
{
	public class change_password: AdminBasePage
	{
		private PasswordForm	m_password_form;

		protected override void RenderCanvas()
		{
			m_password_form = new PasswordForm(false);
			m_password_form.Title = _("MSGID_53");
			m_password_form.Command += new CommandEventHandler(Action_Handler);
			Html html = new Html();
			html += m_password_form;
			SetHtml(html);
		}

		protected override void InitializePageData()
		{
			// Forces child control creation so the form field is set before it is loaded.
			EnsureChildControls();

			if (m_password_form != null)
			{
				m_password_form.LoadForm(this.AdminFullName, this.AdminName);
			}
		}

		public override void Action_Handler(object sender, CommandEventArgs e)
		{
			switch ( e.CommandName )
			{
				case "cancel" :
					Response.Redirect(base.ReturnUrl.ToString());
					break;
				case "save" :
					if (Page.IsValid)
					{
						try
						{
							Change_Password();
								// Passing false keeps the response running, so no abort exception
								// reaches the catch below.
								Response.Redirect(base.ReturnUrl.ToString(), false);
						}
						catch(Exception ex)
						{
							SetErrorMessage(_("MSGID_1183"), ex);
						}
					}
					break;
			}
		}
		
		private void Change_Password() 
		{
			IProvEngineConn con = ConnectionManager.CurrentProvEngine();
			UserInfo adminUser = con.GetAdminUserInfo(new UserKey(this.AdminName));
			adminUser.User.Password = m_password_form.GetData();
			con.SetAdminUserData(adminUser.User, null);
			// When the changed admin is the one this connection logged in as, the connection's
			// stored password is updated to match; auto-logged-in sessions are left alone.
			if (!ConnectionManager.IsAutoLoggedIn && adminUser.User.UserName == con.Login.user)
				con.SetLoginPass(adminUser.User.Password);
		}
	}
}
