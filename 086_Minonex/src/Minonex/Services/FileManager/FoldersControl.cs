/*
 * Creates a folder below the current directory of the file-manager session by calling a remote
 * file-manager interface, and reports the outcome through status-message fields. The click handler
 * checks that a name was entered and runs CreateFolder. It then raises NewDirectoryAdded,
 * refreshes the hosting page's session, and redirects back with the current directory, the
 * incoming query values and the status messages in the query string, so the next request can show
 * them. The session id comes from Session["FMWebSID"]. The control must sit on an FMWeb page,
 * since it casts Page to that type.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Minonex.Remoting.FileManager;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// This user control allows the user to create new folders.
	/// </summary>
	public partial class FoldersControl : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Button NewFolder;
		protected System.Web.UI.WebControls.TextBox FolderName;
		protected StatusCode StatusBar_Code = StatusCode.NULL;
		protected string StatusBar_Message = " ";
		protected string StatusBar_Message_Error;
		protected string StatusBar_Message_Warning;
		protected System.Web.UI.WebControls.Label Foldername1;
		protected string StatusBar_Message_Succes;

		#region Localized components

		public static string _ (string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}
		#endregion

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
			this.NewFolder.Click += new System.EventHandler(this.NewFolder_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void CreateFolder ()
		{
			FMSessionStruct sessInfo = new FMSessionStruct();
			
			// Names over 256 characters are rejected before any remote call: the box is cleared
			// and no folder is created.
			if (FolderName.Text.Length > 256 )
			{
				StatusBar_Message_Error = _("MSGID_WVH_259A266F");
				FolderName.Text = "";
				return;
			}
			
			FolderName.Text.Trim();
			try
			{
				FileManagerRemoteInterface fRemoteObject = FMWeb.GetRemoteInterface();
				try
				{
					// A session lookup that throws is treated as an expired session.
					sessInfo = fRemoteObject.getSession((string)Session ["FMWebSID"]);
				}
				catch(Exception )
				{
					Response.Redirect("timeout.aspx");
				}
					
				string currDir = ((FMWeb)this.Page).SID.FMCurrDir;
				// A null or empty current directory aborts the create, and the outer catch turns
				// the exception into an error message.
				if (currDir == null || "" == currDir)
					throw new Exception("Can't read current directory");
				string SID = (string)Session["FMWebSID"];
				// The path is plain concatenation, so it is a proper child path only when currDir
				// ends with a separator; e.g. root C:\fs, currDir \docs\ and name new give
				// C:\fs\docs\new.
				string strDir = sessInfo.FileSystemRoot + currDir + FolderName.Text;
				// A non-zero result from IsWithinFileSystem means the path is refused, and nothing
				// is created.
				if (fRemoteObject.IsWithinFileSystem(strDir, (string)Session["FMWebSID"]) != 0)
				{
					StatusBar_Message_Error = String.Format(_("MSGID_WVH_27CF7682"), FolderName.Text);
					return;
				}
                // This looks for an existing file of that name; an existing folder is left to the
                // remote call, which reports it with return value 1.
                if (System.IO.File.Exists(strDir))
			    {
					StatusBar_Message_Error = _("MSGID_WVH_23663BFB" +  FolderName.Text +"  exists");
					return;
				}
				// A return of 0 is reported as created, 1 as already existing, and any other value
				// as a failure.
				int retVal = fRemoteObject.CreateFolder(strDir, SID);
				if (retVal == 0)
				{
					StatusBar_Message_Succes = _("MSGID_WVH_2B57C6F3" + "\"" + FolderName.Text + "\"" + " created");
				}
				else 
					if (retVal == 1)
				{
					StatusBar_Message_Error = _("MSGID_WVH_2B57C6F3" + "\"" + FolderName.Text + "\""+" exists");
				}
				else
				{
					StatusBar_Message_Error = _("MSGID_WVH_2B57C6F3" + "\"" + FolderName.Text + "\""+" can't be created");
				}
			}
			catch (System.Exception ex)
			{
				StatusBar_Message_Error = string.Format (_ ("Folder \"{0}\" couldn't be created. {1}"),FolderName.Text,ex.Message);
			}
			// The box is cleared after every attempt that reaches this point, whether it succeeded
			// or not.
			FolderName.Text = "";
		}
    
		public event NewDirectoryAddedEventHandler NewDirectoryAdded;

		///<summary>Raises the NewFolderAdded Event.</summary>
		protected virtual void OnNewDirectoryAdded()
		{
			if (this.NewDirectoryAdded != null)
				NewDirectoryAdded();
		}

		private void NewFolder_Click(object sender, System.EventArgs e)
		{
			string currDir = null;

			// An empty name skips creation: only a warning is set, and the user is sent straight
			// back to the page.
			if (FolderName.Text != null && FolderName.Text != "")
			{
				FolderName.Text.Trim();
				CreateFolder();
			}
			else
			{
				StatusBar_Message_Warning   = _("MSGID_WVH_36123F57");
				try
				{
					((FMWeb)this.Page).SID = ((FMWeb)this.Page).mRemoteObject.getSession((string)Session["FMWebSID"]);
				}
				catch(Exception )
				{
					Response.Redirect("timeout.aspx");
				}
					
				currDir = (((FMWeb)this.Page).SID.FMCurrDir);
				// Response.Redirect ends the response, so in this branch OnNewDirectoryAdded and
				// the code after it do not run.
				Response.Redirect(((FMWeb)this.Page).pagename+"?SID="+((FMWeb)this.Page).session+"&target="+Server.UrlEncode(currDir)+"&FileManagerAction="+Request.QueryString["FileManagerAction"]+"&FolderOperations="+Request.QueryString["FolderOperations"]+"&FullPath="+Request.QueryString["FullPath"]+"&StatusBar_Message_Error="+StatusBar_Message_Error+"&StatusBar_Message_Warning="+StatusBar_Message_Warning+"&StatusBar_Message_Succes="+StatusBar_Message_Succes);
			}
	  
			// The event is raised after any attempt that got this far, whether CreateFolder
			// succeeded or set an error message.
			OnNewDirectoryAdded();
			// The page's cached session is refreshed so that the redirect uses the current
			// directory as it stands after the create.
			try
			{
				((FMWeb)this.Page).SID = ((FMWeb)this.Page).mRemoteObject.getSession((string)Session["FMWebSID"]);
			}
			catch(Exception )
			{
				Response.Redirect("timeout.aspx");
			}
			
			currDir = (((FMWeb)this.Page).SID.FMCurrDir);
			Response.Redirect(((FMWeb)this.Page).pagename+"?SID="+((FMWeb)this.Page).session+"&target="+Server.UrlEncode(currDir)+"&FileManagerAction="+Request.QueryString["FileManagerAction"]+"&FolderOperations="+Request.QueryString["FolderOperations"]+"&FullPath="+Request.QueryString["FullPath"]+"&StatusBar_Message_Error="+StatusBar_Message_Error+"&StatusBar_Message_Warning="+StatusBar_Message_Warning+"&StatusBar_Message_Succes="+StatusBar_Message_Succes);
		}

		#region Localized components

		public void InitL18NStrings()
		{
			Foldername1.Text = _("MSGID_WVH_3763DA41");
		}
		#endregion
	}
}
