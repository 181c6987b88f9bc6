namespace CommunityServer.Components
{
	/// <summary>
	/// An OpenID address tied to a user account.
	/// </summary>
	public class OpenId
	{
		public OpenId(string url)
		{
			Url = url;
		}

		public OpenId(string url, User user) : this(url)
		{
			User = user;
		}

		public string Url { get; set; }

		public User User { get; set; }
	}
}
