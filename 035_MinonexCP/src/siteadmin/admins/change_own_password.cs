namespace Minonex.CP.siteadmin.admins
{
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Xml.Serialization;
    
	using Minonex.Lib.UI;
	using Minonex.Lib.Backend;
	using Minonex.WVH;
	using Minonex.CP.Lib;

	public class change_own_password : SiteAdminPage
	{
		PasswordForm m_password_form;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if( !this.Page.IsPostBack)
			{
				this.EnsureChildControls();
				
				//get the user's name and login name
				//and load the form
				m_password_form.LoadForm( Globals.WorkingUserInfo.User.FullName,
					Globals.WorkingUsername);
			}
		}
		
		/// <summary>
		/// This method is a sink to events fired by child controls.
		/// </summary>
		public override void Action_Handler(object sender, CommandEventArgs e)
		{	
			switch(e.CommandName)
			{
				case "cancel": 
					this.Response.Redirect("list.aspx");
					break;							
				case "save":
					if( Page.IsValid)
					{
						try
						{
							Change_Password();
							Response.Redirect("overview.aspx",false);
						}
						catch( Exception ex)
						{
							string msg = this.@_("MSGID_1059");
							this.SetErrorMessage( msg, ex);
						}
					}
					break;
			}
		}
		
		private void Change_Password()
		{
			//get the login id
			string login = Globals.WorkingUsername;

			//get the admin userinfo from provengine
			IProvEngineConn prov_engine = ConnectionManager.CurrentProvEngine();
			UserInfo user_info = prov_engine.GetAdminUserInfo( new UserKey(login) );

			//get the password data from the form
			IDictionary password_data = m_password_form.GetFormData();
			string oldpassword = (string)password_data["oldpassword"];
			
			//encrypt the old password
			string oldpassword_encrypt = Util.SimpleEncrypt( oldpassword,Util.USERPWD_KEY);

			//compare the existing password with the one entered in the form
			if( oldpassword_encrypt != user_info.User.EPassword)
			{
				throw new InvalidOldPasswordException();
			}

			//set the new password
			user_info.User.Password = (string)password_data["password"];
			
			//save the new password
			prov_engine.SetAdminUserData( user_info.User,
				(string)password_data["oldpassword"]);

			//change the loginpass in the login object,
			//if user has logged in manually 
			if( !ConnectionManager.IsAutoLoggedIn)
			{
				prov_engine.SetLoginPass( user_info.User.Password);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
