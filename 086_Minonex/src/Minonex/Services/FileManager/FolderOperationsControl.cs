/*
 * Acts as the hub of the folder-operations panel. It labels its command links with localized text
 * and passes on the completion events of its child controls to its own public events: new file,
 * new folder, delete, rename, upload and edit. On every load it subscribes to the children's
 * events and resets the labels. Only on the first, non-postback request of a visible control does
 * it run the initial load step. Containers listen to this control's events rather than to each
 * child, so a child's notification reaches them through one handler here.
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
    public partial class FolderOperationsControl : System.Web.UI.UserControl
    { 
		protected System.Web.UI.WebControls.LinkButton Rename;
		protected System.Web.UI.WebControls.LinkButton Delete;
		protected System.Web.UI.WebControls.LinkButton NewFile;
		protected System.Web.UI.WebControls.LinkButton NewFolder;
		protected System.Web.UI.WebControls.LinkButton Upload;
		protected System.Web.UI.WebControls.LinkButton Edit;
		protected Minonex.Services.FileManager.FoldersControl NewFolderControl;
		protected Minonex.Services.FileManager.NewFileControl NewFileContent;
		protected Minonex.Services.FileManager.DeleteControl DeleteFileFolderControl;
		protected Minonex.Services.FileManager.RenameControl RenameFileFolderControl;
		protected Minonex.Services.FileManager.FileUploadControl UploadControl;
		protected Minonex.Services.FileManager.FileContentTextControl FileContents;

		protected string StatusBar_Message_Error;
		protected string StatusBar_Message_Warning;
		protected System.Web.UI.WebControls.Label Folderoperation;
		protected string StatusBar_Message_Succes;

		public event NewFileAddedEventHandler NewFileAdded;
		public event NewDirectoryAddedEventHandler	NewDirectoryAdded;
		public event FileOrFolderDeletedEventHandler	FileOrFolderDeleted;
		public event FileOrFolderRenamedEventHandler	FileOrFolderRenamed;
		public event NewFileUploadedEventHandler		NewFileUploaded;
		public event FileEditedEventHandler				EditFile;


		///<summary>We use this method to retrieve the string to be localized.</summary>
		public static string _ (string str)
		{
			// Every visible string on this control goes through this lookup, keyed by a message
			// id, and the returned text is used as it is.
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the click and Load handlers are attached
		/// before any later lifecycle event of this request.
		/// </summary>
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
			this.Upload.Click += new System.EventHandler(this.Upload_Click);
			this.NewFile.Click += new System.EventHandler(this.NewFile_Click);
			this.NewFolder.Click += new System.EventHandler(this.NewFolder_Click);
			this.Delete.Click += new System.EventHandler(this.Delete_Click);
			this.Rename.Click += new System.EventHandler(this.Rename_Click);
			this.Edit.Click += new System.EventHandler(this.Edit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A new control instance is built for every request, so these child subscriptions must
			// be renewed each time; without them none of the events below would fire on a
			// postback.
			this.NewFileContent.NewFileAdded += new NewFileAddedEventHandler(NewFileAdded_Handler);
			this.NewFolderControl.NewDirectoryAdded += new NewDirectoryAddedEventHandler(NewDirectoryAdded_Handler);
			this.DeleteFileFolderControl.FileOrFolderDeleted +=new FileOrFolderDeletedEventHandler(FileOrFolderDeleted_Handler);
			this.RenameFileFolderControl.FileOrFolderRenamed +=new FileOrFolderRenamedEventHandler(FileOrFolderRenamed_Handler);
			this.UploadControl.NewFileUploaded +=new NewFileUploadedEventHandler (NewFileUploaded_Handler);
			this.FileContents.FileEdited += new FileEditedEventHandler(FileEdited_Handler);

			InitL18NStrings();

			// The initial load step runs only on the first GET and only when the panel is shown,
			// so postbacks and hidden panels skip it.
			if (!IsPostBack && this.Visible )
			{
				HandlePageLoad();
			}
		}

		protected void FileEdited_Handler ()
		{
			// Each relay checks for null because a public event holds no delegate when nothing has
			// subscribed, and invoking it then would throw NullReferenceException.
			if (this.EditFile != null)
				this.EditFile ();
		}

		protected void NewFileAdded_Handler()
		{
			if (this.NewFileAdded != null)
				this.NewFileAdded();
		}

		protected void NewDirectoryAdded_Handler()
		{
			if (this.NewDirectoryAdded != null)
				this.NewDirectoryAdded();
		}

		protected void FileOrFolderDeleted_Handler()
		{
			if (this.FileOrFolderDeleted != null)
				this.FileOrFolderDeleted();
		}

		protected void FileOrFolderRenamed_Handler()
		{
			if (this.FileOrFolderRenamed != null)
				this.FileOrFolderRenamed();
		}

		protected void NewFileUploaded_Handler()
		{
			if (this.NewFileUploaded != null)
				this.NewFileUploaded();
		}

		#region Localized components

		/// <summary>
		/// Page_Load calls this on every request, postbacks included, so the link texts are taken
		/// from the string table each time.
		/// </summary>
		public void InitL18NStrings()
		{
			Folderoperation.Text = _("MSGID_WVH_3763DA14");
			Upload.Text = _("MSGID_WVH_3763DA25");
			NewFile.Text = _("MSGID_WVH_3763DA26");
			NewFolder.Text = _("MSGID_WVH_3763DA27");
			Delete.Text = _("MSGID_WVH_3763DA29");
			Rename.Text = _("MSGID_WVH_3763DA30");
			Edit.Text = _("MSGID_WVH_3763DA31");
		}
		#endregion

    }
}
