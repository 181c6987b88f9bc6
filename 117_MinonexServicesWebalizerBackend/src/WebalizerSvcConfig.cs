using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.Webalizer
{
	/// <summary>
	/// The site's traffic-statistics settings (the front end, 075, and this back end hold it as
	/// their Config); the service keeps no settings of its own yet.
	/// </summary>
	public interface WebalizerSvcConfig : IPluginConfig
	{
	}
}
