/*
 * Shows the FTP settings of the selected user as read-only. On first load it reads the site config
 * and the user config from their backends and fills a UserAdminForms with both. The site's user
 * isolation mode decides, through IsCustomUserIsolation, how the form is loaded and whether
 * RenderForm adds the user toolbar. The edit command leads to edit.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.ServiceComponentInstantiation.ServiceFrontend;
using Minonex.ServiceComponentInstantiation;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.WVH.ServiceFrontendPlugin;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.msftpsvc
{
	public class msftp_user_overview : MsFtpsvcUserAdminPage
	{		
		/// <summary>
		/// The form for the screen
		/// </summary>
		
		UserAdminForms m_UserOverviewForm;
		private int m_iscustomuserisolation;

		private void Page_Load(object sender, System.EventArgs e)
		{						
			/// intialize the controls
			if (!Page.IsPostBack)
			{
				// LoadForm needs m_UserOverviewForm, which only RenderForm creates, so the
				// controls are built first.
				EnsureChildControls();
        		try
				{
					/// Retreive the configuration for this service
					MSFTPVSCConfig config = VSCBackend.Config;
					// Kept in a field so IsCustomUserIsolation can read it when the form is
					// loaded.
					m_iscustomuserisolation = ((MSFTPConfig) config).UserIsolationMode;

					MSFTPVSCUserConfig userconfig = VSCUBackend.Config;

					/// Load the data
					m_UserOverviewForm.LoadForm(config, userconfig,IsCustomUserIsolation);
				}
				catch (Exception ex)
				{
					string error = string.Format( _("MSGID_WVH_2E7A1C8E"), Helper.GetLocalizedMessage(ex) );
					SetSessionErrorMessage(error, ex);
					// On any failure the localized error goes into the session and the user is
					// sent to the default page.
					Response.Redirect("../../default.aspx");
				}

                
			}
		}

		private void Form_Action_Handler (object sender, CommandEventArgs e)
		{   
			switch (e.CommandName)
			{
				case "cancel":				
					/// Canceled so return to services list
					Response.Redirect("../../default.aspx");
					break;
				case "edit":
					Response.Redirect("edit.aspx");
					break;
			}
		}


		/// <summary>
		/// Creates the form
		/// </summary>
		public override void RenderForm()
		{

			if(IsCustomUserIsolation == true)
			{
				SetDiveInToolbar( new MsftpUserSingularToolbar() );
			}

			Html html = new Html();
			m_UserOverviewForm = new UserAdminForms();
			m_UserOverviewForm.Title = _("MSGID_WVH_28048C5");
			m_UserOverviewForm.Mode = FormTable.FormTableMode.View;
			HelpId = "iis_ftp_overview";
   
			m_UserOverviewForm.Command += new CommandEventHandler (Form_Action_Handler);
			html += m_UserOverviewForm;
			   
			SetHtml(html);
		}



		/// <summary>
		/// OnInit Handler
		/// Trigger the creating of the form
		/// </summary>
		/// <param name="e">Event Arguments</param>
		override protected void OnInit (EventArgs e)
		{
			InitializeComponent ();
			base.OnInit (e);			
		}

		/// <summary>
		/// Setup the page
		/// </summary>
		private void InitializeComponent ()
		{           			
			this.ID = "msftp_user_overview_page";
			this.Load += new System.EventHandler (this.Page_Load);
		}		

		protected bool IsCustomUserIsolation
		{
			get
			{
				// Mode 0 counts as custom isolation; any other value gives false.
				if(m_iscustomuserisolation == 0)
					return true;
				else
					return false;
			}
		}
		
	}
}
