namespace Minonex.Services.Perl
{
	using Minonex.WVH.ServicePlugin;

	/// <summary>
	/// Settings of the Perl service of a site: Perl has none of its own (the back end's holder is empty
	/// too), so the component's Config carries no values.
	/// </summary>
	public interface PerlVSCConfig : IPluginConfig
	{
	}
}
