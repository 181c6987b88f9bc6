using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Minonex.Lib.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.TypedApi.CP;
using Minonex.CP.email_templates;

namespace Minonex.CP.siteadmin.email_templates
{
	public class list_templates : SiteAdminPage
	{
		private void Page_Load( object sender, System.EventArgs e )
		{
			// Runs on every load, postbacks included, so a template chosen earlier is cleared
			// before the list is shown again.
			Globals.LoginLevelData[ "templateid" ] = "";
		}

		public override void RenderForm()
		{
			Html	 html = new Html();

			EmailTemplatesList templateList = new EmailTemplatesList();
			HelpId				  = "email_templates";

			// The list pulls its rows from this data source; its commands are routed to
			// ActionHandler.
			templateList.DataSource			 = new EmailTemplatesDataSource();
			templateList.Command			   += new CommandEventHandler( ActionHandler );

			html += templateList;
			SetHtml( html );
		}

		public void ActionHandler( object sender, CommandEventArgs e )
		{

		}

		#region StandardCode: OnInit, InitializeComponent
		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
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
			this.Load += new EventHandler(this.Page_Load);
		}
		#endregion
	}
}
