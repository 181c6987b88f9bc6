#region tools
using System;
using Minonex.WVH;
using ServicePlugin = Minonex.WVH.ServicePlugin;
#endregion

namespace Minonex.Services.ODBC
{
	/// <summary>
	/// Quota group identifiers for the ODBC service.
	/// </summary>

	public class QuotaGroupID
	{
		/// <summary>
		/// The Quota Group
		/// </summary>
		public const string WebHosting = "A053B184-325C-4f0b-9F45-0A3E095667CE";

		/// <summary>
		/// Instances carry no state; the class only groups the constant.
		/// </summary>
		public QuotaGroupID() {}
	}

	/// <summary>
	/// Marked Serializable so instances, including the derived data source types, can be passed or
	/// stored by value; derived classes repeat the attribute because it is not inherited.
	/// </summary>
	[Serializable]
	public class ODBCDataSource
	{
		/// <summary>
		/// DataSourceName is name of ODBC Data Source like "MyODBCDB".
		/// </summary>
		public string DataSourceName;
		/// <summary>
		/// Driver is name of ODBC Driver like :"MySQL ODBC 5.2a Driver"
		/// </summary>
		public string Driver;

		/// <summary>
		/// A parameterless constructor is kept alongside the parsing ones so the class and its
		/// subclasses can be created empty and filled field by field.
		/// </summary>
		public ODBCDataSource()
		{
			;
		}
		/// <summary>
		/// Construct structure from string like "MyODBCDB,MySQL ODBC 5.2a Driver"
		/// </summary>
		/// <param name="odbcstr">string with form : DataSourceName,Driver</param>
		public ODBCDataSource(string odbcstr)
		{
			// The split is capped at two parts, so a driver name that itself contains commas stays
			// whole in Driver. Input with no comma yields one element and str[1] throws
			// IndexOutOfRangeException; a null string throws before splitting.
			string[] str = odbcstr.Split(new char[]{','}, 2);
			DataSourceName = str[0];
			Driver = str[1];
		}
		/// <summary>
		/// Convert ODBCDataSource to string
		/// </summary>
		/// <returns>string "DataSourceName,Driver"</returns>
		public override string ToString()
		{
			// Output is the form the string constructor parses back, but only while DataSourceName
			// has no comma, since the first comma is taken as the separator.
			return String.Format("{0},{1}", DataSourceName, Driver);
		}
		/// <summary>
		/// Construct structure from DataSouceName and Driver name
		/// </summary>
		/// <param name="DataSourceName">DataSource Name</param>
		/// <param name="Driver">ODBC Driver Name</param>
		public ODBCDataSource(string DataSourceName, string Driver)
		{
			// The parameters shadow the fields, so "this." is required; without it each assignment
			// would write the parameter to itself and leave the fields null.
			this.DataSourceName = DataSourceName;
			this.Driver = Driver;
		}
	}
	/// <summary>
	/// Structure containing description of SQL Server ODBC Data Source.
	/// Derived from ODBCDataSource.
	/// </summary>
	[Serializable]
	public class SQLServerDataSource : ODBCDataSource
	{
		/// <summary>
		/// Description of ODBC Data Source
		/// </summary>
		public string Desc;
		/// <summary>
		/// Name of SQL Server
		/// </summary>
		public string SQLServer;
		/// <summary>
		/// Name of Default Database
		/// </summary>
		public string DefaultDatabase;
		/// <summary>
		/// Name of Lastuser
		/// </summary>
		public string LastUser;
		/// <summary>
		/// Name of Site IUser's
		/// </summary>
		public string SiteIUserName;
		/// <summary>
		/// Constructor
		/// </summary>
		public SQLServerDataSource()
		{
			// Fields are left at their defaults: strings null, inherited names null until set.
			;
		}
	}
	/// <summary>
	/// Structure containing description of MS Access ODBC Data Source.
	/// Derived from ODBCDataSource.
	/// </summary>
	[Serializable]
	public class AccessDataSource : ODBCDataSource
	{
		/// <summary>
		/// Description of ODBC Data Source
		/// </summary>
		public string Desc;
		/// <summary>
		/// Database Filename
		/// </summary>
		public string FileName;
		/// <summary>
		/// True if create new database
		/// </summary>
		public bool CreateNewDatabase;
		/// <summary>
		/// page timeout
		/// </summary>
		public int PageTimeout;
		/// <summary>
		/// Max buffer size
		/// </summary>
		public int MaxBufferSize;
		/// <summary>
		/// Exclusive Enable/disable
		/// </summary>
		public bool Exclusive;
		/// <summary>
		/// ReadOnly Enable/diable
		/// </summary>
		public bool ReadOnly;
		/// <summary>
		/// Name of login account
		/// </summary>
		public string Login;
		/// <summary>
		/// Password of login account
		/// </summary>
		public string Password;
		/// <summary>
		/// Number of threads
		/// </summary>
		public int NumThreads;
		/// <summary>
		/// Max scan rows
		/// </summary>
		public int MaxScanRows;
		/// <summary>
		/// Implicit Commit Sync Enable/Disable
		/// </summary>
		public bool ImplicitCommitSync;
		/// <summary>
		/// User command syn enable/disable
		/// </summary>
		public bool UserCommitSync;
		/// <summary>
		/// Constructor
		/// </summary>
		public AccessDataSource()
		{
			// Ints start at zero and flags at false; nothing here fills in driver defaults, so
			// callers must set each value they need.
			;
		}
	}
	/// <summary>
	/// Structure containing description of MyODBC Data Source.
	/// Derived from ODBCDataSource.
	/// </summary>
	[Serializable]
	public class MyODBCDataSource : ODBCDataSource
	{
		/// <summary>
		/// Description of ODBC Data Source
		/// </summary>
		public string Desc;
		/// <summary>
		/// name of MySQL Server
		/// </summary>
		public string MyODBCServer;
		/// <summary>
		/// name of the Database
		/// </summary>
		public string DatabaseName;
		/// <summary>
		/// User name for the database
		/// </summary>
		public string User;
		/// <summary>
		/// Password for the database
		/// </summary>
		public string Password;
		/// <summary>
		/// Port for database server
		/// </summary>
		public int Port;

		/// <summary>
		/// Constructor
		/// </summary>
		public MyODBCDataSource()
		{
			// Port starts at zero until a caller sets it.
			;
		}
	}
    /// <summary>
    /// Quota GUIDs
    /// </summary>
    public struct GUIDs
	{
		/// <summary>
		/// Instance
		/// </summary>
		public const string Instance      = "D6AEAD90-4496-45cb-8063-3B132287C98F";
		/// <summary>
		/// NumSQLDSNs quota
		/// </summary>
		public const string NumSQLDSNs    = "2D91BE29-CCCE-47CD-A620-09BDABCE8884";
		/// <summary>
		/// NumAccessDSNs quota
		/// </summary>
		public const string NumAccessDSNs = "382D5AB6-1B40-4BC4-9DB6-7426927BDA89";
		/// <summary>
		/// NumMyODBCDSNs quota
		/// </summary>
		public const string NumMyODBCDSNs = "05246C74-44F5-4b19-AD21-6ED756E0B165";
	}
		
	
	/// <summary>
	/// Config for ODBC Service
	/// </summary>
	[QuotaGroup(QuotaGroupID.WebHosting)]
	[InstanceQuota(GUIDs.Instance)]
	public interface odbcVSCConfig : ServicePlugin.IPluginConfig
	{
		/// <summary>
		/// total SQL data source count
		/// </summary>
		[ParentModifiable]
		[Quota(GUIDs.NumSQLDSNs)]
		[MinLimit("CurrentSQLDSNCount")]
		[Default(5)]
		int TotalSQLDSNCount { set; get; }

		/// <summary>
		/// total MS Access data source count
		/// </summary>
		[ParentModifiable]
		[Quota(GUIDs.NumAccessDSNs)]
		[MinLimit("CurrentAccessDSNCount")]
		[Default(5)]
		int TotalAccessDSNCount { set; get; }

		/// <summary>
		/// total MyODBC (MySQL) data source count
		/// </summary>
		[ParentModifiable]
		[Quota(GUIDs.NumMyODBCDSNs)]
		[MinLimit("CurrentMyODBCDSNCount")]
		[Default(5)]
		int TotalMyODBCDSNCount { set; get; }

		/// <summary>
		/// Current SQL DSN Count
		/// </summary>
		[SystemGenerated]
		int CurrentSQLDSNCount { set; get; }

		/// <summary>
		/// Current Access DSN Count
		/// </summary>
		[SystemGenerated]
		int CurrentAccessDSNCount { set; get; }

		/// <summary>
		/// Current MyODBC DSN Count
		/// </summary>
		[SystemGenerated]
		int CurrentMyODBCDSNCount { set; get; }

		/// <summary>
		/// Current DSN List
		/// </summary>
		[SystemGenerated]
		[Default("")]
		string DSNList { set; get; }
	}

}
