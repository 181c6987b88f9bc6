using System.Xml.Serialization;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    /// <summary>
    /// TemporaryRssFeedItemQuery is used to Query a Paged List of Rss Feed Items.
    /// </summary>
    public class TemporaryRssFeedItemQuery
    {
        /// <summary>
        /// Creates a new TemporaryRssFeedItemQuery instance.
        /// </summary>
        public TemporaryRssFeedItemQuery() { }

        /// <summary>
        /// Number of Rss Feed Items to return per page
        /// </summary>
        public int PageSize = 20;

        /// <summary>
        /// The page to return
        /// </summary>
        public int PageIndex = 0;



    }

}
