namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// Valid post types for Photo Galleries
    /// </summary>
    public enum MediaGalleryPostType : int { Comment = 1, File = 2 };
}
