/*
 * Renders the two toolbar links of the file manager, folder operations and permissions. A click on
 * either becomes a redirect to FileManager.aspx with the matching FileManagerAction. Each load
 * clears the FMWebError session entry and reads the file-manager session id that the click
 * handlers put into the redirect. The target directory comes from the hosting FMWeb page's
 * session, with the query string and the root as fallbacks. The incoming FolderOperations,
 * FullPath and status values are passed on.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// User control to provide main folder operations like Folder Operations, View Permissions.
	/// </summary>
	public class GlobalToolBar : System.Web.UI.UserControl
	{
		#region Specific variables
		private string session;
		public string helpfilename;
		protected System.Web.UI.WebControls.LinkButton FolderOperations;
		protected System.Web.UI.WebControls.LinkButton Permissions;

		protected string StatusBar_Message_Error;
		protected string StatusBar_Message_Warning;
		protected string StatusBar_Message_Succes;

		#endregion


		#region Constructor
		public GlobalToolBar()
		{
			session = null;
			// Default help page name; it is a public field, so a host can replace it after
			// construction.
			helpfilename="wvh_file_manager_overview_page.htm";
		}
		#endregion

		#region Class methods
		private void CheckSID ()
		{
		}

		public static string _ (string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			InitL18NStrings();

			
			// Removing the entry on every load means an error stored by an earlier request is gone
			// for any code that reads it later in this request.
			this.Context.Session.Remove ("FMWebError");
		  
			try
			{
				// A missing entry just yields null, while a value that is not a string makes the
				// cast throw, which sets an error message and leaves session null.
				session = (string)Session ["FMWebSID"];
			}
			catch(Exception )
			{
				StatusBar_Message_Error = _ ("MSGID_WVH_E4BA1CE");
			}

			// set the button status
			this.FolderOperations.Enabled=true;   
			this.Permissions.Enabled=true;   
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
		///		Required method for Designer support - do not modify 
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.FolderOperations.Click += new System.EventHandler(this.FolderOperations_Click);
			this.Permissions.Click += new System.EventHandler(this.Permissions_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Permissions_Click(object sender, System.EventArgs e)
		{
			string currentDirectory = GetCurrentDirectory();
			// Only the directory is URL-encoded; session and the status messages are inserted into
			// the query string as they are.
			Response.Redirect("FileManager.aspx?SID="+session+"&target="+Server.UrlEncode(currentDirectory)+"&FileManagerAction=PERMISSION&FolderOperations="+Request.QueryString["FolderOperations"]+"&FullPath="+Request.QueryString["FullPath"]+"&StatusBar_Message_Error="+StatusBar_Message_Error+"&StatusBar_Message_Warning="+StatusBar_Message_Warning+"&StatusBar_Message_Succes="+StatusBar_Message_Succes);
		}

		private void FolderOperations_Click(object sender, System.EventArgs e)
		{
			string currentDirectory = GetCurrentDirectory();
			// Same redirect as the permissions link, differing only in FileManagerAction=FOLDEROP.
			Response.Redirect("FileManager.aspx?SID="+session+"&target="+Server.UrlEncode(currentDirectory)+"&FileManagerAction=FOLDEROP&FolderOperations="+Request.QueryString["FolderOperations"]+"&FullPath="+Request.QueryString["FullPath"]+"&StatusBar_Message_Error="+StatusBar_Message_Error+"&StatusBar_Message_Warning="+StatusBar_Message_Warning+"&StatusBar_Message_Succes="+StatusBar_Message_Succes);
		
		}

		private string GetCurrentDirectory()
		{
			string retVal = null;
			// An empty current directory falls back to the target query value and then to the root
			// \. A null FMCurrDir does not equal "", so it is returned as null.
			if (((FMWeb)this.Page).SID.FMCurrDir == "")
			{
				if (Request.QueryString["target"] != null)
					retVal = Request.QueryString["target"].ToString();
				else
					retVal = "\\";
			}
			else
				retVal = ((FMWeb)this.Page).SID.FMCurrDir;
			return retVal;
		}

		#region Localized components

		public void InitL18NStrings()
		{
			FolderOperations.Text 			= _ ("MSGID_WVH_3763DA14");
			Permissions.Text					= _ ("MSGID_WVH_3763DA19");
		}
		#endregion
		}
}
