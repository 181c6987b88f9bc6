using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Services.ODBC
{
	/// <summary>
	/// The only difference from AddDSNPage is the form type and the help id.
	/// </summary>
	public class AddMyODBCDSNPage : AddDSNPage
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
				return "iis_myodbc_add_ds";
			}
		}
	
		#region Web Form Designer generated code...

		/// <summary>
		/// InitializeComponent wires Load to the virtual Page_Load. All these pages share the ID
		/// "odbc_add".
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
