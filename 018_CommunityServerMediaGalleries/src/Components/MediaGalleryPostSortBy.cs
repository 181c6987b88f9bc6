namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// There are no descending members here, so direction must be supplied separately.
    /// </summary>
    public enum MediaGalleryPostSortBy : int
    {
        Subject = 0,
        Author = 1,
        Comments = 2,
        Views = 3,
        PostDate = 4,
        Rating = 5,
        Downloads = 6,
        // the name the SQL provider (008) uses: same meaning
        Date = PostDate
    }
}
