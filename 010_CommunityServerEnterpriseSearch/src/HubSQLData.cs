using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// Hub pages waiting for the search index.
	/// </summary>
	internal class HubSQLData
	{
		private HubSQLData()
		{
		}

		/// <summary>
		/// At most setsize pages of searchable hubs not indexed yet, with their tags, read past the
		/// cache and the user's permissions (settingsID is the current context's site).
		/// </summary>
		public static PostSet SearchReindexPosts(int setsize, int settingsID)
		{
			HubThreadQuery query = new HubThreadQuery();
			query.PageIndex = 0;
			query.PageSize = setsize;
			query.FirstPageOnly = true;
			query.IncludeCategories = true;
			query.IgnorePermissions = true;
			query.OnlySearchable = true;
			query.OnlyUnindexed = true;
			query.IsCacheable = false;
			query.IsSearchReindexPostQuery = true;

			ThreadSet pages = HubPages.GetHubPages(query, false);
			PostSet ps = new PostSet();
			foreach (HubPage page in pages.Threads)
				ps.Posts.Add(page);
			return ps;
		}
	}
}
