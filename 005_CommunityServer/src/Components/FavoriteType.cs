/*
 * Kinds of item a user can mark as a favorite.
 */
namespace CommunityServer.Components
{
  public enum FavoriteType
  {
    Post = 1,
    Section = 2
  };
}
