namespace CommunityServer.Components
{            
    public enum GroupSortBy
    {
        /// <summary>
        /// Numbered from 0 in the order declared.
        /// </summary>
        SortOrder,
        Name,
        ParentGroup
    }
}
