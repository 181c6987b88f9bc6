/*
 * Renders an ASP.NET file-manager page. It lists the folders and files under a per-session
 * file-system root and builds its navigation, permission and download links as query strings. Each
 * request first registers the session with a remote file-manager object created in the
 * constructor, validates the SID query value, and loads the session record into SID. On the first
 * load it then picks the side panel to show from the query string, lists the chosen directory into
 * lblFiles, and fills the status bar. Folder buttons, the path drop-down and FolderOperationsCtl
 * events either redirect with a new query string or rerun HandlePageLoad, so state travels mostly
 * through the URL and the remote session record. Most steps rely on CheckSID having set session
 * and on SID having been refreshed by getSession before paths are resolved.
 */
namespace Minonex.Services.FileManager
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Runtime.Remoting; 
	using Minonex.Remoting; 
	using Minonex.Remoting.FileManager;
	using System.DirectoryServices;
	using Minonex.CP.Lib;


	/// <summary>
	/// Summary description for FMWeb.
	/// </summary>
	public class FMWeb : System.Web.UI.Page
	{    
		/// <summary>
		/// Controls bound to the page markup by field name. HandlePageLoad turns PermissionTable
		/// and FolderOperationsCtl on and off so that at most one of the two side panels is visible
		/// at a time.
		/// </summary>
		protected Minonex.Services.FileManager.PermissionTableControl PermissionTable;
		protected Minonex.Services.FileManager.FolderOperationsControl FolderOperationsCtl;
		protected Minonex.Services.FileManager.GlobalStatusBarControl GlobalStatusBar1;
		public Minonex.Services.FileManager.GlobalToolBar GlobalToolBar1;
		protected System.Web.UI.WebControls.DropDownList DirNavList;
		protected System.Web.UI.WebControls.Label lblFiles;
		protected System.Web.UI.WebControls.LinkButton RootFolder;
		protected System.Web.UI.WebControls.LinkButton FTPFolder;
		protected System.Web.UI.WebControls.LinkButton FTPLogFolder;
		protected System.Web.UI.WebControls.LinkButton WebFolder;
		protected System.Web.UI.WebControls.LinkButton WebLogFolder;


		/// <summary>
		/// HTML img fragments filled in by the constructor and pasted into link markup: the folder
		/// icons in listDirectory, the file icon in ProcessTextFile, and the image icon in
		/// ProcessImageFile.
		/// </summary>
		private string strFolderIcon;
		private string strParentFolderIcon;
		private string strFileIcon;
		private string strImageIcon;

		protected System.Web.UI.WebControls.HyperLink FMHelp;
		/// <summary>
		/// Target page for every self link and redirect built here; the constructor sets it to
		/// FileManager.aspx.
		/// </summary>
		public string pagename;
		/// <summary>
		/// Session id string copied from the SID query value by CheckSID. It is passed to the
		/// remote setters and written into each generated link. The constructor sets it to null,
		/// and it stays null when the SID value is missing.
		/// </summary>
		public string session;
		/// <summary>
		/// Local snapshot of the remote session record. It is reloaded with getSession after each
		/// group of remote setters, so later reads see the values just stored.
		/// </summary>
		public FMSessionStruct SID;


		public System.Web.UI.WebControls.Label CurrentFileFolder;
		public string CssLink;

		/* Folder Replacement */
		protected System.Web.UI.HtmlControls.HtmlGenericControl dirCaption;
		/// <summary>
		/// Set in the constructor through GetRemoteInterface. If that call throws, the field keeps
		/// its default and StatusBar_Message_Error holds a localized message instead.
		/// </summary>
		public Minonex.Remoting.FileManager.FileManagerRemoteInterface mRemoteObject;

		/// <summary>
		/// Localized captions for the parent-folder and current-folder links at the top of the
		/// listing. They are resolved once per page instance through the static _ helper, because
		/// field initializers cannot call instance members.
		/// </summary>
		private string parentdirname = _("MSGID_WVH_1518BD57");
		private string currdirname =  _("MSGID_WVH_287F7B9F");

		/// <summary>
		/// The three StatusBar_Message fields collect messages during a request and are appended to
		/// outgoing links and redirects, so they reach DisplayStatusBar on the next request through
		/// the query string. The Succes spelling must match the query key that DisplayStatusBar
		/// reads.
		/// </summary>
		protected string StatusBar_Message_Error;

		protected string StatusBar_Message_Warning;
		protected string StatusBar_Message_Succes;
		protected System.Web.UI.WebControls.Label componenttitle;

		/// <summary>
		/// Set by LoadDisplayData and DisplayTextFile when a warning from this request must be
		/// shown now. DisplayStatusBar shows StatusBar_Message_Warning and then clears the flag.
		/// </summary>
		private bool redirectto = false;

		/// <summary>
		/// Runs before any request data is read. It only fills in fields: the icon markup, the page
		/// name, a null session and the remote object.
		/// </summary>
		public  FMWeb()
		{

			strFolderIcon = "<img src='Images/folderIcon.gif' width='16' height='16' hspace='4' vspace='0' border='0' alt='' align='baseline'>";
			strParentFolderIcon = "<img src='Images/parentFolderIcon.gif' width='16' height='16' hspace='4' vspace='0' border='0' alt='' align='baseline'>";
			strFileIcon = "<img src='Images/fileIcon.gif' alt='Edit file in browser' width='16' height='16' hspace='4' vspace='0' border='0' alt='' align='baseline'>";
			strImageIcon = "<img src='Images/imageIcon.gif' width='16' height='16' hspace='4' vspace='0' border='0' alt='' align='baseline'>";

			pagename = "FileManager.aspx";
			session = null;

			try
			{
				mRemoteObject = GetRemoteInterface();
			}
			catch (Exception e)
			{				
				// The exception detail is dropped; only the localized text is kept, and it later
				// travels in the status query keys of the generated file links.
				StatusBar_Message_Error = _("MSGID_WVH_2AB3DD48");
			}
		}

		/// <summary>
		/// Looks up a localized string by message id through the shared I18N table. It is static so
		/// that field initializers such as parentdirname can use it.
		/// </summary>
		public static string _(string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the click, selection and Load handlers
		/// are attached before the Load event fires.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.RootFolder.Click += new System.EventHandler(this.RootFolder_Click);
			this.FTPFolder.Click += new System.EventHandler(this.FTPFolder_Click);
			this.FTPLogFolder.Click += new System.EventHandler(this.FTPLogFolder_Click);
			this.WebFolder.Click += new System.EventHandler(this.WebFolder_Click);
			this.WebLogFolder.Click += new System.EventHandler(this.WebLogFolder_Click);
			this.DirNavList.SelectedIndexChanged += new System.EventHandler(this.DirNavList_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		
		#region Local functions

		/// <summary>
		/// Chooses the side-panel mode from the query string. A non-empty file value gives FILEOP
		/// unless FileManagerAction is PERMISSION. Otherwise FileManagerAction is returned as
		/// given, except that FILEOP without a file becomes FOLDEROP. Example: file=a.txt with
		/// FileManagerAction=FOLDEROP gives FILEOP, and a request with no file and no action gives
		/// null, which HandlePageLoad's default branch handles.
		/// </summary>
		private string GetActionType()
		{


			string actionType = "FOLDEROP";
			try
			{
				if (Request.QueryString["file"] != null && "" != Request.QueryString["file"] && Request.QueryString["FileManagerAction"] != "PERMISSION") 
				{
					actionType = "FILEOP";
				} 
				else 
				{
					actionType = Request.QueryString["FileManagerAction"];
					if("FILEOP" == actionType)
					{
						actionType = "FOLDEROP";
					}
				}
			} 
			catch (Exception e)
			{
				// Any exception while reading the query string falls back to the folder-operations
				// view.
				actionType = "FOLDEROP";
			}
			return actionType;

		}


		/// <summary>
		/// Returns IMAGE only when the file key is absent and an image key is present; every other
		/// case gives FILE. Presence alone counts, so an empty file= still yields FILE.
		/// </summary>
		private string GetViewTarget()
		{
			string fileName = "FILE";
			if (Request.QueryString["file"] != null) 
			{
				fileName = "FILE";
			} 
			else if (Request.QueryString["image"] != null)
			{
				fileName = "IMAGE";
			} 
			else 
			{
				fileName = "FILE";
			}
			return fileName;
		}

		/// <summary>
		/// Builds the image folder URL under the application root. For example, an application path
		/// of /fm gives /fm/Images/.
		/// </summary>
		private string GetImagePath()
		{
			HttpContext Context;
			Context = HttpContext.Current;
			return Context.Request.ApplicationPath + "/Images/";
		}

		/*************************************************************
		DESCRIPTION : 

		This function is used to display the Status Bar (both positive 
		and negative messages. 

		In general , it takes the state of the variable from the 
		request object. If this is not set , it may be set by the 
		FMWeb page based on the task at hand.

		Status_Bar_Error  : is set when a process fails to complete. 
		Status_Bar_Warning : is set when there is a user action exception
		Status_Bar_Success : is set when the process is successful. 

		************************************************************/
		public void DisplayStatusBar()
		{
			try
			{

				// Each of the three messages is handled separately. A non-empty query value
				// enables its part of the bar with its own icon and text; otherwise that part is
				// disabled.
				string  strp =  Request.QueryString["StatusBar_Message_Error"];
				string  strp1 =  Request.QueryString["StatusBar_Message_Warning"];
				string  strp2 =  Request.QueryString["StatusBar_Message_Succes"];
				string a;

				if (Request.QueryString["StatusBar_Message_Error"] != null && "" != Request.QueryString["StatusBar_Message_Error"]) 
				{ 
					GlobalStatusBar1.Visible = true;
					GlobalStatusBar1.EnableError();                    
					GlobalStatusBar1.ImageUrlError = "Images/redball_small.gif";      
					a  = strp ;                   
					if (a == null || "" == a )
					{
						GlobalStatusBar1.StatusMessageError = _("MSGID_WVH_25EEE686");
					}
					else
					{
						GlobalStatusBar1.StatusMessageError = a;
					}
				} 
				else 
				{
					GlobalStatusBar1.DisableError();
				} 
				
				if (Request.QueryString["StatusBar_Message_Warning"] != null && "" != Request.QueryString["StatusBar_Message_Warning"]) 
				{
					GlobalStatusBar1.Visible = true;
					GlobalStatusBar1.EnableWarning();
					GlobalStatusBar1.ImageUrlWarning = "Images/yellowball_small.gif";
					a = strp1;
					if (a == null || "" == a )
					{
						GlobalStatusBar1.Visible = false;
					}
					else
					{
						GlobalStatusBar1.StatusMessageWarning = a;
					}
				} 
				else 
				{
					GlobalStatusBar1.DisableWarning();
				} 

				if (Request.QueryString["StatusBar_Message_Succes"] != null && "" != Request.QueryString["StatusBar_Message_Succes"]) 
				{
					GlobalStatusBar1.Visible = true;
					GlobalStatusBar1.EnableSucces();  
					// The success icon comes from Globals.IconPath, while the error and warning
					// icons above use paths relative to the page.
					GlobalStatusBar1.ImageUrlSucces = Globals.IconPath + "greenball_small.gif";
					a= strp2;
					if (a == null || "" == a )
					{
						GlobalStatusBar1.StatusMessageSucces = _("MSGID_WVH_8024E80");
					}
					else
					{
						GlobalStatusBar1.StatusMessageSucces = a;
					}
				} 
				else 
				{
					GlobalStatusBar1.DisableSucces();
				} 

				// The bar is hidden only when all three keys are present and empty, as in the
				// folder links built by listDirectory. A missing key reads as null, not empty, so
				// this check does not apply to URLs that leave the keys out.
				if (Request.QueryString["StatusBar_Message_Succes"] == "" &&
					Request.QueryString["StatusBar_Message_Error"] == "" &&
					Request.QueryString["StatusBar_Message_Warning"] == "" )
				{
					GlobalStatusBar1.Visible = false;
				}

				// Shows a warning raised during this request on top of the query-string messages;
				// an empty warning hides the whole bar. The flag is reset so that a second call
				// does not show the warning again.
				if( redirectto )
				{
					GlobalStatusBar1.Visible = true;
					GlobalStatusBar1.EnableWarning();
					GlobalStatusBar1.ImageUrlWarning = Globals.IconPath + "yellowball_small.gif";

					a = StatusBar_Message_Warning;
					if (a == null || "" == a )
					{
						GlobalStatusBar1.Visible = false;
					}
					else
					{
						GlobalStatusBar1.StatusMessageWarning = a;
					}

					redirectto = false;
				}
			}
			catch (Exception e) 
			{
				// Any failure while reading the query or updating the control hides the bar
				// instead of breaking the page.
				GlobalStatusBar1.Visible = false;

			}

		}


		/********************************************************

		DESCRIPTION : 

		This is the page load event. This takes care of calling 
		specific sub-page in case of a valid request. Else it 
		simply resets the page to its default mode.

		The basic pattern is that a specific sub-page will be 
		displayed upon a valid request and the specific code 
		associated with that page will be displayed. 

		************************************************************/


    private void HandlePageLoad()
    {
      // Hides both panels and the status bar first, so every call rebuilds the view from the
      // current query string. The FolderOperationsCtl event handlers call this method again after
      // an operation.
      PermissionTable.Visible = false;
      GlobalStatusBar1.Visible = false;
      FolderOperationsCtl.Visible = false;

      string actionType;

      switch(actionType = GetActionType())
      {				
        // A file request shows neither panel; the FILE and IMAGE branches change no visibility
        // here. The file itself is handled later by listDirectory.
        case("FILEOP") :
          switch(GetViewTarget())
          {
            case("FILE") :              
              FolderOperationsCtl.Visible = false;
              break;
            case("IMAGE") :              
              break;
            default : 
              break;
          }
          break;
        case("PERMISSION"):
          // Switches the toolbar help to the permissions topic before the permission panel is
          // shown.
          GlobalToolBar1.helpfilename = "wvh_setting_permissions_for_files_and_folders.htm";
          PermissionTable.Visible = true;
          break;					
        // The folder-operations panel is also shown when GetActionType has fallen back to
        // FOLDEROP.
        case("FOLDEROP"):                    
          FolderOperationsCtl.Visible = true;
          break;
        default :		
          PermissionTable.Visible = false;
          FolderOperationsCtl.Visible = false;
          break;
      }
      // The order matters. LoadDisplayData may set StatusBar_Message_Warning and redirectto, and
      // DisplayStatusBar reads both afterwards.
      LoadDisplayData();
      this.Context.Session.Remove("FMWebError");
      DisplayStatusBar();

    }


		/************************************************************
		DESCRIPTION : 
		This method (page load) is called whenever a page is being 
		loaded. This is where we do all the rendering.

		First we check the SID. SID basically defines the who and 
		what of the page. Who is the person using , and what the 
		individual will be seeing.

		Core concept required for the understanding of this model :

		Think of the whole Filemanager as a page with well defined 
		bounderies. So , we have two physical boundaries : Left part
		contains the folder/file list (all folder & files) and the 
		right hand window contains the actual state information 
		(for eg: delete/edit/download etc)

		*************************************************************/


    public void Page_Load(System.Object sender, System.EventArgs e)
    {
      // Registers the session on the remote object from the query values before anything reads
      // SID. Convert.ToInt32 turns a missing w3svc or ftp value into 0 and throws FormatException
      // on a non-numeric one.
      mRemoteObject.CreateSID(Request.QueryString["SID"], 
        Request.QueryString["ADPath"], 
        Request.QueryString["FSTRoot"],
        Convert.ToInt32(Request.QueryString["w3svc"]),
        Convert.ToInt32(Request.QueryString["ftp"]));

			// whether we are in webhosting view or regular view
			// "/admin" for webhosting view and "" for regular
			string strViewType = "/admin";

			// CheckSID sets session and loads SID; the CSS, org admin and help checks below depend
			// on both.
			CheckSID();

			string cssfile = Request.QueryString["CSSFile"];
			string currentskin = Request.QueryString["CurrentSkin"];

			FMHelp.Visible = true;
			// If we are called from the UI portal page, then the request urlreferrer will be set
			
			if (Request.UrlReferrer== null)
			{
				// Without a referrer the page writes a localized message and ends the response,
				// because the referrer's host is needed below to build the CSS and help URLs.
				Response.Write (_("MSGID_WVH_39C40168"));
				Response.End();
				return;
			}

			string path=Request.UrlReferrer.AbsolutePath;
			string ConnectedServer=Request.UrlReferrer.AbsoluteUri;
			string OrgAdmin;

			// Runs only while the session has no CSS file. Two URLs are sent to the same setter:
			// first a branding file under /admin/brandingFiles followed by the CSSFile value, then
			// the current skin's styles.css. CssLink is left holding the skin URL.
			if (SID.CSSFile==null || SID.CSSFile=="") 
			{
				CssLink =  ConnectedServer.Substring(0,ConnectedServer.IndexOf(path)) + strViewType +"/brandingFiles" +  cssfile;
				mRemoteObject.SetCssFile(session,CssLink);

				CssLink = ConnectedServer.Substring(0,ConnectedServer.IndexOf(path)) + strViewType +"/common/css/styles/" + currentskin + "/styles.css";
				mRemoteObject.SetCssFile(session,CssLink);

			} 
			else 
			{
				CssLink = SID.CSSFile;
			}
			// The org admin and the help host are likewise filled in only when the session record
			// has none yet; the help host is the referrer's server prefix.
			if (SID.OrgAdmin==null || SID.OrgAdmin=="") 
			{
				OrgAdmin = Request.QueryString["orgadmin"];
				mRemoteObject.SetOrgAdmin(session,OrgAdmin);
			}
			if (SID.HelpUrlHost==null || SID.HelpUrlHost=="") 
			{
				if (null != Request.UrlReferrer)
				{
					mRemoteObject.SetHelpUrl(session, ConnectedServer.Substring(0,ConnectedServer.IndexOf(path)));
				}

			}
			try 
			{
				// Reloads the session so SID reflects the CSS, org admin and help values just
				// stored; a failure sends the user to timeout.aspx.
				SID = mRemoteObject.getSession(session);
			} 
			catch (Exception ex1) 
			{
				Response.Redirect("timeout.aspx");
			}
			GlobalStatusBar1.Visible = false;
			// The help icon and topic URL are built from the session's help host plus the /admin
			// view prefix.
			FMHelp.ImageUrl		= SID.HelpUrlHost + strViewType + "/images/help_context.gif";
			FMHelp.Target		= "new";
			FMHelp.ToolTip		= "File Manager Help";
			FMHelp.NavigateUrl  = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.x/wvh_help.htm#wvh_perform_folder_operations.htm";		

      // The listing is built only on a first request. On postback, the drop-down, the folder
      // buttons and the FolderOperationsCtl events decide what happens.
      if (!IsPostBack)
      {
        HandlePageLoad();
      }

			/* Page is rendered */
			/* reset the context help topic  */
			/* loop through the call back events , and set the context window topic */

			FolderOperationsCtl.NewFileAdded += new NewFileAddedEventHandler(this.NewFileAdded_Handler);
			// These subscriptions are made on every request, postbacks included, because control
			// events fire after Load. Each handler rebuilds the view through HandlePageLoad.
			FolderOperationsCtl.NewDirectoryAdded += new NewDirectoryAddedEventHandler(this.NewDirectoryAdded_Handler);
			FolderOperationsCtl.FileOrFolderDeleted += new FileOrFolderDeletedEventHandler(this.FileOrFolderDeleted_Handler);
			FolderOperationsCtl.FileOrFolderRenamed += new FileOrFolderRenamedEventHandler(this.FileOrFolderRenamed_Handler);
			FolderOperationsCtl.NewFileUploaded += new NewFileUploadedEventHandler(this.NewFileUploaded_Handler);

			// Picks the help topic from FileManagerAction and, for folder operations, from
			// FolderOperations. A FOLDEROP request with an unmatched operation keeps the URL set
			// above.
			switch (Request.QueryString["FileManagerAction"])
			{
				case ("PERMISSION"):
					FMHelp.NavigateUrl = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.0/wvh_help.htm#wvh_setting_permissions_for_files_and_folders.htm";
					break;
				case ("FOLDEROP"):
					switch (Request.QueryString["FolderOperations"])
					{
						case ("UPLOAD"):
							FMHelp.NavigateUrl = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.x/wvh_help.htm#wvh_perform_folder_operations.htm#upload files";
							break;
						case ("NEWFILE"):
							FMHelp.NavigateUrl = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.x/wvh_help.htm#wvh_perform_folder_operations.htm#create_file";
							break;
						case ("NEWFOLDER"):
							FMHelp.NavigateUrl = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.x/wvh_help.htm#wvh_perform_folder_operations.htm#create folder";
							break;
						case ("DELETE"):
							FMHelp.NavigateUrl = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.x/wvh_help.htm#wvh_perform_folder_operations.htm#delete folder";
							break;
						case ("RENAME"):
							FMHelp.NavigateUrl = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.x/wvh_help.htm#wvh_perform_folder_operations.htm#rename folder";
							break;
						case ("EDIT"):
							FMHelp.NavigateUrl = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.x/wvh_help.htm#wvh_perform_folder_operations.htm#Edit_files";
							break;
					}
					break;
				default:
					FMHelp.NavigateUrl = SID.HelpUrlHost + strViewType + "/help/siteadmin/services/WebHosting/10.3.x/wvh_help.htm#wvh_perform_folder_operations.htm#upload files";
					break;
			}

      // Captions are set on every request, after the listing and the help link.
      InitL18NStrings();
    }

		/* 
		The referenced Css files are added programmatically to the head of the page.
		*/

    protected override void CreateChildControls()
    {		
      // Inserts two stylesheet links before the closing head tag of the first literal control. The
      // URLs are recomputed from the referrer, the query string and SID rather than read from
      // CssLink.
      base.CreateChildControls();

			// whether we are in webhosting view or regular view
			// "/admin" for webhosting view and "" for regular
			string strViewType = "/admin";

			string path=Request.UrlReferrer.AbsolutePath;
			string ConnectedServer=Request.UrlReferrer.AbsoluteUri;
			string cssfile = Request.QueryString["CSSFile"];
			string currentskin = Request.QueryString["CurrentSkin"];
			string sessionReference = "";

			// Uses the session's stored CSS file when it has one; otherwise it uses the branding
			// URL built from the referrer prefix and CSSFile, as Page_Load does.
			if (SID.CSSFile==null || SID.CSSFile=="")
			{
				sessionReference = ConnectedServer.Substring(0,ConnectedServer.IndexOf(path)) + strViewType +"/brandingFiles" +  cssfile;
			}
			else 
			{
				sessionReference = SID.CSSFile;
			}

      string ConnectedServerLink = ConnectedServer.Substring(0,ConnectedServer.IndexOf(path)) + strViewType +"/common/css/styles/" + currentskin + "/styles.css";

			foreach(Control c in this.Controls) 
			{
				if(c is LiteralControl) 
				{
					LiteralControl lc = (LiteralControl)c;        
					// Looks for the lower-case closing tag first, then the upper-case one.
					int pos = lc.Text.IndexOf("</head>");
					if (pos == -1)
						pos = pos = lc.Text.IndexOf("</HEAD>");

					string contentToInsert1 = "<LINK href=\"" + sessionReference + "\" type=text/css rel=stylesheet>";
					string contentToInsert2 = "<LINK href=\"" + ConnectedServerLink + "\" type=text/css rel=stylesheet>";

					// Both inserts use the same position, so the second link lands before the
					// first. In the output the skin styles.css therefore precedes the session or
					// branding stylesheet.
					lc.Text = lc.Text.Insert(pos,contentToInsert1);
					lc.Text = lc.Text.Insert(pos,contentToInsert2);
					// Only the first literal control is changed.
					break;
				}
			}
    }

		/*********************
		File manager event handlers ,
		anything is rendered , hence we simply render the
		page again.
		************************/

    protected void NewFileAdded_Handler() 
    {	    
      // Each FolderOperationsCtl notification rebuilds the panels, the listing and the status bar,
      // so the change shows in this response.
      HandlePageLoad();	    
    }

    protected void NewDirectoryAdded_Handler() 
    {	    
      HandlePageLoad();
    }

    protected void FileOrFolderDeleted_Handler() 
    { 
      HandlePageLoad();
    }

    protected void FileOrFolderRenamed_Handler() 
    { 
      HandlePageLoad();
    }

    protected void NewFileUploaded_Handler()  
    { 
      HandlePageLoad();
    }

		/**************************************
		This subroutine is a simple layer of validation for checking 
		access rights. We take the input SID as a querystring and 
		validate this with the db. an invalid SID will break every
		functionality.
		************************************/

		private void CheckSID() 
		{
			// A non-empty SID query value becomes the session id. Because the constructor sets
			// session to null, a fresh page instance takes the first branch. A stored value that
			// differs from the query clears the session and records an error.
			if (Request.QueryString["SID"] != null && "" != Request.QueryString["SID"]) 
			{
				if (session == null) 
				{			
					session = Request.QueryString["SID"];				
				}
				else if (session != Request.QueryString["SID"])
				{
					session = null;
					StatusBar_Message_Error = _("MSGID_WVH_2E82071D");
				}
				try 
				{
					// Loads the session record for the chosen id; on failure the user is
					// redirected to timeout.aspx.
					SID = mRemoteObject.getSession(session);
				} 
				catch (Exception e) 
				{

					StatusBar_Message_Error = _("MSGID_WVH_A61876A");
					Response.Redirect("timeout.aspx");
				}
			} 
			else 
			{
				// Without an SID the record is only marked invalid, session stays null, and an
				// error message is recorded.
				SID.IsValid = false;
				session = null;
				StatusBar_Message_Error = _("MSGID_WVH_6019D12");
			} 
			// Stores the id in ASP.NET session state under FMWebSID. LoadDisplayData,
			// DisplayTextFile and DisplayImageFile read it back for their remote calls.
			Session["FMWebSID"] = session;
		}


		/*
		This method (LoadDisplayData) is called whenever a page is being loaded.
		This is where we do all the rendering.

		The right hand part of FileManagement is where individual pages will fall in 
		on demand from the left hand page.
	
		In this method regular FM view gets rendered based on fileswithin directories. The output rendering will 
		look like current record in the "ListView" in Presentation  
		*/
		/* Folder Replacement */
		private void LoadDisplayData() 
		{
			string dir = null;
			string parent = null;

			// A target value is first cleaned by GetValidTarget. The five shortcut names then map
			// to the session's folders, converted to relative paths, and any other value is used
			// as a relative path. With no target, the root path with a single backslash is listed.
			if (Request.QueryString["target"] != null &&  Request.QueryString["target"] != "") 
			{
				string tmp_dir = GetValidTarget(Request.QueryString["target"].ToString());			
				switch(tmp_dir.ToUpper())
				{				
					case("WEBFOLDER"):
						dir = GetRelativePath(SID.WebFolder);
						// Here the warning is stored without setting redirectto, so
						// DisplayStatusBar shows it only if it reaches a later request through a
						// link's query string.
						if(SID.IISIndex < 1)
							StatusBar_Message_Warning = _("MSGID_WVH_2B3E2A70");
						
						// Each shortcut resets the remote folder operation to None, using the id
						// that CheckSID stored in session state.
						parent = (string)Session["FMWebSID"];
						SID.FolderOperation = FolderOperations.None;
						mRemoteObject.SetFolderOperation(parent,SID.FolderOperation);
						break;
					case("FTPFOLDER"):
						dir = GetRelativePath(SID.FTPFolder);
						if(SID.FTPIndex < 1)
						{
							StatusBar_Message_Warning = _("MSGID_WVH_35AADEE");
							redirectto = true;
						}
						parent = (string)Session["FMWebSID"];
						SID.FolderOperation = FolderOperations.None;
						mRemoteObject.SetFolderOperation(parent,SID.FolderOperation);
						break;
					case("WEBLOGFOLDER"):
						dir = GetRelativePath(SID.WebLogFolder);
						if(SID.IISIndex < 1)
						{
							StatusBar_Message_Warning = _("MSGID_WVH_2B3E2A70");
							redirectto = true;
						}
						parent = (string)Session["FMWebSID"];
						SID.FolderOperation = FolderOperations.None;
						mRemoteObject.SetFolderOperation(parent,SID.FolderOperation);
						break;
					case("FTPLOGFOLDER"):
						dir = GetRelativePath(SID.FTPLogFolder);
						if(SID.FTPIndex < 1)
						{
							StatusBar_Message_Warning = _("MSGID_WVH_35AADEE");
							redirectto = true;
						}
						parent = (string)Session["FMWebSID"];
						SID.FolderOperation = FolderOperations.None;
						mRemoteObject.SetFolderOperation(parent,SID.FolderOperation);
						break;
					case("ROOT"):
						// ROOT maps to the relative root.
						dir = "\\";
						parent = (string)Session["FMWebSID"];
						SID.FolderOperation = FolderOperations.None;
						mRemoteObject.SetFolderOperation(parent,SID.FolderOperation);
						break;
					default :
						dir = tmp_dir;
						break;
				}
			} 
			else 
			{
				dir = "\\";
			}

			lblFiles.Text = "";

			// listDirectory returns the relative path it actually listed. This can differ from the
			// request when the remote side substitutes a valid parent, and a mismatch produces a
			// warning that names both paths.
			string dirName = listDirectory(dir);
			if(!IsSameDirectory(dirName, dir))
			{
				StatusBar_Message_Warning = string.Format(_("MSGID_WVH_164428E9"), dir, dirName);
				redirectto = true;
			}
				
			// The listed directory becomes the session's current directory, and SID is reloaded so
			// later reads see it.
			mRemoteObject.SetFMCurrDir(session,dirName);
			try 
			{
				SID = mRemoteObject.getSession(session);
			} 
			catch (Exception e) 
			{
				Response.Redirect("timeout.aspx");
			}		
		}

		/// <summary>
		/// Resolves both relative paths under FileSystemRoot and compares the upper-cased full
		/// paths, so that, for example, \Logs\ and \logs\ count as the same directory.
		/// </summary>
		private bool IsSameDirectory(string dir1, string dir2)
		{
			string strFullPath1 = Path.GetFullPath(SID.FileSystemRoot + "\\" + dir1);
			string strFullPath2 = Path.GetFullPath(SID.FileSystemRoot + "\\" + dir2);

			// NOTE: for case insensitive directory ordering 
			// in windows environment.
			if(strFullPath1.ToUpper() != strFullPath2.ToUpper())
				return false;

			return true;
		}

		/* 
		This method (PopulateDirNavList) populates the drop down folder reference 
		list control which is at top of the file manage application. This will help the 
		user to point to specific directory in the file system.
		*/

		/* Folder Replacement */
		private void PopulateDirNavList(string dirc)
		{
			// Only paths that start with a backslash are shown; null, empty or other values leave
			// the list as it was.
			if (dirc == null || dirc == "" || !dirc.StartsWith("\\"))
			{
				return;
			}

			char[] delim = {'\\'};

			string[] dirs;

			// Worked example: \a\b\ splits into "", a, b, "" (four parts), so three entries are
			// built: \, \a\ and \a\b\. The input is expected to end in a backslash, as
			// GetRelativePath guarantees; without one, the last segment is left out.
			if (dirc != "\\") 
			{
				dirs = dirc.Split(delim); 
				string[] dirs_list = new string[dirs.Length - 1];
				dirs_list[0] = "\\";
				for (int i = 1; i < dirs.Length - 1 ; i++) 
				{      	
					dirs_list[i] = dirs_list[i-1] + dirs[i]+"\\";
				}			 
				DirNavList.Items.Clear();
				for (int f = 0; f < dirs_list.Length; f++) 
				{
					DirNavList.Items.Add(dirs_list[f]);
				}
				// Selects the deepest entry, which is the folder being listed.
				DirNavList.SelectedIndex = DirNavList.Items.Count - 1;
			} 
			else 
			{
				DirNavList.Items.Clear();
				DirNavList.Items.Add("\\");
				DirNavList.SelectedIndex = 0;

			}
		}

		/* Based on the file given , this function will list the processor based route to rendering a file */
		/* Folder Replacement */


		private void ProcessTextFile(string currDir, FMFileInfo dirFile) 
		{
			string filelist;

			// The checkbox value is the URL-encoded relative folder, a backslash, and the raw file
			// name. It is emitted only for DELETE or RENAME under FOLDEROP.
			filelist = "<INPUT type=\"checkbox\" name=\"filelist\" value=\"" + 
				(Server.UrlEncode(GetRelativePath(dirFile.DirectoryName ) )) +
				"\\" + dirFile.Name +"\">";
					
			if("DELETE" == Request.QueryString["FolderOperations"] || "RENAME" == Request.QueryString["FolderOperations"])
			{
				if ("FOLDEROP" == Request.QueryString["FileManagerAction"])
				{
					lblFiles.Text += filelist;
				}
			}

			// In permission mode, both the icon and the name link back to this page with file set
			// and empty status keys. GetActionType therefore keeps PERMISSION, and listDirectory
			// does not open the file.
			if (Request.QueryString["FileManagerAction"] == "PERMISSION")
			{
				lblFiles.Text = lblFiles.Text + "<a methods=post title='Check permission' href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode(GetRelativePath(currDir)) + 
					"&file=" + Server.UrlEncode(dirFile.Name) + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&StatusBar_Message_Error=&StatusBar_Message_Warning=&StatusBar_Message_Succes="
					+ ">"
					+ "<img src='Images/fileIcon.gif' alt='Check permission ' width='16' height='16' hspace='4' vspace='0' border='0' alt='' align='baseline'>"
					+ "</a>"; 
				lblFiles.Text = lblFiles.Text + "<a methods=post title='Check permission' href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode(GetRelativePath(currDir)) + 
					"&file=" + Server.UrlEncode(dirFile.Name) + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&StatusBar_Message_Error=&StatusBar_Message_Warning=&StatusBar_Message_Succes="
					+ ">"
					+ dirFile.Name
					+ "</a>"
					+"<br>";
				return;

			} else {
				// Otherwise the icon links back with file set, which selects FILEOP and makes
				// listDirectory call DisplayTextFile. The name links to Download.aspx without a
				// target. Both links carry the current status messages.
				lblFiles.Text = lblFiles.Text + "<a methods=post href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode(GetRelativePath(currDir)) + 
					"&file=" + Server.UrlEncode(dirFile.Name) + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&FullPath=" + Request.QueryString["FullPath"] +
					"&StatusBar_Message_Error=" + StatusBar_Message_Error + 
					"&StatusBar_Message_Warning=" + StatusBar_Message_Warning + 
					"&StatusBar_Message_Succes=" + StatusBar_Message_Succes
					+ ">"
                    + strFileIcon
					+ "</a>"; 
        
				lblFiles.Text = lblFiles.Text + "<a methods=post title='Download \"" + dirFile.Name +"\"' " +
					"href=Download.aspx?SID=" + session + 
					"&file=" + Server.UrlEncode(dirFile.Name) + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&FullPath=" + Request.QueryString["FullPath"] +
					"&StatusBar_Message_Error=" + StatusBar_Message_Error + 
					"&StatusBar_Message_Warning=" + StatusBar_Message_Warning + 
					"&StatusBar_Message_Succes=" + StatusBar_Message_Succes
					+ ">"
					+ dirFile.Name
					+ "</a>"
					+"<br>";
				return;
			}
		}

		/* Folder Replacement */

		private void ProcessImageFile(string currDir, FMFileInfo dirFile) 
		{
			string filelist;
			
			filelist = "<INPUT type=\"checkbox\" name=\"filelist\" value=\"" + 
				(Server.UrlEncode(GetRelativePath(dirFile.DirectoryName))) +
				"\\" + dirFile.Name +"\">";
			
			// The checkbox rules are the same as for text files: the checkbox appears only for
			// DELETE or RENAME under FOLDEROP.
			if("DELETE" == Request.QueryString["FolderOperations"] || "RENAME" == Request.QueryString["FolderOperations"])
			{
				if ("FOLDEROP" == Request.QueryString["FileManagerAction"])
				{
					lblFiles.Text += filelist;
				}
			}

			// Permission-mode links use the image key instead of file, so GetActionType returns
			// PERMISSION and GetViewTarget reports IMAGE on the next request.
			if (Request.QueryString["FileManagerAction"] == "PERMISSION")
			{
				lblFiles.Text = lblFiles.Text + "<a methods=post title='Check permission' href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode(GetRelativePath(currDir)) + 
					"&image=" + Server.UrlEncode(dirFile.Name) + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] +
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&FullPath=" + Request.QueryString["FullPath"] +
					"&StatusBar_Message_Error=" + StatusBar_Message_Error + 
					"&StatusBar_Message_Warning=" + StatusBar_Message_Warning + 
					"&StatusBar_Message_Succes=" + StatusBar_Message_Succes
					+ ">"
					+ strImageIcon
					+ "</a>";

				lblFiles.Text = lblFiles.Text +"<a methods=post title='Check permission' href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode(GetRelativePath(currDir)) + 
					"&image=" + Server.UrlEncode(dirFile.Name) +
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] +
					"&FolderOperations=" + Request.QueryString["FolderOperations"]  + 
					"&FullPath=" + Request.QueryString["FullPath"] +
					"&StatusBar_Message_Error=" + StatusBar_Message_Error + 
					"&StatusBar_Message_Warning=" + StatusBar_Message_Warning + 
					"&StatusBar_Message_Succes=" + StatusBar_Message_Succes
					+ ">"
					+ dirFile.Name
					+ "</a>"
					+"<br>";
				return;
			} else {
				// Outside permission mode the icon link uses file, not image, so opening an image
				// goes through the same DisplayTextFile path as a text file.
				lblFiles.Text = lblFiles.Text + "<a methods=post href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode(GetRelativePath(currDir)) + 
					"&file=" + Server.UrlEncode(dirFile.Name) + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"]  + 
					"&FullPath=" + Request.QueryString["FullPath"] +
					"&StatusBar_Message_Error=" + StatusBar_Message_Error + 
					"&StatusBar_Message_Warning=" + StatusBar_Message_Warning + 
					"&StatusBar_Message_Succes=" + StatusBar_Message_Succes
					+ ">" 
					+ strImageIcon
					+ "</a>";
				lblFiles.Text = lblFiles.Text + "<a methods=post href=Download.aspx?SID=" + session + 
					"&file=" + Server.UrlEncode(dirFile.Name) + 	
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&FullPath=" + Request.QueryString["FullPath"] +
					"&StatusBar_Message_Error=" + StatusBar_Message_Error + 
					"&StatusBar_Message_Warning=" + StatusBar_Message_Warning + 
					"&StatusBar_Message_Succes=" + StatusBar_Message_Succes
					+ ">" 
					+ dirFile.Name
					+ "</a>"
					+"<br>";
			}
		}

		private void ProcessBinaryFile(string currDir, FMFileInfo dirFile) 
		{
			// Do nothing
		}

		/* File manager application will display file in the .. right hand pane. This method 
		will do the rendering of a  selected file */

		private void DisplayTextFile(string currDir, string dirFile) 
		{
			string tmp_file = null;

			// Marks the local SID copy as in edit mode.
			SID.FMAction = FileManagerAction.EDIT;

			/* Added a exception case for this section */
			try 
			{			
				// currDir is the absolute strDir from listDirectory. With root C:\r and target
				// \web\, strDir is C:\r\web\, and a.txt resolves to C:\r\web\a.txt.
				tmp_file = Path.GetFullPath(currDir + dirFile);
			} 
			catch (Exception e) 
			{

				tmp_file = null;
				StatusBar_Message_Error = "Invalid file " + dirFile;
				// Invalid path characters make GetFullPath throw; the user is sent back in edit
				// mode with the error text in the query string.
				Response.Redirect(pagename
					+ "?SID=" + session 
					+ "&target=" + Server.UrlEncode(Request.QueryString["target"]) 
					+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
					+ "&FolderOperations=EDIT&FullPath=" + Request.QueryString["FullPath"] 
					+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
					+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning 
					+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
					);
					
				CurrentFileFolder.Text = SID.ParentDomain.DomainName + " : " + dirFile + Request.QueryString["file"];
			}

			// The file is used only when the remote side returns 0 from IsWithinFileSystem for the
			// id stored in session state.
			if (tmp_file != null && mRemoteObject.IsWithinFileSystem(tmp_file,(string)Session["FMWebSID"])==0) 
			{
				try 
				{
					long tmp_fileSize = mRemoteObject.GetSize(tmp_file,(string)Session["FMWebSID"]);
					// Files over 204800 bytes (200 KB) are refused for in-browser editing, and the
					// message tells the user to download them instead.
					if (tmp_fileSize > 204800) 
					{
						StatusBar_Message_Error = "The file is too large. Please download the file by clicking on the file name !!!";
						Response.Redirect(pagename
							+ "?SID=" + session 
							+ "&target=" + Server.UrlEncode(Request.QueryString["target"]) 
							+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
							+ "&FolderOperations=EDIT&FullPath=" + Request.QueryString["FullPath"] 
							+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
							+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning  
							+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
							);
						redirectto = true;
					} 
					else 
					{
							/* add full to session variable file*/
						mRemoteObject.SetFMCurrFile(session,tmp_file);
						// Smaller files are recorded as the session's current file, and the page
						// is reloaded in edit mode with FullPath set to the URL-encoded absolute
						// path.
						Response.Redirect(pagename
							+ "?SID=" + session 
							+ "&target=" + Server.UrlEncode(Request.QueryString["target"]) 
							+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
							+ "&FolderOperations=EDIT&FullPath=" + Server.UrlEncode(tmp_file )
							+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
							+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning  
							+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
							);
					}
					CurrentFileFolder.Text = SID.ParentDomain.DomainName + " : " + GetRelativePath(currDir) + dirFile + Request.QueryString["file"];
					mRemoteObject.SetFMCurrFile(session,tmp_file);
					try 
					{
						SID = mRemoteObject.getSession(session);
					} 
					catch (Exception e) 
					{
						Response.Redirect("timeout.aspx");
					}
				} catch (Exception e) 
				{
					// do nothing;
				}
			}
		}

		private void DisplayImageFile(string currDir, string dirFile) 
		{
			string tmp_file = null;
			
            try 
			{			
				// Only the caption is set here. It shows the domain, the relative folder and the
				// name when the resolved path is inside the file system, and the bare requested
				// name otherwise.
				tmp_file = Path.GetFullPath(currDir + dirFile);
			} 
			catch (Exception e) 
			{
					tmp_file = null;
				CurrentFileFolder.Text = SID.ParentDomain.DomainName + " : " + dirFile + Request.QueryString["file"];
			}

			if (tmp_file != null && mRemoteObject.IsWithinFileSystem(tmp_file,(string)Session["FMWebSID"])==0) 
			{
				CurrentFileFolder.Text = SID.ParentDomain.DomainName + " : " + GetRelativePath(currDir) + dirFile + Request.QueryString["file"];
			} 
			else 
			{
				CurrentFileFolder.Text = SID.ParentDomain.DomainName + " : " + dirFile + Request.QueryString["file"];
			}

		}

		private void DisplayBinaryFile(string currDir, string dirFile) 
		{
		    // Do nothing
		}

		/// <summary>
		/// Asks the remote object for a directory it accepts for this path. Any failure falls back
		/// to the file-system root.
		/// </summary>
		private string GetValidParent(string FullName) 
		{
			string fullPath = null;
			try
			{
				fullPath = mRemoteObject.GetValidParent(FullName, session);
			} 
			catch (Exception e) 
			{
				// Otherwise we have chance to exceed the limit on folder browsing
				fullPath = SID.FileSystemRoot;
			}
			return fullPath;
		}

		/* Folder Replacement */
		private string listDirectory(string thisDirectory) 
		{
			string currDir;
			string strDir = null;
			string strParent = null;
			// Builds the whole left-hand listing into lblFiles and returns the relative path of
			// the directory actually listed; LoadDisplayData compares that result with the
			// request.
			CurrentFileFolder.Text = "";
			lblFiles.Text = "";

			// A null directory means the root. A relative path from LoadDisplayData goes through
			// the default branch: \web\ becomes FileSystemRoot followed by \web\, and web becomes
			// FileSystemRoot followed by \web.
			if (thisDirectory == null) 
			{
				strDir = SID.FileSystemRoot;
			}
			else 
			{
				switch (thisDirectory) 
				{
					case ("ROOT") :
						strDir = SID.FileSystemRoot;						
						break;
					case ("WEBFOLDER"):
						strDir = SID.WebFolder;
						break;
					case ("FTPFOLDER"):
						strDir = SID.FTPFolder;
						break;
					case ("WEBLOGFOLDER"):
						strDir = SID.WebLogFolder;
						break;
					case ("FTPLOGFOLDER"):
						strDir = SID.FTPLogFolder;
						break;
					default:
						if (thisDirectory.StartsWith("\\")) 
						{
							strDir = SID.FileSystemRoot + thisDirectory;
						}
						else 
						{
							strDir = SID.FileSystemRoot + "\\" + thisDirectory;
						}
						break;
				}
			}

			try 
			{
				// The remote side confirms or replaces the directory. The drop-down and the
				// listing below use strParent, while the file links and file display use strDir.
				strParent = GetValidParent(strDir);
			} 
			catch (Exception e) 
			{			 
				StatusBar_Message_Error = string.Format( _("MSGID_WVH_3B9179D0"), thisDirectory);
				strParent = SID.FileSystemRoot;
			}

			// Populate the drop down file directory navigation controll box.
			PopulateDirNavList(GetRelativePath(strParent));

			DirectoryInfo d = null;
			try 
			{
				d = mRemoteObject.GetDirectory(strParent);
			} 
			catch (Exception e) 
			{						
				StatusBar_Message_Error = string.Format(_("MSGID_WVH_1605C2DE"),GetRelativePath(strParent));
			}	

			if (Request.QueryString["file"] != null && Request.QueryString["image"] != null) 
			{
				CurrentFileFolder.Text = SID.ParentDomain.DomainName + " : " + GetRelativePath(d.FullName ) + Request.QueryString["file"];						
			} 
			else 
			{
				CurrentFileFolder.Text = SID.ParentDomain.DomainName + " : " + GetRelativePath(d.FullName) + Request.QueryString["file"];						
			}

			// For a path outside FileSystemRoot, both top links point to the root. Inside it, the
			// parent link goes to GetParentRelativePath and the current-folder link to this
			// directory. All these links send empty status keys, which hides the bar.
			if (!IsSubDirectory(d.FullName)) 
			{							
				lblFiles.Text = lblFiles.Text + "<a methods=post href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode("\\") + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&FullPath=" + Server.UrlEncode(Request.QueryString["FullPath"]) + 
					"&StatusBar_Message_Error=&StatusBar_Message_Warning=&StatusBar_Message_Succes="
					+ ">"
					+ strParentFolderIcon
					+""
					+ parentdirname
					+ "</a><br>\r";

				lblFiles.Text = lblFiles.Text + "<a methods=post href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode("\\") + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&FullPath=" + Server.UrlEncode(Request.QueryString["FullPath"]) + 
					"&StatusBar_Message_Error=&StatusBar_Message_Warning=&StatusBar_Message_Succes="
					+ ">"
					+ strFolderIcon
					+""
					+ currdirname
					+ "</a><br>\r";			
			} 
			else 
			{			
                string parentname = parentdirname;
				lblFiles.Text = lblFiles.Text + "<a methods=post href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode(GetParentRelativePath(strParent) ) + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&FullPath=" + Server.UrlEncode(Request.QueryString["FullPath"]) +
					"&StatusBar_Message_Error=&StatusBar_Message_Warning=&StatusBar_Message_Succes="	
					+ ">"
					+ strParentFolderIcon
					+""
					+ parentname
					+ "</a><br>\r"; 

				lblFiles.Text = lblFiles.Text + "<a methods=post href=" + pagename + 
					"?SID=" + session + 
					"&target=" + Server.UrlEncode(GetRelativePath(d.FullName) ) + 
					"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
					"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
					"&FullPath=" + Server.UrlEncode(Request.QueryString["FullPath"]) + 
					"&StatusBar_Message_Error=&StatusBar_Message_Warning=&StatusBar_Message_Succes="					
					+ ">"
					+ strFolderIcon
					+""
					+ currdirname
					+ "</a><br>\r";		
			};

			try 
			{
				// Each subdirectory becomes a link whose target is its relative path. In DELETE or
				// RENAME folder mode, a checkbox carrying the same encoded path is placed before
				// the link, and continue skips the plain version.
				foreach (FMDirectoryInfo dir in mRemoteObject.GetDirectories(d.FullName)) 
				{	
					currDir = GetRelativePath(dir.FullName);
					string x;
					if("DELETE" == Request.QueryString["FolderOperations"] || "RENAME" == Request.QueryString["FolderOperations"])
					{
						if ("FOLDEROP" == Request.QueryString["FileManagerAction"])
						{
							x = "<INPUT type=\"checkbox\" name=\"filelist\" value=\"" +
								Server.UrlEncode(currDir) + "\">";

							lblFiles.Text = lblFiles.Text + x +
								"<a methods=post href=" + 
								pagename + 
								"?SID=" + session + 
								"&target=" + Server.UrlEncode(currDir) +
								"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
								"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
								"&FullPath=" + Server.UrlEncode(Request.QueryString["FullPath"]) + 
								"&StatusBar_Message_Error=&StatusBar_Message_Warning=&StatusBar_Message_Succes="
								+ ">"
								+ strFolderIcon
								+ dir.Name
								+ "</a><br>\r\n";			

							continue;
						}
					}

					lblFiles.Text = lblFiles.Text + "<a methods=post href=" + 
						pagename + 
						"?SID=" + session + 
						"&target=" + Server.UrlEncode(currDir) +
						"&FileManagerAction=" + Request.QueryString["FileManagerAction"] + 
						"&FolderOperations=" + Request.QueryString["FolderOperations"] + 
						"&FullPath=" + Server.UrlEncode(Request.QueryString["FullPath"]) +  
						"&StatusBar_Message_Error=&StatusBar_Message_Warning=&StatusBar_Message_Succes="
						+ ">"
						+ strFolderIcon
						+ dir.Name
						+ "</a><br>\r\n";
				}
			} 
			catch (Exception e) 
			{				
				// Any failure while enumerating subdirectories or files reaches the caller as
				// DirectoryReadingException.
				throw new DirectoryReadingException();
			}

			lblFiles.Font.Bold = true;
			lblFiles.Font.Size = FontUnit.Point(10);

			try 
			{
				// Files are dispatched by extension through GetFileType: image extensions get
				// image links, and everything else gets text links.
				foreach (FMFileInfo dirFile in mRemoteObject.GetFiles(d.FullName)) 
				{										
					switch(GetFileType(dirFile.Extension))
					{					
						case(FileType.TEXTFILE):
							ProcessTextFile(strDir, dirFile);
							break;
						case(FileType.IMAGEFILE):
							ProcessImageFile(strDir, dirFile);
							break;
						case(FileType.BINARYFILE):
							ProcessTextFile(strDir, dirFile);	//We are treating the binary file as text file
							break;
						default:
							ProcessTextFile(strDir, dirFile);
							break;
					}
				} // end of foreach loop
			} 
			catch (Exception e) 
			{				
				throw new DirectoryReadingException();
			}

			// Outside permission mode, a file request goes to DisplayTextFile and the caption is
			// then set to the domain, folder and file name. An image request only sets the
			// caption, through DisplayImageFile.
			if (Request.QueryString["file"] != null) 
			{
              if (Request.QueryString["FileManagerAction"] != "PERMISSION")
              {
                DisplayTextFile(strDir, Request.QueryString["file"]);

                CurrentFileFolder.Text = SID.ParentDomain.DomainName + " : " + GetRelativePath(d.FullName ) + Request.QueryString["file"];						
              }
            }
              else if(Request.QueryString["image"] != null && Request.QueryString["FileManagerAction"] != "PERMISSION") 
              {
              DisplayImageFile(strDir,Request.QueryString["image"]);
              }

            // Returns the relative form with a trailing backslash. For example, root C:\r and
            // strParent C:\r\web give \web\.
            return GetRelativePath(strParent);
          }

		// This function accepts either
		// 1. Absolute Mapped Path
		// 2. Relative Path in Mapped Root
		// and returns the Relative Path in Mapped Root

		public string GetRelativePath(string fullPath) 
		{		
			string strRelativePath;

			// Null gives a single backslash. A path beginning with FileSystemRoot has the root cut
			// off, gets a leading backslash if needed, and always ends in a backslash. Example:
			// with root C:\r, C:\r\web gives \web\, and C:\r itself gives a single backslash.
			string strRoot = SID.FileSystemRoot;
			if(fullPath == null)
				strRelativePath = @"\";
			else if(fullPath.StartsWith(strRoot))
			{
				strRelativePath = fullPath.Substring(strRoot.Length);
				if(!strRelativePath.StartsWith(@"\"))
				{
					strRelativePath = @"\" + strRelativePath;
				}				
			}
			else
			{
				// for cases where the path poasses doesn't
				// have FileSystemRoot
				strRelativePath = @"\";
			}

			// add '\' at the end
			if(!strRelativePath.EndsWith(@"\"))
				strRelativePath += @"\";					
						
			return strRelativePath;
		}
	

		/* Folder Replacement */
		/*
		We are taking target parameter and validating this against attacks like /../ 

		We need to handle this in a better way because we should not allow them to naviagte
		outside of their root.
		*/

		private string GetValidTarget(string target) 
		{
			// Shortcut names are accepted in any case and returned upper-cased. A target that does
			// not start with a backslash becomes the root.
			string tmp_dir = @"\";
			string tmp_dir_url_dec = "";

			if (target.ToUpper() == "WEBFOLDER" || target.ToUpper() == "FTPFOLDER" ||
				target.ToUpper() == "WEBLOGFOLDER" || target.ToUpper() == "FTPLOGFOLDER" ||
				target.ToUpper() == "ROOT")
			{
				tmp_dir = target.ToUpper();
			}
			else if (!target.StartsWith(@"\"))
			{
				tmp_dir = @"\";
			} 
			else 
			{
				// If URL decoding changes the value, the target is passed through Server.MapPath
				// and kept only when that gives a non-empty result. Otherwise a target containing
				// \..\, \.. or ..\ becomes the root. For example, \web\..\x yields a single
				// backslash, while \web\x is returned unchanged.
				tmp_dir_url_dec = HttpUtility.UrlDecode(target);
				if (tmp_dir_url_dec != target) 
				{
					// Map the passed relative URL path to the corresponding physical path.
					// MapPath(target) will indirectly map "~" to physical root directory.
					tmp_dir_url_dec = Server.MapPath(target);
					if (tmp_dir_url_dec == "") 
					{
						tmp_dir = @"\";
					} else 
					{				
						tmp_dir = target;
					}

				} else if (0 <= target.IndexOf(@"\..\")) 
				{
					tmp_dir = @"\";			
				} else if (0 <= target.IndexOf(@"\..")) 
				{						
					tmp_dir = @"\";
				} else if (0 <= target.IndexOf(@"..\")) 
				{						
					tmp_dir = @"\";
					} else 
					{
						tmp_dir = target;
					}
			}

			return tmp_dir;
		}

		/********************************************************* 
		DESCRIPTION : 
		This function is to check validate whether a file is 
		sibling of file system root or not.

		**********************************************************/

		/* Folder Replacement */

		private bool IsSubDirectory(string dir) 
		{
			// True when the full path begins with FileSystemRoot, using a case-sensitive string
			// prefix test.
			if (Path.GetFullPath(dir).StartsWith(SID.FileSystemRoot))
			{
				return true;
			}
			return false;
		}

		public static FileType GetFileType(string extn) 
		{
			// Only .gif, .bmp, .jpg, .jpeg and .png, in any case, count as images. Every other
			// extension, including an empty one, is TEXTFILE.
			switch (extn.ToLower()) 
			{
				case (".gif"):
					return FileType.IMAGEFILE;
				case (".bmp"):
					return FileType.IMAGEFILE;
				case (".jpg"):
					return FileType.IMAGEFILE;
				case (".jpeg"):
					return FileType.IMAGEFILE;
				case (".png"):
					return FileType.IMAGEFILE;
				default:
					return FileType.TEXTFILE;
			}
		}
	

		/*
		DESCRIPTION : This function gets the relative path of a parent directory given a directory path. 

		*/

		/* Folder Replacement */
		private string GetParentRelativePath(string path) 
		{
			// Trailing backslashes are trimmed before conversion, and a null parent maps to the
			// root. For example, with root C:\r, a parent of C:\r\ trims to C:\r and gives a
			// single backslash.
			string parent = mRemoteObject.GetParent(path);
			if (parent != null)
			{
				return GetRelativePath(parent.TrimEnd('\\'));
			}
			else
				return "\\";
		}
		
		public void InitL18NStrings()
		{
			// Sets localized captions for the title and the five folder buttons; Page_Load calls
			// this at the end of every request.
			componenttitle.Text			= _("MSGID_WVH_3763DA16");
			RootFolder.Text				= _("MSGID_WVH_3763DA20");
			FTPFolder.Text				= _("MSGID_WVH_3763DA21");
			FTPLogFolder.Text			= _("MSGID_WVH_3763DA22");
			WebFolder.Text				= _("MSGID_WVH_3763DA23");
			WebLogFolder.Text			= _("MSGID_WVH_3763DA24");           
		}
		#endregion

		#region Event handlers

		public void DirNavList_SelectedIndexChanged(object sender, System.EventArgs e) 
		{
			// Redirects to the path chosen in the drop-down, a relative path such as \a\ built by
			// PopulateDirNavList. The redirect carries the current action, operation, FullPath and
			// status messages.
			string tmp_path = DirNavList.SelectedItem.Text;
			Response.Redirect(pagename
				+ "?SID=" + session 
				+ "&target=" + Server.UrlEncode(tmp_path) 
				+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
				+ "&FolderOperations=" + Request.QueryString["FolderOperations"]
				+ "&FullPath=" + Request.QueryString["FullPath"] 
				+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
				+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning  
				+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
				);
		}

		private void RootFolder_Click(object sender, System.EventArgs e) 
		{		
			// Each folder button redirects with its shortcut name as the target. GetValidTarget
			// and LoadDisplayData turn that name into the session folder on the next request.
			string tmp_path = "ROOT";
			Response.Redirect(pagename
				+ "?SID=" + session 
				+ "&target=" + Server.UrlEncode(tmp_path) 
				+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
				+ "&FolderOperations=" + Request.QueryString["FolderOperations"]
				+ "&FullPath=" + Request.QueryString["FullPath"] 
				+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
				+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning  
				+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
				);	         	
		}

		private void WebFolder_Click(object sender, System.EventArgs e) 
		{					
			string tmp_path = "WEBFOLDER";
			Response.Redirect(pagename
				+ "?SID=" + session 
				+ "&target=" + Server.UrlEncode(tmp_path) 
				+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
				+ "&FolderOperations=" + Request.QueryString["FolderOperations"]
				+ "&FullPath=" + Request.QueryString["FullPath"] 
				+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
				+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning  
				+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
				);
		}
		
		private void FTPFolder_Click(object sender, System.EventArgs e) 
		{		
			string tmp_path = "FTPFOLDER";
			Response.Redirect(pagename
				+ "?SID=" + session 
				+ "&target=" + Server.UrlEncode(tmp_path) 
				+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
				+ "&FolderOperations=" + Request.QueryString["FolderOperations"]
				+ "&FullPath=" + Request.QueryString["FullPath"] 
				+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
				+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning  
				+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
				);
			HandlePageLoad();
		}

		private void WebLogFolder_Click(object sender, System.EventArgs e) 
		{		
			string tmp_path = "WEBLOGFOLDER";
			Response.Redirect(pagename
				+ "?SID=" + session 
				+ "&target=" + Server.UrlEncode(tmp_path) 
				+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
				+ "&FolderOperations=" + Request.QueryString["FolderOperations"]
				+ "&FullPath=" + Request.QueryString["FullPath"] 
				+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
				+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning  
				+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
				);
		}
		
		private void FTPLogFolder_Click(object sender, System.EventArgs e) 
		{					
			string tmp_path = "FTPLOGFOLDER";
			Response.Redirect(pagename
				+ "?SID=" + session 
				+ "&target=" + Server.UrlEncode(tmp_path) 
				+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"] 
				+ "&FolderOperations=" + Request.QueryString["FolderOperations"]
				+ "&FullPath=" + Request.QueryString["FullPath"] 
				+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
				+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning  
				+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes
				);
			HandlePageLoad();
		}

		#endregion
    /// <summary>
    /// Get the remote interface for FM.
    /// </summary>
    public static FileManagerRemoteInterface GetRemoteInterface()
    {
      // Creates a new FileManagerRemoteService directly each time it is called; the constructor
      // calls it once per page instance.
      return new FileManagerRemoteService();
    }

	}
}
