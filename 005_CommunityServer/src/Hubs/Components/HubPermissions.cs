using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>The hub permissions by the names the web services (032) use.</summary>
	public static class HubPermissions
	{
		public const Permission READ = Permission.Read;
		public const Permission View = Permission.View;
		public const Permission FORUM_ADMIN = Permission.Administer;
	}

	/// <summary>The hub administration permissions by the names the web services (032) use.</summary>
	public static class HubAdminPermissions
	{
		public const Permission ManageSecurity = Permission.Administer;
	}
}
