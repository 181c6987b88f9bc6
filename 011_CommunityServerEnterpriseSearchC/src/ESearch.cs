namespace CommunityServer.EnterpriseSearch.Components
{
    using System;

    using CommunityServer.Components;

    /// <summary>
    /// A search of the index: the query, the roles of the user searching, and the hubs whose
    /// content may be found besides the site's own.
    /// </summary>
    [Serializable]
    public class ESearch : SearchCriteria
    {
        public int[] HubIds;

        /// <summary>
        /// Public hub content is found beside the site's own when the query names no hub.
        /// </summary>
        public static bool ShouldIncludePublicHubContent(SearchQuery query)
        {
            return query.HubSectionID == 0;
        }
    }
}
