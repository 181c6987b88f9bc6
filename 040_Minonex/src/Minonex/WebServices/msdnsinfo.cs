/*
 * Defines the per-service info classes that WebHostingInfo references, each deriving from
 * SvcCompInfo and overriding SetConfig to copy its own keys from an EDictionary into public
 * fields. Each key is applied only when its lookup yields a non-null value; otherwise the field
 * keeps its default or its earlier value. Booleans, strings and collections are taken by direct
 * cast, and integers by parsing the value's ToString output. Classes whose SetConfig reads nothing
 * still count as present in WebHostingInfo.ServiceComponents when their field there is non-null.
 * SiteInformation and PowertoolsInformation are plain serializable holders, and the enums give
 * fixed integer values to log formats and database tool choices.
 */
using System;
using System.Collections;
using Minonex.Lib.WVH;
using System.Xml.Serialization;

namespace Minonex.WebServices
{
	/// <summary>
	/// Summary description for msdnsinfo.
	/// </summary>
	[Serializable]
	public class msdnsinfo : SvcCompInfo
	{
		public int UsedNumDNSZones;
		public int NumDNSZones;
		public bool AllowReverseZone;
		public ArrayList ZoneList;
		public bool AllowSubdomainsOnly;
		public string ParentDomain;
		/// <summary>
		/// Kept as a plain object with no conversion, so its runtime type is whatever the
		/// dictionary held.
		/// </summary>
		public object AutoCreatedZones;
		/// <summary>
		/// Same pattern as the other overrides. Int fields accept any value whose string form
		/// parses, while ZoneList must be an actual ArrayList instance, or the cast throws.
		/// </summary>
		protected internal override void SetConfig(EDictionary config)
		{
			
				if (config["UsedNumDNSZones"] != null)
				{
					this.UsedNumDNSZones = int.Parse(config["UsedNumDNSZones"].ToString());
				}
				if (config["NumDNSZones"] != null)
				{
					this.NumDNSZones = int.Parse(config["NumDNSZones"].ToString());
				}
				if (config["AllowReverseZone"] != null)
				{
					this.AllowReverseZone = (bool)config["AllowReverseZone"];
				}
				if (config["ZoneList"] != null)
				{
					// A direct cast, so the field shares the dictionary's list object: later
					// changes made through either reference are seen by both.
					this.ZoneList = (ArrayList)config["ZoneList"];
				}	
				if (config["AllowSubdomainsOnly"] != null)
				{
					this.AllowSubdomainsOnly = (bool)config["AllowSubdomainsOnly"];
				}
				if (config["ParentDomain"] != null)
				{
					this.ParentDomain = (string)config["ParentDomain"];
				}	 
				 // The entry is stored as is, without a cast, so no type of value here can make
				 // this step throw.
				 if (config["AutoCreatedZones"] != null) {
					this.AutoCreatedZones = config["AutoCreatedZones"];
				}  
		}

	}

	/// <summary>
	/// FTP site settings. Its CurrentUsersCount is an int, so a value above Int32.MaxValue that
	/// WebHostingInfo would accept as long throws OverflowException here.
	/// </summary>
	[Serializable]
		public class msftpsvcinfo : SvcCompInfo
		{
			public string URL;
			public int UserIsolationMode;
			public int FtpPort;
			public bool SiteLogs;
			public string UploaderGrpName;
			public string LogType;
			public int Index;
			public string MessageWelcome;
			public int CurrentUsersCount;
			public int MaxConnections;
			public bool IISPermRead;
			public int Timeout;
			public string MessageExit;
			public bool IISPermWrite;
			public bool AnonymousConnections;
			public string MessageMaxClients;
			public bool Status;

			/// <summary>
			/// Eight keys go through Int32.Parse and the rest through direct casts. An exception on
			/// any key leaves the fields handled before it already updated and the ones after it
			/// untouched.
			/// </summary>
			protected internal override void SetConfig(EDictionary config)
			{

				if (config["URL"] != null)
				{
					this.URL = (string)config["URL"];
				}
				if (config["UserIsolationMode"] != null)
				{
					// For example, a boxed long 2 gives "2" and then 2; a boxed bool would give
					// "True" and throw FormatException.
					this.UserIsolationMode = Int32.Parse(config["UserIsolationMode"].ToString());
				}
				if (config["FtpPort"] != null)
				{
					this.FtpPort = Int32.Parse(config["FtpPort"].ToString());
				}
				if (config["SiteLogs"] != null)
				{
					this.SiteLogs = (bool)config["SiteLogs"];
				}
				if (config["UploaderGrpName"] != null)
				{
					this.UploaderGrpName = (string)config["UploaderGrpName"];
				}
				if (config["LogType"] != null)
				{
					this.LogType = (string)config["LogType"];
				}
				if (config["Index"] != null)
				{
					this.Index = Int32.Parse(config["Index"].ToString());
				}
				if (config["MessageWelcome"] != null)
				{
					this.MessageWelcome = (string)config["MessageWelcome"];
				}
				if (config["CurrentUsersCount"] != null)
				{
					this.CurrentUsersCount = Int32.Parse(config["CurrentUsersCount"].ToString());
				}
				if (config["MaxConnections"] != null)
				{
					this.MaxConnections = Int32.Parse(config["MaxConnections"].ToString());
				}
				if (config["IISPermRead"] != null)
				{
					this.IISPermRead = (bool)config["IISPermRead"];
				}
				if (config["Timeout"] != null)
				{
					this.Timeout = Int32.Parse(config["Timeout"].ToString());
				}
				if (config["MessageExit"] != null)
				{
					this.MessageExit = (string)config["MessageExit"];
				}
				if (config["IISPermWrite"] != null)
				{
					this.IISPermWrite = (bool)config["IISPermWrite"];
				}
				if (config["AnonymousConnections"] != null)
				{
					this.AnonymousConnections = (bool)config["AnonymousConnections"];
				}
				if (config["MessageMaxClients"] != null)
				{
					this.MessageMaxClients = (string)config["MessageMaxClients"];
				}
				if (config["Status"] != null)
				{
					this.Status = (bool)config["Status"];
				}
			}
		}
	/// <summary>
	/// SetConfig reads no keys, so a filemanagerinfo only marks the service as present when
	/// referenced from WebHostingInfo.
	/// </summary>
	[Serializable]
		public class filemanagerinfo : SvcCompInfo
		{
			protected internal override void SetConfig(EDictionary config)
			{

			}
		}
	/// <summary>
	/// Like filemanagerinfo, it reads nothing from config.
	/// </summary>
	[Serializable]
		public class perlinfo : SvcCompInfo
		{
			protected internal override void SetConfig(EDictionary config)
			{

			}
		}
	/// <summary>
	/// Reads nothing from config; only its presence matters to ServiceComponents.
	/// </summary>
	[Serializable]
		public class urchininfo : SvcCompInfo
		{
			protected internal override void SetConfig(EDictionary config)
			{

			}
		}
	/// <summary>
	/// Reads nothing from config; only its presence matters to ServiceComponents.
	/// </summary>
	[Serializable]
		public class webalizerinfo : SvcCompInfo
		{

			protected internal override void SetConfig(EDictionary config)
			{

			}
		}

	/// <summary>
	/// MySQL database counts, with the database list and tools as strings rather than collections.
	/// </summary>
	[Serializable]
		public class mysqlinfo : SvcCompInfo
		{

			public int TotalDatabaseCount;
			public string DatabaseList;
			public string DatabaseTools;
			public int CurrentDatabaseCount;
			/// <summary>
			/// The count keys are parsed and the two text keys are cast, so DatabaseList must
			/// already be a string, not a list object.
			/// </summary>
			protected internal override void SetConfig(EDictionary config)
			{
				if (config["TotalDatabaseCount"] != null)
				{
					this.TotalDatabaseCount = int.Parse(config["TotalDatabaseCount"].ToString());
				}
				if (config["DatabaseList"] != null)
				{
					this.DatabaseList = (string)config["DatabaseList"];
				}
				if (config["DatabaseTools"] != null)
				{
					this.DatabaseTools = (string)config["DatabaseTools"];
				}
				if (config["CurrentDatabaseCount"] != null)
				{
					this.CurrentDatabaseCount = int.Parse(config["CurrentDatabaseCount"].ToString());
				}
			}
		}
	/// <summary>
	/// SQL Server database counts and sizes, all held as int, with a flag for database management.
	/// </summary>
	[Serializable]
		public class mssqlinfo : SvcCompInfo
		{
			public int TotalDatabaseCount;
			public int CurrentDatabaseCount;
			public int CurrentDatabaseSize;
			public int TotalDatabaseSize;
			public string DatabaseList;
			public string DatabaseTools;
			public bool EnableDBMgmt;

			/// <summary>
			/// Sizes are parsed into int, so a size string above Int32.MaxValue throws
			/// OverflowException and stops the remaining assignments.
			/// </summary>
			protected internal override void SetConfig(EDictionary config)
			{
				if (config["TotalDatabaseCount"] != null)
				{
					this.TotalDatabaseCount = int.Parse(config["TotalDatabaseCount"].ToString());
				}
				if (config["CurrentDatabaseCount"] != null)
				{
					this.CurrentDatabaseCount = int.Parse(config["CurrentDatabaseCount"].ToString());
				}
				if (config["CurrentDatabaseSize"] != null)
				{
					this.CurrentDatabaseSize = int.Parse(config["CurrentDatabaseSize"].ToString());
				}
				if (config["TotalDatabaseSize"] != null)
				{
					this.TotalDatabaseSize = int.Parse(config["TotalDatabaseSize"].ToString());
				}
				if (config["DatabaseList"] != null)
				{
					this.DatabaseList = (string)config["DatabaseList"];
				}
				if (config["DatabaseTools"] != null)
				{
					this.DatabaseTools = (string)config["DatabaseTools"];
				}
				if (config["EnableDBMgmt"] != null)
				{
					this.EnableDBMgmt = (bool)config["EnableDBMgmt"];
				}
			}
		}
	/// <summary>
	/// Reads nothing from config; only its presence matters to ServiceComponents.
	/// </summary>
	[Serializable]
		public class coldfusioninfo : SvcCompInfo
		{

			protected internal override void SetConfig(EDictionary config)
			{

			}
		}

	/// <summary>
	/// Web site settings. This is the largest set of keys in this file, mixing int counters and
	/// permission levels, boolean switches and string paths or lists.
	/// </summary>
	[Serializable]
		public class w3svcinfo : SvcCompInfo
		{
			public string AppPoolId;
			public int Timeout;
			public string HomeDir;
			public string DocFooterString;
			public bool SSI;
			public bool HostHeaders;
			public bool SSL;
			public int IISPermExec;
			public bool ThirdyPartySSLCertificateInstalled;
			public int Index;
			public bool UseAsPDH;
			public int IISApplProtection;
			public bool ChangeLogFormat;
			public int MaxSubDomains;
			public bool EnableBWQuota;
			public bool ReverseDNS;
			public string SharedSSLHost;
			public string ASPNetVersion;
			public string SubDomainList;
			public bool IISPermDirectoryBrowsing;
			public string URL;
			public bool IISPermRead;
			public int Hits;
			public string ParkedDomainList;
			public string IISLogDir;
			public int BandwidthQuota;
			public bool DocEnableFooter;
			public bool DocEnableDefault;
			public string LogType;
			public int CurrentSubDomainCount;
			public bool IpBased;
			public string PreviewURL;
			public bool SharedSSL;
			public bool IISPermWrite;
			public bool EnableDotNet;
			public string AnonymousUserName;
			public bool SiteLogs;
			public int MaxConnections;
			public string DefaultDocument;
			public string SharedSSLURL;
			public bool DefaultSSL;
			public string DocFooterFile;

			/// <summary>
			/// Keys are applied in declaration order. A wrong-typed value in an early key such as
			/// SSI stops every later key, including DocFooterFile, from being copied.
			/// </summary>
			protected internal override void SetConfig(EDictionary config)
			{
				
				if (config["AppPoolId"] != null)
				{
					this.AppPoolId = (string)config["AppPoolId"];
				}
				if (config["Timeout"] != null)
				{
					this.Timeout = Int32.Parse(config["Timeout"].ToString());
				}
				if (config["HomeDir"] != null)
				{
					this.HomeDir = (string)config["HomeDir"];
				}
				if (config["DocFooterString"] != null)
				{
					this.DocFooterString = (string)config["DocFooterString"];
				}
				if (config["SSI"] != null)
				{
					this.SSI = (bool)config["SSI"];
				}
				if (config["HostHeaders"] != null)
				{
					this.HostHeaders = (bool)config["HostHeaders"];
				}
				if (config["SSL"] != null)
				{
					this.SSL = (bool)config["SSL"];
				}
				if (config["IISPermExec"] != null)
				{
					// Held as an int level, not a bool like the other IISPerm fields, so it is
					// parsed rather than cast.
					this.IISPermExec = Int32.Parse(config["IISPermExec"].ToString());
				}
				if (config["ThirdyPartySSLCertificateInstalled"] != null)
				{
					// The key string must match the field name exactly as spelled, or the value is
					// silently left unset.
					this.ThirdyPartySSLCertificateInstalled = (bool)config["ThirdyPartySSLCertificateInstalled"];
				}
				if (config["Index"] != null)
				{
					this.Index = Int32.Parse(config["Index"].ToString());
				}
				if (config["UseAsPDH"] != null)
				{
					this.UseAsPDH = (bool)config["UseAsPDH"];
				}
				if (config["IISApplProtection"] != null)
				{
					this.IISApplProtection = Int32.Parse(config["IISApplProtection"].ToString());
				}
				if (config["ChangeLogFormat"] != null)
				{
					this.ChangeLogFormat = (bool)config["ChangeLogFormat"];
				}
				if (config["MaxSubDomains"] != null)
				{
					this.MaxSubDomains = Int32.Parse(config["MaxSubDomains"].ToString());
				}
				if (config["EnableBWQuota"] != null)
				{
					this.EnableBWQuota = (bool)config["EnableBWQuota"];
				}
				if (config["ReverseDNS"] != null)
				{
					this.ReverseDNS = (bool)config["ReverseDNS"];
				}
				if (config["SharedSSLHost"] != null)
				{
					this.SharedSSLHost = (string)config["SharedSSLHost"];
				}
				if (config["ASPNetVersion"] != null)
				{
					this.ASPNetVersion = (string)config["ASPNetVersion"];
				}
				if (config["SubDomainList"] != null)
				{
					this.SubDomainList = (string)config["SubDomainList"];
				}
				if (config["IISPermDirectoryBrowsing"] != null)
				{
					this.IISPermDirectoryBrowsing = (bool)config["IISPermDirectoryBrowsing"];
				}
				if (config["URL"] != null)
				{
					this.URL = (string)config["URL"];
				}
				if (config["IISPermRead"] != null)
				{
					this.IISPermRead = (bool)config["IISPermRead"];
				}
				if (config["Hits"] != null)
				{
					// A boxed long hit count beyond the int range throws OverflowException here.
					this.Hits = Int32.Parse(config["Hits"].ToString());
				}
				if (config["ParkedDomainList"] != null)
				{
					this.ParkedDomainList = (string)config["ParkedDomainList"];
				}
				if (config["IISLogDir"] != null)
				{
					this.IISLogDir = (string)config["IISLogDir"];
				}
				if (config["BandwidthQuota"] != null)
				{
					this.BandwidthQuota = Int32.Parse(config["BandwidthQuota"].ToString());
				}
				if (config["DocEnableFooter"] != null)
				{
					this.DocEnableFooter = (bool)config["DocEnableFooter"];
				}
				if (config["DocEnableDefault"] != null)
				{
					this.DocEnableDefault = (bool)config["DocEnableDefault"];
				}
				if (config["LogType"] != null)
				{
					this.LogType = (string)config["LogType"];
				}
				if (config["CurrentSubDomainCount"] != null)
				{
					this.CurrentSubDomainCount = Int32.Parse(config["CurrentSubDomainCount"].ToString());
				}
				if (config["IpBased"] != null)
				{
					this.IpBased = (bool)config["IpBased"];
				}
				if (config["PreviewURL"] != null)
				{
					this.PreviewURL = (string)config["PreviewURL"];
				}
				if (config["SharedSSL"] != null)
				{
					this.SharedSSL = (bool)config["SharedSSL"];
				}
				if (config["IISPermWrite"] != null)
				{
					this.IISPermWrite = (bool)config["IISPermWrite"];
				}
				if (config["EnableDotNet"] != null)
				{
					this.EnableDotNet = (bool)config["EnableDotNet"];
				}
				if (config["AnonymousUserName"] != null)
				{
					this.AnonymousUserName = (string)config["AnonymousUserName"];
				}
				if (config["SiteLogs"] != null)
				{
					this.SiteLogs = (bool)config["SiteLogs"];
				}
				if (config["MaxConnections"] != null)
				{
					this.MaxConnections = Int32.Parse(config["MaxConnections"].ToString());
				}
				if (config["DefaultDocument"] != null)
				{
					this.DefaultDocument = (string)config["DefaultDocument"];
				}
				if (config["SharedSSLURL"] != null)
				{
					this.SharedSSLURL = (string)config["SharedSSLURL"];
				}
				if (config["DefaultSSL"] != null)
				{
					this.DefaultSSL = (bool)config["DefaultSSL"];
				}
				if (config["DocFooterFile"] != null)
				{
					this.DocFooterFile = (string)config["DocFooterFile"];
				}
			}
		}
	/// <summary>
	/// FrontPage authoring settings, all taken by direct cast as strings or booleans.
	/// </summary>
	[Serializable]
		public class frontpageinfo : SvcCompInfo
		{
			public string MailSender;
			public string MailReplyTo;
			public string UserSAMAccountName;
			public bool EnableAuthoring;
			public bool RequireSSL;
			public string SMTPHost;

			protected internal override void SetConfig(EDictionary config)
			{
				if (config["MailSender"] != null)
				{
					this.MailSender = (string)config["MailSender"];
				}
				if (config["MailReplyTo"] != null)
				{
					this.MailReplyTo = (string)config["MailReplyTo"];
				}
				if (config["UserSAMAccountName"] != null)
				{
					this.UserSAMAccountName = (string)config["UserSAMAccountName"];
				}
				if (config["EnableAuthoring"] != null)
				{
					this.EnableAuthoring = (bool)config["EnableAuthoring"];
				}
				if (config["RequireSSL"] != null)
				{
					this.RequireSSL = (bool)config["RequireSSL"];
				}
				if (config["SMTPHost"] != null)
				{
					this.SMTPHost = (string)config["SMTPHost"];
				}
			}
		}
	/// <summary>
	/// Carries a single integer type code.
	/// </summary>
	[Serializable]
		public class phpinfo : SvcCompInfo
		{
			public int PhpType;

			protected internal override void SetConfig(EDictionary config)
			{
				if (config["PhpType"] != null)
				{
					// A numeric string such as "1" parses to 1, and an empty string throws
					// FormatException.
					this.PhpType = Int32.Parse(config["PhpType"].ToString());
				}
			}
		}

	/// <summary>
	/// ODBC DSN counts by kind, each parsed into int, with the DSN list kept as one string.
	/// </summary>
	[Serializable]
		public class odbcinfo : SvcCompInfo
		{
			public int CurrentMyODBCDSNCount;
			public int CurrentAccessDSNCount;
			public int TotalSQLDSNCount;
			public int CurrentSQLDSNCount;
			public string DSNList;
			public int TotalAccessDSNCount;
			public int TotalMyODBCDSNCount;

			protected internal override void SetConfig(EDictionary config)
			{
				if (config["CurrentMyODBCDSNCount"] != null)
				{
					this.CurrentMyODBCDSNCount = int.Parse(config["CurrentMyODBCDSNCount"].ToString());
				}
				if (config["CurrentAccessDSNCount"] != null)
				{
					this.CurrentAccessDSNCount = int.Parse(config["CurrentAccessDSNCount"].ToString());
				}
				if (config["TotalSQLDSNCount"] != null)
				{
					this.TotalSQLDSNCount = int.Parse(config["TotalSQLDSNCount"].ToString());
				}
				if (config["CurrentSQLDSNCount"] != null)
				{
					this.CurrentSQLDSNCount = int.Parse(config["CurrentSQLDSNCount"].ToString());
				}
				if (config["DSNList"] != null)
				{
					this.DSNList = (string)config["DSNList"];
				}
				if (config["TotalAccessDSNCount"] != null)
				{
					this.TotalAccessDSNCount = int.Parse(config["TotalAccessDSNCount"].ToString());
				}
				if (config["TotalMyODBCDSNCount"] != null)
				{
					this.TotalMyODBCDSNCount = int.Parse(config["TotalMyODBCDSNCount"].ToString());
				}
			}
		}
	/// <summary>
	/// Mail feature switches. Every key is cast to bool, so an entry stored as the text "true"
	/// throws InvalidCastException instead of being parsed.
	/// </summary>
	[Serializable]
		public class mailinfo : SvcCompInfo
		{
			public bool EnableWebAccess;
			public bool EnableAutoresponders;
			public bool EnableSpamFilters;
			public bool IsMailProvisioned;
			public bool EnableMailingLists;
			public bool EnableUserAliases;
			public bool EnableDistributionLists;
			public bool EnableForwards;
			public bool EnableDomainAliases;

			protected internal override void SetConfig(EDictionary config)
			{
				if (config["EnableWebAccess"] != null)
				{
					this.EnableWebAccess = (bool)config["EnableWebAccess"];
				}
				if (config["EnableAutoresponders"] != null)
				{
					this.EnableAutoresponders = (bool)config["EnableAutoresponders"];
				}
				if (config["EnableSpamFilters"] != null)
				{
					this.EnableSpamFilters = (bool)config["EnableSpamFilters"];
				}
				if (config["IsMailProvisioned"] != null)
				{
					this.IsMailProvisioned = (bool)config["IsMailProvisioned"];
				}
				if (config["EnableMailingLists"] != null)
				{
					this.EnableMailingLists = (bool)config["EnableMailingLists"];
				}
				if (config["EnableUserAliases"] != null)
				{
					this.EnableUserAliases = (bool)config["EnableUserAliases"];
				}
				if (config["EnableDistributionLists"] != null)
				{
					this.EnableDistributionLists = (bool)config["EnableDistributionLists"];
				}
				if (config["EnableForwards"] != null)
				{
					this.EnableForwards = (bool)config["EnableForwards"];
				}
				if (config["EnableDomainAliases"] != null)
				{
					this.EnableDomainAliases = (bool)config["EnableDomainAliases"];
				}
			}
		}
	/// <summary>
	/// Holds a list of integer tool identifiers.
	/// </summary>
	[Serializable]
		public class powertoolsinfo : SvcCompInfo
		{
			public int[] PowerToolList;

			protected internal override void SetConfig(EDictionary config)
			{
				 // The value must be an actual int[]; an ArrayList or object[] of ints fails the
				 // cast and throws.
				 if (config["PowerToolList"] != null) {
					this.PowerToolList = (int[]) config["PowerToolList"];
				}
			}
		}
	/// <summary>
	/// Plain serializable holder of site and contact details with a reference to the site's
	/// WebHostingInfo; it has no setup logic of its own.
	/// </summary>
	[Serializable]
		public class SiteInformation
		{
			public string DisplayName;
			public string DomainName;
			public string ContactName;
			public string ShortName;
			public string ContactPhone;
			public string ContactEmail;
			public string AdminUserName;
			public WebHostingInfo webhosting;
		}

	/// <summary>
	/// Describes one power tool by ID, name and version, all held as strings.
	/// </summary>
	[Serializable]
		public class PowertoolsInformation
		{
			public string ID;
			public string Name;
			public string Version;			
		}
	#region Enums
		/// <summary>
		/// Explicit values keep each name's integer fixed even if members are reordered.
		/// </summary>
		[Serializable]
		public enum enumW3SVCLogType
		{
			W3CExtendedLogFileFormat = 0,
			MicrosoftIISLogFileFormat = 1,
			NCSALogFileFormat = 2
		}
		/// <summary>
		/// Has the same first two names and values as enumW3SVCLogType, but no NCSA entry.
		/// </summary>
		[Serializable]
		public enum enumFTPLogType
		{
			W3CExtendedLogFileFormat = 0,
			MicrosoftIISLogFileFormat = 1
		}
		/// <summary>
		/// All equals 2, one past the two single-tool choices.
		/// </summary>
		[Serializable]
		public enum DatabaseToolType
		{
			MSSQL2005 = 0,
			MySQL = 1,
			All = 2
		}
	#endregion Enums
}
