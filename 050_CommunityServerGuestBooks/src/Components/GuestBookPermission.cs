/*
 * Guestbook permission bits, with View, Post and Reply each reading one bit. Validate and
 * AccessCheck are the targets of Book's delegates. Both return early for administrators and
 * resolve the user's effective permission through the section. Validate reports the result as a
 * bool, while AccessCheck throws a CSException on denial.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.GuestBooks.Components 
{
	/// <summary>
	/// Access permissions for gb_book.
	/// </summary>
	public class GuestBookPermission : PermissionBase  
	{
		public GuestBookPermission() {}

		public virtual bool View 
		{
			get { return GetBit(Permission.View); }
		}

		public virtual bool Post
		{
			get { return GetBit(Permission.Post); }
		}

		public virtual bool Reply 
		{
			get { return GetBit(Permission.Reply); }
		}

		// called from permission set.
		public static bool Validate(Section section, Permission permission, User user, Post p) 
		{
			// admin always valid
			if (user.IsAdministrator) 
			{
				return true;
			}

			if (section == null || section.PermissionSet == null|| user == null) 
			{
				// A missing section, permission set or user means no permission.
				return false;
			}
			bool isValid = true;
			GuestBookPermission resolvedPerm = section.ResolvePermission(user) as GuestBookPermission;

			// The permission value is treated as flags, and every requested flag must be granted.
			// For example, Post|View needs both Post and View set, and one false makes the result
			// false.
			if ((permission & Permission.Post) == Permission.Post) 
			{
				if(isValid) isValid &= resolvedPerm.Post;
			}
			if ((permission & Permission.Reply) == Permission.Reply) 
			{
				if(isValid) isValid &= resolvedPerm.Reply;
			}
			if ((permission & Permission.View) == Permission.View) 
			{
				if(isValid) isValid &= resolvedPerm.View;
			}
			
			return isValid;
		}

		// called from permissionset.
		public static void AccessCheck(Section section, Permission permission, User user, Post post) 
		{
			// admin always valid
			if (user.IsAdministrator)
				return;
			
			CSContext csContext = CSContext.Current;
			GuestBookPermission resolvedPerm = section.ResolvePermission(user) as GuestBookPermission;

			// Here the value is matched exactly, so a combined value such as Post|View falls to
			// the default case and throws AccessDeniedViewPost.
			switch (permission) 
			{
				case Permission.View:
					if(!resolvedPerm.View) 
						throw new CSException(CSExceptionType.AccessDeniedViewPost);
					break;
				case Permission.Post: //cannot post, show error
					//if AnonymousPosting not allowed and user is anonymous, show error
					if (!section.EnableAnonymousPosting && csContext.User.IsAnonymous && !CSContext.Current.SiteSettings.EnableAnonymousUserPosting && !csContext.Context.Request.IsAuthenticated)
						throw new CSException(CSExceptionType.AccessDeniedCreatePost);
					
					// Passing the anonymous test is not enough on its own: the resolved Post bit
					// must still be set.
					if(!resolvedPerm.Post) 
						throw new CSException(CSExceptionType.AccessDeniedCreatePost);
					break;
				case Permission.Reply:
					//if AnonymousPosting not allowed and user is anonymous, show error
					if (csContext.User.IsAnonymous && !section.EnableAnonymousPosting && !CSContext.Current.SiteSettings.EnableAnonymousUserPosting && !csContext.Context.Request.IsAuthenticated)
						throw new CSException(CSExceptionType.AccessDeniedCreateReply);
					
					if(!resolvedPerm.Reply)
						throw new CSException(CSExceptionType.AccessDeniedCreateReply);
					
					// The post is checked only after the Reply bit. A user without Reply therefore
					// gets AccessDeniedCreateReply before a missing post raises this error.
					if (post == null)
						throw new Exception("Post parameter is required for Reply check");
					if (post.IsLocked) 
						throw new CSException(CSExceptionType.AccessDeniedPostIsLocked);
					break;
				default:
					throw new CSException(CSExceptionType.AccessDeniedViewPost);
			}
		}
	}
}
