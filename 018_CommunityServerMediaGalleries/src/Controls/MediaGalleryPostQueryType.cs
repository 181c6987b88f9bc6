namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// Valid Post Query Types for the MediaGalleryPostQuery control
    /// </summary>
    public enum MediaGalleryPostQueryType { Default, ModeratedPosts };
}
