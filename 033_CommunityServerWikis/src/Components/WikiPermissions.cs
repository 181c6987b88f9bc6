using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// The role permissions of wikis (wiki id -1: the defaults for new wikis), kept by the wiki
	/// data provider, and the checks made with them: a user holds a permission on a wiki when the
	/// permissions of the user's roles, merged (Wiki.ResolvePermission), allow it.
	/// </summary>
	public static class WikiPermissions
	{
		public static Collection<WikiPermission> GetWikiPermissions(int wikiId)
		{
			return Wikis.Provider.GetWikiPermissions(wikiId);
		}

		/// <summary>
		/// The permission of one role on the wiki, or null when the wiki has none for the role.
		/// </summary>
		public static WikiPermission GetWikiPermission(int wikiId, Guid roleId)
		{
			foreach (WikiPermission permission in GetWikiPermissions(wikiId))
			{
				if (permission.RoleId == roleId)
					return permission;
			}
			return null;
		}

		/// <summary>
		/// Stores the permission: updated when the wiki holds one for its role, added otherwise.
		/// </summary>
		public static void UpdatePermission(WikiPermission permission)
		{
			if (GetWikiPermission(permission.WikiId, permission.RoleId) != null)
				Wikis.Provider.UpdateWikiPermission(permission);
			else
				Wikis.Provider.AddWikiPermission(permission);
		}

		/// <summary>
		/// Stores each changed permission for the wiki.
		/// </summary>
		public static void UpdatePermissions(IEnumerable<WikiPermission> permissions, int wikiId)
		{
			foreach (WikiPermission permission in permissions)
			{
				permission.WikiId = wikiId;
				UpdatePermission(permission);
			}
		}

		public static bool Validate(Wiki wiki, Permission permission, User user)
		{
			if (wiki == null || user == null)
				return false;

			return wiki.ResolvePermission(user).GetBit(permission);
		}

		/// <summary>
		/// Sends the user to the access-denied message (outside a web request: throws it) when
		/// the wiki does not allow the permission; a missing wiki is "section not found".
		/// </summary>
		public static void AccessCheck(Wiki wiki, Permission permission, User user)
		{
			if (wiki == null)
				RedirectOrException(CSExceptionType.SectionNotFound);
			else if (!Validate(wiki, permission, user))
				RedirectOrException(CSExceptionType.AccessDenied);
		}

		public static void RedirectOrException(CSExceptionType exceptionType)
		{
			PermissionBase.RedirectOrException(exceptionType);
		}
	}
}
