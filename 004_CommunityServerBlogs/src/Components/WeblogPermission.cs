using System;

using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Permission flags for a blog, each read from the resolved allow mask.
	/// </summary>
	public class WeblogPermission : PermissionBase
	{
		public WeblogPermission() { }

		/// <summary>
		/// Gets a value indicating whether this <see cref="WeblogPermission"/> can view posts.
		/// </summary>
		/// <value><c>true</c> if view; otherwise, <c>false</c>.</value>
		public virtual bool View
		{
			get { return GetBit(Permission.View); }
		}
		
		/// <summary>
		/// True if user is Authorized to make posts
		/// </summary>
		public virtual bool Post
		{
			get { return GetBit(Permission.Post); }
		}

		/// <summary>
		/// True if user is Authorized to make replies
		/// </summary>
		public virtual bool Reply
		{
			get { return GetBit(Permission.Reply); }
		}

		/// <summary>
		/// True if user is Authorized to add Local Attachments
		/// </summary>
		public virtual bool LocalAttachment
		{
			get { return GetBit(Permission.LocalAttachment); }
		}

		/// <summary>
		/// True if user is Authorized to use Remote Attachments
		/// </summary>
		public virtual bool RemoteAttachment
		{
			get { return GetBit(Permission.RemoteAttachment); }
		}
		
		public virtual bool Administer
		{
			get { return GetBit(Permission.Administer); }
		}

		public virtual bool Sticky
		{
			get { return GetBit(Permission.Sticky); }
		}

		public virtual bool Delete
		{
			get { return GetBit(Permission.Delete); }
		}

		public virtual bool Video
		{
			get { return GetBit(Permission.Video); }
		}

		/// <summary>
		/// Checks every flag requested in the permission; the first one that fails sets
		/// exceptionType and returns false. Missing section, permission set or user returns false
		/// and leaves exceptionType unchanged.
		/// </summary>
		public static bool Validate(Section section, Permission permission, User user, Post post, ref CSExceptionType exceptionType)
		{
			if (section == null || section.PermissionSet == null || user == null)
				return false;

			// Calculate the users permissions
			WeblogPermission p = null;
			// Group blogs ignore the section permission set; a non-member of a private group keeps
			// an empty mask and so is denied everything.
			if (section.Hub != null)
			{
				// Group blogs derive permissions from the user's membership in the group:
				// administrators and owners get administrative access,
				// moderators get posting access, members may reply,
				// and everyone may view public groups
				p = new WeblogPermission();

				if (user.IsAdministrator || user.IsGroupAdministrator || section.Hub.IsMember(user, SectionMembershipType.Owner))
					p.AllowMask = Permission.Post | Permission.Reply | Permission.Delete | Permission.View | Permission.Administer | Permission.LocalAttachment | Permission.RemoteAttachment | Permission.Video;
				else if (section.Hub.IsMember(user, SectionMembershipType.Moderator))
					p.AllowMask = Permission.Post | Permission.Reply | Permission.Delete | Permission.View | Permission.LocalAttachment | Permission.RemoteAttachment | Permission.Video;
				else if (section.Hub.IsMember(user, SectionMembershipType.Member))
					p.AllowMask = Permission.Reply | Permission.View;
				else if (section.Hub.IsPublic)
					p.AllowMask = Permission.View;
			}
			else
				p = section.ResolvePermission(user) as WeblogPermission;

			// Reached when the resolved permission is not a WeblogPermission.
			if (p == null)
			{
				exceptionType = CSExceptionType.UnknownError;
				return false;
			}

			if ((permission & Permission.Post) > 0 && !p.Post)
			{
				exceptionType = CSExceptionType.Unauthorized_App_WriteEntry;
				return false;
			}
			
			if ((permission & Permission.Edit) > 0)
			{
				// Edit and Reply throw when the post is missing instead of returning false, so
				// callers must always pass the post for these checks.
				if (post == null)
					throw new Exception("Post parameter is required for Edit check");

				// In group blogs, non-administrators may edit only their own posts; outside
				// groups, the Post right is enough to edit any post.
				if (section.Hub != null)
				{
					// Additionally You can always edit your own blog posts, 
					// but other users that have write access to the blog will
					// only be allowed to edit their own blog posts.
					if (!p.Administer && post.UserID != user.UserID)
					{
						exceptionType = CSExceptionType.Unauthorized_ModifyPost;
						return false;
					}
				}
				else if (!p.Post)
				{
					exceptionType = CSExceptionType.Unauthorized_App_WriteEntry;
					return false;
				}
			}

			if ((permission & Permission.Reply) > 0)
			{
				// The anonymous-posting site setting is checked before the reply bit, so it blocks
				// anonymous users even when their mask allows replies.
				if (user.IsAnonymous && !CSContext.Current.SiteSettings.EnableAnonymousUserPosting)
				{
					exceptionType = CSExceptionType.Unauthorized_Reply;
					return false;
				}

				if (!p.Reply)
				{
					exceptionType = CSExceptionType.Unauthorized_Reply;
					return false;
				}

				if (post == null)
					throw new Exception("Post parameter is required for Reply check");

				// Requires the section to be a Weblog and the post a WeblogPost; any other type
				// throws an InvalidCastException.
				if (!((Weblog)section).EnableNewComments((WeblogPost)post, user))
				{
					exceptionType = CSExceptionType.Unauthorized_Reply;
					return false;
				}
			}

			if ((permission & Permission.View) > 0 && !p.View)
			{
				exceptionType = CSExceptionType.Unauthorized_App_ReadEntry;
				return false;
			}

			// Both attachment denials report a forbidden extension rather than a separate
			// attachment error.
			if ((permission & Permission.LocalAttachment) > 0 && !p.LocalAttachment)
			{
				exceptionType = CSExceptionType.Unauthorized_ForbiddenExtension;
				return false;
			}

			if ((permission & Permission.RemoteAttachment) > 0 && !p.RemoteAttachment)
			{
				exceptionType = CSExceptionType.Unauthorized_ForbiddenExtension;
				return false;
			}

			if ((permission & Permission.Video) > 0 && !p.Video)
			{
				exceptionType = CSExceptionType.Unauthorized_Video;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Used when the reason for a denial does not matter.
		/// </summary>
		public static bool Validate(Section section, Permission permission, User user, Post post)
		{
			CSExceptionType exceptionType = CSExceptionType.UnknownError;
			return Validate(section, permission, user, post, ref exceptionType);
		}

		public static void AccessCheck(Section section, Permission permission, User user, Post post)
		{
			CSExceptionType exceptionType = CSExceptionType.UnknownError;

			// On failure, the caller's request is redirected or an exception is raised carrying
			// the reason that Validate set.
			if (!Validate(section, permission, user, post, ref exceptionType))
				RedirectOrException(exceptionType);
		}
	}
}
