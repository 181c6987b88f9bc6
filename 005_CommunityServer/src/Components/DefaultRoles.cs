/*
 * Built-in roles, numbered 0 to 4 in their declared order.
 */
namespace CommunityServer.Components
{
	public enum DefaultRoles
	{
		Everyone,
		GlobalAdministrators,
		ForumAdministrators,
		GlobalModerators,
		ForumModerators
	}
}
