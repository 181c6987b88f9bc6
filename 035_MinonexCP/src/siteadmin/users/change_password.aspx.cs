using System;
using System.Web.UI.WebControls;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.WVH.Api;


namespace Minonex.CP.siteadmin.users
{
	/// <summary>
	/// change_password.
	/// </summary>
	public class change_password : UserPage
	{
		private PasswordForm _form;

		#region Setting Page Data

		protected override void InitializePageData()
		{
			_form.LoadForm(UserInfo.User.FullName, UserInfo.User.UserName);
		}

		#endregion

		public override void Action_Handler( object sender, CommandEventArgs e )
		{
			switch (e.CommandName)
			{
				case "save":
					if( IsValid )
						Change_Password();
					break;
				case "cancel":
					Response.Redirect("list.aspx");
					break;
			}
		}

		private void Change_Password()
		{
			try
			{
				// Change login password in the database.
				UserKey user = UserKey;
				
				System.Collections.IDictionary formData = _form.GetFormData();
				string password = (string) formData["password"];

				// Passes null as the second argument and only the new password.
				ProvEngine.ChangeUserPassword( user, null, password );
				
				// If the user is the 'login user' , then change the password as well.
				UserInfo info = UserInfo;
				// When the edited user is the one logged in, and not by auto login, the stored
				// session password is updated too, so later engine calls keep working.
				if( ! ConnectionManager.IsAutoLoggedIn && info.User.UserName == ProvEngine.Login.user )
					ProvEngine.SetLoginPass( password );
					
				// Passing false keeps the redirect from aborting the thread inside this try block,
				// where the abort would be caught and shown as an error.
				Response.Redirect("list.aspx", false);

			}
			catch (Exception e)
			{
				SetErrorMessage(_("MSGID_182"), e);
			}
		}
	}	//	End of class
}	//	End of namespace
