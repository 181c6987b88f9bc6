/*
 * Shows the FTP site settings read-only, with a toolbar link to the edit page. RenderForm creates
 * the toolbar and the form. On the first request, Page_Load fills the form from VSCBackend.Config;
 * a failure sends the user back to the default page with a session message. Form commands redirect
 * by name.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.msftpsvc {
public class msftp_overview : MsFtpsvcOrgAdminPage {

	public class ConfigSingularToolbar : IEToolbar
	{
		protected override void OnInit(EventArgs e)
		{
			AddItem( _("MSGID_WVH_2E30124"), "edit.aspx", "Configure" );
		}
	  }
	  
	  private MSFTPForm m_MSFTPForm;

	//	SECTION 1. Form Processing
	private void Page_Load(object sender, System.EventArgs e) {
		// Only the first request loads the config; postbacks do not reload it.
		if ( !Page.IsPostBack )
		{
			// all interaction with the framework code
			// must happen after this call.
			EnsureChildControls();
			try
			{
				MSFTPVSCConfig config = VSCBackend.Config;
				// m_MSFTPForm is assigned only in RenderForm, so that must have run before this
				// point.
				m_MSFTPForm.LoadForm(config);
			}
			catch(Exception err)
			{
				SetSessionErrorMessage(_("MSGID_WVH_10D78ECF"), err);		    
				// Response.Redirect ends the response here, so nothing after the catch runs for
				// this request.
				Response.Redirect("../../default.aspx");
			}
		}
	}
	private void Form_Action_Handler(object sender, CommandEventArgs e) {
		switch(e.CommandName ) {
		case "cancel":
			Response.Redirect("../../default.aspx");
			break;
		case "edit":
			Response.Redirect("edit.aspx");
			break;
		// Any other command name is ignored.
		default:
		    break;
		}
    }

	// SECTION 2. Content Creation

	public override void RenderForm()
	{
		SetDiveInToolbar (new ConfigSingularToolbar ());

  		Html outputHTML = new Html();

		m_MSFTPForm = new MSFTPForm();
		HelpId = "iis_ftp_overview";
		m_MSFTPForm.Title = _("MSGID_WVH_11132999");
		m_MSFTPForm.Mode = FormTableMode.Readonly;
		m_MSFTPForm.Command += new CommandEventHandler(Form_Action_Handler);
		outputHTML += m_MSFTPForm;

		SetHtml(outputHTML);
   }

	

	#region Web Form Designer generated code
	/// <summary>
	/// InitializeComponent runs first so the Load handler is attached before base initialization.
	/// </summary>
	override protected void OnInit(EventArgs e)  {
    	        this.InitializeComponent();
    	        base.OnInit(e);
	}
	
	/// <summary>
	///	Required method for Designer support - do not modify
	///	the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() 
	{    
	    this.ID = "msftp_overview_page" ;
	    this.Load += new EventHandler(this.Page_Load);
	}
	#endregion

  }
}
