namespace CommunityServer.Components
{
	/// <summary>
	/// E-mail tracking of threads and sections by users: whether a user tracks a thread, turning
	/// it on or off, and the user's subscription to a section (none, threads, posts ...).
	/// </summary>
	public static class ThreadTracking
	{
		public static bool IsTracked(int threadID, int userID)
		{
			return CommonDataProvider.Instance().IsThreadTracked(threadID, userID);
		}

		/// <summary>
		/// Tracks the thread when the user does not, else stops tracking it.
		/// </summary>
		public static void ReverseThreadTrackingOptions(int threadID, int userID)
		{
			CommonDataProvider.Instance().ReverseThreadTracking(userID, threadID);
		}

		public static EmailSubscriptionType GetSectionSubscriptionType(int sectionID, int userID)
		{
			return CommonDataProvider.Instance().GetSectionSubscriptionType(sectionID, userID);
		}

		public static void SetSectionSubscriptionType(int sectionID, int userID, EmailSubscriptionType subscriptionType)
		{
			CommonDataProvider.Instance().SetSectionSubscriptionType(sectionID, userID, subscriptionType);
		}

		/// <summary>
		/// Ends the user's tracking of the section.
		/// </summary>
		public static void RemoveThreadTracking(int sectionID, int userID)
		{
			CommonDataProvider.Instance().RemoveSectionTracking(sectionID, userID);
		}
	}
}
