namespace CommunityServer.Components
{            
    public enum GroupSortBy
    {
        /// <summary>
        /// Numbered from 0 in the order declared.
        /// </summary>
        SortOrder,
        Name,
        ParentGroup,
    	// names the forums (009) use: same meanings as above; appended values are new
    	Date = SortOrder,
    	// the name the control panel (030) uses
    	GroupName = Name
    }
}
