/*
 * Link targets for a post attachment; Nothing means no link.
 */
namespace CommunityServer.Discussions.Controls
{

    public enum PostAttachmentLinkTo
    {
        Attachment,
        Nothing
    }

}
