using System;

namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// A thin static front over the media gallery data provider for reading a post's download
    /// history and recording downloads.
    /// </summary>
    public static class UserDownloads
    {
        /// <summary>
        /// The date range and paging values are handed unchanged to the provider, which builds the
        /// returned set.
        /// </summary>
        public static UserDownloadSet GetUserDownloads(int postID, DateTime startDate, DateTime endDate, int pageIndex, int pageSize)
        {
            MediaGalleryDataProvider dp = MediaGalleryDataProvider.Instance();
            return dp.GetUserDownloads(postID, startDate, endDate, pageIndex, pageSize);
        }

        /// <summary>
        /// Records one download of the post by the given user through the provider.
        /// </summary>
        public static void LogDownload(int userID, int postID)
        {
            MediaGalleryDataProvider dp = MediaGalleryDataProvider.Instance();
            dp.LogDownload(postID, userID);
        }
    }
}
