/*
 * Declares the PowerTools server object's contract. It lists the catalogue of tools and reads a
 * tool's data. It also acts on a tool's instance in one site, and each such call names the tool by
 * PowerToolKey and the site by SiteInfo.
 */
using System.Collections;
using Minonex.WVH;

namespace Minonex.Services.PowerTools
{
	/// <summary>
	/// What the PowerTools server object (PowerToolsBackendServer, over PTManager) offers the
	/// PowerTools plug-ins, in-process or over .NET Remoting.
	/// </summary>
	public interface PowerToolsRemotingInterface
	{
		PowerToolXMLData[] GetPowerToolsList();
		PowerToolXMLData GetPowerToolData(PowerToolKey key);
		/// <summary>
		/// Unlike GetInstance, this takes no tool key, so its result is not narrowed to one tool.
		/// </summary>
		IDictionary GetInstances(SiteInfo siteKey);
		void Install(PowerToolKey pkey, SiteInfo siteKey, IDictionary dict);
		void Edit(PowerToolKey pkey, SiteInfo siteKey, IDictionary dict);
		void Uninstall(PowerToolKey pkey, SiteInfo siteKey, IDictionary dict);
		void ChangePassword(PowerToolKey pkey, SiteInfo siteKey, string OldPassword, string NewPassword, IDictionary dict);
		IDictionary GetInstanceConfiguration(PowerToolKey toolKey, SiteInfo siteKey);
		IDictionary GetInstance(PowerToolKey toolKey, SiteInfo siteKey);
		void Export(string name, PowerToolInstanceData instanceData, PowerToolKey key, SiteInfo siteKey);
		void Import(string Name, PowerToolInstanceData instanceData, PowerToolKey key, SiteInfo siteKey);
		void HandleASPNetVersionChange(PowerToolKey pkey, SiteInfo siteKey, IDictionary dict, bool bLinuxOS);
	}
}
