using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.Urchin
{
	/// <summary>A site's Urchin settings: the component keeps none of its own (logs, users and reports live in Urchin).</summary>
	public interface UrchinSvcConfig : IPluginConfig
	{
	}
}
