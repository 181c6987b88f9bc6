/*
 * Code-behind for a page that edits a user's FTP settings. RenderForm creates the edit form and
 * hooks its Command event; the first, non-postback load fills it from the site and user
 * configurations. A save copies the UserLog value into the user configuration and saves it, while
 * cancel returns to overview.aspx.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Page for editing a user's FTP settings.
	/// </summary>
	public class msftp_user_edit : Minonex.Services.msftpsvc.MsFtpsvcUserAdminPage
	{
		// site which is being managed
		private	string	siteName;
		private UserAdminForms m_UserEditForm;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// populate the variables
			siteName = (string)Context.Session["SelectedSite"];

			if (!Page.IsPostBack)
			{
				// Forces child control creation so the form is in place before LoadForm runs.
				this.EnsureChildControls();
				try
				{
					// Both Config getters throw when their backend has no configuration, which
					// sends control to the catch below and then back to the default page.
					MSFTPVSCUserConfig VSCUser = VSCUBackend.Config;
					MSFTPVSCConfig VSC = VSCBackend.Config;
				
					m_UserEditForm.LoadForm(VSC, VSCUser);
				}

				catch(Exception ex)
				{		
					string strMsg = _("MSGID_WVH_4C5E52D");
					SetSessionErrorMessage(strMsg, ex);
					// unsuccessful, flash prev page.
					Response.Redirect("../../default.aspx");
				}
			}
		}
	
	
		//		 Handle Actions CANCEL, SAVE
		//		 
		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{        
			switch(e.CommandName) 
			{
				case "cancel":
					Response.Redirect("overview.aspx");
					break;
				case "save":
					// Failed validators stop the save and skip the redirect.
					if (Page.IsValid == false)
					{
						return;
					}
					try 
					{
						EditUserMetaProperties();
						Context.Response.Redirect("overview.aspx");
					} 
					catch(Exception ex) 
					{
						string msg = _("MSGID_WVH_6FF6623");
						base.SetErrorMessage((new ErrorHandler(Severity.Warning,msg,ex)).getMessage());
					}

					break;
			}
		
		}

		// edit the user property for ftp
		private void EditUserMetaProperties()
		{
			EDictionary properties;
			properties = m_UserEditForm.GetProperties();

			// Only UserLog is copied; Convert.ToBoolean gives false for a null value. VSCUBackend
			// caches its backend in a field, so the Config changed here is the one saved next.
			VSCUBackend.Config.UserLog = Convert.ToBoolean(properties["UserLog"]);

			base.VSCUBackend.SaveConfigChanges();
		}

		public override void RenderForm()
		{
			SetDiveInToolbar(new MsftpUserSingularToolbar());

			Html content = new Html() ;
			m_UserEditForm = new UserAdminForms();
			m_UserEditForm.Title = _("MSGID_WVH_28C3EF63");
			m_UserEditForm.Mode = FormTable.FormTableMode.Edit;
			base.HelpId = "iis_change_ftp_configuration";
			m_UserEditForm.Command += new System.Web.UI.WebControls.CommandEventHandler(this.Form_Action_Handler);
			content += m_UserEditForm;
			SetHtml( content );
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
		
		private void InitializeComponent()
		{    
			this.ID = "msftp_user_edit_page";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
