namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// Valid post types for Photo Galleries
    /// </summary>
    public enum MediaGalleryPostType : int { Comment = 1, File = 2, MediaGalleryPost = File /* the name the SQL provider (008) uses */,
        /* names the web services (032) use: same meanings */ MediaGalleryFile = File, MediaGalleryPostAsset = File, MediaGalleryComment = Comment, MediaGalleryPostFileComment = Comment };
}
