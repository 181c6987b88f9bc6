using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Minonex.Services.ODBC
{
	/// <summary>
	/// Edit page for MySQL data sources. Only the form and the help id differ from EditDSNPage.
	/// </summary>
	public class EditMyODBCDSNPage : EditDSNPage
	{
		protected override DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
					m_dsnform = new MyODBCDSNForm();
				return m_dsnform;
			}
		}

		protected override string ContextHelpId
		{
			get
			{
				return "iis_myodbc_edit_ds";
			}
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
