namespace CommunityServer.Components
{
	public enum Gender
	{
		/// <summary>
		/// NotSet is 0, the default.
		/// </summary>
		NotSet,
		Male,
		Female,
		// names the web services (032) use: same meanings as above; appended values are new
		Unspecified = NotSet
	}
}
