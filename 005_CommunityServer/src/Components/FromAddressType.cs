namespace CommunityServer.Components
{
	/// <summary>
	/// Indicates the email address to use as the FROM address.  Fake indicates no email address,
	/// PublicEmail is the user's public email address (if specified) and PrivateEmail indicates
	/// the user's private email address.
	/// </summary>
	public enum FromAddressType : int
	{
		/// <summary>
		/// Fake means no address is used.
		/// </summary>
		Fake = 0,
		PublicEmail = 1,
		PrivateEmail = 2
	}
}
