using System;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// The rights in a hub. They follow the user's membership of the hub rather than per-role
	/// settings: administrators, group administrators and owners administer, managers moderate,
	/// members take part, and anyone may view and read a public hub.
	/// </summary>
	public class HubPermission : PermissionBase
	{
		// the permission the web services (032) name HubPermission.View
		public const Permission View = Permission.View;

		private const Permission memberMask = Permission.View | Permission.Read | Permission.Post | Permission.Reply | Permission.Edit | Permission.Delete | Permission.Vote;
		private const Permission managerMask = memberMask | Permission.Moderate | Permission.EditOthers | Permission.LocalAttachment | Permission.RemoteAttachment;
		private const Permission ownerMask = managerMask | Permission.Administer;

		public HubPermission()
		{
		}

		/// <summary>
		/// The mask the user has in the hub.
		/// </summary>
		public static Permission GetAllowMask(Section section, User user)
		{
			Hub hub = section as Hub ?? section.Hub;
			if (hub == null)
				return section.ResolvePermission(user).AllowMask;

			if (user.IsAdministrator || user.IsGroupAdministrator || hub.IsMember(user, SectionMembershipType.Owner))
				return ownerMask;
			if (hub.IsMember(user, SectionMembershipType.Manager))
				return managerMask;
			if (hub.IsMember(user, SectionMembershipType.Member))
				return memberMask;
			if (hub.IsPublic)
				return Permission.View | Permission.Read;
			return 0;
		}

		public static bool Validate(Section section, Permission permission, User user, Post post)
		{
			if (section == null || user == null)
				return false;

			return (GetAllowMask(section, user) & permission) == permission;
		}

		/// <summary>
		/// Throws the access error (or redirects to the sign-in page) when the user lacks the permission.
		/// </summary>
		public static void AccessCheck(Section section, Permission permission, User user, Post post)
		{
			if (!Validate(section, permission, user, post))
			{
				if ((permission & (Permission.Administer | Permission.Moderate)) != 0)
					PermissionBase.RedirectOrException(CSExceptionType.AdministrativeAccessRequired);
				else
					PermissionBase.RedirectOrException(CSExceptionType.AccessDenied);
			}
		}
	}
}
