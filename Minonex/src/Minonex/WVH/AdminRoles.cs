namespace Minonex.WVH
{
	/// <summary>
	/// The role of a service provider's administrator account (UserData.Role), when the panel uses admin
	/// roles (Globals.HasAdminRoles); Null while none is chosen. Numbers, as the engine stores and searches them.
	/// </summary>
	public class AdminRole
	{
		public const int Null = 0;
		public const int FULL_ADMIN = 1;
		public const int SUPPORT_ADMIN = 2;
		public const int BILLING_ADMIN = 3;
	}

	/// <summary>The same roles under the names of the older admin list (systems, operations; the third it shows as marketing).</summary>
	public class UserRoles
	{
		public const int SYSTEM = AdminRole.FULL_ADMIN;
		public const int OPERATIONS = AdminRole.SUPPORT_ADMIN;
	}
}
