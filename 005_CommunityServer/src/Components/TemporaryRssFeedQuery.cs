namespace CommunityServer.Components
{
    /// <summary>
    /// TemporaryRssFeedQuery is used to query a paged list of RSS feeds.
    /// </summary>
    public class TemporaryRssFeedQuery
    {
        /// <summary>
        /// Number of feeds to return per page
        /// </summary>
        public int PageSize = 20;

        /// <summary>
        /// The page to return
        /// </summary>
        public int PageIndex = 0;
    }
}
