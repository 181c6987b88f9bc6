namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// The type of link a user has when viewing a post.
    /// </summary>
    public enum MediaGalleryPostLinkTo : int { Delete, Download, Edit, View, ViewNext, ViewPrevious, Nothing,
        // the name the mail gateway (016) uses: a link to the file itself
        FilePath = Download };
}
