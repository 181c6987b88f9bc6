/*
 * Selects profile announcements or comments, for or by the current or accessing user.
 */
namespace CommunityServer.Messages.Controls
{
	public enum ProfileMessageQueryType
	{
		AnnouncementsForCurrentUser = 0,
		AnnouncementsForAccessingUser = 1,
		CommentsForCurrentUser = 2,
		CommentsForAccessingUser = 3,
		CommentsByCurrentUser = 4,
		CommentsByAccessingUser = 5
	}
}
