using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.ODBC
{	
	/// <summary>
	/// Add page for SQL Server data sources. Validation and saving come from AddDSNPage.
	/// </summary>
	public class AddMSSQLDSNPage : AddDSNPage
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
				return "iis_sql_add_ds";
			}
		}
	
		#region Web Form Designer generated code...

		/// <summary>
		/// Wires Load to Page_Load, so AddDSNPage loads an empty SQL Server form.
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
			this.ID = "odbc_add";
			this.Load+= new System.EventHandler(this.Page_Load);
		}
		
		#endregion
	}
}
