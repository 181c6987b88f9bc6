using CommunityServer.Messages;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Private message counts shown on the blog pages (private messages are the conversations of
	/// CommunityServer.Messages).
	/// </summary>
	public static class UserMessages
	{
		/// <summary>
		/// The number of the user's unread conversations (0 when not signed in).
		/// </summary>
		public static int UnreadMessagesCount(int userID)
		{
			ConversationQuery query = new ConversationQuery();
			query.UserId = userID;
			query.ReadStatus = ConversationReadStatus.Unread;
			query.PageIndex = 0;
			query.PageSize = 1;
			ConversationCollection conversations = Messaging.GetConversationsFor(query);
			return conversations == null ? 0 : conversations.TotalCount;
		}
	}
}
