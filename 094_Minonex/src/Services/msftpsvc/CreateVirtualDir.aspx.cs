/*
 * Creates an FTP virtual directory under the folder named by the dir query parameter. RenderForm
 * shows that parent folder, or a root message when dir is empty, above a VirtualDirectoryInfoForm
 * in add mode whose Command event goes to Form_Action_Handler. On add, CreateVirtualDirectory
 * copies the form fields and the parent path into an EDictionary and sends it to the backend. The
 * page then returns to the virtual directory list for the same dir. Cancel returns there without
 * changes.
 */
using System;
using System.Web;
using Minonex.CP.Lib;
using Minonex.Services.msftpsvc;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.axis;
using System.Collections;
using Minonex.Lib.WVH;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Page for creating an FTP virtual directory.
	/// </summary>
	public class CreateVirtualDir : MsFtpsvcOrgAdminPage
	{
        private global::VirtualDirectoryInfoForm m_createvirtualdir;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.Page.IsPostBack)
			{
				EnsureChildControls();
			
			}
		}


		/// <summary>
		/// 
		/// Form click handler.
		/// </summary>
		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch(e.CommandName)
			{
					
				case "cancel":
					// Every path in this page needs the dir query parameter, because ToString on
					// its missing value throws.
					this.Response.Redirect("ListVirtualDir.aspx?dir=" + Request.QueryString["dir"].ToString());
					break;
				
				case "add":			
					try
					{
						if(Page.IsValid)
						{
							CreateVirtualDirectory();

							
							// Passing false lets the response continue instead of ending it, so
							// the redirect raises no exception inside this try block.
							Response.Redirect("ListVirtualdir.aspx?dir=" + Request.QueryString["dir"].ToString(), false);
						}

					}
					catch(Exception ex)
					{
						ErrorHandler eh;
						string strError = _("MSGID_WVH_35D96FCE");
						// Backend and form failures alike end here. The error handler combines the
						// localized message with the exception.
						eh = new ErrorHandler(Severity.Error, strError, ex);
						SetErrorMessage(eh.getMessage());
					}
					break;
			}
		}
	    private void CreateVirtualDirectory() 
		{
			// The keys Name, HomeDir, IISPermRead and IISPermWrite come from the form, and each
			// must be non-null. Every value is sent in its string form, so booleans arrive as True
			// or False.
			System.Collections.IDictionary vDirPath = m_createvirtualdir.GetFormProperties();
			EDictionary ed = new EDictionary(); 
			// The parent goes as a separate ParentPath entry, unlike the edit page, which folds it
			// into Name.
			ed.Add("ParentPath", Request.QueryString["dir"].ToString());
			ed.Add("Name", vDirPath["Name"].ToString());
			ed.Add("HomeDir", vDirPath["HomeDir"].ToString());
			ed.Add("IISPermRead", vDirPath["IISPermRead"].ToString());
			ed.Add("IISPermWrite", vDirPath["IISPermWrite"].ToString());

			VSCBackend.CreateVirtualDirectory(ed);
		}

		public override void RenderForm()
		{
			Html html = new Html();
			string rootdir = Request.QueryString["dir"].ToString();
			
			System.Web.UI.WebControls.Label root = new System.Web.UI.WebControls.Label();
			
			
			// A non-empty rootdir comes from the query string, so it is HTML-encoded before being
			// written into the label as markup.
			if(rootdir != "")
				root.Text = _("MSGID_WVH_E5B76EC") + HttpUtility.HtmlEncode(rootdir) + "</B><br>";
			else
				root.Text = _("MSGID_WVH_362F9586");

			html += root;
			html += "<br><br>";
		
            m_createvirtualdir = new global::VirtualDirectoryInfoForm();	
			m_createvirtualdir.Title = _("MSGID_WVH_34074F4F");

            HelpId = "iis_create_ftp_virtual_directories";
            
            m_createvirtualdir.Mode = Minonex.Lib.UI.FormTable.FormTableMode.Add;
			m_createvirtualdir.Command += new System.Web.UI.WebControls.CommandEventHandler(this.Form_Action_Handler);
			html += m_createvirtualdir;
						
			this.SetHtml(html);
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
			this.ID = "create_virtualdir_page";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
	}
}
