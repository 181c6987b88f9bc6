/*
 * Plugin configuration exposing PowerToolList, an integer array marked ParentModifiable, tagged
 * with the WebHosting quota group and GUIDs.Instance.
 */
using Minonex;
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;

using Minonex.WVH;

using Minonex.Services.PowerTools;

namespace Minonex.Services.PowerTools
{
	[QuotaGroup(QuotaGroupID.WebHosting)]
	[InstanceQuota(GUIDs.Instance)]
	public interface PowerToolsVSCConfig : Minonex.WVH.ServicePlugin.IPluginConfig
	{
		[ParentModifiable]
		int[] PowerToolList 
		{
			get;
			set;
		}
	}
}
