/*
 * Link targets a group control can render: home, RSS or nothing.
 */
namespace CommunityServer.MediaGalleries.Controls
{
    public enum GroupLinkTo : int { GroupHome, Rss, Nothing };
}
