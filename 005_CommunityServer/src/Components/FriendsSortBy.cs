/*
 * Selects which date field friend lists are sorted by.
 */
namespace CommunityServer.Components
{
    public enum FriendsSortBy
    {
		CreatedDate,
		LastModifiedDate
    }
}
