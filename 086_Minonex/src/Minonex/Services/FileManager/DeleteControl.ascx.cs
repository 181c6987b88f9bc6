/*
 * Deletes the files and folders the user picked and reports the outcome on the host page's status
 * bar. Delete_Click reads a comma-separated, URL-encoded "filelist", prefixes each entry with the
 * session's FileSystemRoot and asks the remote file manager to delete it, sorting the names into
 * successes and failures. It then builds an error, warning or success message, raises
 * FileOrFolderDeleted, refreshes the host page's SID and redirects to the host page's pagename
 * with the messages in the query string. The control expects to sit on an FMWeb page, since it
 * casts Page to that type.
 */
namespace Minonex.Services.FileManager
{
	using System;
	using System.IO;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Collections;
	using Minonex.Remoting.FileManager;
	using Minonex.Lib.UI.I18N;

	/// <summary>
	///		Summary description for DeleteControl.
	/// </summary>
	public delegate void FileOrFolderDeletedEventHandler();

	public class DeleteControl : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.CheckBox ForceDelete;
		protected System.Web.UI.WebControls.Button Delete;
		protected string StatusBar_Message_Error;
		protected string StatusBar_Message_Warning;
		protected string StatusBar_Message_Succes;
		protected System.Web.UI.WebControls.Label Heading;
		protected bool Redirect = false;
		/// <summary>
		/// Set when one of the deleted paths equals the FullPath query value, which is the file
		/// open in the editor.
		/// </summary>
		protected bool FileinList = false;

		public event FileOrFolderDeletedEventHandler FileOrFolderDeleted;

		/// <summary>
		/// A localisation method
		/// </summary>
		public static string _(string str)
		{
			return (GlobalStrings.GetString(str));
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.InitL18NStrings();
			if(!this.IsPostBack)
			{
				Heading.Text = DeleteControl._("MSGID_WVH_34B146B3");
				ForceDelete.Text = DeleteControl._("MSGID_WVH_2A67F62A");
				Delete.Text = DeleteControl._("MSGID_WVH_3B8B6C17");
				// The localised string is attached as the button's client-side onclick script.
				Delete.Attributes.Add("onclick", DeleteControl._("MSGID_WVH_2B8DCB3A"));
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Delete.Click += new System.EventHandler(this.Delete_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
#endregion

		private void Delete_Click(object sender, System.EventArgs e)
		{
			FMSessionStruct session = new FMSessionStruct();

			try
			{
				// Request[...] looks the name up across the query string, form, cookies and server
				// variables.
				string fileList = Request["filelist"];
				char[] delimiter = new char[1]{','};
				string[] selectedFiles = null;
				if( fileList == null)
				{
					this.StatusBar_Message_Warning = new string (_("MSGID_WVH_203FB57E").ToCharArray());
					this.Redirect = true;
				}
				else
				{
					selectedFiles = fileList.Split(delimiter);
					FileManagerRemoteInterface mRO = FMWeb.GetRemoteInterface();

					//Get the user(Organization)'s absolute root path 
					try
					{ 
						session = mRO.getSession((string) this.Session["FMWebSID"]); 
					}
					catch (Exception)
					{
						Response.Redirect("timeout.aspx");
					}

					if(selectedFiles == null || selectedFiles.Length == 0)
					{
						this.StatusBar_Message_Error = new string (_("MSGID_WVH_D967D64").ToCharArray());
						this.Redirect = true;
					}
					else
					{
						this.StatusBar_Message_Error = null;
						this.StatusBar_Message_Warning = null;
						this.StatusBar_Message_Succes = null;
						this.Redirect = false;

						//No FileIO call is made from within this application. 
						//Only through calls to FileManagerImpl methods. So we have to be sure 
						//that the files chosen to be deleted, are truly within the user's 
						//Filesystem.
					
						ArrayList successDel = new ArrayList();
						ArrayList warningDel = new ArrayList();

						for (int i=0 ; i < selectedFiles.Length; i++)
						{
							// Each entry is decoded and trimmed, then appended to the root with no
							// separator added, so it must start with one: root "D:\org1" and entry
							// "%5Cdocs%5Ca.txt" give "D:\org1\docs\a.txt".
							string dummy = Server.UrlDecode(selectedFiles[i]).Trim();	
							selectedFiles[i] = session.FileSystemRoot + dummy;
							string input = Path.GetFullPath(selectedFiles[i]);
							try
							{
								// Compared with the normalised path so that the redirect below can
								// clear FullPath when the open file is deleted.
								if (Request.QueryString["FullPath"] == System.IO.Path.GetFullPath(selectedFiles[i]))
									FileinList = true;
								// The ForceDelete checkbox state goes to the remote call; failures
								// are caught per entry, so one failure does not stop the remaining
								// deletions.
								mRO.DeleteFileFolder(selectedFiles[i], this.ForceDelete.Checked, (string)this.Session["FMWebSID"]);
								successDel.Add(dummy);
							}
							catch (NonEmptyFolderException)
							{
								warningDel.Add(dummy + "[Non empty]");
							}
							catch (Exception )
							{
								warningDel.Add(dummy);
							}
						}//end for

						// Every entry failing gives an error; a mix gives a warning listing the
						// deleted names and then the failed ones; no failure gives a success
						// message.
						if (warningDel.Count > 0)
						{
							if (successDel.Count == 0)
							{
								this.StatusBar_Message_Error = new string (_("MSGID_WVH_3645785C").ToCharArray());
								this.Redirect = true;
							}
							else
							{
								this.StatusBar_Message_Warning = new string (_("MSGID_WVH_3224E27C").ToCharArray());
								for (int i=0; i<successDel.Count; i++)
									this.StatusBar_Message_Warning=String.Format(_("MSGID_696"), this.StatusBar_Message_Warning, successDel[i]);
								this.StatusBar_Message_Warning = String.Format (_("MSGID_WVH_22E80A44"), this.StatusBar_Message_Warning);
								for (int i=0; i<warningDel.Count; i++)
									this.StatusBar_Message_Warning=String.Format(_("MSGID_696"), this.StatusBar_Message_Warning, warningDel[i]);
								this.Redirect = true;
							}
						}
						else
						{
							this.StatusBar_Message_Succes = new string (_("MSGID_WVH_3AE95F42").ToCharArray());
							this.Redirect = true;
						}
					}
				}
			}
			catch( Exception )
			{
				this.StatusBar_Message_Error = new string (_("MSGID_WVH_241552AD").ToCharArray());
				this.Redirect = true;
			}
			// The checkbox is cleared so the next delete is not forced by default.
			this.ForceDelete.Checked = false;

			// Raised before the redirect so that subscribers run within this request.
			OnFileOrFolderDeleted();

			// The session is fetched again so FMCurrDir reflects the state after deletion; failure
			// sends the user to timeout.aspx.
			try
			{
				((FMWeb) this.Page).SID = ((FMWeb) this.Page).mRemoteObject.getSession((string) this.Session["FMWebSID"]);
			}
			catch(Exception)
			{
				Response.Redirect("timeout.aspx");
			}


			// When the open file was deleted, FullPath is left empty so the page shows the listing
			// instead of the editor; otherwise it is carried over.
			if(FileinList == true) 
			{
				//when the file being displayed in the file editor is deleted
				//necessary action is taken in FileManagerImpl.DeleteFileFolder()
				//here we must leave the file editor and return to the datagrid
				//and reset the paging by removing the "target" query string
				string target = ((FMWeb) this.Page).SID.FMCurrDir;
				this.Response.Redirect(((FMWeb) this.Page).pagename + "?SID=" +
															((FMWeb) this.Page).session + "&" +
															"target=" + Server.UrlEncode(target) +
															"&FileManagerAction=" + Request.QueryString["FileManagerAction"] +
															"&FolderOperations=" + Request.QueryString["FolderOperations"] +
															"&FullPath=&StatusBar_Message_Error=" + StatusBar_Message_Error +
															"&StatusBar_Message_Warning=" + StatusBar_Message_Warning +
															"&StatusBar_Message_Succes=" + StatusBar_Message_Succes);
				
			}
			else
			{
				string target = ((FMWeb) this.Page).SID.FMCurrDir;
				this.Response.Redirect(((FMWeb) this.Page).pagename + "?SID=" +
															((FMWeb) this.Page).session + "&" +
															"target=" + Server.UrlEncode(target) +
															"&FileManagerAction=" + Request.QueryString["FileManagerAction"] +
															"&FolderOperations=" + Request.QueryString["FolderOperations"] +
															"&FullPath=" + Request.QueryString["FullPath"] +
															"&StatusBar_Message_Error=" + StatusBar_Message_Error +
															"&StatusBar_Message_Warning=" + StatusBar_Message_Warning +
															"&StatusBar_Message_Succes=" + StatusBar_Message_Succes);
			}
		}

		protected virtual void OnFileOrFolderDeleted()
		{
			// Invoked only when a handler is attached.
			if(FileOrFolderDeleted != null)
				FileOrFolderDeleted();
		}
		public void InitL18NStrings()
		{
		}
	}
}
