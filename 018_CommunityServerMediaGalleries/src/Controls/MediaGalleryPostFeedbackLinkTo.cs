/*
 * Link targets for post feedback: its user, the comment or nothing.
 */
namespace CommunityServer.MediaGalleries.Controls
{
    public enum MediaGalleryPostFeedbackLinkTo : int { User, Comment, Nothing };
}
