namespace CommunityServer.Hubs.Components
{
	public enum HubContactRequestFilterType
	{
		Moderated,
		UnModerated,
		/// <summary>
		/// All is pinned at 2, the value its position already gives.
		/// </summary>
		All = 2,
		// names the controls (007) use: same meanings as above; appended values are new
		PendingHubMemberAdministratorConfirmation = UnModerated
	}

	public enum HubPageSortBy {
		Subject,
		Author,
		Views,
		PostDate,
		// names the controls (007) use: same meanings as above; appended values are new
		LastActivity = 4,
		// the name the search barrel (006) uses: pages are ordered by date
		DisplayOrder = PostDate
	}
}
