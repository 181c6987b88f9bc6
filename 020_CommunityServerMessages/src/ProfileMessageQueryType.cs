/*
 * Selects profile comments for or by a user, or a user's announcements.
 */
using CommunityServer.Components;

namespace CommunityServer.Messages
{
	public enum ProfileMessageQueryType
	{
		CommentsForUser = 0,
		CommentsByUser = 1,
		AnnouncementsByUser = 2
	}
}
