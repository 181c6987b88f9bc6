/*
 * Lets the ISP admin change the server bandwidth sampling interval of the FTP service component
 * instance. RenderForm sets the toolbar and builds an edit-mode MsftpSvcISPConfigureForm wired to
 * Form_Action_Handler. On the first request Page_Load asks the backend for the current interval,
 * stores it in the backend config and loads the form from that config. Save writes a new positive
 * interval to the config, persists it only when it changed, and goes to the overview page. Cancel
 * returns to the shortcuts page.
 */
using System;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH.Entity.Constants;
using Minonex.Lib.Entity.Constants;
using Minonex.Lib.Entity;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for MsftpSvcISPConfigure.
	/// </summary>
	public class MsftpSvcISPConfigure : MsftpSvcISPAdminPage
	{
		private MsftpSvcISPConfigureForm mMsftpSvcConfig;

		public MsftpSvcISPConfigure()
		{
			mMsftpSvcConfig=null;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.Page.IsPostBack)
			{
				EnsureChildControls();	
				MsftpSvcSCIConfig config	=	SCIBackend.Config;
				// The interval from the remote GetBWTimeInterval call replaces the stored value
				// before the form loads, so the form shows the server's value. The result passes
				// through ToString, so any type whose text is an integer works.
				config.ServerSamplingInterval = Convert.ToInt32(SCIBackend.Invoke("GetBWTimeInterval",null).ToString());
				try
				{
							mMsftpSvcConfig.LoadForm(config);
				}
				catch(Exception ex)
				{
							mMsftpSvcConfig.SetErrorMessage(ex.Message);					
				}
			}
		}

		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e) 
		{
			switch(e.CommandName) 
			{
				case "cancel":
					Response.Redirect("../../svc-comp-inst/shortcuts.aspx");
					break;

				case "save":
					if (Page.IsValid) 
					{
						try 
						{	
							int sampleInterval = 0;
							EDictionary properties = new EDictionary(mMsftpSvcConfig.GetFormProperties());
							// A null entry converts to 0 and lands in the error branch. A
							// non-numeric string throws FormatException.
							sampleInterval = Convert.ToInt32(properties["ServerSamplingInterval" ]);
							if ( sampleInterval  > 0)
							{							
								// Example: if the config holds 4 and the user enters 4, nothing is
								// saved and only the redirect happens. Entering 6 updates the
								// config and saves it first.
								if( SCIBackend.Config.ServerSamplingInterval != sampleInterval)
								{
									SCIBackend.Config.ServerSamplingInterval   = sampleInterval;
									SCIBackend.SaveConfigChanges();
								}
								Response.Redirect("overviewMSFTPSVC.aspx");
							}
							else 
							{							
								SetErrorMessage(_("MSGID_WVH_296B1B85"));
							}
						
 						}
						catch(FormatException)
						{
							// Errors are shown both on the page and inside the form.
							SetErrorMessage(_("MSGID_WVH_296B1B85"));
							mMsftpSvcConfig.SetErrorMessage(_("MSGID_WVH_296B1B85"));
						}
						catch(SDPException)
						{
							SetErrorMessage(_("Unable to set the Time Interval.Please verify that \"Minonex Remote Service\" is running at the server. "));
							mMsftpSvcConfig.SetErrorMessage(_("Unable to set the Time Interval.Please verify that \"Minonex Remote Service\" is running at the server. "));
						}
						catch(Exception)
						{
							SetErrorMessage(_("MSGID_WVH_47CC951"));
							mMsftpSvcConfig.SetErrorMessage(_("Unable to set the Time Interval.Please verify that \"Minonex Remote Service\" is running at the server. "));
						}
					}
					break;

				default:
					break;
			}
		}
	
		public override void RenderForm()
		{
			// The selected site is read from session, and a missing entry casts to null.
			SetDiveInToolbar(new MsftpSvcISPSingularToolbar((string)Session["SelectedSite"]));

			Html html = new Html();

			mMsftpSvcConfig				= new MsftpSvcISPConfigureForm();
			mMsftpSvcConfig.Title		= _("MSGID_WVH_10129548");
            HelpId = "wvh_changing_ftp_bandwidth_sampling_interval_settings";
			mMsftpSvcConfig.Mode		= FormTableMode.Edit;
			mMsftpSvcConfig.Command		+= new System.Web.UI.WebControls.CommandEventHandler(Form_Action_Handler);
			html						+= mMsftpSvcConfig;

			SetHtml(html);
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
			this.ID = "MsftpSvcConfigure";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
