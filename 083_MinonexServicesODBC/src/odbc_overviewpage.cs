/*
 * Shows the ODBC service overview. RenderForm builds an ODBCOverviewForm from the backend's
 * Config, sets its title and puts it in overview mode. OnLoad fills that form on the first request
 * only, so it depends on RenderForm having assigned m_ODBCOverviewForm first.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.Lib.WVH;
using ErrorHandler = Minonex.Lib.UI.ErrorHandler;

namespace Minonex.Services.ODBC {
    public class odbc_overviewpage : ODBCOrgAdminPage {
			
		#region Page_Events...

		protected override void OnLoad(System.EventArgs e) 
		{
			if (!Page.IsPostBack)
			{	
				EnsureChildControls();	
				m_ODBCOverviewForm.LoadForm(); 
			}
		}
			
		#endregion Page_Events...

		#region Additional Methods...
		ODBCOverviewForm m_ODBCOverviewForm;

		public override void RenderForm() 
		{
			Html html = new Html();

			m_ODBCOverviewForm		   = new ODBCOverviewForm(VSCBackend.Config);
			m_ODBCOverviewForm.Title   = _("MSGID_WVH_1633DC96");
			m_ODBCOverviewForm.Mode    = FormTableMode.OverviewMode;

			HelpId	   = "iis_odbc_overview_ds";
				
			html += m_ODBCOverviewForm;

			SetHtml(html);
		}
		#endregion Additional Methods...
	}
}
