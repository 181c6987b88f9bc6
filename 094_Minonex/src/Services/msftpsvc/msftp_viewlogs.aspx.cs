using System;
using System.Globalization;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.Lib.Entity;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for msftp_viewlogs.
	/// </summary>
	public class msftp_viewlogs : MsFtpsvcOrgAdminPage
	{
		ViewLogForm viewlogform;

		private void Page_Load(object sender, EventArgs e)
		{
			if(!this.Page.IsPostBack) 
			{
				EnsureChildControls();

				string viewLogUrl="";
				try
				{
					viewLogUrl = VSCBackend.GetLogFileURL();
				}
				catch(Exception ex)
				{
					// On failure viewLogUrl stays empty, so the page falls back to the configured
					// URL below.
					this.SetErrorMessage(ex.Message, ex);				
				}

				if (viewLogUrl == "")
				{
					viewlogform.LoadData(VSCBackend.Config.URL);
				}				
				else
				{
					string cssFileName;
					string _viewlogRight = "";
                
                    string[] nameAppendage = new string[1];
                    Minonex.WVH.SiteInfo siteInfo = Minonex.CP.Lib.Globals.WorkingSiteInfo();
                    _viewlogRight = siteInfo.Site.AdminUserName;
                              

                    //We are getting the CSS file name from the Org Admin branding file
                    String _strCultureName = System.Globalization.CultureInfo.CurrentUICulture.Name;

                             
                    String tempFile = BrandingHelper.getInstance().GetBrandingFile(nameAppendage, "OrganizationCss");
                    int iTemp = tempFile.LastIndexOf('/');
                    // Keeps the text from the last '/' onward, so the '/' stays part of the name.
                    // For example, "x/y/org.css" gives "/org.css".
                    cssFileName = tempFile.Remove(0,iTemp);

					// Takes the skin name between "styles/" and "/images" in IconPath; +7 is the
					// length of "styles/". For example, "…/styles/blue/images/" gives "blue". This
					// assumes both markers are present.
					int cssPathstart = Minonex.CP.Lib.Globals.IconPath.ToLower().IndexOf("styles/") + 7;
					int cssPathend = Minonex.CP.Lib.Globals.IconPath.ToLower().IndexOf("/images");
					string currentskin = Minonex.CP.Lib.Globals.IconPath.Substring(cssPathstart, cssPathend-cssPathstart);

					// The URL from the backend is assumed to hold a query string already, because
					// each parameter is added with '&'.
					viewLogUrl = viewLogUrl + "&CSSFile=" + cssFileName;
					viewLogUrl = viewLogUrl + "&CurrentSkin=" + currentskin;

					viewLogUrl +="&FileManagerAction=FOLDEROP";
					viewLogUrl +="&FolderOperations=UPLOAD";
                    viewLogUrl = viewLogUrl + "&culture=" + _strCultureName;
                    viewLogUrl = viewLogUrl + "&orgadmin=" + _viewlogRight;
					viewLogUrl = viewLogUrl + "&FullPath=";
					viewLogUrl = viewLogUrl + "&StatusBar_Message_Error=";
					viewLogUrl = viewLogUrl + "&StatusBar_Message_Warning=";
					viewLogUrl = viewLogUrl + "&StatusBar_Message_Succes=";		
                    //Redirecting to view log custom page <framepath>.aspx
					Response.Redirect(Globals.GetFramePath(viewLogUrl) , false );
				}
			}		
		}

		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				
				case "cancel":			
					Response.Redirect("../../default.aspx");
					break;														
			}
		}
		
		//not using the generic rendering logic with the OnLoad and RenderContent that sets
		//the toolbar so we are overriding and setting it manually
		public override void RenderForm()				
		{
			Html html = new Html();
			viewlogform = new ViewLogForm();
			viewlogform.Title = _("MSGID_WVH_375EBAC6");
			viewlogform.HasButtons = false;
            HelpId = "iis_ftp_view_service_logs";
			html += viewlogform;
			this.SetHtml(html);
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
			this.ID = "msftp_viewlogs_page";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
	}
}
