/*
 * Renames one file or folder, chosen in the file list, to a name typed by the user through the
 * remote file-manager interface. Rename_Click takes the selected item from the filelist request
 * value and builds absolute source and target paths under the session's file-system root. It
 * checks both with IsWithinFileSystem and then asks the remote side to rename. Every outcome sets
 * a status-message field, after which the control raises FileOrFolderRenamed, refreshes the
 * hosting FMWeb page's session and redirects back with the messages in the query string.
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
using Minonex.CP.Lib;

namespace Minonex.Services.FileManager
{
    ///<summary>The user control providing the rename functionality.</summary>
	public class RenameControl : System.Web.UI.UserControl
    {
		protected System.Web.UI.WebControls.Label Heading;
		protected System.Web.UI.WebControls.TextBox RenameTo;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Button Rename;

		protected string StatusBar_Message_Error ;
		protected string StatusBar_Message_Warning ;
		protected string StatusBar_Message_Succes;
		protected bool Redirect;
		protected System.Web.UI.WebControls.Label Label2;
		/// <summary>
		/// Set when the renamed item is the one named by the FullPath query value, so that the
		/// redirect can point FullPath at the new path.
		/// </summary>
		protected bool FileinList;
		public static string _ (string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}
        ///<summary>event to notify others that a file or folder was renamed</summary>
		public event FileOrFolderRenamedEventHandler FileOrFolderRenamed;
        private void Page_Load(object sender, System.EventArgs e)
		{  
			InitL18NStrings();
			// The button text, its client onclick attribute and the labels are set only on the
			// first request; on postback they are restored from view state.
			if(!IsPostBack)
			{
				Rename.Text        = _("MSGID_WVH_3763DA30");
				Rename.Attributes.Add ("onclick", _("MSGID_WVH_1E2D521D"));
				Heading.Text		= _("MSGID_WVH_1A66246B");
				Label1.Text			= _("MSGID_WVH_36D03CBB");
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
			this.Rename.Click += new System.EventHandler(this.Rename_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Rename_Click(object sender, System.EventArgs e)
		{

			FMSessionStruct sessInfo = new FMSessionStruct();
			string fromFilePath = null;
			string toFilePath = null;

			// Names of more than 256 characters skip the rename entirely, but the event, session
			// refresh and redirect below still run.
			if (RenameTo.Text.Length > 256 )
			{
				StatusBar_Message_Error = _("MSGID_WVH_1787CB5E");
				Redirect = true;
				RenameTo.Text = "";
			}
			else
			{
				if (RenameTo.Text != null && RenameTo.Text != "")
				{
					RenameTo.Text.Trim();
					try
					{
						// Request[...] looks the key up in the query string, form, cookies and
						// server variables in turn, so the selection can come from a posted form
						// field.
						string filelist = Request["filelist"] ;
						char[] delimiters = {','};
						string[] files = null;
						if (filelist == null)
						{
							StatusBar_Message_Warning   = _("MSGID_WVH_203FB57E");
							Redirect = true;
						}
						else
						{
							// get the files to be renamed, currently we will support only to rename a 
							// single file or folder.
							files = filelist.Split(delimiters);
							// Split yields at least one element: e.g. a,b gives two, and an empty
							// string gives one empty element. More than one selected item falls to
							// the error branch below.
							if (files == null || files.Length == 0)
							{
								StatusBar_Message_Error = _("MSGID_WVH_1B4CA504");
								Redirect = true;
							}
							else 
								if (files.Length == 1)
							{
								FileManagerRemoteInterface fmObject = FMWeb.GetRemoteInterface();
								try
								{
									sessInfo = fmObject.getSession((string)Session ["FMWebSID"]);
								}
								catch(Exception )
								{
									Response.Redirect("timeout.aspx");
								}
								string currentDir = ((FMWeb)this.Page).SID.FMCurrDir;
								string sID=(string)Session["FMWebSID"];

								// GetFullPath resolves .. segments before the containment check;
								// e.g. C:\fs with \docs\..\..\x becomes C:\x, which the check can
								// then refuse.
								fromFilePath = System.IO.Path.GetFullPath(sessInfo.FileSystemRoot + base.Server.UrlDecode(files [0]));
								// The new name is placed in the session's current directory, not
								// in the source item's own folder.
								toFilePath = System.IO.Path.GetFullPath(sessInfo.FileSystemRoot + currentDir + RenameTo.Text);

								if (fmObject.IsWithinFileSystem(fromFilePath, sID) != 0 || fmObject.IsWithinFileSystem(toFilePath, sID) != 0)
								{
									StatusBar_Message_Error = string.Format (_ ("Can't rename to \"{0}\""),RenameTo.Text);
									Redirect = true;
								}
								else
								{
									// A return of 0 is reported as renamed, 1 as the target
									// already existing, and any other value as a failure.
									int result = fmObject.RenameFileFolder (fromFilePath, toFilePath, sID);
									if (result == 0)
									{
										// The message shows paths relative to the root; e.g.
										// C:\fs\docs\a.txt under root C:\fs appears as
										// \docs\a.txt.
										StatusBar_Message_Succes = string.Format (_ ("\"{0}\" was renamed to \"{1}\""), GetRelativePath (fromFilePath, sessInfo.FileSystemRoot ), GetRelativePath (toFilePath, sessInfo.FileSystemRoot ));
										// This is an exact, case-sensitive string match against
										// the normalized full source path.
										if (Request.QueryString ["FullPath"] == fromFilePath)
											FileinList = true;
										Redirect = true;
									}
									else
									{
										if (result == 1)
										{
											StatusBar_Message_Error = string.Format (_ ("\"{0}\"already exists"),RenameTo.Text);
											Redirect = true;
										}
										else
										{
											StatusBar_Message_Error = string.Format (_ ("Can't rename to \"{0}\""),RenameTo.Text);
											Redirect = true;
										}
									}
								}
							}
							else 
							{
								StatusBar_Message_Error = _("MSGID_WVH_36D03CBB");
								Redirect = true;
							}
						}
					}
					catch (System.Exception )
					{
						StatusBar_Message_Error = string.Format (_ ("Can't rename to \"{0}\""),RenameTo.Text);
						Redirect = true;
					}
				}
				else 
				{
					StatusBar_Message_Warning   = _("MSGID_WVH_29086327");
					Redirect = true;
				}
				RenameTo.Text = "";
			}

			// The event fires after every attempt, including refused and failed ones, so listeners
			// cannot assume that a rename took place.
			OnFileOrFolderRenamed ();
			try
			{
				((FMWeb)this.Page).SID = ((FMWeb)this.Page).mRemoteObject.getSession((string)Session["FMWebSID"]);
			}
			catch(Exception )
			{
				// Here a failed session refresh goes to error.aspx, while the lookup inside the
				// rename goes to timeout.aspx.
				Response.Redirect("error.aspx");
			}

			string currDir = (((FMWeb)this.Page).SID.FMCurrDir);
			if (this.FileinList == true)
			{
				// toFilePath is always set when FileinList is true, because both are assigned on
				// the same success path; only this branch replaces FullPath, with the URL-encoded
				// new path.
				Response.Redirect(((FMWeb)this.Page).pagename+"?SID="+((FMWeb)this.Page).session+"&target="+Server.UrlEncode(currDir)+"&FileManagerAction="+Request.QueryString["FileManagerAction"]+"&FolderOperations="+Request.QueryString["FolderOperations"]+"&FullPath="+Server.UrlEncode(toFilePath)+"&StatusBar_Message_Error="+StatusBar_Message_Error+"&StatusBar_Message_Warning="+StatusBar_Message_Warning+"&StatusBar_Message_Succes="+StatusBar_Message_Succes);
			}
			else
			{				
				Response.Redirect(((FMWeb)this.Page).pagename+"?SID="+((FMWeb)this.Page).session+"&target="+Server.UrlEncode(currDir)+"&FileManagerAction="+Request.QueryString["FileManagerAction"]+"&FolderOperations="+Request.QueryString["FolderOperations"]+"&FullPath="+Request.QueryString["FullPath"]+"&StatusBar_Message_Error="+StatusBar_Message_Error+"&StatusBar_Message_Warning="+StatusBar_Message_Warning+"&StatusBar_Message_Succes="+StatusBar_Message_Succes);
			}
		}
		
		///<summary>This function returns the relative format.</summary>
		public string GetRelativePath (string path ,string root)
		{
			// Both inputs are normalized and then the root's length is cut from the front, so path
			// must begin with root; if path is shorter, Substring throws
			// ArgumentOutOfRangeException. With root C:\fs\ the remainder docs\a.txt gets a
			// leading backslash, giving \docs\a.txt.
			string path1 = System.IO.Path.GetFullPath (path);
			string path2 = System.IO.Path.GetFullPath (root);
			string relPath = path1.Substring (path2.Length);
			if (! relPath.StartsWith ("\\"))
				relPath = "\\"+relPath;
			return relPath;
		}
		///<summary>raises the FileOrFolderRenamed event.</summary>
		protected virtual void OnFileOrFolderRenamed()
		{
			// The null check keeps the call from throwing when nothing has subscribed to the
			// event.
			if (this.FileOrFolderRenamed!= null)
				FileOrFolderRenamed ();
		}
		#region Localized components

		public void InitL18NStrings()
		{
		}

		#endregion
	}
}
