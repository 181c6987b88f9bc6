using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.Coldfusion.Backend
{
	/// <summary>A site's Coldfusion settings: the component keeps none of its own.</summary>
	public interface ColdfusionVSCConfig : IPluginConfig
	{
	}
}
