/*
 * Edits the FTP service configuration of the selected site. On first load it fills an MSFTPForm
 * from the backend config, and on save it copies the form values into that config and saves them.
 * RenderForm creates the form and connects its commands, and Page_Load calls EnsureChildControls
 * first so the form exists before it is filled. Save and cancel both redirect, and a failed save
 * shows the error on the page instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib.UI;
using Minonex.ServiceComponentInstantiation.ServiceFrontend;
using Minonex.ServiceComponentInstantiation;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.WVH.ServiceFrontendPlugin;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.msftpsvc
{
	public class msftp_edit: MsFtpsvcOrgAdminPage
	{
		
		private string siteName;
		private MSFTPForm m_MSFTPForm;
		private void Page_Load(object sender, System.EventArgs e)
		{		
			siteName = (string) Context.Session["SelectedSite"];
			
			/// intialize the controls
			if (!Page.IsPostBack)
			{
				EnsureChildControls();				
				try
				{
					/// Retreive the configuration for this service
					MSFTPVSCConfig config = VSCBackend.Config;

					/// Load the data
					m_MSFTPForm.LoadForm(config);
				}
				catch (Exception ex)
				{
					// If the config cannot be read, the error is kept in the session before the
					// redirect to the default page.
					string error = _("MSGID_WVH_4C5E52D");
					this.SetSessionErrorMessage(error, ex);
					Response.Redirect( "../default.aspx" );						
				}
			}			

		}
		
		//
		///Event handler for the various button clicks.
		//
		private void Form_Action_Handler (object sender, CommandEventArgs e)
		{   
			switch (e.CommandName)
			{
				case "cancel":				
					//
					///Canceled so return to services list
					//
					Response.Redirect( "../../default.aspx" );
					break;
				case "save":	
					// Invalid input leaves the user on the form and nothing is saved.
					if (Page.IsValid)
					{
						try
						{
							EditmsftpsvcMetaProperties ();			
							// Reached only when saving did not throw; any failure adds the
							// exception text to the error shown on this page.
							Context.Response.Redirect("overview.aspx",false);
						}
						catch(Exception ex)
						{
							/// If we fail for some reason, pop up an error message box to the user
							string error = _("MSGID_WVH_6FF6623");
							SetErrorMessage(error + ex.Message);
						}
					}	
					break;
			}
		}
		
		
		/// <summary>
		/// Update the Properties for the IIS Backend
		/// </summary>
		private void EditmsftpsvcMetaProperties()
		{
			
			// Each value is written straight into the backend's config object, and nothing is
			// stored until SaveConfigChanges at the end.
			EDictionary properties = m_MSFTPForm.GetProperties();
			((MSFTPConfig) VSCBackend.Config).Timeout                     = Convert.ToUInt32(properties["Timeout"]);
			
			// Timeout must be between 1 and 2147483647. Outside that range the exception stops the
			// method before SaveConfigChanges, and a negative or non-numeric value already fails
			// in Convert.ToUInt32.
			if(((MSFTPConfig) VSCBackend.Config).Timeout < 1 || ((MSFTPConfig) VSCBackend.Config).Timeout > 2147483647 )
			{
				throw new Exception( _("MSGID_WVH_1E8E2DA5") );
			}
     
			((MSFTPConfig) VSCBackend.Config).IISPermRead                 = Convert.ToBoolean(properties["IISPermRead"]);
			((MSFTPConfig) VSCBackend.Config).IISPermWrite                = Convert.ToBoolean(properties["IISPermWrite"]);
			((MSFTPConfig) VSCBackend.Config).MessageExit                 = properties["MessageExit"].ToString();  
			((MSFTPConfig) VSCBackend.Config).MessageMaxClients           = properties["MessageMaxClients"].ToString();
			((MSFTPConfig) VSCBackend.Config).MessageWelcome              = properties["MessageWelcome"].ToString();
			((MSFTPConfig) VSCBackend.Config).SiteLogs					  = Convert.ToBoolean(properties["SiteLogs"]);
            ((MSFTPConfig) VSCBackend.Config).LogType					  = properties["LogType"].ToString();
            // Saves every property set above in one call.
            VSCBackend.SaveConfigChanges();
			
		}			

		
		/// <summary>
		/// Creates the form
		/// </summary>
		public override void RenderForm()
		{
			Html html = new Html();

			m_MSFTPForm = new MSFTPForm();
			HelpId = "iis_ftp_edit_configuration";
			m_MSFTPForm.Title = _("MSGID_WVH_32E1F174");
			m_MSFTPForm.Mode = FormTable.FormTableMode.Edit;
			// Routes the form's save and cancel commands to Form_Action_Handler.
			m_MSFTPForm.Command += new CommandEventHandler (Form_Action_Handler);
			
			html += m_MSFTPForm;

			SetHtml(html);
		}

		/// <summary>
		/// OnInit Handler
		/// Trigger the creating of the form
		/// </summary>
		/// <param name="e">Event Arguments</param>
		override protected void OnInit (EventArgs e)
		{
			// InitializeComponent runs before base.OnInit, so the page ID and Load handler are set
			// before the base initialization.
			InitializeComponent ();
			base.OnInit (e);			
		}

		/// <summary>
		/// Setup the page
		/// </summary>
		private void InitializeComponent ()
		{           			
			this.ID = "msftp_edit_page";
			this.Load += new System.EventHandler (this.Page_Load);
		}
		
	}
}
