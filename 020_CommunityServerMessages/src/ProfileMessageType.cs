/*
 * Separates profile announcements from comments; Comment makes the activity module log a comment
 * entry.
 */
namespace CommunityServer.Messages
{
	public enum ProfileMessageType
	{
		Announcement = 0,
		Comment = 1
	}
}
