namespace CommunityServer.Components
{
	public enum FriendshipState
	{
		/// <summary>
		/// Zero means the state was not specified.
		/// </summary>
		NotSpecified = 0,
		Pending = 1,
		Approved = 2
	}
}
