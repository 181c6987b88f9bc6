/*
 * Adds a new ODBC data source. On "add", a valid form is read into an ODBCDataSource, and its name
 * is checked for forbidden characters. The record is then sent to the backend and the browser
 * returns to list.aspx. Any failure is shown as an error on the page instead.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;

namespace Minonex.Services.ODBC
{
	public class AddDSNPage : ODBCOrgAdminPage
	{
		protected override string FormTitle
		{
			get 
			{
				return _("MSGID_WVH_8403D56");
			}
		}
		protected override FormTableMode FormMode
		{
			get
			{
				return FormTableMode.AddMode;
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

				case "add":
					if(Page.IsValid)
					{
						try
						{
							AddDSN();
							// Passing false keeps Redirect from ending the response with a thread
							// abort, so the catch below only sees failures raised by AddDSN.
							Response.Redirect("list.aspx", false);		

						}
						catch(Exception exception)
						{		
						   error = new ErrorHandler(Severity.Error, _("MSGID_WVH_161597FC"), exception);
						   SetErrorMessage(error.getMessage());
						}
					}
					break;
			}

		}

		protected virtual void AddDSN()
		{
			ODBCDataSource odbcDsn = ODBCDSNForm.GetODBCDataSource();										  
			string invalidDSNChars = _(" `~#^&*()|<>{}[];\"'");			
			char[] charset		   = invalidDSNChars.ToCharArray();			
			// The translated character list becomes the rejected set. For example, "Sales DB" has
			// a space at index 5, so IndexOfAny returns 5 and the add is refused.
			if((odbcDsn.DataSourceName.IndexOfAny(charset)) > -1)		  
			   throw new Exception("Invalid Characters in Data Source Name");
			VSCBackend.AddODBCDataSource(EDictionary.Class2EDictionary(odbcDsn));
		}

	}
}
