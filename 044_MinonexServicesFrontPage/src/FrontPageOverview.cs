using System;
using System.Web;
using System.Web.UI.WebControls;

using Minonex;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;

namespace Minonex.Services.FrontPage {
	/// <summary>
	/// Summary description for FrontPageOverview.
	/// </summary>
	public class FrontPageOverview : FrontPageOrgAdminPage {
		private FrontPageOverviewForm mFPOverview;

		// update dictionary
		private EDictionary md;

		#region Response Handling Methods

		public FrontPageOverview() {			
			mFPOverview = null;
		}

		private void Page_Load(object sender, System.EventArgs e) {
			if (!Page.IsPostBack) {
				// we need to make sure all child controls are created before
				// we call any method that will potentially call the form's
				// load form methods
				this.EnsureChildControls();	

				try {
					md = new EDictionary();

					md["EnableAuthoring"] = VSCBackend.Config.EnableAuthoring;
					md["RequireSSL"] = VSCBackend.Config.RequireSSL;
					md["MailReplyTo"] = VSCBackend.Config.MailReplyTo;
					md["MailSender"] = VSCBackend.Config.MailSender;
					md["SMTPHost"] = VSCBackend.Config.SMTPHost;

					// A failed check does not stop the page; the exception text becomes the Status
					// value and the settings are still shown.
					try 
					{
						VSCBackend.CheckFrontPageExtensions();
						md["Status"] = _("MSGID_WVH_32C600E6") /*"FrontPage <b>IS</b> enabled."*/;
					} 
					catch (System.Exception ex) 
					{
						md["Status"] = ex.Message;
					}

					// load the form
					mFPOverview.LoadForm(md);
				}
				catch(System.Exception sysExp) 
				{
					// Raw exception text is shown here, unlike the ISP page, which localizes the
					// message.
					mFPOverview.SetErrorMessage(sysExp.Message);
				}
			}
		}

		#endregion Response Handling Methods

		#region Override Virtual Methods

		public override void RenderForm()
		{			
  			// Toolbar Needs to be Initialized for Singularity and this Requires the Site Name
			FrontPageSingularToolbar tbar = new FrontPageSingularToolbar((string)Session["SelectedSite"]);
			SetDiveInToolbar(tbar);

			Html output = new Html();			

			// Rebuilt on every render; Page_Load relies on it existing once EnsureChildControls
			// has run.
			mFPOverview = new FrontPageOverviewForm();			
			mFPOverview.Title = _("MSGID_WVH_B331398");
			mFPOverview.Mode = FormTableMode.ReadOnly;

			//	Help links.
			HelpId = "iis_overview_fp_server_extensions";

			output += mFPOverview;
			SetHtml(output);
		}
		
		protected override void OnInit(EventArgs e) {		
			InitializeComponent();

			base.OnInit(e);
		}
	
		#endregion Override Virtual Methods

		#region Web Form Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ID = "FrontPageOverview";
			this.Load += new System.EventHandler(Page_Load);
		}
		#endregion
	}
}
