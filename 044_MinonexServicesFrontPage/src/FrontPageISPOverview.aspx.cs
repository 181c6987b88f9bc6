using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.WVH;
using Minonex.Lib.UI.FormTable;
using System.ComponentModel;
using Minonex.CP.Lib;

namespace Minonex.Services.FrontPage {
	/// <summary>
	/// Summary description for FrontPageISPOverview.
	/// </summary>
	public class FrontPageISPOverview : FrontPageISPAdminPage 
	{		
		private FrontPageISPOverviewForm mFPOverview;
		public FrontPageISPOverview() 
		{			
			mFPOverview = null;
		}

		#region Response Handling Methods

		private void Page_Load(object sender, System.EventArgs e) 
		{
			// Data is loaded only on the first request; postbacks keep the values the form already
			// holds.
			if (!Page.IsPostBack) 
			{
				// we need to make sure all child controls are created before
				// we call any method that will potentially call the form's
				// load form methods
				this.EnsureChildControls();	

				try 
				{
					// Any failure while reading the config is shown on the form as a localized
					// message, so the page still renders.
					FrontPageSCIConfig config = SCIBackend.Config;
					mFPOverview.LoadForm(config);
				}
				catch(System.Exception sysExp) 
				{
					// MSGID_651 is a format string with one placeholder, which receives the
					// localized exception text.
					mFPOverview.SetErrorMessage(String.Format(_("MSGID_651"), Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage(sysExp)));
				}
			}
		}

		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "cancel" : 
					// Relative path; it depends on where this page sits in the site tree.
					Response.Redirect("../../svc-comp-inst/shortcuts.aspx");
					break;

				case "edit" :
					Response.Redirect("configureFPSE.aspx");
					break;
			}
		}

		#endregion Response Handling Methods

		#region Override Virtual Methods

		public override void RenderForm()
		{

			// Toolbar Needs to be Initialized for Singularity and this Requires the Site Name
			FrontPageISPSingularToolbar tbar = new FrontPageISPSingularToolbar((string)Session["SelectedSite"]);
			SetDiveInToolbar(tbar);
			
			Html output = new Html();			

			// The form is created here, and Page_Load depends on it; EnsureChildControls runs this
			// first, so mFPOverview is not null by then.
			this.mFPOverview = new FrontPageISPOverviewForm();			
			mFPOverview.HasButtons = false;			
			mFPOverview.Title = _("MSGID_WVH_B331398");
			mFPOverview.Mode = FormTableMode.ReadOnly;

			//	Help links.
			HelpId = "wvh_frontpage_overview_global_settings";

			mFPOverview.Command += new CommandEventHandler(this.Form_Action_Handler);

			output += mFPOverview;
			SetHtml(output);
		}

		protected override void OnInit(EventArgs e) 
		{		
			// Page_Load is attached inside InitializeComponent, so this call must run for the load
			// handler to fire.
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
