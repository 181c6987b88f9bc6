using Minonex.WVH;
using Minonex.WVH.ServicePlugin;


namespace Minonex.Services.FrontPage
{
	/// <summary>
	/// Provider-level settings; each is ParentModifiable, so only the parent level may change them,
	/// and none declares a default.
	/// </summary>
	[QuotaGroup(QuotaGroupID.WebHosting)]
	[InstanceQuota(GUIDs.Instance)]
	public interface FrontPageSCIConfig : IPluginConfig
	{
		//indexing service
		[ParentModifiable]
		bool NoIndexServer{ get; set; }

		//restrict account visibility
		[ParentModifiable]
		bool RestrictWindowsAccountVisibility{ get; set; }

		//list system dsns
		[ParentModifiable]
		bool ListSystemDSNs{ get; set; }
		
		//permit|restrict cgi files
		[ParentModifiable]
		bool NoExecutableCgiUpload{ get; set; }
	}
}
