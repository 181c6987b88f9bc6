namespace CommunityServer.EnterpriseSearch.Components
{
    using CommunityServer.Components;

    /// <summary>
    /// Abstraction for search criteria.
    /// </summary>
    [System.Serializable]
    public class SearchCriteria
    {
        public SearchQuery Query;
        public string[] Roles;
    }
}
