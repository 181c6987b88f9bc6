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

	/// <summary>How a site is exported or imported: which site, where, with which services and users.</summary>
	public class ExportImportOptionsSite
	{
		public string SiteName;
		public string ExportImportPath;
		public SiteServiceOptions[] SvcOptions;
		public bool WithAllUsers;
		public bool WithAllServices;

		public ExportImportOptionsSite() {}

		public ExportImportOptionsSite(string siteName, string exportImportPath, SiteServiceOptions[] svcOptions, bool withAllUsers)
		{
			SiteName = siteName;
			ExportImportPath = exportImportPath;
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
}
