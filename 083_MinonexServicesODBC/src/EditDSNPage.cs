/*
 * Base page for editing a stored data source. ReadQueryString keeps the name and driver from the
 * datasource_info request value. On the first request Page_Load fetches that record from the
 * backend and loads it into the form. On "save" a valid form is read back and written with
 * SetODBCDataSource, then the browser returns to list.aspx; failures show an error message.
 * Subclasses pick the form type and help topic.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using System.Collections;

namespace Minonex.Services.ODBC {
	public class EditDSNPage : ODBCOrgAdminPage {
	
		protected string _dataSourceName;
		protected string _dataSourceDriver;

		protected override void ReadQueryString()
		{
			base.ReadQueryString();

			// Without datasource_info both fields stay null and are passed on as null to
			// GetODBCDataSource.
			if(Request["datasource_info"] != null)
			{												
				ODBCDataSource odbcDSN	= new ODBCDataSource(Request["datasource_info"]);
				_dataSourceName			= odbcDSN.DataSourceName;
				_dataSourceDriver		= odbcDSN.Driver;
			}
		}
		
		#region Page_Events...

		protected override void Page_Load(object sender, System.EventArgs e) 
		{
			if (!Page.IsPostBack)
			{	
				EnsureChildControls();	
				ODBCDSNForm.LoadForm(GetDNSInfo()); 
			}
		}

		#endregion Page_Events...

		#region Additional members...

		protected override string FormTitle
		{
			get 
			{
				return _("MSGID_WVH_20B58571");
			}
		}

		protected override FormTableMode FormMode
		{
			get
			{
				return FormTableMode.EditMode;
			}
		}

		protected override void FormActionHandler(object sender, CommandEventArgs e)
		{
			ErrorHandler error;
			switch(e.CommandName)
			{
				case "cancel":
					Response.Redirect("list.aspx");
					break;
				
				case "save":
					if(Page.IsValid)
					{
						try
						{	
							EditDSN();
							Response.Redirect("list.aspx");
						}
						catch(Exception exception)
						{		
							error = new ErrorHandler(Severity.Error, _("MSGID_WVH_300663A9"), exception);
							SetErrorMessage(error.getMessage());
						}
					}
					break;
			}
		}

		protected virtual void EditDSN()
		{
			ODBCDataSource ds = ODBCDSNForm.GetODBCDataSource();
			VSCBackend.SetODBCDataSource(EDictionary.Class2EDictionary(ds));
		}

		/// <summary>
		/// Looks the record up by the name and driver captured in ReadQueryString, and casts the
		/// backend's EDictionary result to Hashtable for LoadForm.
		/// </summary>
		protected virtual Hashtable GetDNSInfo()
		{
			return (Hashtable)VSCBackend.GetODBCDataSource(_dataSourceName, _dataSourceDriver);
		}
		
		

		#endregion Additional members...

	}
}
