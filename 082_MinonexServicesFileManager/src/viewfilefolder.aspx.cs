using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Services.FileManager;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// Summary description for ViewFileFolder.
	/// </summary>
	public class ViewFileFolder : FileManagerOrgAdminPage
	{
		private string siteName;

		public ViewFileFolder()
		{
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Becomes the site admin user name, which is sent to the file manager as "orgadmin".
			string mGoString = "";
			// Put user code to initialize the page here
			siteName  = (string) Context.Session["SelectedSite"];
			
			if (!IsPostBack)
			{
				// This will preload all culture specific "webcontrol" strings
				this.EnsureChildControls();
				
				// Values for other parameters, which will be available in child page
				string baseURL=null;
				string logMsg = "";
				SiteInfo workingSite = Globals.WorkingSiteInfo();
				mGoString = workingSite.Site.AdminUserName;
				string currentGUIculture = System.Globalization.CultureInfo.CurrentUICulture.Name;
				
				try
				{
					// Get the Base URL for the FileManager from the VSC Backend
					baseURL = VSCBackend.GetFileManagerUrl();
					
					//Appending information required by the client side code to the baseURL
					string CSSFile = null;
					string CurrentSkin = null;
					string[] BrandArray1 = new string[1];
					currentGUIculture = System.Globalization.CultureInfo.CurrentUICulture.Name;
					// explicitly specify organization css file
					CSSFile = BrandingHelper.getInstance().GetBrandingFile(BrandArray1,"OrganizationCss");
					// Only the part from the last slash on is kept, so CSSFile starts with "/"; if
					// no slash is found the index is -1 and Remove throws, landing in the catch.
					int boundaryPoint = CSSFile.LastIndexOf("/");
					// The skin is the text between "styles/" and "/images" in the icon path, e.g.
					// "x/styles/blue/images/" gives "blue"; 7 is the length of "styles/". Either
					// marker missing makes Substring throw.
					int localindex= Globals.IconPath.ToLower().IndexOf("styles/")+7;
					int upperindex= Globals.IconPath.ToLower().IndexOf("/images");
					CurrentSkin = Globals.IconPath.Substring(localindex,upperindex-localindex);
					CSSFile =  CSSFile.Remove(0,boundaryPoint);
					// Parameters are appended with "&", so the backend URL must already carry a
					// query string.
					baseURL+="&CSSFile="+CSSFile;
					baseURL+="&CurrentSkin="+CurrentSkin;

					baseURL+="&FileManagerAction=FOLDEROP";
					baseURL+="&FolderOperations=UPLOAD";
					//for error handling in FM culture and username are sent to backend
					baseURL +="&culture="+currentGUIculture;
					baseURL +="&orgadmin="+mGoString;
					// Empty values are still sent so that the client side finds every parameter
					// present.
					baseURL+="&FullPath=";
					//only necessary for folder operations.
					//for upload only shows red flag.
					//Any text displayed here will be hidden by red flag
					baseURL+="&StatusBar_Message_Error=";
					baseURL+="&StatusBar_Message_Warning=";
					baseURL+="&StatusBar_Message_Succes=";
					// Redirect to the given URL by calling Globals.GetFramePath
					Response.Redirect(Globals.GetFramePath(baseURL),false);
				}
				catch (Exception exc)
				{
					logMsg = exc.Message;
					// The exception text is concatenated onto the message id before lookup, so the
					// lookup key includes the error message.
					Html bodyHtml = new Html(_("MSGID_WVH_3E0CA34"+logMsg));
					this.SetHtml(bodyHtml);
				}
			}
		}

		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			// Data in the form was uploaded correctly
			switch (e.CommandName)
			{
				case "cancel":
					Response.Redirect("../../services/list.aspx");
					return;
				case "view":
					return;
			}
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
			this.ID = "ViewFileFolder";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
