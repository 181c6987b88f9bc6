/*
 * Sort keys for gallery categories, each ascending value followed by its descending twin.
 */
namespace CommunityServer.MediaGalleries.Components
{
    public enum MediaGalleryCategoriesSortBy : int
    {
        Name = 0,
        NameDesc = 1,
        MostRecentPostDate = 2,
        MostRecentPostDateDesc = 3,
        TotalThreads = 4,
        TotalThreadsDesc = 5
    }
}
