namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Wiki list query model (the wiki list control fills it; Wikis.GetWikis reads it).
	/// </summary>
	public class WikiQuery
	{
		/// <summary>
		/// True to list enabled wikis, false for disabled ones.
		/// </summary>
		public bool RequireWikiIsEnabled = true;

		/// <summary>
		/// The index of the first <see cref="Wiki"/> page to retrieve.
		/// </summary>
		public int PageIndex;

		/// <summary>
		/// Specifies the total number of <see cref="Wiki"/>s to return.
		/// </summary>
		public int PageSize = 10;
	}
}
