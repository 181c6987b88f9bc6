using System;
using Minonex.Lib.UI;
using Minonex.CP.Lib;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for msftp_user_viewlogs.
	/// </summary>
	public class msftp_user_viewlogs : MsFtpsvcUserAdminPage
	{
		private void Page_Load(object sender, EventArgs e)
		{
        
		}
		
		//not using the generic rendering logic with the OnLoad and RenderContent that sets
		//the toolbar so we are overriding and setting it manually
		public override void RenderForm()				
		{
		  Html html = new Html();
		  System.Web.UI.WebControls.Label label = new System.Web.UI.WebControls.Label();
          // The link is fixed text and does not depend on the site or the user.
          label.Text="<a href=\"http://localhost/fmweb/\">View Log</a>";
		  html += label;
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

		private void InitializeComponent()
		{    
			this.ID = "msftp_viewlogs_page";
		    this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
	}
}
