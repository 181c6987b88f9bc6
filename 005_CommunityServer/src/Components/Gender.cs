namespace CommunityServer.Components
{
	public enum Gender
	{
		/// <summary>
		/// NotSet is 0, the default.
		/// </summary>
		NotSet,
		Male,
		Female
	}
}
