/*
 * Shows a file's text in a text box with a save button on the FMWeb host page. The constructor
 * gets the remote file manager and, if that fails, stores an error message and sets Redirect. On a
 * first, visible load, files ending in .log have the save button disabled, and on every load the
 * host's CurrentFileFolder label is set to the domain name, " : ", then the target and file query
 * values. Text reads and writes the text box directly.
 */
namespace Minonex.Services.FileManager
{
	using System.IO;
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Minonex.Remoting.FileManager;
	using Minonex.Lib.UI.I18N;
	/// <summary>
	/// Summary description for FileContentTextControl.
	/// </summary>
	public delegate void FileEditedEventHandler();

	public partial class FileContentTextControl : System.Web.UI.UserControl
	{
		public event FileEditedEventHandler FileEdited;
		private FileManagerRemoteInterface mRemoteObject;
		protected System.Web.UI.WebControls.Button SaveButton;
		protected System.Web.UI.WebControls.TextBox FileContent;
		protected StatusCode StatusBar_Code = StatusCode.NULL;
		protected string StatusBar_Message_Warning;
		protected string StatusBar_Message_Error;
		protected string StatusBar_Message_Succes;
		protected bool Redirect = false;

		public static string _(string str)
		{
			return (GlobalStrings.GetString(str));
		}

		public void DisableButtons()
		{
			this.SaveButton.Enabled = false;
		}

		public void EnableButtons()
		{
			this.SaveButton.Enabled = true;
		}

		public void DisableTextBox()
		{
			this.FileContent.Enabled = false;
		}

		public void EnableTextBox()
		{
			this.FileContent.Enabled = true;
		}

		public FileContentTextControl()
		{
			try
			{
				// This runs in the constructor, before the control is attached to its page.
				this.mRemoteObject = FMWeb.GetRemoteInterface();
			}
			catch( Exception)
			{
				this.StatusBar_Message_Error = new string (_("MSGID_WVH_2AB3DD48").ToCharArray());
				this.Redirect = true;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.InitL18NStrings();
			if(!IsPostBack && this.Visible == true)
			{
				string ext = Path.GetExtension(((FMWeb) this.Page).SID.FMCurrFile);
				// GetExtension returns an empty string for a name without an extension; ToLower
				// lets "APP.LOG" match as well.
				if(ext != null && ".log" == ext.ToLower())
				{
					DisableButtons();
				}
			}
			((FMWeb) this.Page).CurrentFileFolder.Text = ((FMWeb) this.Page).SID.ParentDomain.DomainName + " : " + Request.QueryString["target"] + Request.QueryString["file"];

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
			this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
#endregion

		/// <summary>
		/// Gets the current directory
		/// </summary>
		private string GetCurrentDirectory()
		{
			string directory = null;
			// An empty FMCurrDir falls back to the target query value, and to a single backslash
			// (the root) when that is also absent.
			if (((FMWeb)this.Page).SID.FMCurrDir == "")
			{
				if (Request.QueryString["target"] != null)
				{
					directory = Request.QueryString["target"].ToString();
				}
				else
				{
					directory = "\\";
				}
			}
			else
			{
				directory = ((FMWeb)this.Page).SID.FMCurrDir;
			}
								
			return directory;
		}

		public string Text
		{
			get
			{
				return this.FileContent.Text;
			}

			set
			{
				this.FileContent.Text = value;
			}
		}

		protected virtual void OnFileEdited()
		{
			// Raised only when a handler is attached.
			if(FileEdited != null)
				FileEdited();
		}
		public void InitL18NStrings()
		{
		}
	}
}
