namespace CommunityServer.Messages
{
	/// <summary>
	/// NotSet leaves read status out of the filter.
	/// </summary>
	public enum ConversationReadStatus
	{
		Read,
		Unread,
		NotSet,
		// the name the SQL provider (008) uses: no read filter
		All = NotSet
	}

	public enum SortConversationsBy
	{
		/// <summary>
		/// Ways of ordering a list of conversations.
		/// </summary>
		DateCreated,
		DateUpdated,
		ParticipantCount,
		MessageCount
	}
}
