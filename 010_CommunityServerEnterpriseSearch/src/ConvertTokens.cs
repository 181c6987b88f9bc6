using System;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// The operator words that become query operators however they are typed ("and" as AND).
	/// </summary>
	[Flags]
	internal enum ConvertTokens
	{
		None = 0,
		And = 1,
		Or = 2
	}
}
