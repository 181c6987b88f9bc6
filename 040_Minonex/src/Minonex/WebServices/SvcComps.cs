/*
 * Defines one settings class per hosting service. Each class derives from SvcComps and hands a
 * fixed service name and version string to the base constructor. Public fields hold the service's
 * settings, with defaults set in the constructor, and Gethashtable copies them into a new
 * Hashtable keyed by field name, turning log-type enums into display text. Name and Version return
 * the inherited name and version fields. filemanager, perl, urchin, webalizer and coldfusion carry
 * no settings and return an empty table.
 */
using System;
using System.Collections;

namespace Minonex.WebServices
{
	/// <summary>
	/// DNS service settings: a zone count limit and two zone-kind switches.
	/// </summary>
	public class msdns : SvcComps
	{
		public double NumDNSZones;
		public System.Boolean AllowSubdomainsOnly;
		public System.Boolean AllowReverseZone;

		/// <summary>
		/// Each call builds a fresh table, so the caller may change it without touching this
		/// object; Hashtable.Add throws on a repeated key, so each key appears once.
		/// </summary>
		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();

			// NumDNSZones is already a double, so the value is boxed as System.Double.
			hASH.Add("NumDNSZones",(double) NumDNSZones);
			hASH.Add("AllowSubdomainsOnly", AllowSubdomainsOnly);
			hASH.Add("AllowReverseZone", AllowReverseZone);

			return hASH;
		}

		/// <summary>
		/// Returns the inherited name field; this class supplies only the value passed to its base
		/// constructor.
		/// </summary>
		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}

		/// <summary>
		/// The defaults allow 5 DNS zones and subdomains only, with reverse zones off.
		/// </summary>
		public msdns():
			base("msdns", "2.0.0")
		{
			NumDNSZones = (System.Double) 5;
			AllowSubdomainsOnly = true;
			AllowReverseZone = false;
		}
	}


	/// <summary>
	/// FTP service settings; all eleven fields are copied into the table.
	/// </summary>
	public class msftpsvc : SvcComps
	{
		public System.Int32 UserIsolationMode;
		public System.Boolean AnonymousConnections;
		/// <summary>
		/// The values keep their declared types when boxed: MaxConnections as Int64 and Timeout as
		/// UInt64. A reader must unbox to exactly these types, which differ from the Int32 fields
		/// of the same names in w3svc.
		/// </summary>
		public System.Int64 MaxConnections;
		public System.UInt64 Timeout;
		public System.Boolean SiteLogs;
		public enumFTPLogType LogType;
		public System.Boolean IISPermRead;
		public System.Boolean IISPermWrite;
		public System.String MessageWelcome;
		public System.String MessageExit;
		public System.String MessageMaxClients;

		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();
			
			hASH.Add("UserIsolationMode", UserIsolationMode);
			hASH.Add("MaxConnections", MaxConnections);
			hASH.Add("Timeout", Timeout);
			hASH.Add("SiteLogs", SiteLogs);

			// Only W3CExtendedLogFileFormat maps to the W3C text; any other enum value is reported
			// as the Microsoft IIS format.
			if (LogType == enumFTPLogType.W3CExtendedLogFileFormat)
				hASH.Add("LogType", "W3C Extended Log File Format");
			else
				hASH.Add("LogType", "Microsoft IIS Log File Format");

			hASH.Add("IISPermRead", IISPermRead);
			hASH.Add("IISPermWrite", IISPermWrite);
			hASH.Add("MessageWelcome", MessageWelcome);
			hASH.Add("AnonymousConnections", AnonymousConnections);
			hASH.Add("MessageMaxClients", MessageMaxClients);
			hASH.Add("MessageExit", MessageExit);

			return hASH;
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}

		/// <summary>
		/// The defaults give 5 connections and a 900 timeout, with read allowed, write denied and
		/// anonymous access off.
		/// </summary>
		public msftpsvc():
			base("msftpsvc", "2.0.0")
		{
			UserIsolationMode = 0;
			AnonymousConnections = false;
			MaxConnections = 5;
			Timeout = 900;
			SiteLogs = true;
			LogType = enumFTPLogType.W3CExtendedLogFileFormat;
			IISPermRead = true;
			IISPermWrite = false;
			MessageWelcome = "";
			MessageExit = "";
			MessageMaxClients = "";
		}
	}

	/// <summary>
	/// Registers the service under name "filemanager" and version "2.0.0" with no settings;
	/// Gethashtable returns an empty table.
	/// </summary>
	public class filemanager: SvcComps
	{
		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();
			return hASH;
		}

		public filemanager():
			base("filemanager", "2.0.0")
		{
		}
		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}
	}

	public class perl: SvcComps
	{
		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();
			return hASH;
		}

		public perl():
			base("perl", "2.0.0")
		{
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}
	}

	public class urchin: SvcComps
	{
		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();
			return hASH;
		}

		public urchin():
			base("urchin", "2.0.0")
		{
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}
	}

	/// <summary>
	/// Like the other setting-less services, except that its version string is "1.0.0".
	/// </summary>
	public class webalizer : SvcComps
	{
		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();
			return hASH;
		}

		public webalizer():
			base("webalizer", "1.0.0")
		{
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}
	}

	/// <summary>
	/// MySQL limits: a database count and a DatabaseTools string, both passed through unchanged.
	/// </summary>
	public class mysql : SvcComps
	{
		public System.Int32 TotalDatabaseCount;
		public System.String DatabaseTools;

		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();

			hASH.Add("TotalDatabaseCount", TotalDatabaseCount);
			hASH.Add("DatabaseTools", DatabaseTools);

			return hASH;
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}

		public mysql():
			base("mysql", "1.5.0")
		{
			// The default allows one database; mssql starts at zero.
			TotalDatabaseCount = 1;
			DatabaseTools = "";
		}
	}

	/// <summary>
	/// SQL Server limits: size, count, a management switch and a DatabaseTools string.
	/// </summary>
	public class mssql : SvcComps
	{
		public System.Int32 TotalDatabaseSize;
		public System.Int32 TotalDatabaseCount;
		public System.Boolean EnableDBMgmt;
		public System.String DatabaseTools;

		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();

			hASH.Add("TotalDatabaseSize", TotalDatabaseSize);
			hASH.Add("TotalDatabaseCount", TotalDatabaseCount);
			hASH.Add("EnableDBMgmt", EnableDBMgmt);
			hASH.Add("DatabaseTools", DatabaseTools);

			return hASH;
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}

		
		/// <summary>
		/// Everything starts at zero or off, and the version string is "1.5.0", the same as mysql.
		/// </summary>
		public mssql():
			base("mssql", "1.5.0")
		{
			TotalDatabaseSize = 0;
			TotalDatabaseCount = 0;
			EnableDBMgmt = false;
			DatabaseTools = "";
		}
	}

	public class coldfusion: SvcComps
	{
		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();
			return hASH;
		}

		public coldfusion():
			base("coldfusion", "1.0.0")
		{
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}
	}

	/// <summary>
	/// Web server settings; Gethashtable copies all 26 fields, with LogType replaced by its display
	/// text.
	/// </summary>
	public class w3svc : SvcComps
	{
		public System.Boolean EnableDotNet;
		public System.String ASPNetVersion;
		public System.Boolean DefaultSSL;
		public System.Boolean SharedSSL;
		public System.Boolean ThirdyPartySSLCertificateInstalled;
		public System.Boolean SiteLogs;
		public System.Int32  IISApplProtection;
		public System.String  SharedSSLHost;
		public System.Boolean SSI;
		public System.Boolean SSL;
		public System.Boolean HostHeaders;
		public System.Boolean UseAsPDH;
		public System.Int32 MaxSubDomains;
		public enumW3SVCLogType  LogType;
		public System.Boolean ChangeLogFormat;
		public System.Int32 Timeout;
		public System.Int32 MaxConnections;
		public System.Int32 Hits;
		public System.Boolean ReverseDNS;
		public System.Boolean EnableBWQuota;
		public System.Int32 BandwidthQuota;
		public System.Boolean IISPermRead;
		public System.Boolean IISPermWrite;
		public System.Boolean IISPermDirectoryBrowsing;
		public System.Int32 IISPermExec;
		public System.String CPUrl;

		/// <summary>
		/// Hashtable does not keep insertion order, so consumers must look values up by key rather
		/// than rely on the order of the Add calls.
		/// </summary>
		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();

			hASH.Add("EnableDotNet", EnableDotNet);
			hASH.Add("ASPNetVersion", ASPNetVersion);
			hASH.Add("DefaultSSL", DefaultSSL);
			hASH.Add("ThirdyPartySSLCertificateInstalled", ThirdyPartySSLCertificateInstalled);
			hASH.Add("SiteLogs", SiteLogs);
			hASH.Add("IISApplProtection", IISApplProtection);
			hASH.Add("SharedSSL", SharedSSL);
			hASH.Add("SharedSSLHost", SharedSSLHost);
			hASH.Add("SSI", SSI);
			hASH.Add("SSL", SSL);
			hASH.Add("HostHeaders", HostHeaders);
			hASH.Add("UseAsPDH", UseAsPDH);
			hASH.Add("MaxSubDomains", MaxSubDomains);
			// There are three cases: W3C extended, NCSA common, and any other value, which falls
			// back to the Microsoft IIS text.
			if (LogType == enumW3SVCLogType.W3CExtendedLogFileFormat)
			{
				hASH.Add("LogType", "W3C Extended Log File Format");
			}
			else
			{
				if (LogType == enumW3SVCLogType.NCSALogFileFormat)
				{
					hASH.Add("LogType", "NCSA Common Log File Format");
				}
				else
				{
					hASH.Add("LogType", "Microsoft IIS Log File Format");
				}
			}
			hASH.Add("ChangeLogFormat", ChangeLogFormat);
			hASH.Add("Timeout", Timeout);
			hASH.Add("MaxConnections", MaxConnections);
			hASH.Add("Hits", Hits);
			hASH.Add("ReverseDNS", ReverseDNS);
			hASH.Add("EnableBWQuota", EnableBWQuota);
			hASH.Add("BandwidthQuota", BandwidthQuota);
			hASH.Add("IISPermRead", IISPermRead);
			hASH.Add("IISPermWrite", IISPermWrite);
			hASH.Add("IISPermDirectoryBrowsing", IISPermDirectoryBrowsing);
			hASH.Add("IISPermExec", IISPermExec);
			hASH.Add("CPUrl", CPUrl);

			return hASH;
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}

		/// <summary>
		/// SSL is not assigned here, so it keeps the field default of false.
		/// </summary>
		public w3svc():
			base("w3svc", "2.0.0")
		{
			EnableDotNet = false;
			ASPNetVersion = "";
			DefaultSSL = false;
			ThirdyPartySSLCertificateInstalled = false;
			SiteLogs = true;
			IISApplProtection = 0;
			SharedSSL = false;
			SharedSSLHost = "";
			SSI = true;
			HostHeaders = true;
			UseAsPDH = false;
			MaxSubDomains = 10;
			LogType = enumW3SVCLogType.W3CExtendedLogFileFormat;
			ChangeLogFormat = true;
			Timeout = 900;
			// The defaults give a 900 timeout, 1000 connections, 10 subdomains and a 1024
			// bandwidth quota that stays inactive while EnableBWQuota is false.
			MaxConnections = 1000;
			Hits = 1;
			ReverseDNS = true;
			EnableBWQuota = false;
			BandwidthQuota = 1024;
			IISPermRead = true;
			IISPermWrite = false;
			IISPermDirectoryBrowsing = false;
			IISPermExec = 1;
			// The value is read from the COMPUTERNAME environment variable; if that variable is
			// unset, the call returns null and null is stored in the table.
			CPUrl =  System.Environment.GetEnvironmentVariable("COMPUTERNAME");
		}
	}

	/// <summary>
	/// FrontPage settings: authoring and SSL switches plus three mail strings that default to
	/// empty.
	/// </summary>
	public class frontpage: SvcComps
	{
		public System.Boolean EnableAuthoring;
		public System.Boolean RequireSSL;
		public System.String MailSender;
		public System.String MailReplyTo;
		public System.String SMTPHost;

		public override Hashtable Gethashtable()
		{
			Hashtable hASH=new Hashtable();
			hASH.Add("EnableAuthoring", EnableAuthoring);
			hASH.Add("RequireSSL", RequireSSL);
			hASH.Add("MailSender", MailSender);
			hASH.Add("MailReplyTo", MailReplyTo);
			hASH.Add("SMTPHost", SMTPHost);
			return hASH;
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}

		public frontpage():
			base("frontpage", "2.0.0")
		{
			EnableAuthoring = true;
			RequireSSL = false;
			MailSender = "";
			MailReplyTo = "";
			SMTPHost = "";
		}
	}

	/// <summary>
	/// A single integer setting for PHP, with a default of 1.
	/// </summary>
	public class php : SvcComps
	{
		public System.Int32 PhpType;

		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();
			hASH.Add("PhpType", PhpType);
			return hASH;
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}

		public php():
			base("php", "2.0.0")
		{
			PhpType = 1;
		}
	}


	/// <summary>
	/// Per-kind DSN limits; each of the three counts defaults to 5.
	/// </summary>
	public class odbc: SvcComps
	{
		public System.Int32 TotalSQLDSNCount;
		public System.Int32 TotalAccessDSNCount;
		public System.Int32 TotalMyODBCDSNCount;
		public override Hashtable Gethashtable()
		{
			Hashtable hASH = new Hashtable();

			hASH.Add("TotalSQLDSNCount", TotalSQLDSNCount);
			hASH.Add("TotalAccessDSNCount", TotalAccessDSNCount);
			hASH.Add("TotalMyODBCDSNCount", TotalMyODBCDSNCount);
			return hASH;
		}
		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Version
		{
			get
			{
				return this.version;
			}
		}

		public odbc():
			base("odbc", "2.0.0")
		{
			TotalAccessDSNCount = 5;
			TotalMyODBCDSNCount = 5;
			TotalSQLDSNCount = 5;
		}
	}
}
