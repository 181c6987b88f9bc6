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
		MailingList				= 7
	}
}
