/*
 * Conversation query parameters with these defaults: page index 0, ten per page, user id -1, and
 * read status NotSet.
 */
namespace CommunityServer.Messages {
	/// <summary>
	/// Summary description for ConversationQuery.
	/// </summary>
	public class ConversationQuery
	{
        public int PageIndex;
        public int PageSize = 10;
        public int UserId = -1;
        public ConversationReadStatus ReadStatus = ConversationReadStatus.NotSet;
	}
}
