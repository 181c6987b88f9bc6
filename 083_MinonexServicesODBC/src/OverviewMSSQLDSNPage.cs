using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;

namespace Minonex.Services.ODBC
{
	/// <summary>
	/// Read-only SQL Server view. It adds a toolbar that links to the matching edit page.
	/// </summary>
	public class OverviewMSSQLDSNPage : OverviewDSNPage
	{
		protected override DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
					m_dsnform = new MSSQLDSNForm();
				return m_dsnform;
			}
		}

		protected override string ContextHelpId
		{
			get
			{
				return "iis_sql_overview_ds";
			}
		}

		public override void RenderForm()
		{
			// Set before base.RenderForm. _dataSourceName and _dataSourceDriver were already
			// filled by ReadQueryString.
			SetDiveInToolbar(new MSSQLDSNOverviewToolbar(_dataSourceName, _dataSourceDriver));
			base.RenderForm();
		}

		#region Web Form Designer generated code...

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
			this.ID = "odbc_add";
			this.Load+= new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
