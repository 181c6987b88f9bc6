/*
 * Edits one system server record chosen by the id query value. RenderForm builds the form, its
 * command handler and the toolbar. The first load fills the form and caches the original record. A
 * save passes that cached copy to the form's GetData to build the update, then writes it through
 * the provisioning engine and moves to the detail page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.CP.Workflow;
using Minonex.CP.Workflow.Command;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.sdpmgmt
{
	public class server_edit : ISPAdminPage
	{
		private SystemServerForm server_form;
        	private SystemServerData server;
        	/// <summary>
        	/// This fetches the server at most once per request. A missing id converts to 0, and a
        	/// non-numeric id makes Convert.ToInt32 throw.
        	/// </summary>
        	private SystemServerData ServerInfo
       		{
            		get
            		{
                		if(server == null)
                		{
                    			int id=Convert.ToInt32(Request.QueryString["id"]);
                    			server = ConnectionManager.CurrentProvEngine().GetSystemServer(new SystemServerKey(id));
                		}

                		return server;
           		}
        	}
		private void Page_Load(object sender, System.EventArgs e) 
		{
		}
        	protected override void OnLoad(System.EventArgs e)
        	{
        		if(!this.Page.IsPostBack)
        		{
                		// server_form is assigned only in RenderForm, so child controls are
                		// ensured first and the form must exist before LoadForm runs.
                		this.EnsureChildControls();
                		server_form.LoadForm(ServerInfo);
				// The record as first shown is kept across postbacks, so the later save starts
				// from these values instead of fetching them again.
				AddToCache("orig_systemserverdata",ServerInfo);
        		}
            		
            		base.OnLoad(e);
        	}
        	private void FormTable_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        	{
            		switch(e.CommandName)
            		{
            			case "cancel":
					Response.Redirect("server_list.aspx");
					break;
				
				case "save":
	            			// The save runs only when every validator passed; otherwise the
	            			// postback shows the form again.
	            			if(this.Page.IsValid)
					{
		                		UpdateServer();
					}
					break;
			}
		}
        	private void UpdateServer()
        	{
			SystemServerData orig_ServerInfo=(SystemServerData)GetFromCache("orig_systemserverdata");
                	SystemServerData updateInfo = server_form.GetData( orig_ServerInfo );

                	// The key is taken from the query string again, so it overrides whatever ID
                	// the merged data carries.
                	updateInfo.SystemServerID = new SystemServerKey(Convert.ToInt32(Request.QueryString["id"]));
            
	            	try
              		 {

                   		IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
				conn.SetSystemServerData(updateInfo);

                                // On success the user goes to the detail page for the same id.
                                Response.Redirect("server_detail.aspx?id=" + updateInfo.SystemServerID.ID.ToString());
              		}
              		catch(Exception ex)
              		{
				// A failure from the engine call is shown as a message, and the form stays on
				// screen.
				SetErrorMessage(_("MSGID_664"), ex);
              		}
		}
		
		public override void RenderForm()
		{
			Html byhtml             =   new Html();
			SetDiveInToolbar(new SingularToolbar(ServerInfo));

			server_form = new SystemServerForm();
                        server_form.Mode = FormTable.FormTableMode.ModifyRecord;
                        HelpId = "edit_systemserver";
 			server_form.Command += new CommandEventHandler(FormTable_Command);
          		byhtml += server_form;

         	 	SetHtml(byhtml);
		}
  
        	override protected void OnInit(EventArgs e)
        	{
            		InitializeComponent();
            		base.OnInit(e);
        	}
 
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
