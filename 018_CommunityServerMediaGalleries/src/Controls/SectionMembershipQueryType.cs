/*
 * Choices for which membership view a section membership query uses.
 */
namespace CommunityServer.MediaGalleries.Controls
{
    public enum SectionMembershipQueryType : int { Context, SectionMembers, CurrentUserMembership, AccessingUserMembership };
}
