/*
 * Toolbar for the MSSQL data source overview. It adds one item linking to edit_mssql_dsn.aspx,
 * with datasource_info set to the data source name and driver joined by a comma.
 */
using System;
using System.Web.UI;
using Minonex.Lib.UI;

namespace Minonex.Services.ODBC
{		
	public class MSSQLDSNOverviewToolbar : IEToolbar
	{
		private string _dataSourceName;
		private string _dataSourceDriver;

		public MSSQLDSNOverviewToolbar(string dataSourceName, string dataSourceDriver)
		{
			_dataSourceName	   = dataSourceName;
			_dataSourceDriver  = dataSourceDriver;
		}

        protected override void OnInit(EventArgs e) 
		{            
			AddItem(_("MSGID_WVH_3763DA31"), "edit_mssql_dsn.aspx?datasource_info="+_dataSourceName+","+_dataSourceDriver, "EditMSSQLDSN");
		}
	}
}
