/*
 * Handler signature for favorite events: the favorite, then the shared event arguments.
 */
namespace CommunityServer.Components
{
	public delegate void CSFavoriteEventHandler(Favorite favorite, CSEventArgs e);
}
