/*
 * Org-admin page that edits the FrontPage settings of the current virtual service component.
 * RenderForm builds the edit form and hooks its Command event. On the first GET, Page_Load copies
 * five values from VSCBackend.Config into a dictionary and loads them into the form. Save casts
 * the form values back onto the config, stores them through the backend and redirects to the
 * overview page; cancel redirects there directly.
 */
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.FrontPage
{
	public class FrontPageConfigure : FrontPageOrgAdminPage
	{
		/// <summary>
		/// Assigned only in RenderForm; Page_Load and the handlers use it, so RenderForm must have
		/// run before them.
		/// </summary>
		private FrontPageConfigureForm mFPConfig = null;
		private EDictionary md;

		public FrontPageConfigure() {}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// load the data only on the first get
			if (! Page.IsPostBack)
			{
				// Forces child-control creation before mFPConfig is used to show data or errors.
				this.EnsureChildControls();
				try 
				{
					md = new EDictionary();
					md["EnableAuthoring"] = VSCBackend.Config.EnableAuthoring;
					md["RequireSSL"]  = VSCBackend.Config.RequireSSL;
					md["MailReplyTo"] = VSCBackend.Config.MailReplyTo;
					md["MailSender"] = VSCBackend.Config.MailSender;
					md["SMTPHost"] = VSCBackend.Config.SMTPHost;
				}
				catch (System.Exception errorMessage) 
				{
					// A failure reading the config, including the exception VSCBackend throws when
					// its config is missing, is shown in the form in place of the data.
					mFPConfig.SetErrorMessage(errorMessage.Message);
				}
				try 
				{
					mFPConfig.LoadForm(md);
				}
				catch (System.Exception errorMessage) 
				{
					mFPConfig.SetErrorMessage(errorMessage.Message);
				}
			}
		}

		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			// Cancel and save are checked separately; any other command name does nothing.
			if(e.CommandName == "cancel")
			{
				Response.Redirect("overviewFPSE.aspx");
			}
			if(e.CommandName == "save")
			{
				if(Page.IsValid)
				{
					try
					{
						
						EditFrontPageProperties();
                        Context.Response.Redirect("overviewFPSE.aspx"); 
						
					}
					catch(System.Exception errorMssgSettingADs)
					{
						SetErrorMessage(errorMssgSettingADs.Message);
					}
				}
			}
		}

		private void EditFrontPageProperties()
		{
			System.Collections.IDictionary sortedView  = mFPConfig.GetFormProperties();
			// The cast requires GetFormProperties to return a Hashtable. Each unboxing cast below
			// requires the checkbox values to be bool and the mail values to be string.
			System.Collections.Hashtable htTemp = (System.Collections.Hashtable) sortedView; 
			VSCBackend.Config.EnableAuthoring	= (bool)htTemp["EnableAuthoring"];
			VSCBackend.Config.RequireSSL = (bool)htTemp["RequireSSL"];
			VSCBackend.Config.MailReplyTo = (string)htTemp["MailReplyTo"];
			VSCBackend.Config.MailSender = (string)htTemp["MailSender"];
			VSCBackend.Config.SMTPHost = (string)htTemp["SMTPHost"];
			VSCBackend.SaveConfigChanges();
		}

		public override void RenderForm()
		{
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
			mFPConfig = new FrontPageConfigureForm();
			mFPConfig.Title = _("MSGID_WVH_1244A2E5");
			Globals.PageNameValue = _("MSGID_WVH_1244A2E5");
			mFPConfig.Mode = Minonex.Lib.UI.FormTable.FormTableMode.Edit;
			this.HelpId = "iis_edit_fp_server_extensions";
			mFPConfig.Command += new System.Web.UI.WebControls.CommandEventHandler(Form_Action_Handler);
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
