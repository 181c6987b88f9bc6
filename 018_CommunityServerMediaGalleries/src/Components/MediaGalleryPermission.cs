/*
 * Decides whether a user may perform one or more actions in a media gallery section, and exposes
 * each bit of a resolved permission mask as a read-only property. For a section attached to a hub,
 * Validate builds a new mask from the user's site role and hub membership. Otherwise it asks the
 * section to resolve the user's permission. It then tests each requested flag in a fixed order,
 * with extra per-post rules for Delete, Edit and Reply, and reports the first failure through the
 * ref exception type. The other two methods wrap Validate, one returning only a bool and one
 * handing a failure to RedirectOrException.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
	public class MediaGalleryPermission : PermissionBase
	{
		// the permission the web services (032) name MediaGalleryPermission.Respond (commenting)
		public const Permission Respond = Permission.Reply;

		/// <summary>
		/// Each of these read-only properties reports one flag of the mask kept by the base class,
		/// such as the AllowMask that Validate assigns for hub galleries.
		/// </summary>
		public virtual bool View
		{
			get
			{
				return base.GetBit(Permission.View);
			}
		}

		public virtual bool Download
		{
			get
			{
				return base.GetBit(Permission.Download);
			}
		}

		public virtual bool Post
		{
			get
			{
				return base.GetBit(Permission.Post);
			}
		}

		public virtual bool Reply
		{
			get
			{
				return base.GetBit(Permission.Reply);
			}
		}

		public virtual bool Edit
		{
			get
			{
				return base.GetBit(Permission.Edit);
			}
		}

		public virtual bool Delete
		{
			get
			{
				return base.GetBit(Permission.Delete);
			}
		}

		public virtual bool Vote
		{
			get
			{
				return base.GetBit(Permission.Vote);
			}
		}

		public virtual bool Moderate
		{
			get
			{
				return base.GetBit(Permission.Moderate);
			}
		}

		public virtual bool Administer
		{
			get
			{
				return base.GetBit(Permission.Administer);
			}
		}

		public virtual bool SystemAdminister
		{
			get
			{
				return base.GetBit(Permission.SystemAdminister);
			}
		}

		public virtual bool RemoteAttachment
		{
			get
			{
				return base.GetBit(Permission.RemoteAttachment);
			}
		}

		public virtual bool LocalAttachment
		{
			get
			{
				return base.GetBit(Permission.LocalAttachment);
			}
		}

		#region Permission Checking
		/// <summary>
		/// The permission argument may combine several flags, and every requested flag must pass.
		/// When the section, its PermissionSet or the user is null, this returns false and leaves
		/// exceptionType unchanged.
		/// </summary>
		public static bool Validate(Section section, Permission permission, User user, Post post, ref CSExceptionType exceptionType)
		{
			if (section == null || section.PermissionSet == null || user == null)
				return false;

			MediaGalleryPermission pgp = null;

			// Hub galleries ignore the section's own permission set and derive rights from hub
			// roles. The first matching branch wins, so a site administrator who is also a hub
			// member gets the full mask.
			if (section.Hub != null)
			{
				pgp = new MediaGalleryPermission();

				if (user.IsAdministrator
					|| user.IsGroupAdministrator
					|| section.Hub.IsMember(user, SectionMembershipType.Owner)
					)
				{
					//full access
					pgp.AllowMask = Permission.Administer | Permission.Moderate | Permission.RemoteAttachment | Permission.LocalAttachment | Permission.Delete | Permission.Edit | Permission.Reply | Permission.Post | Permission.Download | Permission.View;
				}
				else if (section.Hub.IsMember(user, SectionMembershipType.Moderator))
				{
					//moderator
					pgp.AllowMask = Permission.Moderate | Permission.RemoteAttachment | Permission.LocalAttachment | Permission.Delete | Permission.Edit | Permission.Reply | Permission.Post | Permission.Download | Permission.View;

				}
				else if (section.Hub.IsMember(user, SectionMembershipType.Member))
				{
					// Members get upload, edit and delete rights only while this hub setting
					// allows it, and the setting counts as true when it is absent.
					if (section.Hub.GetBool("MediaGallery-MembersCanAddFiles", true))
					{
						//can post files
						pgp.AllowMask = Permission.RemoteAttachment | Permission.LocalAttachment | Permission.Delete | Permission.Edit | Permission.Reply | Permission.Post | Permission.Download | Permission.View;
					}
					else
					{
						pgp.AllowMask = Permission.Reply | Permission.Download | Permission.View;
					}
				}
				else if (section.Hub.IsPublic)
				{
					// Public hubs let non-members view and download. For a non-member of a hub
					// that is not public, no branch sets AllowMask, so pgp keeps the mask a new
					// instance starts with.
					pgp.AllowMask = Permission.Download | Permission.View;
				}
			}
			else
			{
				// The as cast yields null when the resolved permission is not a
				// MediaGalleryPermission, and the check below then reports UnknownTypeError.
				pgp = section.ResolvePermission(user) as MediaGalleryPermission;
			}


			if (pgp == null)
			{
				exceptionType = CSExceptionType.UnknownTypeError;
				return false;
			}

			// Administer

			if ((permission | Permission.Administer) == permission && !pgp.Administer)
			{
				// OR-ing a flag into permission leaves it unchanged only when that flag was
				// already requested. For example, View | Administer passes this test, but View
				// alone does not. The same test guards each block below.
				exceptionType = CSExceptionType.NoAdministerPermission;
				return false;
			}


			// Delete Permission

			if ((permission | Permission.Delete) == permission)
			{
				if (!pgp.Delete)
				{
					exceptionType = CSExceptionType.NoDeletePermission;
					return false;
				}

				// Delete and Edit need the post to check ownership, so a missing post throws
				// instead of returning false.
				if (post == null)
				{
					throw new Exception("Post parameter is required for Delete check");
				}
				else
				{
					// Non-administrators may delete only their own post, and only while it has no
					// replies. A post by user 7 with 2 replies is refused even to user 7.
					if (!pgp.Administer)
					{
						if (user.UserID != post.User.UserID)
						{
							exceptionType = CSExceptionType.NoDeletePermission;
							return false;
						}
						// no replies
						if (post.Replies > 0)
						{
							exceptionType = CSExceptionType.NoDeletePermission;
							return false;
						}
					}
				}
			}

			// Edit Permission

			if ((permission | Permission.Edit) == permission)
			{
				if (!pgp.Edit)
				{
					exceptionType = CSExceptionType.NoEditPermission;
					return false;
				}

				if (post == null)
				{
					throw new Exception("Post parameter is required for Edit check");
				}
				else
				{
					// Non-administrators may edit only their own, non-anonymous posts. In a
					// moderated section, they also need the FullAccess moderation level.
					if (!pgp.Administer)
					{
						//owner
						if (post.User.UserID != user.UserID || post.User.IsAnonymous)
						{
							exceptionType = CSExceptionType.NoEditPermission;
							return false;
						}

						//pending
						if (section.IsModerated && user.ModerationLevel != ModerationLevel.FullAccess)
						{
							exceptionType = CSExceptionType.NoEditPermission;
							return false;
						}
					}
				}
			}

			// Post Permission

			if ((permission | Permission.Post) == permission)
			{
				// The site-wide anonymous posting switch is checked before the mask, so it refuses
				// anonymous users even when the mask grants Post.
				if (user.IsAnonymous && !CSContext.Current.SiteSettings.EnableAnonymousUserPosting)
				{
					exceptionType = CSExceptionType.NoPostPermission;
					return false;
				}

				if (!pgp.Post)
				{
					exceptionType = CSExceptionType.NoPostPermission;
					return false;
				}


			}

			// Reply Permission

			if ((permission | Permission.Reply) == permission)
			{
				if (user.IsAnonymous && !CSContext.Current.SiteSettings.EnableAnonymousUserPosting)
				{
					exceptionType = CSExceptionType.NoReplyPermission;
					return false;
				}

				if (!pgp.Reply)
				{
					exceptionType = CSExceptionType.NoReplyPermission;
					return false;
				}

				if (post == null)
				{
					throw new System.Exception("Post parameter is required for Reply check");
				}
				else
				{
					// The post is cast to MediaGalleryPost to read EnableComments, and a post of
					// any other type makes this cast throw.
					if (!((MediaGalleryPost)post).EnableComments)
					{
						exceptionType = CSExceptionType.NoReplyPermission;
						return false;
					}

					if (post.IsLocked)
					{
						// A locked post reports PostLocked rather than NoReplyPermission, so
						// callers can tell the two cases apart.
						exceptionType = CSExceptionType.PostLocked;
						return false;
					}
				}
			}

			// View Permission

			if ((permission | Permission.View) == permission && !pgp.View)
			{
				exceptionType = CSExceptionType.NoViewPermission;
				return false;
			}


			// Download Permission

			if ((permission | Permission.Download) == permission && !pgp.Download)
			{
				// Download, attachment and Moderate failures all report NoViewPermission.
				exceptionType = CSExceptionType.NoViewPermission;
				return false;
			}

			// RemoteAttachment Permission

			if ((permission | Permission.RemoteAttachment) == permission && !pgp.RemoteAttachment)
			{
				exceptionType = CSExceptionType.NoViewPermission;
				return false;
			}

			// LocalAttachment Permission

			if ((permission | Permission.LocalAttachment) == permission && !pgp.LocalAttachment)
			{
				exceptionType = CSExceptionType.NoViewPermission;
				return false;
			}

			// Moderate Permission

			if ((permission | Permission.Moderate) == permission && !pgp.Moderate)
			{
				exceptionType = CSExceptionType.NoViewPermission;
				return false;
			}


			// Reached only when every requested flag has passed its check.
			return true;
		}

		public static bool Validate(Section section, Permission permission, User user, Post post)
		{
			// The exception type is discarded. Callers that need the reason use the ref overload.
			CSExceptionType exceptionType = CSExceptionType.UnknownTypeError;

			return Validate(section, permission, user, post, ref exceptionType);
		}

		public static void AccessCheck(Section section, Permission permission, User user, Post post)
		{
			// Only a failed check passes the reported exception type to RedirectOrException. A
			// success returns normally.
			CSExceptionType exceptionType = CSExceptionType.UnknownTypeError;
			if (!Validate(section, permission, user, post, ref exceptionType))
				RedirectOrException(exceptionType);
		}
		#endregion
	}
}
