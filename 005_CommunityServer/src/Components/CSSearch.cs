namespace CommunityServer.Components
{
	/// <summary>
	/// Runs searches through the configured search provider.
	/// </summary>
	public static class CSSearch
	{
		public static SearchResultSet Search(SearchQuery query)
		{
			return SearchProvider.Instance().Search(query);
		}
	}
}
