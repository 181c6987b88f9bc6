using System;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Per-role forum rights stored as a permission mask, with Validate applying the post-level
	/// rules on top.
	/// </summary>
	public class ForumPermission : PermissionBase
	{
		public ForumPermission()
		{
		}

		public ForumPermission(int site, Guid role, string name, Permission allow, Permission deny, bool impliedPermissions)
			: base(site, role, name, allow, deny, impliedPermissions)
		{
		}

		/// <summary>
		/// (Get) Tells us if the user can view the Forum.
		/// </summary>
		public virtual bool View
		{
			get { return GetBit(Permission.View); }
		}

		/// <summary>
		/// (Get) Tells us if the user can read the posts in the Forum.
		/// </summary>
		public virtual bool Read
		{
			get { return GetBit(Permission.Read); }
		}

		/// <summary>
		/// (Get) Tells us if the user can create a new Post in the Forum.
		/// </summary>
		public virtual bool Post
		{
			get { return GetBit(Permission.Post); }
		}

		/// <summary>
		/// (Get) Tells us if the user can post a reply in the Forum.
		/// </summary>
		public virtual bool Reply
		{
			get { return GetBit(Permission.Reply); }
		}

		/// <summary>
		/// (Get) Tells us if the user can edit their own posts.
		/// </summary>
		public virtual bool Edit
		{
			get { return GetBit(Permission.Edit); }
		}

		/// <summary>
		/// (Get) Tells us if the user can delete their own posts.
		/// </summary>
		public virtual bool Delete
		{
			get { return GetBit(Permission.Delete); }
		}

	    /// <summary>
		/// (Get) Tells us if the user can attach a LOCAL file to the post
		/// </summary>
		public virtual bool LocalAttachment
		{
			get { return GetBit(Permission.LocalAttachment); }
		}

		/// <summary>
		/// (Get) Tells us if the user can attach a REMOTE file to the post
		/// </summary>
		public virtual bool RemoteAttachment
		{
			get { return GetBit(Permission.RemoteAttachment); }
		}

        /// <summary>
		/// (Get) Tells us if the user can vote on a thread using the Vote modifier to a flag
		/// </summary>
		public virtual bool Vote
		{
			get { return GetBit(Permission.Vote); }
		}

		/// <summary>
		/// (Get) Tells us if the user can attach a VIDEO to the post
		/// </summary>
		public virtual bool Video
		{
			get { return GetBit(Permission.Video); }
		}

		/// <summary>
		/// (Get) Tells us if the user can attach a POLL to the post thread
		/// </summary>
		public virtual bool CreatePoll
		{
			get { return GetBit(Permission.CreatePoll); }
		}

		/// <summary>
		/// (Get) Tells us if the user can mark a post as the answer
		/// </summary>
		public virtual bool MarkAsAnswer
		{
			get { return GetBit(Permission.MarkAsAnswer); }
		}

		/// <summary>
		/// (Get) Tells us if the user can make thread posts as "StickyPost" via the PostType
		/// </summary>
		public virtual bool Sticky
		{
			get { return GetBit(Permission.Sticky); }
		}

		/// <summary>
		/// (Get) Tells us if the user can make threads posts as "Announcement" via the PostType
		/// </summary>
		public virtual bool Announcement
		{
			get { return GetBit(Permission.Announcement); }
		}

		
		/// <summary>
		/// (Get) Tells us if the user can edit other user's posts.
		/// </summary>
		public virtual bool EditOthers
		{
			get { return GetBit(Permission.EditOthers); }
		}

		/// <summary>
		/// (Get) Tells us if the user is a Moderator in the Forum.
		/// </summary>
		public virtual bool Moderate
		{
			get { return GetBit(Permission.Moderate); }
		}

		/// <summary>
		/// (Get) Tells us if the user is an Admin in the Forum.
		/// </summary>
		public virtual bool Administer
		{
			get { return GetBit(Permission.Administer); }
		}

        /// <summary>
        /// (Get) Tells us if the user is a System Admin for all of Forums.
        /// </summary>
        public virtual bool SystemAdminister
        {
            get { return GetBit(Permission.SystemAdminister); }
        }

        /// <summary>
		/// Validates the user and any post data for access permissions
		/// </summary>
		/// <param name="section"></param>
		/// <param name="permission"></param>
		/// <param name="user"></param>
		/// <param name="post"></param>
		/// <param name="exceptionType"></param>
		/// <returns></returns>
		public static bool Validate(Section section, Permission permission, User user, Post post, ref CSExceptionType exceptionType)
		{
			// A missing section, permission set or user always denies, without setting
			// exceptionType.
			if (section == null || section.PermissionSet == null || user == null)
				return false;

			ForumPermission accessMask = null;
			// Hub forums ignore the section's own permission set and derive a mask from hub
			// membership, from the strongest role down.
			if (section.Hub != null)
			{
				// If it has a hub, hand it down to the hub security model like most extensions do.  This is all hacked
				// up because someone in the past made permissions a violation of the abstract class design ;).
				accessMask = new ForumPermission();

				if (user.IsAdministrator || user.IsGroupAdministrator || section.Hub.IsMember(user, SectionMembershipType.Moderator))
					accessMask.AllowMask = Permission.Administer
						| Permission.Announcement
						| Permission.CreatePoll
						| Permission.Delete
						| Permission.Edit
						| Permission.EditOthers
						| Permission.LocalAttachment
						| Permission.MarkAsAnswer		
						| Permission.Moderate
						| Permission.Post
						| Permission.Read
						| Permission.RemoteAttachment
						| Permission.Reply
						| Permission.Sticky
						| Permission.Video
						| Permission.Vote
						| Permission.View;
				else if (section.Hub.IsMember(user, SectionMembershipType.Contributor))
					accessMask.AllowMask = Permission.Announcement
						| Permission.CreatePoll
						| Permission.Delete
						| Permission.Edit
						| Permission.EditOthers
						| Permission.LocalAttachment
						| Permission.MarkAsAnswer		
						| Permission.Moderate
						| Permission.Post
						| Permission.Read
						| Permission.RemoteAttachment
						| Permission.Reply
						| Permission.Sticky
						| Permission.Video
						| Permission.Vote
						| Permission.View;
				else if (section.Hub.IsMember(user, SectionMembershipType.Member))
				{
					// Without the hub attribute, members may create threads; setting it to false
					// removes only Post.
					if (section.Hub.GetBool("Forum-MembersCanCreateThreads", true))
					accessMask.AllowMask = Permission.Delete
						| Permission.Edit
						| Permission.Post
						| Permission.Read
						| Permission.Reply
						| Permission.Vote
						| Permission.View;
					else
						accessMask.AllowMask = Permission.Delete
							| Permission.Edit
							| Permission.Read
							| Permission.Reply
							| Permission.Vote
							| Permission.View;
				}
				else if (section.Hub.IsPublic)
					accessMask.AllowMask = Permission.View
						| Permission.Read;
			}
			else
				accessMask = section.ResolvePermission(user) as ForumPermission;

			// A user matching no hub role in a private hub, or with no resolvable forum
			// permission, ends here.
			if (accessMask == null)
			{
				exceptionType = CSExceptionType.Unknown;
				return false;
			}

			// grab this once in case it gets checked more than once
			ForumConfiguration config = ForumConfiguration.Instance();

            // Each requested flag is checked in turn; the first failing one sets exceptionType and
            // returns, so the order decides which error is reported.
            if ((permission & Permission.Administer) == Permission.Administer)
				if (!accessMask.Administer)
				{
					exceptionType = CSExceptionType.AdministrativeAccessRequired;
					return false;
				}

			if ((permission & Permission.Announcement) == Permission.Announcement)
			{
				if (!accessMask.Announcement)
				{
					exceptionType = CSExceptionType.CantCreateSpecialPost;
					return false;
				}
			}

			if ((permission & Permission.LocalAttachment) == Permission.LocalAttachment)
				if (!accessMask.LocalAttachment)
				{
					exceptionType = CSExceptionType.CantSpecifyAttachment;
					return false;
				}

			if ((permission & Permission.RemoteAttachment) == Permission.RemoteAttachment)
				if (!accessMask.RemoteAttachment)
				{
					exceptionType = CSExceptionType.CantSpecifyAttachment;
					return false;
				}

			if ((permission & Permission.CreatePoll) == Permission.CreatePoll)
			{
				if (!accessMask.CreatePoll)
				{
					exceptionType = CSExceptionType.RequiresPermission;
					return false;
				}
			}

			if ((permission & Permission.Delete) == Permission.Delete)
			{
				// does the user have the permission to delete? (Administrators, Moderators, and users with the permission)
				if (!accessMask.Delete)
				{
					exceptionType = CSExceptionType.NoDeletePermission;
					return false;
				}

				// if the user does not have administer permission
				if (!accessMask.Administer)
				{
					// Can't validate delete if no post
					if (post == null)
						throw new Exception("Post parameter is required for Delete check");

					// if the user does NOT have moderate rights, perform an entire rule set
					if(!accessMask.Administer && !accessMask.Moderate)
					{
						// Without moderate rights, only the author may delete, only with no
						// replies, and only within the configured age limit when that limit is
						// positive.
						if (user.UserID != post.User.UserID)
						{
							exceptionType = CSExceptionType.NoDeletePermission;
							return false;
						}

						if (post.Replies > 0)
						{
							exceptionType = CSExceptionType.PostHasRepliesDelete;
							return false;
						}

						if (config.PostDeleteAgeInMinutes > 0)
						{
							if (DateTime.Now > post.PostDate.AddMinutes(config.PostDeleteAgeInMinutes))
							{
								exceptionType = CSExceptionType.PostCanNoLongerBeDeleted;
								return false;
							}
						}
					}
				}
			}

			if ((permission & Permission.Edit) == Permission.Edit)
			{
				if (!accessMask.Edit)
				{
					exceptionType = CSExceptionType.NoEditPermission;
					return false;
				}

				// Can't validate edit if no post
				if (post == null)
					throw new Exception("Post parameter is required for Edit check");

				// Sticky posts refuse editing here for every user, administrators included.
				if(post.PostType == PostContentType.StickyPost)
				{
					exceptionType = CSExceptionType.NoEditPermission;
					return false;
				}
				
                // if the user does NOT have administrator rights, do a rule set checking
				if (!accessMask.Administer && !accessMask.Moderate)
				{
					// if this is the not the user's post
					if (user.UserID != post.User.UserID || user.IsAnonymous)
					{
						// administrators and moderators can edit all posts
						if (!accessMask.EditOthers)
						{
							exceptionType = CSExceptionType.NoEditPermission;
							return false;
						}
					}

					// A limit of zero or less means no time limit on editing the body.
					if (config.PostEditBodyAgeInMinutes > 0)
					{
						if (DateTime.Now > post.PostDate.AddMinutes(config.PostEditBodyAgeInMinutes))
						{
							exceptionType = CSExceptionType.PostCanNoLongerBeEdited;
							return false;
						}
					}
				}
			}

			// EditOthers still needs a post, and sticky posts are refused just as in the Edit
			// check.
			if ((permission & Permission.EditOthers) == Permission.EditOthers)
			{
				if (!accessMask.EditOthers)
				{
					exceptionType = CSExceptionType.NoEditPermission;
					return false;
				}

				// Can't validate edit if no post
				if (post == null)
					throw new Exception("Post parameter is required for Edit check");

				if (post.PostType == PostContentType.StickyPost)
				{
					exceptionType = CSExceptionType.NoEditPermission;
					return false;
				}
			}

			if ((permission & Permission.Moderate) == Permission.Moderate)
			{
				if (!accessMask.Moderate)
				{
					exceptionType = CSExceptionType.ModerateAccessRequired;
					return false;
				}
			}

			if ((permission & Permission.Post) == Permission.Post)
			{
				// Anonymous posting needs both the section and the site to allow it, and the mask
				// must still grant Post.
				if (user.IsAnonymous)
				{
					if (!(section.EnableAnonymousPosting && CSContext.Current.SiteSettings.EnableAnonymousUserPosting))
					{
						exceptionType = CSExceptionType.AuthenticatedAccessRequired;
                        return false;
					}
				}

				if (!accessMask.Post)
				{
					exceptionType = CSExceptionType.AuthenticatedAccessRequired;
					return false;
				}
			}

			if ((permission & Permission.Read) == Permission.Read)
				if (!accessMask.Read)
				{
					exceptionType = CSExceptionType.RequiresPermission;
					return false;
				}

			if ((permission & Permission.Reply) == Permission.Reply)
			{
				if (user.IsAnonymous)
				{
					if (!(section.EnableAnonymousPosting && CSContext.Current.SiteSettings.EnableAnonymousUserPosting))
					{
                        exceptionType = CSExceptionType.CantRepliesToDiscussions;
                        return false;
					}
				}

				if (!accessMask.Reply)
				{
					exceptionType = CSExceptionType.CantRepliesToDiscussions;
					return false;
				}

				// Can't validate edit if no post
				if (post == null)
					throw new Exception("Post parameter is required for Edit check");

				if (post.PostType == PostContentType.StickyPost)
				{
					exceptionType = CSExceptionType.NoEditPermission;
					return false;
				}

				// Locked posts accept replies only from forum administrators or moderators.
				if (post.IsLocked && !(user.IsForumAdministrator || accessMask.Moderate))
				{
					exceptionType = CSExceptionType.PostIsLocked;
					return false;
				}
			}

			if ((permission & Permission.Sticky) == Permission.Sticky)
			{
				if (!accessMask.Sticky)
				{
					exceptionType = CSExceptionType.RequiresPermission;
					return false;
				}
			}

			if ((permission & Permission.View) == Permission.View)
			{
				if (!accessMask.View)
				{
					exceptionType = CSExceptionType.RequiresPermission;
					return false;
				}
			}

			if ((permission & Permission.Vote) == Permission.Vote)
			{
				if (!accessMask.Vote)
				{
					exceptionType = CSExceptionType.RequiresPermission;
					return false;
				}
			}

			if ((permission & Permission.Video) == Permission.Video)
			{
				if (!accessMask.Video)
				{
					exceptionType = CSExceptionType.RequiresPermission;
					return false;
				}
			}

			if ((permission & Permission.MarkAsAnswer) == Permission.MarkAsAnswer)
			{
				// Can't validate edit if no post
				if (post == null)
					throw new Exception("Post parameter is required for MarkAsAnswer check");
				
				// Posts with a level < 2 are stats and replies to posts can't be answers
				// Only Question threads can have an answer
				if (post.PostLevel <= 1
					|| !ForumConfiguration.Instance().EnableThreadStatus
					|| CommunityServer.Discussions.Components.Threads.GetThread(post.ThreadID).ThreadType != ThreadType.Question)
				{
					exceptionType = CSExceptionType.RequiresPermission;
					return false;
				}
				
				// Without the mark-as-answer right, the thread author may still mark an answer,
				// but only while the post is not already answered.
				if (!accessMask.MarkAsAnswer)
				{
					if(user.UserID != CommunityServer.Discussions.Components.Threads.GetThread(post.ThreadID).AuthorID || (post.PostStatus & PostStatus.IsAnswered) == PostStatus.IsAnswered)
					{
						exceptionType = CSExceptionType.RequiresPermission;
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Validates the user and any post data for access permissions
		/// </summary>
		/// <param name="section"></param>
		/// <param name="permission"></param>
		/// <param name="user"></param>
		/// <param name="post"></param>
		/// <returns></returns>
		public static bool Validate(Section section, Permission permission, User user, Post post)
		{
			CSExceptionType exceptionType = CSExceptionType.Unknown;
			return Validate(section, permission, user, post, ref exceptionType);
		}

		/// <summary>
		/// Runs Validate and hands any failure reason to RedirectOrException.
		/// </summary>
		public static void AccessCheck(Section section, Permission permission, User user, Post post)
		{
			CSExceptionType exceptionType = CSExceptionType.Unknown;
			if(!Validate(section, permission, user, post, ref exceptionType))
				RedirectOrException(exceptionType);
		}
	}
}
