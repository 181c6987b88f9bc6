/*
 * Handles the group forum reply resource over REST: reading, creating, updating and deleting posts
 * in a group's forum, and reading thread ratings. The public handlers check the shape of the
 * request and deserialize the XML body where there is one. They fill in missing forum, parent-post
 * and thread links from the "posts" or "threads" segment earlier in the Uri, and apply defaults
 * for date and author. A private validator then runs before a private worker touches storage. The
 * validators report through an out message and return false, and the handlers turn that message
 * into a validation error response.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Net;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.WebServices.Services.Blogs;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Forums;
using CommunityServer.WebServices.Services.Membership;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Controls;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace CommunityServer.WebServices.Services.Groups
{
	using Moderate = CommunityServer.Discussions.Components.Moderate;

	/// <summary>
	/// Implements the Main Collection of Community Server Groups
	/// REST resources handled by the current API.
	/// </summary>
	public partial class CSGroupsService : SectionMembershipService
	{
		/// <summary>
		/// Checks a new thread post: it must have no id, a non-empty subject and body, a forum
		/// found through the group in the Uri, and Create permission for the current user. The
		/// forum is only looked up when the preconditions include "groups"; otherwise it stays null
		/// and validation fails with the forum-not-found message. The permission check is given a
		/// ForumPost built from the serialized values, so the check sees the post content.
		/// </summary>
		private bool ValidateForumThreadPost(RequestInfo ri,
			GroupForumPostSerialized postSerialized,
			out string message)
		{
			message = string.Empty;

			if (postSerialized.Id > 0)
			{
				message = "You cannot specify the post id on create";
				return false;
			}

			if (Globals.IsNullorEmpty(postSerialized.Subject))
			{
				message = "You must specify a value for Post.Subject";
				return false;
			}

			if (Globals.IsNullorEmpty(postSerialized.Body))
			{
				message = "You must specify a value for Post.Body";
				return false;
			}

			Forum forum = null;
			CommunityServer.Hubs.Components.Hub group = null;
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups"))
			{
				group = GetHub( ri );
				forum = (group.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum);
			}

			if (forum == null)
			{
				message = "Unable to located the Forum to which the Thread is to be added, invalid Uri or Post.ForumInfo.ID property";
				return false;
			}

			if (!ForumPermission.Validate(
				forum,
				CommunityServer.Components.Permission.Create,
				CSContext.Current.User,
				GroupForumPosts.PopulateForumPostFromPost(new ForumPost(), postSerialized, group)))
			{
				message = "You are not allowed to create posts";
				return false;
			}

			// Every failing branch returns early, so when this point is reached the message is
			// still empty and the result is true.
			return message.Length == 0;
		}

		/// <summary>
		/// Gets the documented list of all forum posts
		/// </summary>
		public virtual ResourceResponse ForumPostGet(RequestInfo ri)
		{
			ResourceResponse rr = new ResourceResponse();

			CommunityServer.Hubs.Components.Hub group = GetHub( ri );

			// A missing group skips the read check rather than failing; only a group that is found
			// but that the user cannot read is refused with 403.
			if( group != null
				&& !CommunityServer.Hubs.Components.HubPermission.Validate( group, CommunityServer.Components.Permission.Read, CSContext.Current.User, null ) )
			{
				return RequestHandler.ErrorResponse( HttpStatusCode.Forbidden,
					"You do not have access to this group" );
			}

			int threadID = GetThreadId(ri);
			int postID = GetPostId(ri);

			// When the query carries a post id, that single post is returned directly. A thread id
			// taken from the Uri must match the post's thread, or the request is answered with
			// 409.
			if (GroupForumPostSerialized.HasId(ri.QueryOptions))
			{
				GroupForumPostSerialized postSerialized = GroupForumPosts.GetPost(postID);
				if (postSerialized == null || postSerialized.Id == 0)
				{
					return RequestHandler.ErrorObjectNotFound;
				}

				if (threadID > 0 && postSerialized.Thread.Id != threadID)
				{
					return RequestHandler.ErrorResponse(
						HttpStatusCode.Conflict,
						"Invalid threadid specified, Invalid Uri");
				}

				rr.Body = postSerialized;
				return rr;
			}
			else if (postID > 0)
			{
				// A post id that comes only from the Uri path does not end the method. After it is
				// checked, its thread id is added to the query options, so the list call below
				// returns the posts of that thread.
				GroupForumPostSerialized postSerialized = GroupForumPosts.GetPost(postID);

				if (postSerialized == null)
				{
					return RequestHandler.ErrorResponse(
						HttpStatusCode.NotFound,
						"Invalid post specified, Invalid Uri");
				}

				if (threadID > 0 && postSerialized.Thread.Id != threadID)
				{
					return RequestHandler.ErrorResponse(
						HttpStatusCode.Conflict,
						"Invalid threadid specified, Invalid Uri");
				}

				// Skipped when a threadid option is already present, so the list filter is not
				// added twice.
				if (!ri.HasQueryOption("threadid="))
				{
					ri.QueryOptions.Add("threadid=" + postSerialized.Thread.Id);
				}
			}
			else if (threadID > 0)
			{
				// A thread id alone is only checked for existence, then passed on as a threadid
				// filter for the list call.
				GroupForumThreadSerialized thread = GroupForumThreads.GetThread(threadID);

				if (thread == null)
				{
					return RequestHandler.ErrorResponse(
						HttpStatusCode.NotFound,
						"Invalid Thread specified, Invalid Uri");
				}

				if (!ri.HasQueryOption("threadid="))
				{
					ri.QueryOptions.Add("threadid=" + thread.Id);
				}
			}

			// With no query options there is nothing to filter by, so the request is answered as
			// not found instead of calling GetPosts.
			if (ri.QueryOptions.Count > 0)
			{
				rr.Body = GroupForumPosts.GetPosts(ri.QueryOptions);
			}
			else
			{
				return RequestHandler.ErrorObjectNotFound;
			}

			return rr;
		}

		/// <summary>
		/// Updates a group forum post with the specified values
		/// </summary>
		[RestMethod("replies", RequestType.PUT, 
			AllowUnregisteredApps=true)]
		public virtual ResourceResponse ForumPostPut(RequestInfo ri)
		{
			if (!RequestHandler.HasXmlDocType(ri))
			{
				return RequestHandler.ErrorXmlDocType;
			}

			// An update needs the post id in the query; without one, the client is told to POST in
			// order to create.
			if (!GroupForumPostSerialized.HasId(ri.QueryOptions))
			{
				return RequestHandler.ErrorPostToCreate;
			}

			object o;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupForumPostSerialized), out o))
			{
				return RequestHandler.ErrorDeserializing(typeof(GroupForumPostSerialized));
			}

			GroupForumPostSerialized postSerialized = (GroupForumPostSerialized)o;

			CommunityServer.Hubs.Components.Hub group = null;

			// Forum and parent links that are absent from the body are taken from the enclosing
			// Uri segment: a parent post under "posts" or a thread under "threads". The group
			// found here is passed to UpdateForumPost, which falls back to the post's own hub when
			// it is still null.
			if (postSerialized.ForumInfo == null
				|| postSerialized.ParentPost == null)
			{
				if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
				{
					ForumPost subPost = null;

					RequestInfo ri2 = ParseSubRequest(ri);
					if (GroupForumPostSerialized.HasId(ri2.QueryOptions))
					{
 						// The first query option of the sub-request is parsed as the parent post
 						// id, and the parse is only tried when HasId reports an id.
 						subPost = Posts.GetPost(int.Parse(ri2.QueryOptions[0]), CSContext.Current.User.UserID, false, false);
					}
					
					if (subPost != null)
					{
						GroupForumPostSerialized subPostPut = GroupForumPosts.GetPost(subPost);
						postSerialized.ForumInfo = subPostPut.ForumInfo;
						postSerialized.ParentPost = subPostPut;
						postSerialized.Thread = subPostPut.Thread;
						group = subPost.Forum.Hub;
					}
				}
				else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
				{
					Thread parentThread = null;
					CSContext csContext = CSContext.Current;

					RequestInfo ri2 = ParseSubRequest(ri);
					if (GroupForumPostSerialized.HasId(ri2.QueryOptions))
					{
						parentThread = Threads.GetThread(int.Parse(ri2.QueryOptions[0]));
					}

					// When the thread segment yields no thread, the parent post named in the body
					// is used to find its thread instead.
					if (parentThread == null && postSerialized.ParentPost != null)
					{
						ForumPost subPost = Posts.GetPost(postSerialized.ParentPost.Id, csContext.User.UserID, false, false);
						parentThread = Threads.GetThread(subPost.ThreadID);
					}

					if (parentThread != null)
					{
						postSerialized.ForumInfo = GroupForums.GetGroupForumInfo(parentThread.Section.Hub, new GroupForumInfoSerialized());
						// The parent post info is built from the thread's starting post, with a
						// Uri formed from the section, thread and post ids.
						postSerialized.ParentPost = GroupForumPosts.GetPostInfo(parentThread, urls.ForumPostUrl(
							parentThread.SectionID,
							parentThread.ThreadID,
							parentThread.PostID));

						group = parentThread.Forum.Hub;
					}
				}
			}

			// The id always comes from the Uri query and overrides any id in the body, so the
			// update targets the post named in the Uri.
			postSerialized.Id = int.Parse(ri.QueryOptions[0]);

			// A missing date is set to the server's local time, and a missing author below
			// defaults to the current user.
			if (!postSerialized.Date.HasValue)
			{
				postSerialized.Date = DateTime.Now;
			}

			if (postSerialized.AuthorInfo == null)
			{
				postSerialized.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
			}

			string message;
			if (!ValidateForumPostPut(ri,
				postSerialized,
				out message))
			{
				return RequestHandler.ErrorValidating(message);
			}

			return UpdateForumPost(postSerialized, group);
		}

		/// <summary>
		/// Creates a new group forum post with the specified values
		/// </summary>
		[RestMethod("replies", RequestType.POST,
			AllowUnregisteredApps = true)]
		public virtual ResourceResponse ForumPostPost(RequestInfo ri)
		{
			if (!RequestHandler.HasXmlDocType(ri))
			{
				return RequestHandler.ErrorXmlDocType;
			}

			// An id in the query means the client meant to update, so the request is refused with
			// a pointer to PUT.
			if (GroupForumPostSerialized.HasId(ri.QueryOptions))
			{
				return RequestHandler.ErrorPutToUpdate;
			}

			object o;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupForumPostSerialized), out o))
			{
				return RequestHandler.ErrorDeserializing(typeof(GroupForumPostSerialized));
			}

			GroupForumPostSerialized p = (GroupForumPostSerialized)o;

			if (p.ForumInfo == null
				|| p.ParentPost == null)
			{
				if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
				{
					GroupForumPostSerialized parentPost = null;

					RequestInfo ri2 = ParseSubRequest(ri);
					if (GroupForumPostSerialized.HasId(ri2.QueryOptions))
					{
						parentPost = GroupForumPosts.GetPost(int.Parse(ri2.QueryOptions[0]));
					}

					if (parentPost != null)
					{
						p.ForumInfo = parentPost.ForumInfo;
						p.ParentPost = parentPost;
						p.Thread = parentPost.Thread;
					}
				}
				else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
				{
					Thread parentThread = null;

					RequestInfo ri2 = ParseSubRequest(ri);
					if (GroupForumPostSerialized.HasId(ri2.QueryOptions))
					{
						parentThread = Threads.GetThread(int.Parse(ri2.QueryOptions[0]));
					}

					if (parentThread != null)
					{
						p.ForumInfo = GroupForums.GetGroupForumInfo(parentThread.Section.Hub, new GroupForumInfoSerialized());
						p.ParentPost = GroupForumPosts.GetPostInfo(parentThread, urls.ForumPostUrl(
							parentThread.SectionID,
							parentThread.ThreadID,
							parentThread.PostID));
					}
				}
			}

			// An unset date, given as DateTime.MinValue, becomes the current local time.
			if (p.Date == DateTime.MinValue)
			{
				p.Date = DateTime.Now;
			}

			if (p.AuthorInfo == null)
			{
				p.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
			}

			string message;
			if (!ValidateForumPostPost(ri,
				p,
				out message))
			{
				return RequestHandler.ErrorValidating(message);
			}

			// After validation, the parent post is loaded again as a ForumPost. Its forum seeds a
			// new Thread through PopulatePost, and the serialized values are then copied onto it,
			// with the parent's hub as the group.
			ForumPost subPost = Posts.GetPost(p.ParentPost.Id, CSContext.Current.User.UserID);
			Thread post = (GroupForumPosts.PopulatePost(null, subPost.Forum, subPost)
				as Thread);

			post = (GroupForumPosts.PopulateForumPostFromPost(post, p, subPost.Forum.Hub)
				as Thread);

			// A reply with no subject gets one formatted from the resource string
			// Conversation_Post_Subject and the thread's subject.
			if (string.IsNullOrEmpty(p.Subject))
			{
				Thread thread = Threads.GetThread(subPost.ThreadID);
				p.Subject = string.Format(ResourceManager.GetString("Conversation_Post_Subject"), thread.Subject);
			}

			// Any exception from AddPost is kept rather than rethrown, so it can be returned as a
			// 409 response.
			Exception exception = null;

			ForumPost pnew;
			try
			{
				pnew = Posts.AddPost(post, CSContext.Current.User);
			}
			catch (Exception ex)
			{
				pnew = null;
				exception = ex;
			}

			if (pnew != null)
			{
				ResourceResponse rr = new ResourceResponse();
				rr.StatusCode = System.Net.HttpStatusCode.Created;
				// The 201 Created response carries the new post's Uri, built from its section,
				// thread and post ids, and the stored post as its body.
				rr.NewLocation = urls.ForumPostUrl( pnew.SectionID, pnew.ThreadID,  pnew.PostID);
				rr.Body = GroupForumPosts.GetPost( pnew );
				return rr;
			}

			if (exception != null)
			{
				return RequestHandler.ErrorResponse(
					System.Net.HttpStatusCode.Conflict,
					exception);
			}

			// Reached only when AddPost returned null without throwing.
			return RequestHandler.ErrorResponse(
			System.Net.HttpStatusCode.Conflict,
					"There was an unknown error saving the Post");
		}

		/// <summary>
		/// Deletes the specified post from the storage
		/// </summary>
		[RestMethod("replies", RequestType.DELETE,
			AllowUnregisteredApps=true)]
		public virtual ResourceResponse ForumPostDelete(RequestInfo ri)
		{
			// The post id must come from the query; the body is not read for deletes.
			if (!GroupForumPostSerialized.HasId(ri.QueryOptions))
			{
				return RequestHandler.ErrorDeleteWithoutID;
			}

			return DeleteForumPost(
				int.Parse(ri.QueryOptions[0]));
		}

		/// <summary>
		/// Checks an update against storage. The post must exist, and its thread must be found from
		/// the Uri's "threads" segment or else from the post itself. The thread and forum given by
		/// the Uri must agree, the thread must be unlocked, and the user needs Post permission on
		/// the forum. When the body has no id, the Uri id is written into postSerialized.Id.
		/// </summary>
		private bool ValidateForumPostPut(
			RequestInfo ri,
			GroupForumPostSerialized postSerialized,
			out string message)
		{
			message = string.Empty;

			if (GroupForumPostSerialized.HasId(ri.QueryOptions) && postSerialized.Id <= 0)
			{
				postSerialized.Id = int.Parse(ri.QueryOptions[0]);
			}

			ForumPost currentPost;
			// A lookup that throws is treated the same as a missing post and gives the not-found
			// message.
			try
			{
				currentPost = Posts.GetPost(postSerialized.Id, CSContext.Current.User.UserID, false, false);
			}
			catch
			{
				currentPost = null;
			}

			if (currentPost == null || currentPost.PostID <= 0)
			{
				message = "The requested post cannot be found to be updated";
				return false;
			}

			Thread parentThread = null;
			Forum parentForum = null;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (GroupForumPostSerialized.HasId(ri2.QueryOptions))
				{
					parentThread = Threads.GetThread(int.Parse(ri2.QueryOptions[0]));
					parentForum = parentThread.Forum;
				}

			}

			if (parentThread == null)
			{
				parentThread = Threads.GetThread(currentPost.ThreadID);
			}

			// The mismatch check compares the thread's starting post with the parent post id from
			// the body. It only applies when the body names a thread and a parent id greater than
			// zero.
			if (parentThread != null
				&& postSerialized.Thread != null
				&& parentThread.PostID != postSerialized.ParentPost.Id
				&& postSerialized.ParentPost.Id > 0)
			{
				message = "The current Uri does not match the Thread.ID property provided";
				return false;
			}

			if (parentThread == null || parentThread.PostID <= 0)
			{
				message = "Unable to located the Thread ID to which the post is to be added, invalid Uri or Post.Thread property";
				return false;
			}

			// A forum taken from the Uri thread must be the section that the thread lives in. When
			// no forum came from the Uri, the thread's own section is used instead.
			if (parentForum != null
				&& parentForum.SectionID != parentThread.SectionID)
			{
				message = "The current Uri does not match the Section.ID property provided";
				return false;
			}

			if (parentForum == null)
			{
				parentForum = (parentThread.Section as Forum);
			}

			if (parentForum == null || parentForum.SectionID <= 0)
			{
				message = "Unable to located the Section to which the post is to be added, invalid Uri or Post.Section property";
				return false;
			}

			// Locked threads refuse the change before any permission check is made.
			if (parentThread.IsLocked)
			{
				message = "The current Thread is Locked and does not allow new posts";
				return false;
			}

			if (!ForumPermission.Validate(
				parentForum,
				CommunityServer.Components.Permission.Post,
				CSContext.Current.User,
				parentThread))
			{
				message = "You are not allowed to add a reply";
				return false;
			}

			return message.Length == 0;
		}

		/// <summary>
		/// Checks a new reply: it must have no id and a non-empty body. Its thread is found from
		/// the Uri or from Thread.Id in the body, the thread and forum ids must match, the thread
		/// must be unlocked, and the user needs Post permission. A subject is not required here;
		/// the POST handler fills in a missing subject after validation.
		/// </summary>
		private bool ValidateForumPostPost(
			RequestInfo ri,
			GroupForumPostSerialized postSerialized,
			out string message)
		{
			message = string.Empty;

			if (postSerialized.Id > 0)
			{
				message = "You cannot specify the post id on create";
				return false;
			}

			if (Globals.IsNullorEmpty(postSerialized.Body))
			{
				message = "You must specify a value for Post.Body";
				return false;
			}

			Thread parentThread = null;
			Forum parentForum = null;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (GroupForumPostSerialized.HasId(ri2.QueryOptions))
				{
					parentThread = Threads.GetThread(int.Parse(ri2.QueryOptions[0]));
					parentForum = parentThread.Forum;
				}
			}

			// The thread in the body is the fallback. When a Uri thread is found, a body thread
			// with a different id is rejected, so Uri thread 12 with Thread.Id 15 fails.
			if (parentThread == null && postSerialized.Thread != null)
			{
				parentThread = Threads.GetThread(postSerialized.Thread.Id);
			}

			if (parentThread != null
				&& postSerialized.Thread != null
				&& parentThread.ThreadID != postSerialized.Thread.Id)
			{
				message = "The current Uri does not match the Thread.ID property provided";
				return false;
			}

			if (parentThread == null || parentThread.ThreadID <= 0)
			{
				message = "Unable to located the Thread ID to which the post is to be added, invalid Uri or Post.Thread property";
				return false;
			}

			if (parentForum != null
				&& parentForum.SectionID != parentThread.SectionID)
			{
				message = "The current Uri does not match the Section.ID property provided";
				return false;
			}

			if (parentForum == null)
			{
				parentForum = (parentThread.Section as Forum);
			}

			if (parentForum == null || parentForum.SectionID <= 0)
			{
				message = "Unable to located the Section to which the post is to be added, invalid Uri or Post.Section property";
				return false;
			}

			if (parentThread.IsLocked)
			{
				message = "The current Thread is Locked and does not allow new posts";
				return false;
			}

			if (!ForumPermission.Validate(
				parentForum,
				CommunityServer.Components.Permission.Post,
				CSContext.Current.User,
				parentThread))
			{
				message = "You are not allowed to update the post";
				return false;
			}

			return message.Length == 0;
		}

		/// <summary>
		/// Reloads the post and checks Edit permission on its section before merging the serialized
		/// values into it. It then checks Create permission on the merged post's section and saves.
		/// The group defaults to the existing post's hub when the caller supplied none.
		/// </summary>
		private static ResourceResponse UpdateForumPost(GroupForumPostSerialized p, CommunityServer.Hubs.Components.Hub group)
		{
			ForumPost existingPost = Posts.GetPost(p.Id, CSContext.Current.User.UserID, false, false);
			if (existingPost == null || existingPost.PostID <= 0)
			{
				return RequestHandler.ErrorResponse(
					HttpStatusCode.NotFound,
					"The specified Post does not exist to be updated");
			}

			if (group == null)
			{
				group = existingPost.Section.Hub;
			}

			if (!ForumPermission.Validate(existingPost.Section,
				CommunityServer.Components.Permission.Edit,
				CSContext.Current.User,
				existingPost))
			{
				return RequestHandler.ErrorResponse(
					HttpStatusCode.Forbidden,
					"You are not allowed to update this post");
			}

			// The approval flag is captured before PopulateForumPostFromPost changes the post, so
			// a change from unapproved to approved can be detected.
			bool existingPostIsSapproved = existingPost.IsApproved;
			ForumPost post = (GroupForumPosts.PopulateForumPostFromPost(existingPost, p, group)
				as ForumPost);

			if (!ForumPermission.Validate(post.Section,
				CommunityServer.Components.Permission.Create,
				CSContext.Current.User, null))
			{
				return RequestHandler.ErrorResponse(
					HttpStatusCode.Forbidden,
					"You are not allowed to update this post");
			}

			if (!existingPostIsSapproved && post.IsApproved)
			{
				// The approval goes through Moderate.ApprovePost only when the user is a global
				// moderator or a moderator of this section; otherwise no approval call is made
				// here.
				if (CSContext.Current.User.IsModerator || Moderate.CheckIfUserIsModerator(CSContext.Current.User.UserID, post.SectionID))
				{
					Moderate.ApprovePost(post, CSContext.Current.User.UserID);
				}
			}

			if (string.IsNullOrEmpty(p.Subject))
			{
				Thread thread = Threads.GetThread(post.ThreadID);
				p.Subject = string.Format(ResourceManager.GetString("Conversation_Post_Subject"), thread.Subject);
			}

			try
			{
				Posts.UpdatePost(post, CSContext.Current.User.UserID);
			}
			catch (Exception e)
			{
				// Save failures come back as 409 with the exception attached.
				return RequestHandler.ErrorResponse( HttpStatusCode.Conflict, e );
			}

			ResourceResponse rr = new ResourceResponse();
			rr.StatusCode = System.Net.HttpStatusCode.OK;
			// The response body is built from the in-memory post after the save.
			rr.Body = GroupForumPosts.GetPost(post);
			return rr;
		}

		/// <summary>
		/// Loads the post, requires Delete permission on its section, then deletes it through
		/// Moderate.DeletePost with an empty reason. An exception there gives a 500, not the 409
		/// used by create and update.
		/// </summary>
		private static ResourceResponse DeleteForumPost(int postID)
		{

			ForumPost post = Posts.GetPost(postID, CSContext.Current.User.UserID, false, false);
			if (post == null || post.PostID <= 0)
			{
				return RequestHandler.ErrorResponse(
					HttpStatusCode.NotFound,
					"The specified Post does not exist to be deleted");
			}

			if (!ForumPermission.Validate(post.Section,
				CommunityServer.Components.Permission.Delete,
				CSContext.Current.User,
				post))
			{
				return RequestHandler.ErrorResponse(
					HttpStatusCode.Forbidden,
					"You are not allowed to delete this post");
			}

			try
			{
				Moderate.DeletePost(post, CSContext.Current.User, string.Empty, true, false);

				ResourceResponse rr = new ResourceResponse();
				rr.StatusCode = HttpStatusCode.OK;
				return rr;
			}
			catch (Exception e)
			{
				return RequestHandler.ErrorResponse(
					System.Net.HttpStatusCode.InternalServerError, e);
			}
		}

		/// <summary>
		/// Returns ratings for a thread named in the "threads" Uri segment. A user named in the
		/// query by id or by key gets that user's rating; otherwise the full rating list is
		/// returned with the group post rating Uri. Without a "threads" segment the request is a
		/// 400, and with one whose thread is not found it is a 404.
		/// </summary>
		public ResourceResponse FourmThreadRatingsGet(RequestInfo ri)
		{
			Thread post = null;
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (ForumPostSerialized.HasId(ri2.QueryOptions))
				{
					post = Threads.GetThread(int.Parse(ri2.QueryOptions[0]));
				}
			}
			else
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "You must provide the post for which you are looking for ratings");
			}

			UserSerialized user = null;
			// The first query option is read as a user id, or else as a user key; when neither is
			// present, user stays null and all ratings are returned.
			if (UserSerialized.HasId(ri.QueryOptions))
			{
				user = UsersFactory.GetUser(int.Parse(ri.QueryOptions[0]));
			}
			else if (UserSerialized.HasKey(ri.QueryOptions))
			{
				user = UsersFactory.GetUser(ri.QueryOptions[0]);
			}

			if (post == null)
			{
				return RequestHandler.ErrorObjectNotFound;
			}

			List<string> message;
			// The thread is passed to ValidateThreadRating as its ForumPost parameter.
			if (!ValidateThreadRating(post, out message))
			{
				return RequestHandler.ErrorResponse(message);
			}

			ResourceResponse rr = new ResourceResponse();

			if (user != null)
			{
				rr.Body = Common.Ratings.GetThreadRating(post.ThreadID, user.Id);
			}
			else
			{
				rr.Body = Common.Ratings.GetRatings(post,
					urls.GroupForumPostRatingUrl(post.Section.HubSectionID, post.PostID));
			}

			return rr;
		}

		/// <summary>
		/// Accepts a post only if its section belongs to a group (HubSectionID of 1 or more), the
		/// group's forum application exists and is active, and the user may read the group. Each
		/// check returns on its first failure, so the message list holds at most one entry.
		/// </summary>
		private bool ValidateThreadRating(ForumPost csPost, out List<string> message)
		{
			message = new List<string>();

			if (csPost.Section.HubSectionID < 1)
			{
				message.Add("The post specified does not appear to be part of a group, invald Uri");
				return false;
			}

			Forum forum = (csPost.Section.Hub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum);

			if (forum == null || !forum.IsActive)
			{
				message.Add("The current forum is not enabled");
				return false;
			}

			if (!CommunityServer.Hubs.Components.HubPermission.Validate(forum.Hub, CommunityServer.Components.Permission.Read, CSContext.Current.User, csPost))
			{
				message.Add("You do not have permission to view this thread");
				return false;
			}

			return message.Count == 0;
		}
	}
}
