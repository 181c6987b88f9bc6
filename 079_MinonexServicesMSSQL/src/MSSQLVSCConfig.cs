/*
 * Declares a plugin configuration as an IPluginConfig interface made only of attribute-tagged
 * properties, with no logic of its own.
 */
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.MSSQL
{
	/// <summary>
	/// The group and instance keys here come from QuotaGroupID and GUIDs, so editing those
	/// constants changes what this interface is tagged with.
	/// </summary>
	[QuotaGroupAttribute(QuotaGroupID.WebHosting),
	InstanceQuotaAttribute(GUIDs.Instance)]
	public interface MSSQLVSCConfig : IPluginConfig
	{
		/// <summary>
		/// MinLimit names CurrentDatabaseCount as a string, so renaming that property means
		/// updating this string by hand.
		/// </summary>
		[
		QuotaAttribute(GUIDs.NumDatabases),
		DefaultAttribute(1),
		MinLimit("CurrentDatabaseCount"),
		ParentModifiableAttribute,
		ExportAttribute]
		int	TotalDatabaseCount 
		{
			get;
			set;
		}

		/// <summary>
		/// Same string link as above, here to CurrentDatabaseSize.
		/// </summary>
		[
		QuotaAttribute(GUIDs.TotalDBSize),
		DefaultAttribute(1),
		MinLimit("CurrentDatabaseSize"),
		ParentModifiableAttribute,
		ExportAttribute]
		int	TotalDatabaseSize 
		{
			get;
			set;
		}

		// Show current No. of databases
		[
		SystemGeneratedAttribute,
		ExportAttribute]
		int	CurrentDatabaseCount
		{
			get;
			set;
		}		
	
		// Show total database size
		[
		SystemGeneratedAttribute,
		ExportAttribute]
		int	CurrentDatabaseSize
		{
			get;
			set;
		}

		// Show list of databases
		[
		SystemGeneratedAttribute,
		ExportAttribute]
		string	DatabaseList
		{
			get;
			set;
		}

		[
		ParentModifiableAttribute,
		DefaultAttribute(false),
		ExportAttribute]
		bool	EnableDBMgmt
		{
			get;
			set;
		}
		[
		ParentModifiableAttribute,
		DefaultAttribute(""),
		ExportAttribute]
		string	DatabaseTools
		{
			get;
			set;
		}
	}
}
