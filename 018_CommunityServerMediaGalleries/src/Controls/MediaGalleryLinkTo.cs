/*
 * Link targets a gallery control can render, from RSS to moderation.
 */
namespace CommunityServer.MediaGalleries.Controls
{
    public enum MediaGalleryLinkTo : int { Rss, TagsHome, MediaGalleryHome, Slideshow, AddMediaGalleryPost, MostRecentPost, MostRecentPostAuthor, Moderate, Nothing };
}
