namespace CommunityServer.EnterpriseSearch.Components
{
    using CommunityServer.Components;

    /// <summary>
    /// Abstraction for search criteria.
    /// </summary>
    public class SearchCriteria
    {
        public SearchQuery Query;
        public string[] Roles;
    }
}
