namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// The type of link a user has when viewing a post.
    /// </summary>
    public enum PostCategoryLinkTo : int { Rss, TagsBrowser, SiteTagsBrowser, Nothing };
}
