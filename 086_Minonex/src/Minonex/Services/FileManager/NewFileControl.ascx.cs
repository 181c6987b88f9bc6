namespace Minonex.Services.FileManager
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.IO;

	using Minonex.Remoting.FileManager;
	using Minonex.Lib.UI.I18N;

	/// <summary>
	///		Summary description for NewFileControl.
	/// </summary>
	public delegate void NewFileAddedEventHandler();

	public partial class NewFileControl : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.TextBox FileContent;
		protected System.Web.UI.WebControls.Button Save;
		protected System.Web.UI.WebControls.Label FileName1;
		protected System.Web.UI.WebControls.TextBox FileNameT;
		protected string StatusBar_Message_Error;
		protected string StatusBar_Message_Warning;
		protected string StatusBar_Message_Succes;
		protected bool Redirect = false;

		FileManagerRemoteInterface mRemoteObject;
		int MaxFileSize;

		public event NewFileAddedEventHandler NewFileAdded;

		public static string _(string str)
		{
			return (GlobalStrings.GetString(str));
		}

		public NewFileControl ()
		{
			try
			{
				mRemoteObject = FMWeb.GetRemoteInterface();
				MaxFileSize = mRemoteObject.GetMaximumAllowedSize();
			}
			catch( Exception )
			{
				StatusBar_Message_Error = new string (_("MSGID_WVH_2AB3DD48").ToCharArray());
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
			this.Save.Click += new System.EventHandler (this.Save_Click);
			this.Load += new System.EventHandler (this.Page_Load);

		}
		#endregion

		private void Save_Click(object sender, System.EventArgs e)
		{
			if(this.FileNameT.Text != null && this.FileNameT.Text != "")
			{
				this.FileNameT.Text = this.FileNameT.Text.Trim();
				this.CreateFile();	
			}
			else
			{
				this.StatusBar_Message_Warning = new string (_("MSGID_WVH_2CC81D7F").ToCharArray());
				this.Redirect = true;
			}

			this.OnNewFileAdded();
			try
			{
				this.mRemoteObject.getSession((string) this.Session["FMWebSID"]);
			}
			catch(Exception)
			{
				Response.Redirect("timeout.aspx");
			}

			string target = ((FMWeb) this.Page).SID.FMCurrDir;
			this.Response.Redirect(	((FMWeb) this.Page).pagename + "?SID=" +
														((FMWeb) this.Page).session + "&" +
														"target=" + Server.UrlEncode(target) +
														"&FileManagerAction=" + Request.QueryString["FileManagerAction"] +
														"&FolderOperations=" + Request.QueryString["FolderOperations"] +
														"&FullPath=" + Request.QueryString["FullPath"] +
														"&StatusBar_Message_Error=" + StatusBar_Message_Error +
														"&StatusBar_Message_Warning=" + StatusBar_Message_Warning +
														"&StatusBar_Message_Succes=" + StatusBar_Message_Succes);

		}

		private void CreateFile()
		{
			//Holds the session information
			FMSessionStruct session = new FMSessionStruct();
	
			//since Max length of a file name specified in NTFS is 256
			if (this.FileNameT.Text.Length > 256 )
			{
				this.StatusBar_Message_Error = new string (_("MSGID_WVH_6CA5047").ToCharArray());
				this.Redirect = true;
				this.FileContent.Text = "";
				this.FileNameT.Text = "";
			}
			//The file content should not exceed the MaximumAllowedFileSize
			else if(this.FileContent.Text.Length <= MaxFileSize)
			{
				try 
				{
					try
					{
						//Get the user(Organization)'s absolute root path 
						session = this.mRemoteObject.getSession((string) this.Session["FMWebSID"]); 
					}
					catch (Exception)
					{
						Response.Redirect("timeout.aspx");
					}
					string filePath = session.FileSystemRoot + "\\" + ((FMWeb) this.Page).SID.FMCurrDir + this.FileNameT.Text;
					
					//Cannot Create file because of access rights of the user
					if(this.mRemoteObject.IsWithinFileSystem(filePath,(string) this.Session["FMWebSID"]) != 0)
					{
						this.StatusBar_Message_Error = string.Format(_("File \"{0}\" can't be created"), this.FileNameT.Text);
						this.Redirect = true;
						return;
					}
					//Cannot Create File because a file with the same name exists in the current directory
					else if(File.Exists(filePath))
					{
						this.StatusBar_Message_Error = string.Format( _("MSGID_WVH_5F9B284"), this.FileNameT.Text);
						this.Redirect = true;
						return;
					}
						//Also,Cannot Create File because a folder with the same name exists in the current directory
					else if(Directory.Exists(filePath))
					{
						this.StatusBar_Message_Error = string.Format (_("Folder \"{0}\" exists"), this.FileNameT.Text);
						this.Redirect = true;
						return;
					}
					else
					{
						//Write the file
						this.mRemoteObject.WriteTextToFile(filePath, this.FileContent.Text, (string) this.Session["FMWebSID"], "NEW");
						this.StatusBar_Message_Succes = string.Format (_("File \"{0}\""), this.FileNameT.Text);
						this.Redirect = true;
					}
					
				}
				catch(QuotaExceededException quotaEx)
				{
					this.StatusBar_Message_Error = string.Format (_("MSGID_WVH_1886FA0F"), quotaEx.quotavalue.ToString(), quotaEx.usedvalue.ToString() );
					this.Redirect = true;
				}
				catch( Exception)
				{
					this.StatusBar_Message_Error = string.Format (_("MSGID_WVH_1F5FB9D"), this.FileNameT.Text);
					this.Redirect = true;
				}
				this.FileContent.Text = "";
				this.FileNameT.Text = "";
				
			}
			//File Content exceeds the max size allowed
			else
			{
				this.StatusBar_Message_Error = string.Format (_("MSGID_WVH_A4D816"), (this.MaxFileSize/1024).ToString());
				this.Redirect = true; 
			}
		}

		protected virtual void OnNewFileAdded()
		{
			if(NewFileAdded != null)
				NewFileAdded();
		}

		public void InitL18NStrings()
		{
			Save.Text = NewFileControl._("MSGID_WVH_3488C37D");
			FileName1.Text = NewFileControl._("MSGID_WVH_3763DA40");
		}
	}
}
