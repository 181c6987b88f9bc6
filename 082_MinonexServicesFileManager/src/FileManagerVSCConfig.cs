using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// Settings of a site's file manager service: the file manager keeps none of its own (its pages work
	/// on the site's folders through the back end), so the component's Config carries no values.
	/// </summary>
	public interface FileManagerVSCConfig : IPluginConfig
	{
	}
}
