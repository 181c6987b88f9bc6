namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// Valid Post Category Query Types for the PostCategoryQuery control
    /// </summary>
    public enum PostCategoryQueryType
    { ForSection, ForPost }
}
