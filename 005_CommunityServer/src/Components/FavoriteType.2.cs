using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// Bit values; 2 is unused, so Section and Post can be tested apart.
	/// </summary>
	[Flags]
	public enum FavoriteType
	{
		None = 0,
		Section = 1,
		Post = 4
	}
}
