namespace CommunityServer.Components
{
	/// <summary>
	/// The kind of a post within its application (cs_Posts.ApplicationPostType), for applications
	/// with one kind of entry, such as hub pages.
	/// </summary>
	public enum ApplicationPostType
	{
		Post = 1
	}
}
