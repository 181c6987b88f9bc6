using System;

namespace Minonex.WVH
{
	/// <summary>
	/// A database management tool listed in the control panel. SystemGenerated is 1 for the tools
	/// the engine itself installed.
	/// </summary>
	public class DatabaseToolsData
	{
		public DatabaseToolsKey ID;
		public string ToolName;
		public string ToolType;
		public string Target;
		public string Helptarget;
		public int SystemGenerated;
	}

	/// <summary>An add-on tool (power tool) the engine can install.</summary>
	public class PowertoolsData
	{
		public PowertoolsTypeKey TypeID;
		public string Name;
		public string Version;
	}

	/// <summary>A control panel skin of an organisation unit; SystemGenerated is 1 for the built-in ones.</summary>
	public class SkinsData
	{
		public SkinsKey ID;
		public string SkinName;
		public int OUID;
		public int SystemGenerated;
	}

	/// <summary>How a site is exported or imported: which site, from which export folder (import), with which services and users.</summary>
	public class ExportImportOptionsSite
	{
		public string SiteName;
		public string SiteFolderLocation;
		public SiteServiceOptions[] SvcOptions;
		public bool WithAllUsers;
		public bool WithAllServices;

		public ExportImportOptionsSite() {}

		public ExportImportOptionsSite(string siteName, string exportImportPath, SiteServiceOptions[] svcOptions, bool withAllUsers)
		{
			SiteName = siteName;
			SiteFolderLocation = exportImportPath;
			SvcOptions = svcOptions;
			WithAllUsers = withAllUsers;
		}
	}

	/// <summary>The options for one service of an export or import.</summary>
	public class SiteServiceOptions
	{
		public string ServiceName;
		public string ServiceVersion;
		public bool ConfigOnly;
		public int PoolID;
		public string Server;
	}

	/// <summary>How a user is exported or imported: which user, from which export folder (import), with which services.</summary>
	public class ExportImportOptionsUser
	{
		public string UserName;
		public string UserFolderLocation;
		public UserServiceOptions[] SvcOptions;
		public bool WithAllServices;
	}

	/// <summary>The options for the services of a user's export or import.</summary>
	public class UserServiceOptions
	{
		public bool ConfigOnly;
	}

	/// <summary>One export the engine keeps (GetExportList): of a site or a user ("Site"/"User"), where and when.</summary>
	public class ExportImportData
	{
		public Key ID;
		public string OUName;
		public string Type;
		public string Location;
		public DateTime DateTimeOfExport;
	}

	/// <summary>The exports a search of the engine found.</summary>
	public class ExportList
	{
		public ExportImportData[] entries;
		public int totalCount;
	}

	/// <summary>
	/// An e-mail the panel sends (a new site, reseller, password...): its sender, subject and text with
	/// $variables; DisplayName and Description are message ids.
	/// </summary>
	public class EmailTemplateData
	{
		public Key EmailTemplateID;
		public string Name;
		public string DisplayName;
		public string Description;
		public string Type;
		public string FromAddress;
		public string Subject;
		public string Data;
	}

	/// <summary>The e-mail templates a search of the engine found.</summary>
	public class EmailTemplateList
	{
		public EmailTemplateData[] entries;
		public int totalCount;
	}
}
