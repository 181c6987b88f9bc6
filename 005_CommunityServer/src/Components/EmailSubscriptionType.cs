namespace CommunityServer.Components 
{
	/// <summary>
	/// Summary description for EmailSubscriptionType.
	/// </summary>
	public enum EmailSubscriptionType
	{
		/// <summary>
		/// The values are 0, 1, 3 and 7, each adding one bit to the one before it.
		/// </summary>
		None					= 0,
		Thread					= 1,
		Post					= 3,
		MailingList				= 7,
		// names the forums (009) use: same meanings as above; appended values are new
		NONE = None,
		SECTION_SUBSCRIPTION = Thread,
		// names the blogs (004) use: same meanings as above; appended values are new
		NewThreads = Thread,
		NewAndRepliedThreads = Post,
		// names the controls (007) use: same meanings as above; appended values are new
		NoEmail = None,
		NotifyAndBecomeParticipant = 15,
		// names the galleries (013) use: no mail, new pictures, new pictures and comments
		Never = None,
		Instant = Thread,
		TrackReplies = Post,
		UseForumDefault = -1
	}
}
