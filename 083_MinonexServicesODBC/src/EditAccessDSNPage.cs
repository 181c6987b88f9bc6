using System;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Minonex.Services.ODBC
{	
	/// <summary>
	/// Edit page for Access data sources. Loading and saving come from EditDSNPage.
	/// </summary>
	public class EditAccessDSNPage : EditDSNPage
	{
		protected override DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
					m_dsnform = new AccessDSNForm();
				return m_dsnform;
			}
		}

		protected override string ContextHelpId
		{
			get
			{
				return "iis_access_edit_ds";
			}
		}
	
		#region Web Form Designer generated code...

		/// <summary>
		/// Wires Load to Page_Load, so the EditDSNPage override loads the existing data source.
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
