using System;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Permission flags of a gallery, read from the resolved allow mask: view, post pictures,
	/// comment, rate, edit and delete own pictures, attach, administer.
	/// </summary>
	public class GalleryPermission : PermissionBase
	{
		/// <summary>
		/// Each requested kind is checked in turn; the first one denied sets exceptionType. Editing
		/// or deleting another user's picture needs Administer as well; comments also need the
		/// gallery to take them (anonymous ones the site to allow anonymous posting).
		/// </summary>
		public static bool Validate(Section section, Permission permission, User user, Post post, ref CSExceptionType exceptionType)
		{
			if (section == null || section.PermissionSet == null || user == null)
				return false;

			PermissionBase p = section.ResolvePermission(user) as GalleryPermission;
			if (p == null)
			{
				exceptionType = CSExceptionType.UnknownError;
				return false;
			}

			if ((permission & Permission.View) > 0 && !p.GetBit(Permission.View))
			{
				exceptionType = CSExceptionType.Unauthorized_App_ReadEntry;
				return false;
			}

			if ((permission & Permission.Post) > 0 && !p.GetBit(Permission.Post))
			{
				exceptionType = CSExceptionType.Unauthorized_App_WriteEntry;
				return false;
			}

			if ((permission & (Permission.Edit | Permission.Delete)) > 0)
			{
				bool own = post != null && post.UserID == user.UserID;
				if (!p.GetBit(Permission.Administer) && !(own && p.GetBit(permission & (Permission.Edit | Permission.Delete))))
				{
					exceptionType = CSExceptionType.Unauthorized_ModifyPost;
					return false;
				}
			}

			if ((permission & Permission.Reply) > 0)
			{
				if (!p.GetBit(Permission.Reply) || (user.IsAnonymous && !CSContext.Current.SiteSettings.EnableAnonymousUserPosting))
				{
					exceptionType = CSExceptionType.Unauthorized_Reply;
					return false;
				}
				Gallery gallery = section as Gallery;
				if (gallery != null && !gallery.EnableComments)
				{
					exceptionType = CSExceptionType.Unauthorized_Reply;
					return false;
				}
			}

			if ((permission & (Permission.LocalAttachment | Permission.RemoteAttachment)) > 0 && !p.GetBit(permission & (Permission.LocalAttachment | Permission.RemoteAttachment)))
			{
				exceptionType = CSExceptionType.Unauthorized_ForbiddenExtension;
				return false;
			}

			if ((permission & (Permission.Vote | Permission.Administer | Permission.Moderate)) > 0 && !p.GetBit(permission & (Permission.Vote | Permission.Administer | Permission.Moderate)))
			{
				exceptionType = CSExceptionType.Unauthorized_App_WriteEntry;
				return false;
			}

			return true;
		}

		public static bool Validate(Section section, Permission permission, User user, Post post)
		{
			CSExceptionType exceptionType = CSExceptionType.UnknownError;
			return Validate(section, permission, user, post, ref exceptionType);
		}

		public static void AccessCheck(Section section, Permission permission, User user, Post post)
		{
			CSExceptionType exceptionType = CSExceptionType.UnknownError;
			if (!Validate(section, permission, user, post, ref exceptionType))
				RedirectOrException(exceptionType);
		}
	}
}
