namespace CommunityServer.IPBanning.Components
{
	/// <summary>
	/// Cache keys of the IP banning lists and of the built IPBanning instance.
	/// </summary>
	public sealed class IPKeys
	{
		private IPKeys()
		{
		}

		public static readonly string GetIPBanningKey = "IPBanning-Instance";
		public static readonly string GetBannedAddressKey = "IPBanning-BannedAddresses";
		public static readonly string GetBannedNetworkKey = "IPBanning-BannedNetworks";
	}
}
