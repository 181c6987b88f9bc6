namespace CommunityServer.Files.Components 
{ 
    /// <summary>
    /// Fields by which file gallery entries can be sorted.
    /// </summary>
    public enum EntriesSortBy 
    { 
        Subject, 
        Author, 
        Comments, 
        Views, 
        PostDate, 
        Rating, 
        Downloads, 
        // names the SQL query builder (028) uses: same meanings as above
        PostedBy = Author,
        TotalReplies = Comments,
        TotalViews = Views,
        LastPosted = PostDate,
        AverageRating = Rating,
        TotalDownloads = Downloads
    } 
}
