/*
 * Holds the paging, conversation, user and sort settings for a message fetch, defaulting to the
 * first page of ten, in ascending order.
 */
using System;

namespace CommunityServer.Messages
{
	public class ConversationMessageQuery
	{
		public int PageSize = 10;
		public int PageIndex = 0;
		public Guid ConversationId = Guid.Empty;
		public int UserId = -1;
		public bool ExcludeMessagesFromUser = false;
		public CommunityServer.Components.SortOrder SortOrder = CommunityServer.Components.SortOrder.Ascending;
	}
}
