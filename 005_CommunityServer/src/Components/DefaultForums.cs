/*
 * Numbers the two built-in forums: reporting (1) and deleted posts (2).
 */
namespace CommunityServer.Components
{
	public enum DefaultForums : int
	{
		Reporting = 1,
		DeletedPosts = 2
	}
}
