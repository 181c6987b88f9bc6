/*
 * Builds the ODBC data source screens for three drivers: Access, SQL Server and MySQL ODBC. Each
 * driver form adds its rows on init, fills defaults through LoadForm, and maps the current form
 * properties back into a typed data source object. ODBCDriverNames converts between the short
 * internal driver keys and the driver display names. The forms show the display name in the Driver
 * row but always store the internal key on the mapped object. Each page creates its form lazily
 * through ODBCDSNForm and registers Page_Load in OnInit before the base runs, and ODBCOverviewForm
 * shows the per-driver DSN limits taken from a config object.
 */
using System;
using Minonex.Lib;
using System.Collections;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.CP.Lib;

namespace Minonex.Services.ODBC
{
	#region ODBCDriverNames
	/// <summary>
	/// Internal and display names for the supported ODBC drivers
	/// </summary>
	internal sealed class ODBCDriverNames
	{
		/// <summary>
		/// Matching is exact and case-sensitive, so "sql" gives "SQL Server" but "SQL" or null
		/// matches no case and returns an empty string.
		/// </summary>
		public static string MapInternalNametoDisplayName(string internalname)
		{
			string retvalue = "";
			switch (internalname)
			{
				case "myodbc":
					retvalue = MyODBCDisplayName;
					break;
				case "sql":
					retvalue = MSSQLDisplayName;
					break;
				case "access":
					retvalue = AccessDisplayName;
					break;
			}
			return retvalue;
		}

		/// <summary>
		/// This is the inverse of the mapping above over the same three drivers; for example,
		/// "Microsoft Access Driver (*.mdb)" gives "access", and any other text gives an empty
		/// string.
		/// </summary>
		public static string MapDisplayNametoInternalName(string displayname)
		{
			string retvalue = "";
			switch (displayname)
			{
				case "MySQL ODBC Driver DSN":
					retvalue = MyODBCInternalName;
					break;
				case "SQL Server":
					retvalue = MSSQLInternalName;
					break;
				case "Microsoft Access Driver (*.mdb)":
					retvalue = AccessInternalName;
					break;
			}
			return retvalue;
		}

		// Access
		#region AccessInternalName
		public static string AccessInternalName
		{
			get
			{
				return "access";
			}
		}
		#endregion
		#region AccessDisplayName
		/// <summary>
		/// The display strings must stay identical to the case labels in
		/// MapDisplayNametoInternalName, because that switch compares against literals rather than
		/// these properties.
		/// </summary>
		public static string AccessDisplayName
		{
			get
			{
				return "Microsoft Access Driver (*.mdb)";
			}
		}
		#endregion
		// MSSQL
		#region MSSQLInternalName
		public static string MSSQLInternalName
		{
			get
			{
				return "sql";
			}
		}
		#endregion
		#region MSSQLDisplayName
		public static string MSSQLDisplayName
		{
			get
			{
				return "SQL Server";
			}
		}
		#endregion
		// MyODBC
		#region MyODBCInternalName
		public static string MyODBCInternalName
		{
			get
			{
				return "myodbc";
			}
		}
		#endregion
		#region MyODBCDisplayName
		public static string MyODBCDisplayName
		{
			get
			{
				return "MySQL ODBC Driver DSN";
			}
		}
		#endregion
	}
	#endregion

	#region EditMSSQLDSNPage
	/// <summary>
	/// Edit page for a SQL Server data source; its behaviour comes from EditDSNPage, and it
	/// supplies only the form and the help id.
	/// </summary>
	public class EditMSSQLDSNPage : EditDSNPage
	{
		/// <summary>
		/// The form is created on first access and cached in m_dsnform, so every later access
		/// during the request returns the same instance and its rows.
		/// </summary>
		protected override DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
				{
					m_dsnform = new MSSQLDSNForm();
				}
				return m_dsnform;
			}
		}

		protected override string ContextHelpId
		{
			get
			{
				return "iis_sql_edit_ds";
			}
		}

		/// <summary>
		/// The ID is set and Page_Load is hooked before the base OnInit runs; each page in this
		/// group uses the same ID "odbc_add".
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{	
			this.ID = "odbc_add";
			this.Load += new EventHandler(Page_Load);
		}
	}
	#endregion

	#region OverviewAccessDSNPage
	/// <summary>
	/// Read-only overview of an Access data source that adds an edit toolbar on top of
	/// OverviewDSNPage.
	/// </summary>
	public class OverviewAccessDSNPage : OverviewDSNPage
	{
		protected override DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
				{
					m_dsnform = new AccessDSNForm();
				}
				return m_dsnform;
			}
		}

		protected override string ContextHelpId
		{
			get
			{
				return "iis_access_overview_ds";
			}
		}

		/// <summary>
		/// The toolbar is set before base.RenderForm so that it is already in place when the base
		/// renders.
		/// </summary>
		public override void RenderForm() 
		{
			this.SetDiveInToolbar(new AccessDSNOverviewToolbar(_dataSourceName, _dataSourceDriver));
			base.RenderForm();
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{	
			this.ID = "odbc_add";
			this.Load += new EventHandler(Page_Load);
		}
	}
	#endregion

	#region AccessDSNOverviewToolbar

	public class AccessDSNOverviewToolbar : IEToolbar
	{
		private string _dataSourceName;
		private string _dataSourceDriver;

		public AccessDSNOverviewToolbar(string dataSourceName, string dataSourceDriver)
		{
			_dataSourceName = dataSourceName;
			_dataSourceDriver = dataSourceDriver;
		}


		protected override void OnInit(EventArgs e)
		{
			// The edit link packs name and driver into one comma-joined value; for example, name
			// "db1" and driver "access" give "edit_access_dsn.aspx?datasource_info=db1,access".
			base.AddItem(/*MSG(*/"_t_$odbc_overview_toolbar_edit_dsn"/*)*/, "edit_access_dsn.aspx?datasource_info=" 
				+ _dataSourceName + "," + _dataSourceDriver, "EditAccessDSN");
		}
	}
	#endregion

	#region DSNForm
	/// <summary>
	/// Common base for the driver forms: it adds name, driver and description rows, and subclasses
	/// append their own rows after calling base.OnInit.
	/// </summary>
	public class DSNForm : FormTable 
	{
		protected override void OnInit(EventArgs e)
		{
			TextBoxRow tmp;
			
			// The name is read-only only in edit mode, so it can be typed when adding but not
			// changed later.
			tmp = new TextBoxRow("DataSourceName", /*MSG(*/"_t_$odbc_dsn_name"/*)*/, FormTableFlags.IsMandatory);
			tmp.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(tmp);

			// Driver is read-only in both add and edit modes because its value always comes from
			// the form class itself.
			tmp = new TextBoxRow("Driver", /*MSG(*/"_t_$odbc_dsn_driver"/*)*/, FormTableFlags.IsMandatory);
			tmp.EditStyle = FormTableRowStyle.ReadOnly;
			tmp.AddStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(tmp);

			tmp = new TextBoxRow("Description", /*MSG(*/"_t_$odbc_dsn_desc"/*)*/);
			tmp.Rows = 3;
			Rows.Add(tmp);
		}	
		
		/// <summary>
		/// The base returns an empty ODBCDataSource, and each driver form overrides this to return
		/// its own subtype.
		/// </summary>
		protected virtual ODBCDataSource MapToODBCDataSource(IDictionary prop) 
		{
			return new ODBCDataSource();
		}

		/// <summary>
		/// Reads the current row values and passes them through the driver-specific mapping
		/// override.
		/// </summary>
		public virtual ODBCDataSource GetODBCDataSource()
		{
			return MapToODBCDataSource(GetFormProperties());
		}

		public virtual void LoadForm()
		{
		}

		/// <summary>
		/// Overwrites any stored Driver value with this form's display name, so a loaded internal
		/// key such as "access" is shown as the display name; on the base class that value is null.
		/// </summary>
		public virtual void LoadForm(Hashtable ht)
		{
			ht["Driver"] = DriverDisplayName;
			SetFormProperties(ht);
		}

		public virtual string DriverInternalName
		{
			get
			{
				return null;
			}
		}

		public virtual string DriverDisplayName
		{
			get
			{
				return null;
			}
		}
	}
	#endregion
	
	#region AccessDSNForm
	public class AccessDSNForm : DSNForm
	{
		/// <summary>
		/// The base rows are added first, so the Access-specific rows always follow name, driver
		/// and description.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// ACCESS specific items

			TextBoxRow dbq = new TextBoxRow("DBQ", /*MSG(*/"_t_$odbc_dsn_access_dbq"/*)*/, FormTableFlags.IsMandatory);
			dbq.EmbeddedHelpMsg = /*MSG(*/"_t_$odbc_dsn_access_dbq_hint"/*)*/;
			this.Rows.Add(dbq);
			
			this.Rows.Add(new SubtitleRow(/*MSG(*/"_t_$odbc_dsn_access_display"/*)*/));
			// Page timeout is limited to 1 through 65535; the default of 5 set in LoadForm falls
			// inside that range.
			RangeNumericRow pagetimeout = new RangeNumericRow("PageTimeout", /*MSG(*/"_t_$odbc_dsn_access_page_time"/*)*/, 1, 65535);
			pagetimeout.ExtraRightColumnText = /*MSG(*/"_t_$odbc_dsn_access_page_time_hint"/*)*/;
			this.Rows.Add(pagetimeout);
			
			NumericRow maxbuffersize = new NumericRow("MaxBufferSize", /*MSG(*/"_t_$odbc_dsn_access_max_buf_size"/*)*/);
			maxbuffersize.Unit = Units.KB;
			this.Rows.Add(maxbuffersize);
			
			this.Rows.Add(new CheckBoxRow("Exclusive", /*MSG(*/"_t_$odbc_dsn_access_exclusive"/*)*/, Globals.LoginLevelData["IconPath"].ToString()));
			this.Rows.Add(new CheckBoxRow("ReadOnly", /*MSG(*/"_t_$odbc_dsn_access_readonly"/*)*/, Globals.LoginLevelData["IconPath"].ToString()));
			this.Rows.Add(new SubtitleRow(/*MSG(*/"_t_$odbc_dsn_access_userinfo"/*)*/));
			this.Rows.Add(new TextBoxRow("UID", /*MSG(*/"_t_$odbc_dsn_access_user"/*)*/));
			// The password is mandatory, and in edit mode the row stays editable instead of taking
			// the read-only edit style.
			PasswordRow password = new PasswordRow("PWD", /*MSG(*/"_t_$odbc_dsn_access_password"/*)*/, FormTableFlags.IsMandatory);
			password.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add(password);
			this.Rows.Add(new SubtitleRow(/*MSG(*/"_t_$odbc_dsn_access_advanced"/*)*/));
			this.Rows.Add(new NumericRow("NumThreads", /*MSG(*/"_t_$odbc_dsn_access_threads"/*)*/));
			// Rows to scan is limited to 1 through 16, and LoadForm presets it to 8.
			this.Rows.Add(new RangeNumericRow("MaxScanRows", /*MSG(*/"_t_$odbc_dsn_access_row_scan"/*)*/, 1, 16));			
			this.Rows.Add(new CheckBoxRow("ImplicitCommitSync", /*MSG(*/"_t_$odbc_dsn_access_commit"/*)*/, Globals.LoginLevelData["IconPath"].ToString()));
			this.Rows.Add(new CheckBoxRow("UserCommitSync", /*MSG(*/"_t_$odbc_dsn_access_commit_cursor"/*)*/, Globals.LoginLevelData["IconPath"].ToString()));
		}
	

		/// <summary>
		/// The Driver row is ignored and the internal key is written instead. Convert.ToInt32 turns
		/// a missing numeric value into 0, but the (bool) casts throw if a checkbox value is null.
		/// </summary>
		protected override ODBCDataSource MapToODBCDataSource(IDictionary prop) 
		{			
			AccessDataSource access = new AccessDataSource();

			access.DataSourceName = (string) prop["DataSourceName"];
			access.Driver = ODBCDriverNames.AccessInternalName;
			access.Desc = (string) prop["Description"];
			access.FileName = (string) prop["DBQ"];
			access.PageTimeout = Convert.ToInt32(prop["PageTimeout"]);
			access.MaxBufferSize = Convert.ToInt32(prop["MaxBufferSize"]);
			access.Exclusive = (bool) prop["Exclusive"];
			access.ReadOnly = (bool) prop["ReadOnly"];
			access.Login = (string) prop["UID"];
			access.Password = (string) prop["PWD"];
			access.NumThreads = Convert.ToInt32(prop["NumThreads"]);
			access.MaxScanRows = Convert.ToInt32(prop["MaxScanRows"]);
			access.ImplicitCommitSync = (bool) prop["ImplicitCommitSync"];
			access.UserCommitSync = (bool) prop["UserCommitSync"];
			return access;
		}

		/// <summary>
		/// Defaults for a new Access DSN: buffer size 2048 (shown in KB), read-only on, exclusive
		/// off, 3 threads, and both commit options on.
		/// </summary>
		public override void LoadForm()
		{
			SortedList sl = new SortedList();
			sl["DataSourceName"] = "";
			sl["Driver"] = DriverDisplayName;
			sl["Description"] = "";
			sl["DBQ"] = "";
			sl["PageTimeout"] = 5;
			sl["MaxBufferSize"] = 2048;
			sl["Exclusive"] = false;
			sl["ReadOnly"] = true;
			sl["UID"] = "";
			sl["PWD"] = "";
			sl["NumThreads"] = 3;
			sl["MaxScanRows"] = 8;
			sl["ImplicitCommitSync"] = true;
			sl["UserCommitSync"] = true;
			SetFormProperties(sl);
		}

		public override string DriverInternalName
		{
			get
			{
				return ODBCDriverNames.AccessInternalName;
			}
		}

		public override string DriverDisplayName
		{
			get
			{
				return ODBCDriverNames.AccessDisplayName;
			}
		}
	}
	#endregion
	
	#region MSSQLDSNForm
	public class MSSQLDSNForm : DSNForm
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Server uses an FQDN row and is mandatory, while Database may be left empty.
			this.Rows.Add(new FQDNRow("Server", /*MSG(*/"_t_$odbc_dsn_sql_server"/*)*/, FormTableFlags.IsMandatory));
			this.Rows.Add(new TextBoxRow("Database", /*MSG(*/"_t_$odbc_dsn_sql_db"/*)*/));
		}
		
		/// <summary>
		/// Copies only name, description, server and database; the Driver row is again replaced by
		/// the internal key "sql".
		/// </summary>
		protected override ODBCDataSource MapToODBCDataSource(IDictionary prop) 
		{			
			SQLServerDataSource mssqlserver = new SQLServerDataSource();

			mssqlserver.DataSourceName = (string) prop["DataSourceName"];
			mssqlserver.Driver = ODBCDriverNames.MSSQLInternalName;
			mssqlserver.Desc = (string) prop["Description"];
			mssqlserver.SQLServer = (string) prop["Server"];
			mssqlserver.DefaultDatabase = (string) prop["Database"];
			return mssqlserver;
		}

		public override void LoadForm()
		{
			SortedList sl = new SortedList();
			sl["DataSourceName"] = "";
			sl["Driver"] = DriverDisplayName;
			sl["Description"] = "";
			sl["Server"] = "";
			sl["Database"] = "";
			SetFormProperties(sl);		
		}
		
		public override string DriverInternalName
		{
			get
			{
				return ODBCDriverNames.MSSQLInternalName;
			}
		}
		
		public override string DriverDisplayName
		{
			get
			{
				return ODBCDriverNames.MSSQLDisplayName;
			}
		}
	}
	#endregion
	
	#region MyDSNForm
	/// <summary>
	/// MySQL ODBC form: apart from the base name and driver rows, none of its rows is mandatory.
	/// </summary>
	public class MyODBCDSNForm : DSNForm
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			this.Rows.Add(new TextBoxRow("Server", /*MSG(*/"_t_$odbc_dsn_my_server"/*)*/));
			this.Rows.Add(new TextBoxRow("Database", /*MSG(*/"_t_$odbc_dsn_my_database"/*)*/));
			this.Rows.Add(new TextBoxRow("User", /*MSG(*/"_t_$odbc_dsn_my_user"/*)*/));

			PasswordRow password = new PasswordRow("Password", /*MSG(*/"_t_$odbc_dsn_access_password"/*)*/);
			password.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add(password);
			
			// The port range is 0 through 99999, so values above 65535 still pass this row's range
			// check.
			RangeNumericRow port = new RangeNumericRow("Port", /*MSG(*/"_t_$odbc_dsn_my_port"/*)*/, 0, 99999);
			this.Rows.Add(port);
		}
		
		/// <summary>
		/// Convert.ToInt32 accepts the port as a number or as text, so the string default "3306"
		/// becomes 3306.
		/// </summary>
		protected override ODBCDataSource MapToODBCDataSource(IDictionary prop) 
		{			
			MyODBCDataSource myodbc = new MyODBCDataSource();

			myodbc.DataSourceName = (string) prop["DataSourceName"];
			myodbc.DatabaseName = (string) prop["Database"];
			myodbc.Desc = (string) prop["Description"];
			myodbc.Driver = ODBCDriverNames.MyODBCInternalName;
			myodbc.MyODBCServer = (string) prop["Server"];
			myodbc.User = (string) prop["User"];
			myodbc.Password = (string) prop["Password"];
			myodbc.Port = Convert.ToInt32(prop["Port"]);
			return myodbc;
		}

		public override void LoadForm()
		{
			SortedList sl = new SortedList();
			sl["DataSourceName"] = "";
			sl["Driver"] = DriverDisplayName;
			sl["Description"] = "";
			sl["Server"] = "localhost";
			sl["Database"] = "";
			sl["User"] = "";
			sl["Password"] = "";
			// The port default is stored as a string, unlike the numeric defaults used in the
			// Access form.
			sl["Port"] = "3306";
			SetFormProperties(sl);
		}
		
		public override string DriverInternalName
		{
			get
			{
				return ODBCDriverNames.MyODBCInternalName;
			}
		}
		
		public override string DriverDisplayName
		{
			get
			{
				return ODBCDriverNames.MyODBCDisplayName;
			}
		}
	}
	#endregion
	
	#region ODBCOverviewForm
	/// <summary>
	/// Read-only form without buttons that shows how many DSNs of each driver type are allowed.
	/// </summary>
	public class ODBCOverviewForm : FormTable 
	{
		private int _maxSqlSources;
		private int _maxAccessSources;
		private int _maxMyODBCSources;

		protected override void OnInit(EventArgs e)
		{
			TextBoxRow sql = new TextBoxRow("MaxSQLSources", /*MSG(*/"_t_$odbc_max_sql_dsn_cnt"/*)*/);
			sql.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(sql);
			
			TextBoxRow access = new TextBoxRow("MaxAccessSources", /*MSG(*/"_t_$odbc_max_access_dsn_cnt"/*)*/);
			access.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(access);
			
			TextBoxRow myodbc = new TextBoxRow("MaxMyODBCSources", /*MSG(*/"_t_$odbc_max_myodbc_dsn_cnt"/*)*/);
			myodbc.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(myodbc);

			HasButtons = false;
		}

		/// <summary>
		/// The counts are copied once here, so LoadForm shows the values the config held when the
		/// form was constructed.
		/// </summary>
		public ODBCOverviewForm(odbcVSCConfig Config) 
		{
			_maxSqlSources= Config.TotalSQLDSNCount;
			_maxAccessSources = Config.TotalAccessDSNCount;
			_maxMyODBCSources = Config.TotalMyODBCDSNCount;
		}

		public void LoadForm()
		{
			SortedList sl = new SortedList();
			sl["MaxSQLSources"] = _maxSqlSources;
			sl["MaxAccessSources"] = _maxAccessSources;
			sl["MaxMyODBCSources"] = _maxMyODBCSources;
			SetFormProperties(sl);
		}
	}
	#endregion	

	#region OverviewMyODBCDSNPage
	/// <summary>
	/// Overview page for a MySQL ODBC data source, built the same way as the Access overview but
	/// with its own form, help id and toolbar.
	/// </summary>
	public class OverviewMyODBCDSNPage : OverviewDSNPage
	{
		protected override DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
				{
					m_dsnform = new MyODBCDSNForm();
				}
				return m_dsnform;
			}
		}

		protected override string ContextHelpId
		{
			get
			{
				return "iis_myodbc_overview_ds";
			}
		}

		public override void RenderForm() 
		{
			this.SetDiveInToolbar(new MyODBCDSNOverviewToolbar(_dataSourceName, _dataSourceDriver));
			base.RenderForm();
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{	
			this.ID = "odbc_add";
			this.Load += new EventHandler(Page_Load);
		}
	}
	#endregion

	#region MyODBCDSNOverviewToolbar

	public class MyODBCDSNOverviewToolbar : IEToolbar
	{
		private string _dataSourceName;
		private string _dataSourceDriver;

		public MyODBCDSNOverviewToolbar(string dataSourceName, string dataSourceDriver)
		{
			_dataSourceName = dataSourceName;
			_dataSourceDriver = dataSourceDriver;
		}


		protected override void OnInit(EventArgs e)
		{
			// Builds the same comma-joined datasource_info value as the Access toolbar, but points
			// to the MySQL ODBC edit page.
			base.AddItem(/*MSG(*/"_t_$odbc_overview_toolbar_edit_dsn"/*)*/, "edit_myodbc_dsn.aspx?datasource_info=" 
				+ _dataSourceName + "," + _dataSourceDriver, "EditMyODBCDSN");
		}
	}
	#endregion

	#region AddAccessDSNPage
	/// <summary>
	/// Add page for an Access data source; it reuses AccessDSNForm, whose LoadForm supplies the
	/// defaults for a new entry.
	/// </summary>
	public class AddAccessDSNPage : AddDSNPage
	{
		protected override DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
				{
					m_dsnform = new AccessDSNForm();
				}
				return m_dsnform;
			}
		}

		protected override string ContextHelpId
		{
			get
			{
				return "iis_access_ds";
			}
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{	
			this.ID = "odbc_add";
			this.Load += new EventHandler(Page_Load);
		}
	}
	#endregion
}
