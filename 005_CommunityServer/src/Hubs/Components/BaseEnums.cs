namespace CommunityServer.Hubs.Components
{
	public enum HubContactRequestFilterType
	{
		Moderated,
		UnModerated,
		/// <summary>
		/// All is pinned at 2, the value its position already gives.
		/// </summary>
		All = 2
	}

	public enum HubPageSortBy {
		Subject,
		Author,
		Views,
		PostDate
	}
}
