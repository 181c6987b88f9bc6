namespace CommunityServer.Components
{
	public enum FriendshipState
	{
		/// <summary>
		/// Zero means the state was not specified.
		/// </summary>
		NotSpecified = 0,
		Pending = 1,
		Approved = 2,
		// name the messages (020) use: same meaning
		Accepted = Approved,
		// names the controls (007) use: same meanings as above; appended values are new
		Rejected = 3,
		AllStatuses = 9999,
		// the name the SQL provider (008) uses: same meaning
		All = AllStatuses,
		// names the web services (032) use: same meanings as above; appended values are new
		Requested = Pending,
		Broken = Rejected
	}
}
