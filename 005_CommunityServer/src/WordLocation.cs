namespace CommunityServer
{
	public enum WordLocation : int
	{
		/// <summary>
		/// Where in the content a search word was found.
		/// </summary>
		Section = 0,
		Excerpt = 1,
		Subject = 2,
		Body = 3,
		Author = 4
	}
}
