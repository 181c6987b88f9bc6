namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// The type of link a user has when viewing a post.
    /// </summary>
    public enum MediaGalleryPostLinkTo : int { Delete, Download, Edit, View, ViewNext, ViewPrevious, Nothing };
}
