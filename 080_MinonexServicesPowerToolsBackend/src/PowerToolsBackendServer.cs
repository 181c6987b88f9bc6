/*
 * Exposes the power tools operations over the remoting interface by forwarding each interface call
 * to the same-named method inherited through PTManager. Every interface member is implemented
 * explicitly, so these wrappers are reached only through an interface reference, and each passes
 * its arguments and return value through unchanged.
 */
using System.Collections;
using System.Resources;

using Minonex;
using Minonex.WVH;

// PowerTools
using Minonex.Services.PowerTools;

namespace Minonex.Services.PowerTools.Backend
{
	///<summary>PowerToolsBackendServer - server side power tools interface implementation for Operational users</summary>
	public class PowerToolsBackendServer : PTManager, PowerToolsRemotingInterface
	{
		/// <summary>
		/// Runs only the base PTManager constructor, so any setup of manager state happens there.
		/// </summary>
		public PowerToolsBackendServer() : base()
		{
		}

		PowerToolXMLData [] PowerToolsRemotingInterface.GetPowerToolsList()
		{
			// A simple name cannot bind to an explicit interface implementation, so this calls the
			// inherited method rather than recursing into this wrapper; the same holds for every
			// forwarder below.
			return GetPowerToolsList();
		}

		PowerToolXMLData PowerToolsRemotingInterface.GetPowerToolData(PowerToolKey key)
		{
			return GetPowerToolData(key);
		}

		IDictionary PowerToolsRemotingInterface.GetInstances(SiteInfo siteKey)
		{
			return GetInstances(siteKey);
		}

		void PowerToolsRemotingInterface.Install(PowerToolKey pkey,SiteInfo siteKey, IDictionary dict)
		{
			Install(pkey,siteKey, dict);
		}

		void PowerToolsRemotingInterface.Edit(PowerToolKey pkey,SiteInfo siteKey, IDictionary dict)
		{
			Edit(pkey,siteKey, dict);
		}

		void PowerToolsRemotingInterface.Uninstall(PowerToolKey pkey,SiteInfo siteKey, IDictionary dict)
		{
			Uninstall(pkey,siteKey, dict);
		}
		
		void PowerToolsRemotingInterface.ChangePassword(PowerToolKey pkey,SiteInfo siteKey, string OldPassword, string NewPassword, IDictionary dict)
		{
			ChangePassword(pkey,siteKey, OldPassword, NewPassword, dict);
		}

		IDictionary PowerToolsRemotingInterface.GetInstanceConfiguration(PowerToolKey toolKey, SiteInfo siteKey)
		{
			return GetInstanceConfiguration(toolKey,siteKey);
		}

		IDictionary PowerToolsRemotingInterface.GetInstance(PowerToolKey toolKey, SiteInfo siteKey)
		{
			return GetInstance(toolKey,siteKey);
		}

		void PowerToolsRemotingInterface.Export(string name, PowerToolInstanceData instanceData,PowerToolKey key,SiteInfo siteKey)
		{
			Export(name, instanceData, key, siteKey);
		}

		void PowerToolsRemotingInterface.Import(string Name,PowerToolInstanceData instanceData,PowerToolKey key,SiteInfo siteKey)
		{
			Import(Name, instanceData, key,siteKey);
		}

		/// <summary>
		/// The bLinuxOS flag is passed on as given; this class makes no platform decision itself.
		/// </summary>
		void PowerToolsRemotingInterface.HandleASPNetVersionChange(PowerToolKey pkey,SiteInfo siteKey, IDictionary dict, bool bLinuxOS)
		{
			HandleASPNetVersionChange(pkey, siteKey, dict, bLinuxOS);
		}
	}
}
