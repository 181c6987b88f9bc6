namespace CommunityServer.Components
{
	/// <summary>
	/// Selects and pages a user's favorites across the applications.
	/// </summary>
	public class FavorableContentQuery
	{
		public User User;
		public int PageIndex = 0;
		public int PageSize = 20;
	}
}
