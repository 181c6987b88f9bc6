namespace CommunityServer.Components
{
	/// <summary>
	/// The simple-registration profile fields an OpenID provider returns with a login.
	/// </summary>
	public class OpenIdProfileFields
	{
		public string Nickname { get; set; }

		public string Email { get; set; }

		public string Fullname { get; set; }

		public string TimeZone { get; set; }

		public string Country { get; set; }

		public string Language { get; set; }

		public string PostalCode { get; set; }
	}
}
