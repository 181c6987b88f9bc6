using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Permissions of a role on a folder (the resolved allow mask): view, download, post entries,
	/// comment, edit and delete own entries, attach, moderate, administer.
	/// </summary>
	public class FileGalleryPermission : PermissionBase
	{
		/// <summary>
		/// Each requested kind is checked in turn and the first one denied sets exceptionType.
		/// Without Administer a user may edit or delete only their own entries, and delete only
		/// while an entry has no comments; comments need the entry to take them.
		/// </summary>
		public static bool Validate(Section section, Permission permission, User user, Post post, ref CSExceptionType exceptionType)
		{
			if (section == null || section.PermissionSet == null || user == null)
				return false;

			FileGalleryPermission p = section.ResolvePermission(user) as FileGalleryPermission;
			if (p == null)
			{
				exceptionType = CSExceptionType.UnknownTypeError;
				return false;
			}

			if ((permission & Permission.Administer) > 0 && !p.GetBit(Permission.Administer))
			{
				exceptionType = CSExceptionType.NoAdministerPermission;
				return false;
			}

			if ((permission & (Permission.Edit | Permission.Delete)) > 0)
			{
				bool delete = (permission & Permission.Delete) > 0;
				if (!p.GetBit(permission & (Permission.Edit | Permission.Delete)))
				{
					exceptionType = delete ? CSExceptionType.NoDeletePermission : CSExceptionType.NoEditPermission;
					return false;
				}
				if (!p.GetBit(Permission.Administer) && (post == null || post.UserID != user.UserID || user.IsAnonymous || (delete && post.Replies > 0)))
				{
					exceptionType = delete ? CSExceptionType.NoDeletePermission : CSExceptionType.NoEditPermission;
					return false;
				}
			}

			if ((permission & (Permission.Post | Permission.Reply)) > 0 && user.IsAnonymous && !CSContext.Current.SiteSettings.EnableAnonymousUserPosting)
			{
				exceptionType = (permission & Permission.Post) > 0 ? CSExceptionType.NoPostPermission : CSExceptionType.NoReplyPermission;
				return false;
			}

			if ((permission & Permission.Post) > 0 && !p.GetBit(Permission.Post))
			{
				exceptionType = CSExceptionType.NoPostPermission;
				return false;
			}

			if ((permission & Permission.Reply) > 0)
			{
				Entry entry = post as Entry;
				if (!p.GetBit(Permission.Reply) || (entry != null && !entry.EnableComments))
				{
					exceptionType = CSExceptionType.NoReplyPermission;
					return false;
				}
				if (post != null && post.IsLocked)
				{
					exceptionType = CSExceptionType.PostLocked;
					return false;
				}
			}

			if ((permission & (Permission.View | Permission.Read | Permission.RemoteAttachment | Permission.LocalAttachment | Permission.Moderate)) > 0
				&& !p.GetBit(permission & (Permission.View | Permission.Read | Permission.RemoteAttachment | Permission.LocalAttachment | Permission.Moderate)))
			{
				exceptionType = CSExceptionType.NoViewPermission;
				return false;
			}

			return true;
		}

		public static bool Validate(Section section, Permission permission, User user, Post post)
		{
			CSExceptionType exceptionType = CSExceptionType.UnknownTypeError;
			return Validate(section, permission, user, post, ref exceptionType);
		}

		public static void AccessCheck(Section section, Permission permission, User user, Post post)
		{
			CSExceptionType exceptionType = CSExceptionType.UnknownTypeError;
			if (!Validate(section, permission, user, post, ref exceptionType))
				RedirectOrException(exceptionType);
		}
	}
}
