using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP.email_templates;

namespace Minonex.CP.ispadmin.email_templates
{
	public class list_templates : ISPAdminPage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// This runs on every load, postbacks included, so no template id stays selected while
			// the list is shown.
			Globals.LoginLevelData["templateid"] = "";
		}
		public override void RenderForm()
		{
			Minonex.Lib.UI.Html dataHtml = new Minonex.Lib.UI.Html();
			EmailTemplatesList templateList = new EmailTemplatesList();
			HelpId = "isp_email_templates_list";

			// The sub-reseller setting is passed so the listed templates respect whether
			// sub-resellers are enabled.
			templateList.DataSource = new EmailTemplatesDataSource(ResellerAdminGlobals.SubResellersEnabled);
			templateList.Command +=new CommandEventHandler(ActionHandler);
			dataHtml += templateList;

			SetHtml(dataHtml);

		}
		public void ActionHandler(Object sender, CommandEventArgs e)
		{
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
