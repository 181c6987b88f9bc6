/*
 * Shows and edits the read, write, execute and full control permissions of every organization user
 * on the current file or folder. PopulateTable resolves the path with GetFileFolderPath, rebuilds
 * ACLPanel as an HTML table, asks the remote file manager for the organization's users and adds a
 * row per user from getACE, then saves the row count in ViewState as NumberOfRows. CreateControls
 * uses that count to recreate the dynamic checkboxes with the same IDs, so posted values can bind
 * to them. Apply_Click reads those checkboxes and the user names, sends one setACE per non-admin
 * user, then rebuilds the table.
 */
namespace Minonex.Services.FileManager
{
	using System;
	using System.IO;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Minonex.Remoting.FileManager;
	using System.DirectoryServices;
	using Minonex.Lib.UI.I18N;

	/// <summary>
	///		Summary description for PermissionTableControl.
	/// </summary>
	public partial class PermissionTableControl : System.Web.UI.UserControl
	{
		private FileManagerRemoteInterface mRemoteObject;
		protected System.Web.UI.WebControls.Panel ACLPanel;
		protected System.Web.UI.WebControls.Button Apply;
		protected string StatusBar_Message_Error;
		protected string StatusBar_Message_Warning;
		protected string StatusBar_Message_Succes;
		protected System.Web.UI.WebControls.Label lable;
		protected System.Web.UI.WebControls.Label Permissionstitle;
		protected System.Web.UI.WebControls.Label OrganizationUsers1;
		protected System.Web.UI.WebControls.Label Read1;
		protected System.Web.UI.WebControls.Label Write1;
		protected System.Web.UI.WebControls.Label Execute1;
		protected System.Web.UI.WebControls.Label FullControl1;
		/// <summary>
		/// Counts the rows added during PopulateTable; reset to zero at its start and copied into
		/// NumberOfRows at its end.
		/// </summary>
		private int rowCount;

		void CreateRemoteObject()
		{
			try
			{
				mRemoteObject = FMWeb.GetRemoteInterface();
			}
			catch( Exception)
			{
				StatusBar_Message_Error = new string (_("MSGID_WVH_2AB3DD48").ToCharArray());
			}
		}
		public static string _(string str)
		{
			return (GlobalStrings.GetString(str));
		}
		
		private void CreateControls()
		{
			for(int i = 0; i < NumberOfRows; i++)
			{
				CheckBox c1 = new CheckBox();
				// IDs are the permission letter plus the row index, so row 2 gives aclr2, aclw2,
				// aclx2 and aclf2; they must match those of the earlier build for postback values
				// to bind.
				c1.ID = "aclr" + i;
				ACLPanel.Controls.Add(c1);
				CheckBox c2 = new CheckBox();
				c2.ID = "aclw" + i;
				ACLPanel.Controls.Add(c2);
				CheckBox c3 = new CheckBox();
				c3.ID = "aclx" + i;
				ACLPanel.Controls.Add(c3);
				CheckBox c4 = new CheckBox();
				c4.ID = "aclf" + i;
				ACLPanel.Controls.Add(c4);
			}
		}

		protected int NumberOfRows
		{
			get
			{
				// The unboxing cast throws if the key was never set, so it must have been stored
				// earlier, as PopulateTable does.
				return (int)this.ViewState["FMNumRows"];
			}

			set
			{
				this.ViewState["FMNumRows"] = value;
			}
		}

		/// <summary>
		/// Get the full target path of the file/Folder
		/// </summary>
		string GetTarget()
		{
			string complete_path = null;
			string file_fold = null;
			string file_name = null;
			string sessionid = (string)this.Session["FMWebSID"];
			// Get the CWD and CWF 
			try
			{
				// With no current file the result is the root joined to the current directory;
				// otherwise FMCurrFile is treated as a path on its own. Any failure yields null.
				file_fold = ((FMWeb) this.Page).SID.FMCurrDir;
				file_name = ((FMWeb) this.Page).SID.FMCurrFile;		
				if(file_name == null || file_name == "") 
				{
					complete_path = System.IO.Path.GetFullPath (mRemoteObject.getSession(sessionid).FileSystemRoot + file_fold);
				}
				else
				{
					complete_path = System.IO.Path.GetFullPath(file_name);				
				}
			}
			catch (Exception )
			{
				// No Handling needed
			}
			return complete_path;
		}

		string GetFileFolderPath()
		{
			string complete_path = null;
			string link_title = null;
			string sessionid = (string)this.Session["FMWebSID"];
			// Get the CWD and CWF 
			try
			{
				string filepath = ((FMWeb) this.Page).CurrentFileFolder.Text;
				// The label holds "domain : path", so the text after the first colon keeps its
				// leading space, which the cases below include; "dom1 : WebFolder" becomes "
				// WEBFOLDER" and maps to the relative path of SID.WebFolder.
				link_title = filepath.Substring(filepath.IndexOf(':') + 1);
				switch(link_title.ToUpper())
				{
					case " WEBFOLDER":
						link_title = ((FMWeb) this.Page).GetRelativePath(((FMWeb) this.Page).SID.WebFolder);
						break;
					case " FTPFOLDER":
						link_title = ((FMWeb) this.Page).GetRelativePath(((FMWeb) this.Page).SID.FTPFolder);
						break;
					case " WEBLOGFOLDER":
						link_title = ((FMWeb) this.Page).GetRelativePath(((FMWeb) this.Page).SID.WebLogFolder);
						break;
					case " FTPLOGFOLDER":
						link_title = ((FMWeb) this.Page).GetRelativePath(((FMWeb) this.Page).SID.FTPLogFolder);
						break;
					case " ROOT":
						link_title = "\\";
						break;
					// Any other text is used as a path as it stands.
					default:
						break;
				}
				
				// Joined to the session's FileSystemRoot and normalised; any failure returns null.
				complete_path = System.IO.Path.GetFullPath (mRemoteObject.getSession(sessionid).FileSystemRoot + link_title);
			}
			catch (Exception )
			{
				// No Handling needed
			}
			return complete_path;
		}

		private void PopulateTable()
		{
			string sessionid = null;
			string FileFolderPath = null;

			this.rowCount = 0;
			// Create a remote object for methods
			this.CreateRemoteObject();

			try
			{
				sessionid = (string)this.Session["FMWebSID"];
			}
			catch (Exception )
			{
				// No Handling needed
			}

			// Get the target permission objects
			FileFolderPath = this.GetFileFolderPath();

			// Clearing first keeps a rebuild after Apply from doubling the rows.
			this.ACLPanel.Controls.Clear();
			this.ACLPanel.Controls.Add(new LiteralControl("<Table class=\"text-normal \" style=\"WIDTH: 100%;\" valign=\"top\">"));
 
	 		// Get the ACLs for each of the organization users and output them
			try
			{
				// Get the org users in a string array - could be zero in number
				string[] Users = mRemoteObject.getOrgUsers(sessionid);
	
				// If the where no exceptions thrown and no error code in returned objects 
				// - then populate the permissions table
				if (Users != null)
				{
					foreach (string s in Users)
					{
						// Each user's entry comes from getACE for the resolved path; a failure in
						// getACE or getDisplayName stops the loop and goes to the catch below.
						this.AddRow(mRemoteObject.getACE(s, this.getDisplayName(s), false, FileFolderPath , sessionid));
					}
				}
				else
				{
					// No users returned by the remote object
					throw (new Exception (_("MSGID_WVH_994A353")));
				}
			}
				// Catch all exceptions thrown anywhere and continue.
				// Null except is still possible
			catch (Exception e)
			{
				// Output the error
				this.AddErrorRow(e.Message);
			}	
			this.ACLPanel.Controls.Add(new LiteralControl("</Table>"));
			// Saved so CreateControls and ApplyPermissions know how many rows the next postback
			// has.
			this.NumberOfRows = this.rowCount;
		}

		private string getDisplayName(string userName)
		{
			DirectoryEntry	computer = null;
			DirectoryEntry	user = null;
			string			DisplayName;

			// The WinNT provider with "." binds to the local computer's account store.
			computer = new DirectoryEntry( "WinNT://.,computer" );

			user = computer.Children.Find( userName, "user");

			PropertyValueCollection value = user.Properties["description"];
			string descrip = (string) value[0];

			//parse the description filed to get the subscription username from it.
			string[] parse;

			// An empty description gives the part of the user name before "@", so "sub1@org" gives
			// "sub1"; otherwise the part of the description before the first ":" is used.
			if (descrip == "")
				parse = userName.Split('@');
			else
				parse = descrip.Split(':');

			DisplayName = parse[0];

			return DisplayName;
		}
				
		private void AddErrorRow(string message)
		{
		}
		
		private void AddRow(FMACEStruct ACE)
		{
			this.AddRow(ACE.TrusteeUserName, ACE.TrusteeDisplayName, ACE.Read, ACE.Write, ACE.Execute, ACE.FullControl);
		}

		private void AddRow(string name, bool rwxf)
		{
			// The name doubles as the display name and one flag sets all four permissions.
			this.AddRow(name, name, rwxf, rwxf, rwxf, rwxf);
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
			this.Apply.Click += new System.EventHandler(this.Apply_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void ApplyPermissions()
		{

			bool[] r = new bool[this.NumberOfRows];
			bool[] w = new bool[this.NumberOfRows];
			bool[] x = new bool[this.NumberOfRows];
			bool[] f = new bool[this.NumberOfRows];
			string[] organizationUsers = new string[this.NumberOfRows];

			// User names come from ViewState keys acluser0, acluser1 and so on, and each key is
			// removed once read.
			for(int i = 0 ; i < this.NumberOfRows ; i++)
			{
				string key = "acluser" + i;
				organizationUsers[i] = (string)this.ViewState[key];
				this.ViewState.Remove(key);
			}

			int rowCount = 0;
			// Each pass fills one array in panel order, so the n-th checkbox of a kind is taken as
			// row n.
			foreach(Control c in ACLPanel.Controls) 
			{
				if(c.ID.StartsWith("aclr")) 
				{
					r[rowCount++] = ((CheckBox)c).Checked;
				}
			}
			rowCount = 0;
			foreach(Control c in ACLPanel.Controls) 
			{
				if(c.ID.StartsWith("aclw")) 
				{
					w[rowCount++] = ((CheckBox)c).Checked;
				}
			}
			rowCount = 0;
			foreach(Control c in ACLPanel.Controls) 
			{
				if(c.ID.StartsWith("aclx")) 
				{
					x[rowCount++] = ((CheckBox)c).Checked;
				}
			}
			rowCount = 0;
			foreach(Control c in ACLPanel.Controls) 
			{
				if(c.ID.StartsWith("aclf")) 
				{
					f[rowCount++] = ((CheckBox)c).Checked;
				}
			}
			
			for(int i=0; i<this.NumberOfRows; i++)
			{
				// Users whose name starts with SID.OrgAdmin are skipped, so their permissions are
				// never changed here.
				if(!organizationUsers[i].StartsWith(((FMWeb)this.Page).SID.OrgAdmin))
				{
					FMACEStruct ACE = new FMACEStruct(organizationUsers[i], r[i], w[i], x[i], f[i]);
					string sessionid =(string)this.Session["FMWebSID"];
					mRemoteObject.setACE(ACE, true,  this.GetFileFolderPath(),sessionid);
				}
			}
		}

		private void Apply_Click(object sender, System.EventArgs e)
		{
			this.CreateRemoteObject();
			this.ApplyPermissions();
			// Rebuilt after applying so the table shows the permissions as now stored.
			this.PopulateTable();
		}

		public void InitL18NStrings()
		{
			Permissionstitle.Text 		= PermissionTableControl._("MSGID_WVH_3763DA19");
			lable.Text 								= PermissionTableControl._("MSGID_WVH_3763DA37");
			OrganizationUsers1.Text 	= PermissionTableControl._("MSGID_WVH_3763DA32");
			Read1.Text 								= PermissionTableControl._("MSGID_WVH_3763DA33");
			Write1.Text 							= PermissionTableControl._("MSGID_WVH_3763DA34");
			Execute1.Text 						= PermissionTableControl._("MSGID_WVH_3763DA35");
			FullControl1.Text 				= PermissionTableControl._("MSGID_WVH_3763DA36");
		}
	}
	
	public class DirectoryReadingException : Exception
	{
		public DirectoryReadingException() {}
	}
}
