/*
 * Chooses whether forums are listed flat or nested.
 */
namespace CommunityServer.Components
{
    public enum ForumListStyle
    {
        Flat = 0,
        Nested = 1
    }
}
