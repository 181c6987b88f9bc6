/*
 * Link-target choices for post categories, ending with Nothing.
 */
namespace CommunityServer.Files.Controls
{
    public enum PostCategoryLinkTo
    {
        Rss,
        ViewCategory,
        TagsBrowser,
        SiteTagsBrowser,
        Nothing
    }
}
