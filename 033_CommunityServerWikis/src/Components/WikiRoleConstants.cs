using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Constants of the wiki application: the application type its content reports.
	/// </summary>
	public static class WikiRoleConstants
	{
		public const ApplicationType WikiApplicationType = ApplicationType.Wiki;
	}
}
