/*
 * ISP-admin page that edits four global FrontPage switches held in the service component instance
 * config. RenderForm sets the toolbar for the selected site, builds the edit form and hooks its
 * Command event. On the first GET, Page_Load loads SCIBackend.Config into the form. Saving copies
 * the checkbox values onto that config and stores them through the backend.
 */
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI;
using System.Web.UI.WebControls;
using System;

namespace Minonex.Services.FrontPage
{
	public class FrontPageISPConfigure : FrontPageISPAdminPage
	{
		private FrontPageISPConfigureForm mFPConfig = null;
		private EDictionary md;

		public FrontPageISPConfigure() {}

		private void Page_Load(object sender, EventArgs e)
		{
			// load the data only on the first get
			if (! Page.IsPostBack)
			{
				this.EnsureChildControls();
				FrontPageSCIConfig objData = SCIBackend.Config;
				try 
				{
					mFPConfig.LoadForm(objData);
				}
				catch (Exception mssg) 
				{
					// The error replaces the form contents through SetErrorMessage, which also
					// hides the buttons.
					mFPConfig.SetErrorMessage(string.Format(_("MSGID_651"), Helper.GetLocalizedMessage(mssg)));
				}
			}
		}

		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			// Cancel returns to the shortcuts list two folders up, while a save ends on the
			// overview page.
			if(e.CommandName == "cancel")
			{
				Response.Redirect("../../svc-comp-inst/shortcuts.aspx");
			}
			if(e.CommandName == "save")
			{
				if(Page.IsValid)
				{
					try
					{
						EditFrontPageProperties();
						if (Convert.ToInt32(md["ErrorCode"]) != 0)
						{
							mFPConfig.SetErrorMessage((string)md["ErrorCode"]);
						}
						Context.Response.Redirect("overviewFPSE.aspx"); 
					}
					catch(Exception errorMssgSettingADs)
					{
						mFPConfig.SetErrorMessage(string.Format(_("MSGID_651"), Helper.GetLocalizedMessage(errorMssgSettingADs)));
					}
				}
			}
		}

		private void EditFrontPageProperties()
		{
			// Copies the form values into an EDictionary. Convert.ToBoolean turns each checkbox
			// value into a bool, and a missing key, which gives null, becomes false.
			EDictionary angularBrackets = new EDictionary(mFPConfig.GetFormProperties());
			System.Collections.Hashtable htTemp = angularBrackets; 
			SCIBackend.Config.NoIndexServer = Convert.ToBoolean(angularBrackets["NoIndexServer"]);
			SCIBackend.Config.RestrictWindowsAccountVisibility = Convert.ToBoolean(angularBrackets["RestrictWindowsAccountVisibility"]);
			SCIBackend.Config.ListSystemDSNs = Convert.ToBoolean(angularBrackets["ListSystemDSNs"]);
			SCIBackend.Config.NoExecutableCgiUpload = Convert.ToBoolean(angularBrackets["NoExecutableCgiUpload"]);
			// Persists the four assignments above before the redirect.
			SCIBackend.SaveConfigChanges();
			Response.Redirect("overviewFPSE.aspx");
		}

		public override void RenderForm()
		{
			// The toolbar is given the selected site taken from session state.
			this.SetDiveInToolbar(new FrontPageISPSingularToolbar((string)Session["SelectedSite"]));
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
			mFPConfig = new FrontPageISPConfigureForm();
			mFPConfig.Title = _("MSGID_WVH_1244A2E5");
			this.HelpId = "wvh_frontpage_changing_global_settings";
			mFPConfig.Mode = Minonex.Lib.UI.FormTable.FormTableMode.Edit;
			mFPConfig.Command += new CommandEventHandler(Form_Action_Handler);
			html += mFPConfig;
			SetHtml(html);
		}
		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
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
			this.ID = "FrontPageConfigure";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
