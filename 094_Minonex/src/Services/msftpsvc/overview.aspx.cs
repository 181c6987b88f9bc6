using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.ServiceComponentInstantiation.ServiceFrontend;
using Minonex.WVH.ServiceFrontendPlugin;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Read-only overview of the FTP service, showing the bandwidth sampling interval the backend
	/// reports.
	/// </summary>
	public class MsftpSvcISPOverview: MsftpSvcISPAdminPage
	{
		
		/// <summary>
		/// The form for the screen
		/// </summary>
		MsftpSvcISPOverviewForm mMsftpSvcOverview;
		public MsftpSvcISPOverview()
		{
			mMsftpSvcOverview = null;                        
		}

		/// <summary>
		/// Onload handler
		/// Initialize the data from the config file and populate the
		/// screen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, System.EventArgs e)
		{				
			/// intialize the controls
			if (!Page.IsPostBack)
			{
				// The form is built by RenderForm, so child controls must exist before LoadForm is
				// called on it.
				EnsureChildControls();
				try
				{
					/// Retreive the configuration for this service
					MsftpSvcSCIConfig config = SCIBackend.Config;
                    
                    // Retreive the sampling interval from the SSI and store it in the config
                    config.ServerSamplingInterval = Convert.ToInt32( SCIBackend.Invoke("GetBWTimeInterval",null).ToString() );

					/// Load the data
					mMsftpSvcOverview.LoadForm(config);
					        
				}
				catch (Exception ex)
				{
					// Any load failure stays on this page as a form message rather than
					// redirecting.
					mMsftpSvcOverview.SetErrorMessage(ex.Message);
				}
			}
		}

		private void Form_Action_Handler (object sender, CommandEventArgs e)
		{   
			switch (e.CommandName)
			{
				case "cancel":				
					/// Canceled so return to services list
					Response.Redirect("../../svc-comp-inst/shortcuts.aspx");
					break;
				case "edit":
					Response.Redirect("configureMSFTPSVC.aspx");
					break;
			}
		}


		/// <summary>
		/// Creates the form
		/// </summary>
		public override void RenderForm()
		{

			// Set the dive in toolbar
			SetDiveInToolbar( new MsftpSvcISPSingularToolbar( (string)Session["SelectedSite"]) );

			Html html = new Html();
			// The form is recreated on every request, so the Command handler below must be wired
			// each time for postback buttons to fire.
			mMsftpSvcOverview = new MsftpSvcISPOverviewForm();
			mMsftpSvcOverview.HasButtons = false;
			mMsftpSvcOverview.Title = _("MSGID_WVH_297913C");
			mMsftpSvcOverview.Mode = FormTable.FormTableMode.View;
			HelpId = "wvh_overview_ftp_bandwidth_sampling_interval";
   
			mMsftpSvcOverview.Command += new CommandEventHandler (Form_Action_Handler);
			html += mMsftpSvcOverview;
			   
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
			this.ID = "MsftpSvcOverview";
			this.Load += new EventHandler (this.Page_Load);
		}		
	}
}
