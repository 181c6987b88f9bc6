using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// Marks a configuration member whose value always comes from communityserver.config: saved
	/// site values do not replace it (see Merger).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class ReadFromConfigurationFileOnlyAttribute : Attribute
	{
	}
}
