/*
 * Lists all ODBC data sources and handles deleting them. odbc_list renders a DataSourceList with
 * toolbar links to the three add pages. The list is fed by DataSourceListData, which turns the
 * backend's dictionary of data sources into a DataTable. Each row's view and edit actions are
 * ODBCActionLink subclasses that pick a driver-specific page from the row's Driver column. A
 * "remove" command deletes the record and reloads list.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.Lib.WVH;
using System.Collections;
using System.Data;
using ErrorHandler = Minonex.Lib.UI.ErrorHandler;

namespace Minonex.Services.ODBC {
    public class odbc_list : ODBCOrgAdminPage {
		#region Additional Methods...
		public override void RenderForm() 
		{		
			Html html = new Html();
			DataSourceList dsl = new DataSourceList();

			dsl.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_295803F1"),  "add_mssql_dsn.aspx"));
			dsl.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_3762EBA8"),  "add_access_dsn.aspx"));
			dsl.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_2C2DFB3"),  "add_myodbc_dsn.aspx"));
			
			dsl.DataSource = new DataSourceListData(VSCBackend);
			// The list's Command event is handled by OnDataSourceListCommand.
			dsl.Command += new CommandEventHandler(OnDataSourceListCommand);

			HelpId	   = "iis_odbc_list_ds";
						
			html += dsl;
				
			SetHtml(html);
		}

		private void OnDataSourceListCommand(object sender, CommandEventArgs e)
		{
			// Only "remove" is handled; any other command name passes through with no effect.
			switch(e.CommandName)
			{
				case "remove":
					// Cast to ODBCDataSource, the type stored in the datasource_info column that
					// the actions column is keyed on. Its name and driver identify the record to
					// delete.
					ODBCDataSource _odbcDSN = (ODBCDataSource) e.CommandArgument;
					try
					{
						VSCBackend.DeleteDataSource(_odbcDSN.DataSourceName, _odbcDSN.Driver);
						Response.Redirect("list.aspx");
					}
					catch(Exception exception)
					{
						SetErrorMessage(_("MSGID_WVH_125400CD"), exception); 
					}
					break;
				
			}
		}

		#endregion Additional Methods...
	}

    internal class DataSourceList : Fliplist {
        
		#region Page_Events...
        
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			ID						= "datasources";
			ShowAlwaysAllItems = true;

			ActionsColumn actionsColumn = new ActionsColumn("datasource_info");

			// These URL templates are replaced at render time. ODBCActionLink sets NavigateUrl
			// from the row's driver, so view and edit reach the driver-specific overview and edit
			// pages.
			actionsColumn.Actions += new OverviewActionLink(ActionType.View, "overview.aspx?datasource_info={0}");
			actionsColumn.Actions += new EditActionLink(ActionType.Edit, "edit.aspx?datasource_info={0}");
			actionsColumn.Actions += new Action(ActionType.Delete, false);
			actionsColumn.Command += new CommandEventHandler(this.ParentCommandHandler);
			AddColumn(actionsColumn);
			AddColumn("DataSourceName", _("MSGID_WVH_1D5B4EB9"), true, false, false);			
			AddColumn("Driver",		 _("MSGID_WVH_3203D2A0"), true, false, false);			
		}
		
		#endregion Page_Events...
    }

	internal class  DataSourceListData : DataSource
	{

		private ODBCVSCBackend _backend;

		public DataSourceListData(ODBCVSCBackend backend)
		{
			_backend = backend;
		}

		protected override DataView GetData()
		{
			EDictionary dsns = _backend.GetAllDataSource();
			// A null result from the backend is treated as an empty dictionary, giving an empty
			// table rather than a failure.
			if(dsns == null)
				dsns = new EDictionary();
			
			Hashtable  resHash	= (Hashtable) dsns;

			DataTable resTable  = new DataTable("Fliplist Data Table");			
			resTable.Columns.Add(new DataColumn("DataSourceName",               typeof(string)));
			resTable.Columns.Add(new DataColumn("Driver",	                    typeof(string)));
			resTable.Columns.Add(new DataColumn("datasource_info",              typeof(ODBCDataSource)));

			ODBCDataSource _ds;
			// Each key/value entry is converted to strings to build an ODBCDataSource. The driver
			// is shown under its display name, while the object itself is kept in datasource_info
			// for the row actions.
			foreach( DictionaryEntry resHash_entry in resHash )
			{
				_ds = new ODBCDataSource(resHash_entry.Key.ToString(), resHash_entry.Value.ToString());
				DataRow row				 = resTable.NewRow();
				row["DataSourceName"]					= _ds.DataSourceName;
				row["Driver"]							= ODBCDriverNames.MapInternalNametoDisplayName(_ds.Driver);
				row["datasource_info"]					= _ds;				
				resTable.Rows.Add(row);
			}
			return resTable.DefaultView;
		}
	}

	public class ODBCActionLink	: ActionLink
	{
		public ODBCActionLink(ActionType actionType,  string navigateUrl) : base(actionType, navigateUrl)
		{			
		}

		public override string RenderJavascriptValue(Control commandHandler, string val, DataRowView datarowview)
		{
			// The Driver column holds the display name, so it is mapped back to the internal name
			// before the URL is chosen. This mapping must stay the inverse of the
			// MapInternalNametoDisplayName call in DataSourceListData.
			NavigateUrl = GetUrl(ODBCDriverNames.MapDisplayNametoInternalName((string)datarowview["Driver"]));

			return base.RenderJavascriptValue(commandHandler, val, datarowview);
		}

		/// <summary>
		/// Returns an empty URL here; subclasses supply the driver-to-page mapping.
		/// </summary>
		protected virtual string GetUrl(string driver)
		{
			return "";
		}
	}

	public class EditActionLink	: ODBCActionLink
	{
		public EditActionLink(ActionType actionType,  string navigateUrl) : base(actionType, navigateUrl)
		{			
		}

		protected override string GetUrl(string driver)
		{
			// An empty driver name is treated as Access. A driver missing from the table gives
			// null, because the Hashtable indexer returns null for an absent key.
			if (driver == "")
				driver = ODBCDriverNames.AccessInternalName;

			System.Collections.Hashtable urls = new System.Collections.Hashtable();
			urls.Add(ODBCDriverNames.AccessInternalName, "edit_access_dsn.aspx?datasource_info={0}");
			urls.Add(ODBCDriverNames.MSSQLInternalName,  "edit_mssql_dsn.aspx?datasource_info={0}");
			urls.Add(ODBCDriverNames.MyODBCInternalName, "edit_myodbc_dsn.aspx?datasource_info={0}");

			return (string)urls[driver];
		}
	}

	public class OverviewActionLink	: ODBCActionLink
	{
		public OverviewActionLink(ActionType actionType,  string navigateUrl) : base(actionType, navigateUrl)
		{			
		}

		protected override string GetUrl(string driver)
		{
			// Same empty-driver rule and lookup as EditActionLink, but pointing at the overview
			// pages.
			if (driver == "")
				driver = ODBCDriverNames.AccessInternalName;

			System.Collections.Hashtable urls = new System.Collections.Hashtable();
			urls.Add(ODBCDriverNames.AccessInternalName, "overview_access_dsn.aspx?datasource_info={0}");
			urls.Add(ODBCDriverNames.MSSQLInternalName,  "overview_mssql_dsn.aspx?datasource_info={0}");
			urls.Add(ODBCDriverNames.MyODBCInternalName, "overview_myodbc_dsn.aspx?datasource_info={0}");

			return (string)urls[driver];
		}
	}
}
