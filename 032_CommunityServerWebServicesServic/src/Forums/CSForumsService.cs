/*
 * Exposes forums, forum groups, threads, posts, moderated posts, ratings, permissions, forum
 * settings and most active users as REST resources; each public handler is bound by a RestMethod
 * attribute to a resource name and HTTP verb and receives a normalized RequestInfo. Most write
 * handlers run the same sequence: check the body type, check whether the query options name an id,
 * deserialize the body, run a private Validate method, check the current user's rights, then call
 * the Discussions components and wrap the serialized result in a ResourceResponse. Parent objects
 * come from the request's PreConditions through ParseSubRequest and the private GetForum,
 * GetThread and GetPost helpers, which turn lookup exceptions into null. Overrides of base-class
 * hooks decide file and extended attribute rights for posts and forums, and the urls field builds
 * every Location header.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.WebServices.Serialization;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Base;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Services.Membership;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Configuration;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;
using Permissions = CommunityServer.WebServices.Services.Common.Base.Permissions;

namespace CommunityServer.WebServices.Services.Forums
{
	/// <summary>
	/// The base Forums service implementation
	/// </summary>
	public class CSForumsService : FileService
	{
        /// <summary>
        /// Built once per service instance from the full site URL of the context that is current
        /// when the service is constructed; every NewLocation and extended attribute URL this class
        /// returns is rooted there.
        /// </summary>
        private readonly ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

        /// <summary>
        /// Writes the help text to the response stream
        /// </summary>
        /// <returns>The help information</returns>
        protected override string WriteHelp(HttpContext context)
        {
            // Returns a fixed HTML heading; the context argument is not read.
            return "<h1>Welcome to the Forums REST API</h1>";
        }

        // *********************************************************************
        //  ForumsGet
        // ********************************************************************/    
        /// <summary>
        /// Gets a list of forums the logged in user can see, or a specific forum details
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The ResourceResponse object</returns>
        [RestMethod("forums", RequestType.Get)]
        public virtual ResourceResponse ForumsGet(RequestInfo ri)
        {
            // Two paths: an id in the query options returns one forum, anything else returns a
            // listing, narrowed to the forum group from the forumgroups precondition when one is
            // present. The group id is read before the branch even though only the listing uses
            // it.
            var response = new ResourceResponse();

            // See if we have a forum group Id
            var forumContextId = GetForumGroupId(ri);

            // See if they are requesting a single forum
            if (ForumSerialized.HasId(ri.QueryOptions))
            {
                var forum = GetForum(ri);

                if (forum == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // A forum that exists but that the user may not view answers 403, not 404, so a
                // caller can tell a missing forum from a forbidden one.
                if (!ForumPermission.Validate(forum, Permission.View, CSContext.Current.User, null))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Forum");
                }

                response.Body = Forums.GetForum(forum);
            }
            else
            {
                if (forumContextId > 0)
                {
                    // The group restriction is passed on as an extra query option; with group 3
                    // the options gain "groupids=3". A group id of 0 or less leaves the listing
                    // unfiltered.
                    ri.QueryOptions.Add("groupids=" + forumContextId);
                }

                // No View check is made here for the listing, unlike the single-forum path above.
                response.Body = Forums.GetForums(ri.QueryOptions);
            }
            return response;
        }

        // *********************************************************************
        //  ForumPut
        // ********************************************************************/    
        /// <summary>
        /// Updates a Forum
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("forums", RequestType.Put, true)]
        public virtual ResourceResponse ForumPut(RequestInfo ri)
        {
			//Check post type
			if (!RequestHandler.HasXmlDocType(ri))
            {
                // A body that is not an XML document is refused before the id, the stored forum or
                // the body are looked at.
                return RequestHandler.ErrorXmlDocType;
            }

            // PUT only updates; without an id in the query options the caller is told to use POST.
            if (!ForumSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            var forum = GetForum(ri);

            // A forum whose SectionID is 0 or less counts as missing, the same as null.
            if(forum == null || forum.SectionID <= 0)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

			//Get Forum Sent In
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumSerialized), out var ofso) == false)
            {
                return RequestHandler.ErrorDeserializing(typeof(ForumSerialized));
            }
			// The cast follows a successful conversion to ForumSerialized, so the object has that
			// type here.
			var forumSerialized = (ForumSerialized)ofso;

            // ValidateForumPut may write the query id into the body object and rejects a body
            // whose Id differs from the query id, e.g. query 12 with body Id 15.
            if (!ValidateForumPut(ri, forumSerialized, out var message))
            {
                return RequestHandler.ErrorValidating(message);
            }
 
            // Only forum administrators may change forums; per-forum rights are not consulted, and
            // this check runs after the body has been read and validated.
            if(!CSContext.Current.User.IsForumAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this Forum");
            }

            // Get the ID from the query string and put it in the object if it is there
            if ( ForumSerialized.HasId(ri.QueryOptions) && forumSerialized.Id <= 0 )
            {
                forumSerialized.Id = int.Parse(ri.QueryOptions[0]);
            }

            try
            {
				//Get forum from api object
				var csForum = Forums.PopulateForumFromRestForum(forum, forumSerialized);

                // The incoming fields are copied onto the forum loaded above and saved; the forum
                // is then reloaded by id so the response shows the stored state rather than the
                // request body.
                Discussions.Components.Forums.Update(csForum);

                var newForum = Discussions.Components.Forums.GetForum(forumSerialized.Id, false, true);

                var response = new ResourceResponse {
                    StatusCode = HttpStatusCode.OK,
                    Body = Forums.GetForum(newForum)
                };

                return response;

            }
            catch (Exception ex)
            {
                // Any exception from populating, saving or reloading becomes a 500 that carries
                // the exception.
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }

        }

        // *********************************************************************
        //  ForumPost
        // ********************************************************************/    
        /// <summary>
        /// Adds a Forum
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("forums", RequestType.Post, true)]
        public virtual ResourceResponse ForumPost(RequestInfo ri)
        {
			//Check post type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            // An id in the query options means an existing forum, so the caller is pointed to PUT.
            if (ForumSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            //Get Forum Sent In
            if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumSerialized), out var ofso) == false)
            {
                return RequestHandler.ErrorDeserializing(typeof(ForumSerialized));
            }
            var forumSerialized = (ForumSerialized)ofso;

            // ValidateForumPost rejects only a body Id above 0; the new id comes from Forums.Add.
            if (!ValidateForumPost(ri, forumSerialized, out var message))
            {
                return RequestHandler.ErrorValidating(message);
            }

            // Creating forums needs forum administrator rights; the check runs after the body has
            // been deserialized and validated.
            if (!CSContext.Current.User.IsForumAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to create a Forum");
            }

            // Get the ID from the query string and put it in the object if it is there
            if (ForumSerialized.HasId(ri.QueryOptions) && forumSerialized.Id <= 0)
            {
                forumSerialized.Id = int.Parse(ri.QueryOptions[0]);
            }
            try
            {
				//Get forum from api object
				var forum = Forums.PopulateForumFromRestForum(new Discussions.Components.Forum(), forumSerialized);

				// Add returns the new SectionID, which is used to reload the forum so the 201 body
				// and the Location both reflect what was stored.
				var id = Discussions.Components.Forums.Add(forum);

                var csForum = Discussions.Components.Forums.GetForum(id, false, true);

                var response = new ResourceResponse {
                    StatusCode = HttpStatusCode.Created,
                    NewLocation = urls.ForumUrl(csForum.SectionID),
                    Body = Forums.GetForum(csForum)
                };

                return response;

            }
            catch (Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }

        }

        // *********************************************************************
        //  ForumDelete
        // ********************************************************************/    
        /// <summary>
        /// Deletes a Forum
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("forums", RequestType.Delete, true)]
        public virtual ResourceResponse ForumDelete(RequestInfo ri)
        {
            // Get the ID from the query string if it is there
            if (!ForumSerialized.HasId(ri.QueryOptions) )
            {
                // DELETE needs an id in the query options; the forum itself is then resolved from
                // the forums segment by GetForum.
                return RequestHandler.ErrorDeleteWithoutID;
            }

            var forum = GetForum(ri);

            // A missing forum or one with SectionID 0 or less gives a 404 with a delete-specific
            // message rather than the generic not-found error.
            if (forum == null || forum.SectionID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Forum does not exist to be deleted");
            }

            // Deleting forums needs forum administrator rights only.
            if (!CSContext.Current.User.IsForumAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this Forum");
            }

            try
            {
                // Actually delete the forum
                Discussions.Components.Forums.Delete(forum);
                // Success returns 200 with no body.
                var response = new ResourceResponse {
                    StatusCode = HttpStatusCode.OK
                };
                return response;
            }
            catch (Exception ex)
            {
                // Any exception thrown by Forums.Delete becomes a 500 carrying the exception.
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }

        }

        // *********************************************************************
        //  ThreadGet
        // ********************************************************************/    
        /// <summary>
        /// Gets a list of threads for the current context
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The ResourceResponse object</returns>
        [RestMethod("threads", RequestType.Get)]
        public virtual ResourceResponse ThreadGet(RequestInfo ri)
        {
            var response = new ResourceResponse();

            // See if they are requesting a single thread
            if (ForumPostSerialized.HasId(ri.QueryOptions))
            {
                // With an id in the query options one thread is returned; the thread itself is
                // read from the threads segment through GetThread, not from the query option.
                var thread = GetThread(ri);
				if(thread == null)
				{
					return RequestHandler.ErrorObjectNotFound;
				}

				// View rights are checked against the section the thread belongs to, answering 403
				// when missing.
				if (!ForumPermission.Validate(thread.Section, Permission.View, CSContext.Current.User, null))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Thread");
                }

                response.Body = ForumThreads.GetThread(thread);

				return response;
            }
            
            // Add any context restrictions in
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums"))
            {
                
                // In a forums context the listing is limited to that forum after a View check;
                // with forum 4 the options gain "forumids=4".
                var forum = GetForum(ri);

				if(forum == null)
				{
					return RequestHandler.ErrorObjectNotFound;
				}

				if (!ForumPermission.Validate(forum, Permission.View, CSContext.Current.User, null))
                {
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Forum");
				}
              
                ri.QueryOptions.Add("forumids=" + forum.SectionID);
            }

            // With no query options at all, from the caller or added above, the result is not
            // found rather than an unfiltered list of every thread.
            if (ri.QueryOptions.Count > 0)
            {
                response.Body = ForumThreads.GetThreads(ri.QueryOptions);
			}
            else
            {
                return RequestHandler.ErrorObjectNotFound;
            }
            
            return response;
        }


        // *********************************************************************
        //  ThreadPut
        // ********************************************************************/    
        /// <summary>
        /// Updates a Forum Thread
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("threads", RequestType.Put, true)]
        public virtual ResourceResponse ThreadPut(RequestInfo ri)
        {
			//Check post type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

			// PUT only updates; without an id in the query options the caller is told to use POST.
			if(!ForumPostSerialized.HasId(ri.QueryOptions) )
			{
				return RequestHandler.ErrorPostToCreate;
			}

			//Get Insert
			object ttso;
			// The body must convert to ThreadSerialized; a failed conversion reports that type in
			// the error.
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ThreadSerialized), out ttso) == false)
			{
				return RequestHandler.ErrorDeserializing(typeof(ThreadSerialized));
			}
			ThreadSerialized thread = (ThreadSerialized)ttso;

			// ValidateThreadPut fills the thread id from the query when the body has none, and
			// requires both the stored thread and a forum to be found.
			if (!ValidateThreadPut(ri, thread, out var message))
			{
				return RequestHandler.ErrorValidating(message);
			}

			// When the body carries no ForumInfo and the request sits under a forum, the forum
			// named by the URL is serialized into ForumInfo.
			if (thread.ForumInfo == null && (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums")))
			{
                // first check if forum info was provided
                var forumRi = ParseSubRequest(ri);
                var forum = GetForum(forumRi);
                thread.ForumInfo = Forums.GetForumInfo(forum, new ForumInfoSerialized());
            }

            // Get the ID from the query string and put it in the object if it is there
            thread.Id = int.Parse(ri.QueryOptions[0]);

			// last check if date was provided
			if(!thread.Date.HasValue)
			{
				// A thread with no date is stamped with the server's local time via DateTime.Now.
				thread.Date = DateTime.Now;
			}

			//send off for udpate
			return UpdateThread(thread);
		}

        // *********************************************************************
        //  ThreadPost
        // ********************************************************************/    
        /// <summary>
        /// Adds a forum thread
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("threads", RequestType.Post, true)]
        public virtual ResourceResponse ThreadPost(RequestInfo ri)
        {
			//Check post type
			if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

			// An id in the query options means an existing thread, so the caller is pointed to
			// PUT.
			if(ForumPostSerialized.HasId(ri.QueryOptions) )
			{
				return RequestHandler.ErrorPutToUpdate;
			}

            // see if they passed an thread object
			if(Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ThreadSerialized), out var ostso) && ostso != null)
			{
				// A body that converts to ThreadSerialized is refused with 409; new threads are
				// created only from a post body.
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "You must Post a Forums.Post object to create a new thread");
			}

			//Get Post
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumPostSerialized), out var ofso) == false)
			{
				return RequestHandler.ErrorDeserializing(typeof(ForumPostSerialized));
			}
			// The cast follows a successful conversion to ForumPostSerialized.
			var post = (ForumPostSerialized)ofso;

			// ValidateThreadPost checks subject, body, the target forum and CreatePost rights
			// before anything is built.
			if (!ValidateThreadPost(ri, post, out var message))
			{
				return RequestHandler.ErrorValidating(message);
			}

            Discussions.Components.Forum csForum;
            // The forum comes from the URL when the body has no ForumInfo and the request is under
            // a forum; otherwise it is loaded from ForumInfo.Id.
            if (post.ForumInfo == null && (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums")))
			{
                // first check if forum info was provided
                var forumRi = ParseSubRequest(ri);
                csForum = GetForum(forumRi);
                post.ForumInfo = Forums.GetForumInfo(csForum, new ForumInfoSerialized());
            }
            else 
			{
                // initialize with just the forum id
                csForum = Discussions.Components.Forums.GetForum(post.ForumInfo.Id, false, true);
			}

			// last check if date was provided.
			if(!post.Date.HasValue)
			{
				post.Date = DateTime.Now;
		    }

            // populate login user if they didn't pass one
            if (post.AuthorInfo == null)
            {
                post.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

			//Populate offical Thread from post
			var thread = new Discussions.Components.Thread();
			// A new Thread is filled from the body fields through the shared ForumPost population
			// routine and cast back to Thread.
			thread = (Discussions.Components.Thread)ForumPosts.PopulateForumPostFromPost(thread, post);

			//Dont special set attributes
			thread.IsSticky = false;
			// Whatever the body says, the thread is created non-sticky with StickyDate equal to
			// its post date, and its status is the forum's DefaultThreadStatusValue, so a client
			// cannot choose either.
			thread.StickyDate = thread.PostDate;
			thread.Status = csForum.DefaultThreadStatusValue;

			// CreatePost is checked again, this time against the section set on the populated
			// thread.
			if(!ForumPermission.Validate(thread.Section, Permission.CreatePost, CSContext.Current.User, null))
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to add a thread");
			}

            Post newPost;
            Exception saveException = null;
            // Exceptions from AddPost are kept rather than rethrown, so a thrown error and a null
            // result both end in a 409 below.
            try
			{
				newPost = Discussions.Components.Posts.AddPost(thread, CSContext.Current.User);
			}
			catch (Exception ex)
			{
				newPost = null;
                saveException = ex;
			}

			if (newPost != null)
			{
				// The 201 Location is built from the new post's SectionID and ThreadID, and the
				// body re-reads the thread by its ThreadID.
				var response = new ResourceResponse {
					StatusCode = HttpStatusCode.Created,
					NewLocation = urls.ForumThreadUrl(newPost.SectionID, newPost.ThreadID),
					Body = ForumThreads.GetThread(newPost.ThreadID)
				};
				return response;
			}

			if (saveException != null)
			{
				// A save exception is returned with 409 and the exception attached.
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, saveException);
			}

			// Reached only when AddPost returned null without throwing.
			return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "There was an unknown error saving the Post");
		}

		/// <summary>
		/// Checks run in a fixed order and stop at the first failure: no id, a Subject, a Body, a
		/// resolvable forum, agreement between the URL forum and ForumInfo.Id, then CreatePost
		/// rights. The forum comes from the forums precondition first, and from ForumInfo.Id only
		/// when the URL names none.
		/// </summary>
		private bool ValidateThreadPost(RequestInfo ri, ForumPostSerialized postSerialized, out string message)
		{
			message = string.Empty;

			// A body that already carries an id above 0 is refused, since creation must not target
			// an existing post.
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
			Discussions.Components.Forum csForum = null;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums"))
			{
				var child = ParseSubRequest(ri);
				csForum = GetForum(child);
			}

			if (csForum == null && postSerialized.ForumInfo != null)
			{
				csForum = Discussions.Components.Forums.GetForum(postSerialized.ForumInfo.Id, true, true);
			}

			// Neither the URL nor ForumInfo led to a forum, so there is nowhere to add the thread.
			if (csForum == null)
			{
				message = "Unable to located the Forum to which the Thread is to be added, invalid Uri or Post.ForumInfo.ID property";
				return false;
			}

			// With URL forum 4 and ForumInfo.Id 5 this fails; a ForumInfo.Id of 0 skips the
			// comparison.
			if(postSerialized.ForumInfo != null && postSerialized.ForumInfo.Id > 0 && csForum.SectionID != postSerialized.ForumInfo.Id)
			{
				message = "The current Uri does not match the Section.ID property provided";
				return false;
			}
            // A ForumPost is populated from the body only to be handed to ForumPermission.Validate
            // with the forum; it is not saved.
            var forumPost = new ForumPost();
            forumPost = ForumPosts.PopulateForumPostFromPost(forumPost, postSerialized);
			if (!ForumPermission.Validate(csForum, Permission.CreatePost, CSContext.Current.User, forumPost))
			{
				message = "You are not allowed to create posts";
				return false;
			}

			// Every failing branch returns false directly, so reaching here means message is still
			// empty and true is returned.
			return message.Length == 0;
		}

        // *********************************************************************
        //  ThreadDelete
        // ********************************************************************/    
        /// <summary>
        /// Deletes a Thread
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("threads", RequestType.Delete, true)]
        public virtual ResourceResponse ThreadDelete(RequestInfo ri)
        {
            if (!ForumPostSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            // The thread id is the first query option; the lookup, the DeletePost rights check and
            // the deletion all happen in DeleteThread.
            return DeleteThread(int.Parse(ri.QueryOptions[0]));
        }

		// Posts
              
        // *********************************************************************
        //  PostGet
        // ********************************************************************/    
        /// <summary>
        /// Gets a list of posts for the current context
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The ResourceResponse object</returns>
        [RestMethod("posts", RequestType.Get)]
        public virtual ResourceResponse PostGet(RequestInfo ri)
        {
            // Three cases in order: an id in the query options returns that one post; otherwise a
            // post named in the URL path expands to a listing of its whole thread; otherwise a
            // thread named in the path lists that thread's posts.
            var response = new ResourceResponse();

            // Find the ids and see if we don't do anything based on their combination
            var threadId = GetThreadId(ri);
            var postId = GetPostId(ri);
            if (ForumPostSerialized.HasId(ri.QueryOptions))
            {
                var post = GetPost(ri);
                // A post with PostID 0 is treated as missing, the same as null.
                if (post == null || post.PostID == 0)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // A post that belongs to another thread is a conflict: a request naming thread 7
                // for a post in thread 8 answers 409.
                if (threadId > 0 && post.ThreadID != threadId)
                {
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Invalid threadid specified, Invalid Uri");
                }

				// View rights are checked against the post's section with the post itself passed
				// along.
				if (!ForumPermission.Validate(post.Section, Permission.View, CSContext.Current.User, post))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Post");
                }

				response.Body = ForumPosts.GetPost(post);

				return response;
            }
            
            // Here the post is not returned by itself; its ThreadID is added as an option so the
            // listing covers the whole thread, e.g. post 9 in thread 7 adds "threadid=7".
            if (postId > 0)
            {
                var post = GetPost(ri);
                if (post == null || post.PostID == 0)
                {
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invalid post specified, Invalid Uri");
                }

                if(threadId > 0 && post.ThreadID != threadId)
                {
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Invalid threadid specified, Invalid Uri");
                }

                ri.QueryOptions.Add("threadid=" + post.ThreadID);
            }
            else if(threadId > 0)
            {
                var thread = GetThread(ri);
                // A thread whose PostID is 0 counts as missing.
                if (thread == null || thread.PostID == 0)
                {
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invalid Thread specified, Invalid Uri");
                }
                ri.QueryOptions.Add("threadid=" + thread.ThreadID);
            }
   
            // Add any context restrictions in
            if (ri.QueryOptions.Count > 0)
            {
                // A listing needs at least one query option, whether supplied by the caller or
                // added above; with none the result is not found.
                response.Body = ForumPosts.GetPosts(ri.QueryOptions);
            }
            else
            {
                return RequestHandler.ErrorObjectNotFound;
            }
			
            return response;
        }


        // *********************************************************************
        //  PostPut
        // ********************************************************************/    
        /// <summary>
        /// Updates a post
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("replies", RequestType.Put, true)]
        [RestMethod("posts", RequestType.Put, true)]
        public virtual ResourceResponse PostPut(RequestInfo ri)
        {
			//Check post type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

			// PUT only updates; without an id in the query options the caller is told to use POST.
			if(!ForumPostSerialized.HasId(ri.QueryOptions) )
			{
				return RequestHandler.ErrorPostToCreate;
			}

			//Get Post
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumPostSerialized), out var ofso) == false)
			{
				return RequestHandler.ErrorDeserializing(typeof(ForumPostSerialized));
			}
			var post = (ForumPostSerialized)ofso;

            // if they are calling us via "posts" and didn't send the parent, we need it
            if ((post.ForumInfo == null || post.ParentPost == null) && (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts")))
            {
				// Under a posts context with ForumInfo or ParentPost missing, the parent post
				// named by the URL supplies the forum, the parent and the thread; ParentPost is
				// set to the whole serialized parent.
				ForumPostSerialized fpso = null;
				var child = ParseSubRequest(ri);
				if (ForumPostSerialized.HasId(child.QueryOptions))
				{
					fpso = ForumPosts.GetPost(GetPost(ri));
				}
                if (fpso != null)
                {
                    post.ForumInfo = fpso.ForumInfo;
                    post.ParentPost = fpso;
                    post.Thread = fpso.Thread;
                }
            }
            else if ((post.ForumInfo == null || post.ParentPost == null) && (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads")))
            {
				// Under a threads context the thread comes from the URL, or else from the thread
				// of the body's ParentPost; the thread's section becomes ForumInfo and the
				// thread's own post, with its URL, becomes ParentPost.
				ForumPost thread = null;
				var context = CSContext.Current;
				var child = ParseSubRequest(ri);
				if (ForumPostSerialized.HasId(child.QueryOptions))
				{
					thread = Discussions.Components.Threads.GetThread(int.Parse(child.QueryOptions[0]));
				}
				// This fallback needs ParentPost in the body; the parent's ThreadID then picks the
				// thread.
				if (thread == null && post.ParentPost != null)
				{
					var parentPost = Discussions.Components.Posts.GetPost(post.ParentPost.Id, context.User.UserID, false, false);
					thread = Discussions.Components.Threads.GetThread(parentPost.ThreadID);
				}
                if (thread != null)
                {
                    post.ForumInfo = Forums.GetForumInfo(thread.Section, new ForumInfoSerialized());
                    post.ParentPost = ForumPosts.GetPostInfo(thread, urls.ForumPostUrl(thread.SectionID, thread.ThreadID, thread.PostID));
                } 
            }

            // Get the ID from the query string and put it in the object if it is there
            post.Id = int.Parse(ri.QueryOptions[0]);

			// A post with no date is stamped with the server's local time.
			if(!post.Date.HasValue)
			{
				post.Date = DateTime.Now;
			}

            // populate login user if they didn't pass one
            if (post.AuthorInfo == null)
            {
                post.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

			// Validation runs after the defaults above, so a filled-in ForumInfo and ParentPost
			// take part in its URL consistency checks.
			if (!ValidatePostPut(ri, post, out var message))
			{
				return RequestHandler.ErrorValidating(message);
			}

	    	// UpdatePost performs the stored-post lookup, the edit-rights check, the approval step
	    	// and the save.
	    	return UpdatePost(post);
		}

        // *********************************************************************
        //  PostPost
        // ********************************************************************/    
        /// <summary>
        /// Adds a forum post
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("replies", RequestType.Post, true)]
        [RestMethod("posts", RequestType.Post, true)]
        public virtual ResourceResponse PostPost(RequestInfo ri)
        {
			//Check post type
			if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

			// An id in the query options means an existing post, so the caller is pointed to PUT.
			if(ForumPostSerialized.HasId(ri.QueryOptions) )
			{
				return RequestHandler.ErrorPutToUpdate;
			}

			//Get Post
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumPostSerialized), out var ofso) == false)
			{
				return RequestHandler.ErrorDeserializing(typeof(ForumPostSerialized));
			}
			var post = (ForumPostSerialized)ofso;

            // if they are calling us via "posts" and didn't send the parent, we need it
            if ((post.ForumInfo == null || post.ParentPost == null) && (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts")))
            {
				// Same parent resolution as in PostPut, except that the threads branch below has
				// no fallback through the body's ParentPost.
				ForumPostSerialized fpso = null;
				var child = ParseSubRequest(ri);
				if (ForumPostSerialized.HasId(child.QueryOptions))
				{
					fpso = ForumPosts.GetPost(GetPost(ri));
				}
                if (fpso != null)
                {
                    post.ForumInfo = fpso.ForumInfo;
                    post.ParentPost = fpso;
                    post.Thread = fpso.Thread;
                }
            }
            else if ((post.ForumInfo == null || post.ParentPost == null) && (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads")))
            {
				Discussions.Components.Thread thread = null;
				var child = ParseSubRequest(ri);
				if (ForumPostSerialized.HasId(child.QueryOptions))
				{
					thread = Discussions.Components.Threads.GetThread(int.Parse(child.QueryOptions[0]));
				}
                if (thread != null)
                {
                    post.ForumInfo = Forums.GetForumInfo(thread.Section, new ForumInfoSerialized());
                    post.ParentPost = ForumPosts.GetPostInfo(thread, urls.ForumPostUrl(thread.SectionID, thread.ThreadID, thread.PostID));
                }
            }


            // last check if date was provided
			if(post.Date == DateTime.MinValue)
			{
				post.Date = DateTime.Now;
			}

            // populate login user if they didn't pass one
            if (post.AuthorInfo == null)
            {
                post.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

			// ValidatePostPost requires a body, a thread, matching forum ids, an unlocked thread
			// and CreateReply rights.
			if (!ValidatePostPost(ri, post, out var message))
			{
				return RequestHandler.ErrorValidating(message);
			}


            // Get the parent post and check for no subject
            var parentPost = Discussions.Components.Posts.GetPost(post.ParentPost.Id, CSContext.Current.User.UserID);

            // An empty subject is generated from the Conversation_Post_Subject resource, formatted
            // with the subject of the parent post's thread.
            if (string.IsNullOrEmpty(post.Subject))
            {
                var t = Discussions.Components.Threads.GetThread(parentPost.ThreadID);
                post.Subject = string.Format(ResourceManager.GetString("Conversation_Post_Subject"), t.Subject);
            }

            // The new post is first built from the forum named in ForumInfo and the parent post,
            // and then the body fields are copied on top.
            var csPost = ForumPosts.PopulatePost(null, Discussions.Components.Forums.GetForum(post.ForumInfo.Id), parentPost);
            csPost = (Discussions.Components.Thread)ForumPosts.PopulateForumPostFromPost(csPost, post);

			Post newPost;
            Exception saveException = null;
            try
			{
                // As in ThreadPost, an exception from AddPost is kept and reported as 409 below
                // instead of propagating.
                newPost = Discussions.Components.Posts.AddPost(csPost, CSContext.Current.User);
			}
			catch (Exception ex)
			{
				newPost = null;
                saveException = ex;
			}

			if (newPost != null)
			{
				// The 201 Location carries section, thread and post ids of the stored post, and
				// the body serializes it.
				var response = new ResourceResponse {
					StatusCode = HttpStatusCode.Created,
					NewLocation = urls.ForumPostUrl(newPost.SectionID, newPost.ThreadID, newPost.PostID),
					Body = ForumPosts.GetPost((ForumPost)newPost)
				};
				return response;
			}

			if(saveException != null)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, saveException);
			}

			// Reached only when AddPost returned null without throwing.
			return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "There was an unknown error saving the Post");
		}


        // *********************************************************************
        //  PostDelete
        // ********************************************************************/    
        /// <summary>
        /// Deletes a Post
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("posts", RequestType.Delete, true)]
        [RestMethod("replies", RequestType.Delete, true)]
        public virtual ResourceResponse PostDelete(RequestInfo ri)
        {
            // Get the ID from the query string if it is there
            if (!ForumPostSerialized.HasId(ri.QueryOptions))
            {
                // DELETE needs an id in the query options.
                return RequestHandler.ErrorDeleteWithoutID;
            }
            // The post id is the first query option; the lookup, the rights check and the deletion
            // happen in DeletePost.
            return DeletePost(int.Parse(ri.QueryOptions[0]));
        }

        // *********************************************************************
        //  ModeratedPosts
        // ********************************************************************/    
        /// <summary>
        /// Gets a list of moderated posts for the current context
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The ResourceResponse object</returns>
        [RestMethod("moderatedposts", RequestType.Get)]
        public virtual ResourceResponse ModeratedPostsGet(RequestInfo ri)
        {
            // Moderated posts are served only in a forums context; without one the result is not
            // found. The caller needs ModeratePost in that forum, and the query options pass
            // through to GetPostsAwaitingModeration for the forum's SectionID.
            var response = new ResourceResponse();

            // Add any context restrictions in
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums"))
            {
				var csForum = GetForum(ri);

				if(csForum == null)
				{
					return RequestHandler.ErrorObjectNotFound;
				}

				if (!ForumPermission.Validate(csForum, Permission.ModeratePost, CSContext.Current.User, null))
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to moderate this Forum");
				}

				response.Body = ForumPosts.GetPostsAwaitingModeration(csForum.SectionID, ri.QueryOptions);
				return response;
            }
			return RequestHandler.ErrorObjectNotFound;
        }

		// Groups
        // *********************************************************************
        //  ForumGroupsGet
        // ********************************************************************/    
        /// <summary>
        /// Gets a list of forum groups or a single forum group
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The ResourceResponse object</returns>
        [RestMethod("forumgroups", RequestType.Get)]
        public virtual ResourceResponse ForumGroupGet(RequestInfo ri)
        {
            // Neither path checks the caller's rights; a group id in the query options returns one
            // group, anything else the full list.
            var response = new ResourceResponse();

            // See if they are requesting a single forum
            if (ForumGroupSerialized.HasId(ri.QueryOptions))
            {
                // The group id is the first query option; a serialized group with Id 0 counts as
                // missing.
                var groupId = int.Parse(ri.QueryOptions[0]);
                var fg = ForumGroups.GetForumGroup(groupId);

                if (fg == null || fg.Id == 0)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                response.Body = fg;
            }
            else
            {
                // Return a list
                response.Body = ForumGroups.GetForumGroups();
            }
            
            return response;
        }

        // *********************************************************************
        //  ForumGroupsPut
        // ********************************************************************/    
        /// <summary>
        /// Updates a Forum Group
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("forumgroups", RequestType.Put, true)]
        public virtual ResourceResponse ForumGroupPut(RequestInfo ri)
        {
			//Check post type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

			// PUT only updates; without an id in the query options the caller is told to use POST.
			if(!ForumGroupSerialized.HasId(ri.QueryOptions) )
			{
				return RequestHandler.ErrorPostToCreate;
			}

			//Get Forum Sent In
			ForumGroupSerialized csForumGroup;
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumGroupSerialized), out var ofgso) == false)
			{
				return RequestHandler.ErrorDeserializing(typeof(ForumGroupSerialized));
			}
			csForumGroup = (ForumGroupSerialized)ofgso;

			// Updating forum groups needs forum administrator rights; the body has already been
			// read by this point.
			if(!CSContext.Current.User.IsForumAdministrator)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this ForumGroup");
			}

            // The stored group is loaded by the first query option and the body fields are copied
            // onto it before saving.
            var csGroup = Discussions.Components.ForumGroups.GetForumGroup(int.Parse(ri.QueryOptions[0]), true, true, true);

			Group csGroup2 = ForumGroups.PopulateGroupFromForumGroup(csGroup, csForumGroup);

			try
			{
                // ApplicationType is set to Discussion on every update, whatever the populated
                // object held.
                csGroup2.ApplicationType = ApplicationType.Discussion;
                Components.Groups.UpdateGroup(csGroup2);
                // The group is reloaded after saving so the response reflects stored state.
                var fg = Discussions.Components.ForumGroups.GetForumGroup(csGroup2.GroupID, true, true, true);
				
				var response = new ResourceResponse {
					StatusCode = HttpStatusCode.OK,
					Body = ForumGroups.GetForumGroup(fg)
				};

				return response;
			}
			catch (Exception ex)
			{
				// Save errors answer 409 here, unlike the 500 used when forum updates fail.
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, ex);
			}

		}

        // *********************************************************************
        //  ForumGroupsPost
        // ********************************************************************/    
        /// <summary>
        /// Adds a Forum Group
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("forumgroups", RequestType.Post, true)]
        public virtual ResourceResponse ForumGroupPost(RequestInfo ri)
        {
			//Check post type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

			// An id in the query options means an existing group, so the caller is pointed to PUT.
			if(ForumGroupSerialized.HasId(ri.QueryOptions))
			{
				return RequestHandler.ErrorPutToUpdate;
			}

			//Get Group Sent In
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumGroupSerialized), out var ofgso) == false)
			{
				return RequestHandler.ErrorDeserializing(typeof(ForumGroupSerialized));
			}
			var forumGroup = (ForumGroupSerialized)ofgso;

			// Creating forum groups needs forum administrator rights.
			if(!CSContext.Current.User.IsForumAdministrator)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to create ForumGroups");
			}

			//Make a new ForumGroup and populate it
			Group group = ForumGroups.PopulateGroupFromForumGroup(new Group(), forumGroup);

			try
			{
                // A new group is always created as a Discussion group.
                group.ApplicationType = ApplicationType.Discussion;
                // AddGroup returns the new GroupID, which drives both the reload and the Location
                // header.
                var groupID = Components.Groups.AddGroup(group);
                var fg = Discussions.Components.ForumGroups.GetForumGroup(groupID, true, true, true);

				var response = new ResourceResponse {
					StatusCode = HttpStatusCode.Created,
					NewLocation = urls.ForumGroupUrl(groupID),
					Body = ForumGroups.GetForumGroup(fg)
				};

				return response;
			}
			catch (Exception ex)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, ex);
			}
		}

        // *********************************************************************
        //  ForumGroupDelete
        // ********************************************************************/    
        /// <summary>
        /// Deletes a ForumGroup
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>The response information</returns>
        [RestMethod("forumgroups", RequestType.Delete, true)]
        public virtual ResourceResponse ForumGroupDelete(RequestInfo ri)
        {
            // Get the ID from the query string if it is there
            if (!ForumSerialized.HasId(ri.QueryOptions) && !ForumSerialized.HasKey(ri.QueryOptions))
            {
                // A request with neither an id nor a key in the query options is refused before
                // any lookup.
                return RequestHandler.ErrorDeleteWithoutID;
            }

            Group csGroup = null;
            // The group is loaded only when an id is found; with a key alone csGroup stays null
            // and the request ends in 404.
            if(ForumGroupSerialized.HasId(ri.QueryOptions))
            {
                csGroup = Discussions.Components.ForumGroups.GetForumGroup(int.Parse(ri.QueryOptions[0]), true, true, true);
            }

            if (csGroup == null || csGroup.GroupID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified ForumGroup does not exist to be deleted");
            }

            // Deleting forum groups needs forum administrator rights.
            if (!CSContext.Current.User.IsForumAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this ForumGroup");
            }

            try
            {
                // Exceptions from DeleteGroup become a 500 carrying the exception.
                Components.Groups.DeleteGroup(csGroup);

                var response = new ResourceResponse {
                    StatusCode = HttpStatusCode.OK
                };
                return response;
            }
            catch (Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }

        }

		/// <summary>
		/// Loads the stored thread by the body Id, requires edit rights through CanEditPost and
		/// CreatePost in its section, copies the body fields on and saves through Posts.UpdatePost
		/// with the current user id. The response serializes the thread in memory; it is not
		/// reloaded.
		/// </summary>
		private static ResourceResponse UpdateThread(ThreadSerialized threadSerialized)
		{
			var csThread = Discussions.Components.Threads.GetThread(threadSerialized.Id);

			// A thread whose ThreadID is 0 or less counts as missing.
			if (csThread == null || csThread.ThreadID <= 0)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Thread does not exist to be updated");
			}

			// Own or others' edit rights are chosen by comparing the thread's author with the
			// current user.
			if (!CanEditPost(csThread))
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this thread");
			}

			if (!ForumPermission.Validate(csThread.Section, Permission.CreatePost, CSContext.Current.User, null))
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this thread");
			}

			csThread = ForumThreads.PopulateForumThreadFromThread(csThread, threadSerialized);

			try
			{
				Discussions.Components.Posts.UpdatePost(csThread, CSContext.Current.User.UserID);
			}
			catch (Exception err)
			{
				// Save errors answer 409 with the exception.
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, err);
			}

			ResourceResponse response = new ResourceResponse {
				StatusCode = HttpStatusCode.OK,
				Body = ForumThreads.GetThread(csThread)
			};

			return response;
		}

		/// <summary>
		/// Deleting a thread needs the DeletePost right on its section; the author of the thread
		/// plays no part in the check.
		/// </summary>
		private static ResourceResponse DeleteThread(int threadID)
		{
			// Before we do anything, make sure we have a proper thread to use
			var csThread = Discussions.Components.Threads.GetThread(threadID);

			if (csThread == null || csThread.ThreadID <= 0)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Thread does not exist to be deleted");
			}
            
			//Do they have access to do this action
			if (!ForumPermission.Validate(csThread.Section, Permission.DeletePost, CSContext.Current.User, null))
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this tread");
			}

            // Threads.DeleteThread takes the section and thread ids; any exception becomes a 500.
            try
            {
                // Actually delete the thread
                Discussions.Components.Threads.DeleteThread(csThread.SectionID, csThread.ThreadID);
                var response = new ResourceResponse {
                    StatusCode = HttpStatusCode.OK
                };
                return response;
            }
            catch (Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }
        }

		/// <summary>
		/// Loads the stored post with the current user id, requires edit rights, copies the body
		/// fields on, rechecks CreatePost in the post's section, approves the post when a moderator
		/// switches it to approved, and saves it. Each failure stops the update before anything is
		/// written.
		/// </summary>
		private static ResourceResponse UpdatePost(ForumPostSerialized p)
		{
            var csPost = Discussions.Components.Posts.GetPost(p.Id, CSContext.Current.User.UserID, false, false);

			// A post whose PostID is 0 or less counts as missing.
			if (csPost == null || csPost.PostID <= 0)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Post does not exist to be updated");
			}

			if (!CanEditPost(csPost))
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this post");
			}

            // Approval is captured before the body is copied on, so the code can tell whether this
            // request moves the post from unapproved to approved.
            var isApproved = csPost.IsApproved;

			csPost = ForumPosts.PopulateForumPostFromPost(csPost, p);

            if (!ForumPermission.Validate(csPost.Section, Permission.CreatePost, CSContext.Current.User, null))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this post");
            }

			// Example: stored IsApproved false and body true, with a user who is a global
			// moderator or a moderator of this section, calls ApprovePost; stored true, or body
			// false, skips this step.
			if (!isApproved && csPost.IsApproved)
			{
				if (CSContext.Current.User.IsModerator || Discussions.Components.Moderate.CheckIfUserIsModerator(CSContext.Current.User.UserID, csPost.SectionID))
				{
					Discussions.Components.Moderate.ApprovePost(csPost, CSContext.Current.User.UserID);
				}
			}

			if (string.IsNullOrEmpty(p.Subject))
			{
				var t = Discussions.Components.Threads.GetThread(csPost.ThreadID);
				p.Subject = string.Format(ResourceManager.GetString("Conversation_Post_Subject"), t.Subject);
			}
            
			try
			{
                // Save errors answer 409 with the exception attached.
                Discussions.Components.Posts.UpdatePost(csPost, CSContext.Current.User.UserID);
			}
			catch (Exception err)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, err);
			}

			ResourceResponse response = new ResourceResponse {
				StatusCode = HttpStatusCode.OK,
				Body = ForumPosts.GetPost(csPost)
			};

			return response;
		}

		/// <summary>
		/// Picks the right to test from authorship: a post by user 5 checked for user 5 needs
		/// EditOwnPost, checked for anyone else EditOtherPosts. The post is passed so the check can
		/// consider it.
		/// </summary>
		private static bool CanEditPost(ForumPost post)
		{
			var user = CSContext.Current.User;
			var permission = post.UserID == user.UserID ? Permission.EditOwnPost : Permission.EditOtherPosts;
			return ForumPermission.Validate(post.Section, permission, user, post);
		}

		/// <summary>
		/// Deleting a post needs the DeletePost right on its section with the post passed along;
		/// the deletion itself goes through Moderate.DeletePost with the current user and an empty
		/// string argument.
		/// </summary>
		private static ResourceResponse DeletePost(int postID)
		{
			// Before we do anything, make sure we have a proper post to use
			var csPost = Discussions.Components.Posts.GetPost(postID, CSContext.Current.User.UserID, false, false);

			// A post whose PostID is 0 or less counts as missing.
			if (csPost == null || csPost.PostID <= 0)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Post does not exist to be deleted");
			}

            if (!ForumPermission.Validate(csPost.Section, Permission.DeletePost, CSContext.Current.User, csPost))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this post");
            }

            try
            {
                Discussions.Components.Moderate.DeletePost(csPost, CSContext.Current.User, string.Empty, true, false);
                var response = new ResourceResponse {
                    StatusCode = HttpStatusCode.OK
                };
                return response;
            }
            catch (Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }
        }
        
        /// <summary>
        /// Puts the query id into the body when the body's Id is 0 or less, then fails when the two
        /// differ. Example: query 12 with body Id 0 becomes 12 and passes; query 12 with body Id 15
        /// fails.
        /// </summary>
        private static bool ValidateForumPut(RequestInfo ri, ForumSerialized forumSerialized, out string message)
        {
            message = string.Empty;

            // Get the ID from the query string and put it in the object if it is there
            if (ForumSerialized.HasId(ri.QueryOptions) && forumSerialized.Id <= 0)
            {
                forumSerialized.Id = int.Parse(ri.QueryOptions[0]);
            }

            //see if we have a matching uri and id
            try
            {
                var tempForum = Discussions.Components.Forums.GetForum(forumSerialized.Id, false, true);
            }
            catch
            {
                // invalid forum id causes an exception
            }

            if (ForumSerialized.HasId(ri.QueryOptions) && forumSerialized.Id != int.Parse(ri.QueryOptions[0]))
            {
                message = "The current Uri does not match the Section.ID property provided";
                return false;
            }

            return message.Length == 0;
        }

		/// <summary>
		/// Creation only rejects a body Id above 0; any other field is accepted as given.
		/// </summary>
		private static bool ValidateForumPost(RequestInfo ri, ForumSerialized forumSerialized, out string message)
		{
			message = string.Empty;

			if(forumSerialized.Id > 0)
			{
				message = "You cannot specify the section id on create";
				return false;
			}
            
			return message.Length == 0;
		}

        /// <summary>
        /// Fills the thread id from the query when missing, requires the stored thread to exist,
        /// then resolves a forum from the URL or, with ForumInfo present, from the stored thread,
        /// rejecting a URL forum that differs from ForumInfo.Id.
        /// </summary>
        private bool ValidateThreadPut(RequestInfo ri, ThreadSerialized threadSerialized, out string message)
		{
			message = string.Empty;

            // Get the ID from the query string and put it in the object if it is there
            if (ForumPostSerialized.HasId(ri.QueryOptions) && threadSerialized.Id <= 0)
            {
                threadSerialized.Id = int.Parse(ri.QueryOptions[0]);
            }
            
            Thread csThread;
            // A lookup that throws is turned into null so a bad id ends in a validation message
            // instead of an exception.
            try
            {
                csThread = Discussions.Components.Threads.GetThread(threadSerialized.Id);
            }
            catch 
            {
                csThread = null;
            }
            // A thread with PostID 0 or less counts as missing.
            if (csThread == null || csThread.PostID <= 0)
			{
				message = "The requested Thread cannot be found to be updated";
				return false;
			}
			
			Discussions.Components.Forum csForum = null;

            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums"))
			{
				var child = ParseSubRequest(ri);
				csForum = GetForum(child);
			}

			// When the URL names no forum but the body has ForumInfo, the forum is loaded from the
			// stored thread's SectionID, not from ForumInfo.Id.
			if (csForum == null && threadSerialized.ForumInfo != null)
			{
				csForum = Discussions.Components.Forums.GetForum(csThread.SectionID, true, true);
			}
            else if (csForum != null && threadSerialized.ForumInfo != null && csForum.SectionID != threadSerialized.ForumInfo.Id)
			{
				// Example: URL forum 4 with ForumInfo.Id 5 is a mismatch.
				message = "The current Uri does not match the Thread.Section.ID property provided";
				return false;
			}

			// A thread PUT therefore needs either a forums segment in the URL or ForumInfo in the
			// body.
			if(csForum == null)
			{
				message = "Unable to located the Forum to which the Thread is to be updated, invalid Uri or Thread.Section.ID property";
				return false;
			}

			return message.Length == 0;
		}

		/// <summary>
		/// Resolves the stored post, then a thread and a forum from the URL, the body or the stored
		/// post, checks that they agree with each other, and finally requires CreateReply rights.
		/// Each check returns on its first failure with its own message.
		/// </summary>
		private bool ValidatePostPut(RequestInfo ri, ForumPostSerialized postSerialized, out string message)
		{
			message = string.Empty;

			// make sure we have id
			if (ForumPostSerialized.HasId(ri.QueryOptions) && postSerialized.Id <= 0)
				postSerialized.Id = int.Parse(ri.QueryOptions[0]);

			// validate user
			Post tempPost;
			// A lookup that throws is turned into null so a bad id ends in a validation message.
			try
			{
                tempPost = Discussions.Components.Posts.GetPost(postSerialized.Id, CSContext.Current.User.UserID, false, false);
			}
			catch
			{
				// invalid post id causes an exception
				tempPost = null;
			}
			if (tempPost == null || tempPost.PostID <= 0)
			{
				message = "The requested post cannot be found to be updated";
				return false;
			}

			Discussions.Components.Thread csThread = null;
            Discussions.Components.Forum csForum = null;

			// The thread comes from the sub-request under the threads precondition, and the forum
			// from that sub-request's own forums precondition, one ParseSubRequest level deeper.
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
			{
				// get thread id from uri
				var child = ParseSubRequest(ri);
				if (ForumPostSerialized.HasId(child.QueryOptions))
					csThread = Discussions.Components.Threads.GetThread(int.Parse(child.QueryOptions[0]));

				if (child.PreConditions.Count > 0 && child.PreConditions.Contains("forums"))
				{
					// get forum id from uri
					var grandChild = ParseSubRequest(child);
					if (ForumSerialized.HasId(grandChild.QueryOptions))
						csForum = GetForum(grandChild);
				}
			}

			// The body's Thread is used only when ParentPost is also present in the body.
			if (csThread == null && postSerialized.ParentPost != null && postSerialized.Thread != null)
				csThread = Discussions.Components.Threads.GetThread(postSerialized.Thread.Id);
			if (csThread != null && postSerialized.Thread != null && postSerialized.ParentPost != null && csThread.PostID != postSerialized.ParentPost.Id) 
			{
				message = "The current Uri does not match the Thread.ID property provided";
				return false;
			}

			// use the post id to get thread id if needed
			if (csThread == null)
				csThread = Discussions.Components.Threads.GetThread(tempPost.ThreadID);
			// When neither URL nor body names a thread, the stored post's ThreadID decides it; a
			// thread with PostID 0 or less counts as missing.
			if (csThread == null || csThread.PostID <= 0)
			{
				message = "Unable to located the Thread ID to which the post is to be added, invalid Uri or Post.Thread property";
				return false;
			}

			// if forum was specified
			if (csForum == null && postSerialized.ForumInfo != null)
			{
				// A forum named only in the body is loaded from ForumInfo.Id.
				csForum = Discussions.Components.Forums.GetForum(postSerialized.ForumInfo.Id, false, true);
			}

			// some basic invalid/valid combos to check against
			if (csForum != null && postSerialized.ForumInfo != null)
			{
				// Example: URL forum 4 and ForumInfo.Id 4 with the thread stored in section 6
				// passes the first check and fails the second with the parent post section
				// message.
				if (postSerialized.ForumInfo.Id > 0 && csForum.SectionID != postSerialized.ForumInfo.Id)
				{
					message = "The current Uri does not match the Section.ID property provided";
					return false;
				}
				if (postSerialized.ForumInfo.Id > 0 && csThread.SectionID != postSerialized.ForumInfo.Id)
				{
					message = "The current Parent Post Section does not match the Section.ID property provided";
					return false;
				}
			}
			// Even without ForumInfo, a forum from the URL must be the one that holds the thread.
			if (csForum != null && csForum.SectionID != csThread.SectionID)
			{
				message = "The current Uri does not match the Section.ID property provided";
				return false;
			}
			
			// With no forum named anywhere, the thread's own section is used, cast to Forum.
			if (csForum == null)
				csForum = (Discussions.Components.Forum) csThread.Section;
			if (csForum == null || csForum.SectionID <= 0)
			{
				message = "Unable to located the Section to which the post is to be added, invalid Uri or Post.Section property";
				return false;
			}

			//Do they have access to do this action
			if (!ForumPermission.Validate(csForum, Permission.CreateReply, CSContext.Current.User, csThread))
			{
				// CreateReply is checked against the forum with the thread as context; edit rights
				// on the post are checked separately in UpdatePost.
				message = "You are not allowed to add a reply";
				return false;
			}

			return message.Length == 0;
		}

        /// <summary>
        /// Checks run in order and stop at the first failure: no id, a Body, a thread from the URL
        /// or body, matching thread and forum ids, a forum, an unlocked thread, then CreateReply
        /// rights. A Subject is not required because PostPost generates one.
        /// </summary>
        private bool ValidatePostPost(RequestInfo ri, ForumPostSerialized postSerialized, out string message)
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

			Discussions.Components.Thread csThread = null;
			Discussions.Components.Forum csForum = null;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
			{
				// get thread id from url first
				var child = ParseSubRequest(ri);
				// The thread id is read from the sub-request under the threads precondition, and
				// the forum from that sub-request's own forums precondition.
				if (ForumPostSerialized.HasId(child.QueryOptions))
					csThread = Discussions.Components.Threads.GetThread(int.Parse(child.QueryOptions[0]));

				if (child.PreConditions.Count > 0 && child.PreConditions.Contains("forums"))
				{
					// get forum id from uri
					var grandChild = ParseSubRequest(child);
					if (ForumSerialized.HasId(grandChild.QueryOptions))
						csForum = GetForum(grandChild);
				}
			}

			// get thread id from body if we still don't have it
			if (csThread == null && postSerialized.Thread != null)
				csThread = Discussions.Components.Threads.GetThread(postSerialized.Thread.Id);

			// Example: URL thread 7 with body Thread.Id 8 fails.
			if (csThread != null && postSerialized.Thread != null && csThread.ThreadID != postSerialized.Thread.Id)
			{
				message = "The current Uri does not match the Thread.ID property provided";
				return false;
			}

			// A thread with ThreadID 0 or less counts as missing.
			if (csThread == null || csThread.ThreadID <= 0)
			{
				message = "Unable to located the Thread ID to which the post is to be added, invalid Uri or Post.Thread property";
				return false;
			}
                
			// if forum was specified
            if (csForum == null && postSerialized.ForumInfo != null)
			{
				csForum = Discussions.Components.Forums.GetForum(postSerialized.ForumInfo.Id, false, true);
			}

			// some basic invalid/valid combos to check against
			if (csForum != null && postSerialized.ForumInfo != null)
			{
				// Example: URL forum 4 with ForumInfo.Id 5 fails here; ForumInfo.Id 0 skips both
				// comparisons in this block.
				if (postSerialized.ForumInfo.Id > 0 && csForum.SectionID != postSerialized.ForumInfo.Id)
				{
					message = "The current Uri does not match the Section.ID property provided";
					return false;
				}

				if (postSerialized.ForumInfo.Id > 0 && csThread.SectionID != postSerialized.ForumInfo.Id)
				{
					message = "The current Parent Post Section does not match the Section.ID property provided";
					return false;
				}
			}
			// Even without ForumInfo, a forum from the URL must be the one that holds the thread.
			if (csForum != null && csForum.SectionID != csThread.SectionID)
			{
				message = "The current Uri does not match the Section.ID property provided";
				return false;
			}

			// With no forum named anywhere, the thread's own section is used, cast to Forum.
			if (csForum == null)
				csForum = (Discussions.Components.Forum)csThread.Section;
			if (csForum == null || csForum.SectionID <= 0)
			{
				message = "Unable to located the Section to which the post is to be added, invalid Uri or Post.Section property";
				return false;
			}

			
			// A locked thread refuses new posts before rights are looked at.
			if(csThread.IsLocked)
			{
				message = "The current Thread is Locked and does not allow new posts";
				return false;
			}

			//Do they have access to do this action
			if (!ForumPermission.Validate(csForum, Permission.CreateReply, CSContext.Current.User, csThread))
			{
				message = "You are not allowed to update the post";
				return false;
			}

			return message.Length == 0;
		}

		// Files
        protected override FilePermission GetFileParentObject(RequestInfo ri, out object fileParent)
        {
            // Rights start at None; under a posts context the post decides them, under a forums
            // context the forum does, and with neither the parent is null and Read is returned.
            var fp = FilePermission.None;

            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
            {
                ForumPost post = null;
                var child = ParseSubRequest(ri);
                if (ForumPostSerialized.HasId(child.QueryOptions))
                {
                    post = Discussions.Components.Posts.GetPost(int.Parse(child.QueryOptions[0]), CSContext.Current.User.UserID, false, false);
                }
                if (post != null)
                {

                    // Write needs EditOwnPost when IsPostedUrl is false and EditOtherPosts when it
                    // is true; failing that, Attach gives Read. A post that is not found leaves
                    // None with a null parent.
                    if (!IsPostedUrl(ri) && CommunityServer.Components.Permissions.ValidatePermissions(post.Section, Permission.EditOwnPost, CSContext.Current.User))
                    {
                        fp = FilePermission.Write;
                    }
                    else if (IsPostedUrl(ri) && CommunityServer.Components.Permissions.ValidatePermissions(post.Section, Permission.EditOtherPosts, CSContext.Current.User))
                    {
                        fp = FilePermission.Write;
                    }
                    else if (CommunityServer.Components.Permissions.ValidatePermissions(post.Section, Permission.Attach, CSContext.Current.User))
                    {
                        fp = FilePermission.Read;
                    }
                }
                fileParent = post;
                return fp;

            }
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums"))
            {
                var child = ParseSubRequest(ri);
                var forum = GetForum(child);
                if (forum != null)
                {
                    // Under a forums context CreatePost gives Write and Attach gives Read; a forum
                    // that is not found leaves None with a null parent.
                    if (CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.CreatePost, CSContext.Current.User))
                    {
                        fp = FilePermission.Write;
                    }
                    else if (CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Attach, CSContext.Current.User))
                    {
                        fp = FilePermission.Read;
                    }
                }
                fileParent = forum;
                return fp;
            }

            fileParent = null;
            return FilePermission.Read;
        }

        protected override bool ValidatePostedFile(RequestInfo ri, object fileParent, out string message)
        {
            // The base validation's message is kept unless one of the checks below replaces it.
            base.ValidatePostedFile(ri, fileParent, out message);

            //check attachment settings
            if (!CSContext.Current.User.IsForumAdministrator)
            {
                // Forum administrators skip both the extension and the size checks.
                var attSettings = ForumConfiguration.Instance().AttachmentSettings;
                if (attSettings.ValidateExtensions)
                {
                    // Only the first uploaded file is examined, and its name must match the
                    // configured ValidationRegex.
                    if (!attSettings.ValidationRegex.IsMatch(ri.Context.Request.Files[0].FileName))
                    {
                        // The configured list is shown comma separated; "jpg;png" is reported as
                        // "jpg,png".
                        message = string.Format("Only files with the following extensions are allowed: {0}", attSettings.Extensions.Replace(";", ","));
                    }
                }
                //attachment size
                if (attSettings.MaxAttachmentSize > 0 && ri.Context.Request.Files[0].ContentLength / 1024 > attSettings.MaxAttachmentSize)
                {
                    // Size is compared in whole kilobytes after integer division: with
                    // MaxAttachmentSize 100, 102,399 bytes gives 99 and 102,400 gives 100, both
                    // passing, while 103,424 gives 101 and fails. A limit of 0 turns the check
                    // off. When both checks fail, this size message replaces the extension
                    // message.
                    message = string.Format("The maximum file size allowed is {0}kB", attSettings.MaxAttachmentSize);
                }
            }

            // The result depends only on whether any message, from the base or from the checks
            // above, is left.
            return message.Length == 0;
        }

        /// <summary>
        /// Does nothing; no file cache is cleared for forum files.
        /// </summary>
        protected override void ClearFileCache(RequestInfo ri, int sectionId, int postId)
        {
        }

		// Extended Attributes
        protected override ExtendedAttributePermission GetExtendedAttributeObject(RequestInfo ri, out ExtendedAttributes eaobj)
        {

            // Posts take precedence over forums; a found object gives Write only to forum
            // administrators, and is still returned with None for anyone else. Outside both
            // contexts the object is null and the right is None.
            ExtendedAttributes obj = null;
            ExtendedAttributePermission eap = ExtendedAttributePermission.None;

            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
            {
                var child = ParseSubRequest(ri);
                if (ForumPostSerialized.HasId(child.QueryOptions))
                {
                    // The post is loaded by the first query option of the sub-request, using the
                    // current user's id.
                    obj = Discussions.Components.Posts.GetPost(int.Parse(child.QueryOptions[0]), CSContext.Current.User.UserID, false, false);
                }


                if (obj != null && CSContext.Current.User.IsForumAdministrator)
                {
                    eap = ExtendedAttributePermission.Write;
                }

            }
            else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums"))
            {
                var child = ParseSubRequest(ri);
                obj = GetForum(child);

                if (obj != null && CSContext.Current.User.IsForumAdministrator)
                {
                    eap = ExtendedAttributePermission.Write;
                }
            }
            
            eaobj = obj;
            return eap;
        }

        protected override string GetExtendedAttributeUrl(ExtendedAttributes eaobj, string key)
        {
            // Forums are tested first, then forum posts; any other object yields null.
            var f = eaobj as CommunityServer.Discussions.Components.Forum;
            if (f != null)
            {
                return urls.ForumAttributeUrl(f.SectionID, key);
            }
            var p = eaobj as CommunityServer.Discussions.Components.ForumPost;
            if (p != null)
            {
                return urls.ForumPostAttributeUrl(p.SectionID, p.ThreadID, p.PostID, key);
            }

            return null;
        }

        protected override void SaveExtendedAttribute(ExtendedAttributes eaobj)
        {
            // The object is saved through whichever type it matches, forum or forum post; any
            // other type is not saved.
            var f = eaobj as Discussions.Components.Forum;
            if (f != null)
            {
                Discussions.Components.Forums.Update(f);
            }

            var p = eaobj as Discussions.Components.ForumPost;
            if (p != null)
            {
                Discussions.Components.Posts.UpdatePost(p, CSContext.Current.User.UserID);
            }

        }

        #region Ratings

        [RestMethod("ratings", RequestType.Get)]
        public ResourceResponse RatingsGet(RequestInfo ri)
        {
            // The rated object is the thread from the threads segment, and the caller needs View
            // in its section.
            var csPost = GetThread(ri);

            if (csPost == null)
                return RequestHandler.ErrorObjectNotFound;

            if (!ForumPermission.Validate(csPost.Section, Permission.View, CSContext.Current.User, null))
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Thread");
            
            UserSerialized user = null;
            // An optional user comes from the first query option, read as a numeric id or as a
            // key.
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                user = UsersFactory.GetUser(int.Parse(ri.QueryOptions[0]));
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                user = UsersFactory.GetUser(ri.QueryOptions[0]);
            }

            // Group, inactive forum and View checks run after the user lookup and answer with the
            // list of messages.
            if (!ValidateThreadRating(csPost, out var message))
                return RequestHandler.ErrorResponse(message);

            ResourceResponse response = new ResourceResponse();
            // With a user, the body is that user's rating of the thread; without one, all ratings
            // of the thread together with the thread's rating URL.
            if (user != null)
                response.Body = Common.Ratings.GetThreadRating(csPost.ThreadID, user.Id);
            else
                response.Body = Common.Ratings.GetRatings(csPost, urls.ForumPostRatingUrl(csPost.SectionID, csPost.ThreadID));

            return response;
        }

        /// <summary>
        /// Three checks, stopping at the first failure: the thread's section must not belong to a
        /// group (HubSectionID above 0), it must be an active forum, and the user must be able to
        /// view it with the post in context.
        /// </summary>
        private bool ValidateThreadRating(ForumPost csPost, out List<string> message)
        {
            message = new List<string>();

            // Validate we can rate the current forum/group - Called On GET/PUT
            if (csPost.Section.HubSectionID > 0)
            {
                message.Add("The post specified appears to be part of a group, invald Uri");
                return false;
            }

            // The section is cast to a Forum, so the active flag is read from the forum itself.
            var csForum = (Discussions.Components.Forum)csPost.Section;
            if (csForum == null || !csForum.IsActive)
            {
                message.Add("The current forum is not enabled");
                return false;
            }
            if (!ForumPermission.Validate(csForum, Permission.View, CSContext.Current.User, csPost))
            {
                message.Add("You do not have permission to view this thread");
                return false;
            }
            return message.Count == 0;
        }

        [RestMethod("ratings", RequestType.Post, true)]
        public ResourceResponse RatingsPost(RequestInfo ri)
        {
            Discussions.Components.ForumPost post = null;

            // The thread comes from the sub-request under the threads precondition; without it
            // post stays null and the result is not found.
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
            {
                var child = ParseSubRequest(ri);
                if (ForumPostSerialized.HasId(child.QueryOptions))
                    post = Discussions.Components.Threads.GetThread(int.Parse(child.QueryOptions[0]));
            }

            // The rating user comes from the first query option as a numeric id or a key; when
            // neither is given, or the lookup finds no one, the current user is used.
            User user = null;
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                user = Users.GetUser(ri.QueryOptions[0]);
            }

            // default to current user
            if (user == null)
            {
                user = CSContext.Current.User;
            }

            if (post == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            if (!ValidateThreadRating(post, out var message))
            {
                return RequestHandler.ErrorResponse(message);
            }

            // Anonymous callers may not rate, checked after the thread validation.
            if (CSContext.Current.User.IsAnonymous)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to rate this item");
            }
            
            // An existing rating above 0 means one is already stored, so the caller is pointed to
            // PUT.
            var result = Common.Ratings.GetThreadRating(post.ThreadID, user.UserID);
            if (result > 0)
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // Get the TypeSerialized Sent In
            object rtso;
            if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out rtso) == false)
            {
                return RequestHandler.ErrorDeserializing(typeof(int));
            }

            // The body is read as text and parsed with -1 as the fallback: "abc" becomes -1 and
            // answers 400, while "0" and "5" are accepted.
            var rating = Globals.SafeInt(rtso.ToString(), -1);

            if (rating < 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, string.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));
            }
            
            // The rating records the resolved user, the thread id and the value; the Location ends
            // with that user's name.
            Components.Rating r = new Components.Rating(RatingType.Thread, post.ThreadID, user, rating);
            Components.Ratings.Rate(r);

            var response = new ResourceResponse {
                StatusCode = HttpStatusCode.Created,
                NewLocation = urls.ForumPostRatingUrl(post.SectionID, post.ThreadID, user.Username),
                Body = rating
            };

            return response;
        }

        [RestMethod("ratings", RequestType.Put, true)]
        public ResourceResponse RatingsPut(RequestInfo ri)
        {
            // Unlike POST, the user must be named in the query options; there is no fallback to
            // the current user.
            Discussions.Components.ForumPost post = null;

            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads"))
            {
                var child = ParseSubRequest(ri);
                if (ForumPostSerialized.HasId(child.QueryOptions))
                    post = Discussions.Components.Threads.GetThread(int.Parse(child.QueryOptions[0]));
            }

            User user = null;
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                user = Users.GetUser(ri.QueryOptions[0]);
            }

            if (post == null || user == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            if (!ValidateThreadRating(post, out var message))
            {
                return RequestHandler.ErrorResponse(message);
            }

            if (!CSContext.Current.User.IsForumAdministrator || user.UserID != CSContext.Current.User.UserID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to change this rating");
            }
            
            // A negative stored rating means none exists, so the caller is pointed to POST.
            var result = Common.Ratings.GetThreadRating(post.ThreadID, user.UserID);
            if (result < 0)
            {
                return RequestHandler.ErrorPostToCreate;
            }

            // Get the Serialized Sent In
            object rtso;
            if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out rtso) == false)
            {
                return RequestHandler.ErrorDeserializing(typeof(int));
            }

            // The same parsing as in RatingsPost applies: anything that does not parse becomes -1
            // and answers 400.
            var rating = Globals.SafeInt(rtso.ToString(), -1);

            if (rating < 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, string.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));
            }

            Components.Rating r = new Components.Rating(RatingType.Thread, post.ThreadID, user, rating);
            Components.Ratings.Rate(r);

            // The response carries only the stored value.
            var response = new ResourceResponse {
                Body = rating
            };

            return response;
        }

        [RestMethod("ratings", RequestType.Delete, true)]
        public ResourceResponse RatingsDelete(RequestInfo ri)
        {
            // Every delete request answers 501.
            return RequestHandler.ErrorResponse(HttpStatusCode.NotImplemented, "Ratings cannot be deleted at this time");
        }

        #endregion

        #region Permissions
        
        /// <summary>
        /// Get the permissions settings for the current forum.
        /// GET forums/permissions
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>A response object indicating the results of the request.</returns>
        [RestMethod("permissions", RequestType.Get)]
        public virtual ResourceResponse PermissionGet(RequestInfo ri)
        {
            var response = new ResourceResponse();

			// The forum comes from the forums segment; when none is found the global permissions,
			// section -1, are listed.
			var forum = GetForum(ri);

            //User access management
            if (!CSContext.Current.User.IsForumAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view permissions");
            }

            ForumPermissionListSerialized forumPermissions;
            if (forum == null)
            {
                forumPermissions = Permissions.GetForumPermissions(-1);   
            } else
            {
                forumPermissions = Permissions.GetForumPermissions(forum.SectionID);
            }

			// With a key in the query options, the first option is matched against role names
			// ignoring case, so "Everyone" matches "everyone"; no match is not found.
			if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
			{
				response.Body = forumPermissions;
			}
			else
			{
                ForumPermissionSerialized p = null;
                foreach (var perm in forumPermissions)
                {
                    if (perm.RoleName.ToLower() == ri.QueryOptions[0].ToLower())
                    {
                        p = perm;
                        break;
                    }
                }
				if (p != null)
				{
					response.Body = p;
				}
				else
				{
					return RequestHandler.ErrorObjectNotFound;
				}
			}

            return response;
        }

		[RestMethod("permissions", RequestType.Put, true)]
		public virtual ResourceResponse PermissionPut(RequestInfo ri)
		{
			//Check post type
			if (!RequestHandler.HasXmlDocType(ri))
			{
				return RequestHandler.ErrorXmlDocType;
			}

			// Updating needs the role name as the key in the query options; without it the caller
			// is told to use POST.
			if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
			{
				return RequestHandler.ErrorPostToCreate;
			}

			//User access management
			if (!CSContext.Current.User.IsForumAdministrator)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to manage permissions");
			}

			//Get the TypeSerialized Sent In
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumPermissionSerialized), out var otso) == false)
			{
				return RequestHandler.ErrorDeserializing(typeof(ForumPermissionSerialized));
			}
			var permission = (ForumPermissionSerialized)otso;

			// Validation fills SectionId, RoleName and RoleId, so SectionId has a value below.
			if (!ValidatePermissionPutPost(ri, permission, out var message))
			{
				return RequestHandler.ErrorValidating(message);
			}

			// The role is read again by the key so name and id take the stored spelling and value.
			var role = Roles.GetRole(ri.QueryOptions[0]);
			permission.RoleName = role.Name;
			permission.RoleId = role.RoleID;

			var cPerm = ForumPermissions.GetForumPermission(permission.SectionId.Value, permission.RoleId);
			// PUT needs an existing permission; a missing one, or one that is only implied for a
			// specific forum (SectionID not -1), has to be created with POST.
			if (cPerm == null || (cPerm.SectionID != -1 && cPerm.Implied))
			{
				return RequestHandler.ErrorPostToCreate;
			}

			try
			{
				var csPermission = Permissions.GetForumPermission(permission);
				// The permission is tagged with the current SettingsID before it is stored.
				csPermission.SettingsID = CSContext.Current.SettingsID;
				
				CommunityServer.Components.Permissions.AddPermission(csPermission);

                // The body is rebuilt from the stored permission together with its section and
                // role URL.
                var response = new ResourceResponse {
                     StatusCode = HttpStatusCode.OK,
					 Body = Permissions.GetForumPermissions(csPermission, urls.ForumPermissionsUrl(csPermission.SectionID, csPermission.Name))
                 };
                return response;
            }
            catch (Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }
        }

		/// <summary>
		/// Fills in and cross-checks the permission: RoleName defaults to the query key, SectionId
		/// comes from the URL forum or is -1 for global, RoleId defaults to the role's id, and
		/// hidden system roles are refused.
		/// </summary>
		private bool ValidatePermissionPutPost(RequestInfo ri, ForumPermissionSerialized p, out string message)
		{
			message = string.Empty;

			// we only want to inspect the query string maybe (post data?)
			if(BasePermissionSerialized.HasKey(ri.QueryOptions) && Globals.IsNullorEmpty(p.RoleName))
				p.RoleName = ri.QueryOptions[0];

			// determine the forum (if we are not at the appropriate context then its global)
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forums"))
			{
				// In a forums context the forum must be found with SectionID above 0; otherwise
				// validation fails.
				var child = ParseSubRequest(ri);
				var csForum = GetForum(child);
				if (csForum != null && csForum.SectionID > 0)
					p.SectionId = csForum.SectionID;
				else
				{
					message = "The forum specified on the url can not be found, invlaid Uri";
					return false;
				}
			}
            else
            {
				// Outside a forums context the permission is global, marked by section -1.
				p.SectionId = -1;
			}

			// The body's role name must equal the query key ignoring case.
			if (BasePermissionSerialized.HasKey(ri.QueryOptions) && p.RoleName.ToLower() != ri.QueryOptions[0].ToLower())
			{
				message = "The current Uri does not match the Permissions.RoleName property provided";
				return false;
			}
			
			// make sure its a valid role
			var role = Roles.GetRole(p.RoleName);
			if (role == null)
			{
				message = "The role name does not appear to be valid";
				return false;
			}
			// An empty RoleId is filled from the role; a different one fails validation.
			if (p.RoleId == Guid.Empty)
				p.RoleId = role.RoleID;
			else if (p.RoleId != role.RoleID)
			{
				message = "The current Uri / RoleName does not match the Permissions.RoleID property provided";
				return false;
			}

			// validate that this is not a hidden role
			if (CommunityServer.Components.Permissions.HiddenRoles.Contains(p.RoleName))
			{
				// Roles in HiddenRoles cannot be changed through this service.
				message = "This is a system role and cannot be modified using this service. Invalid role";
				return false;
			}

			return message.Length == 0;
		}

		[RestMethod("permissions", RequestType.Post, true)]
		public virtual ResourceResponse PermissionPost(RequestInfo ri)
		{
			//Check post type
			if (!RequestHandler.HasXmlDocType(ri))
			{
				return RequestHandler.ErrorXmlDocType;
			}

			if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
			{
				return RequestHandler.ErrorPutToUpdate;
			}

			//User access management
			if (!CSContext.Current.User.IsForumAdministrator)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to manage permissions");
			}

			//Get the TypeSerialized Sent In
			if (Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(ForumPermissionSerialized), out var otso) == false)
			{
				return RequestHandler.ErrorDeserializing(typeof(ForumPermissionSerialized));
			}
			// The cast follows a successful conversion to ForumPermissionSerialized.
			var permission = (ForumPermissionSerialized)otso;

			if (!ValidatePermissionPutPost(ri, permission, out var message))
			{
				return RequestHandler.ErrorValidating(message);
			}

			var role = Roles.GetRole(ri.QueryOptions[0]);
			permission.RoleName = role.Name;
			permission.RoleId = role.RoleID;

			var cPerm = ForumPermissions.GetForumPermission(permission.SectionId.Value, permission.RoleId);
			// An explicit permission already stored for this role on a specific forum blocks the
			// POST; an implied one, or one whose SectionID is -1, does not.
			if (cPerm != null && (cPerm.SectionID != -1 && !cPerm.Implied))
			{
				return RequestHandler.ErrorPutToUpdate;
			}

			try
			{
				var csPermission = Permissions.GetForumPermission(permission);
				CommunityServer.Components.Permissions.AddPermission(csPermission);

				var response = new ResourceResponse {
					StatusCode = HttpStatusCode.Created,
					NewLocation = urls.ForumPermissionsUrl(csPermission.SectionID, csPermission.Name)
				};
				// The body is filled by GetPermissions into a new ForumPermissionSerialized and
				// cast back.
				var serialized = new ForumPermissionSerialized();
				serialized = (ForumPermissionSerialized)Permissions.GetPermissions(csPermission, urls.ForumPermissionsUrl(csPermission.SectionID, csPermission.Name), serialized);
				response.Body = serialized;
				return response;
			}
			catch (Exception ex)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
			}
		}

        /// <summary>
        /// Resets the forum permissions for the current application. (Can't delete default roles, just inherited permissions - ie, permissions only located at section)
        /// DELETE /forums/permissions
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>A response object indicating the results of the request.</returns>
		[RestMethod("permissions", RequestType.Delete, true)]
		public virtual ResourceResponse PermissionDelete(RequestInfo ri)
		{
			if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
				return RequestHandler.ErrorDeleteWithoutID;

			// Only forum-level permissions can be removed; without a forums context the request
			// answers 409.
			if (!BasePermissionSerialized.HasKey(ri.QueryOptions) || ri.PreConditions.Count <= 0 || !ri.PreConditions.Contains("forums"))
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "You cant use this service to delete a default permission, Invalid Uri");

			//User access management
            if (!CSContext.Current.User.IsForumAdministrator)
            {
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to manage permissions");
			}

			var child = ParseSubRequest(ri);
			var forum = GetForum(child);
			if(forum == null)
			{
				return RequestHandler.ErrorObjectNotFound;
			}
			
			// The permission is found by forum id and role name from the first query option; an
			// implied permission is reported as not found.
			var csPermission = Permissions.GetForumPermission(forum.SectionID, ri.QueryOptions[0]);

			if(csPermission == null || csPermission.Implied)
			{
				return RequestHandler.ErrorObjectNotFound;
			}

			try
			{
                // ApplicationType is set to Discussion before the permission is removed.
                csPermission.ApplicationType = ApplicationType.Discussion;
				CommunityServer.Components.Permissions.RemovePermission(csPermission);
                var response = new ResourceResponse {
                    StatusCode = HttpStatusCode.OK
                };
                return response;
            }
            catch (Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }
        }
        #endregion
        
        #region Forum Settings

        // *********************************************************************
        //  SettingsGet
        // ********************************************************************/    
        /// <summary>
        /// Gets the forum  settings for the current application.
        /// GET forums/settings
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>A response object indicating the results of the request.</returns>
        [RestMethod("settings", RequestType.Get, true)]
        public virtual ResourceResponse SettingsGet(RequestInfo ri)
        {
            // Reading forum settings needs forum administrator rights.
            if (!CSContext.Current.User.IsForumAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get forum settings denied.");
            }

            var response = new ResourceResponse {
                Body = Forums.GetForumSettings(ForumConfiguration.Instance())
            };
            return response;
        }

        // *********************************************************************
        //  SettingsPost
        // ********************************************************************/    
        /// <summary>
        /// Updates the forum settings for the current application.
        /// POST forums/settings
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>A response object indicating the results of the request.</returns>
        [RestMethod("settings", RequestType.Post | RequestType.Put, true)]
        public virtual ResourceResponse SettingsPost(RequestInfo ri)
        {
            // The body is converted before rights are checked; anything that is not
            // ForumSettingsSerialized answers 400.
            if (!(Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(ForumSettingsSerialized)) is ForumSettingsSerialized forumSettings))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid forum settings.");
            }
            
            if (!CSContext.Current.User.IsForumAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to update forum settings denied.");
            }

            // The configuration is loaded, overwritten from the body, saved, and then read again
            // so the response shows the stored settings.
            ForumConfiguration FC = ForumConfiguration.Instance(false);
			FC = Forums.PopulateForumConfigurationFromForumSettings(FC, forumSettings);
			FC.Save();

            forumSettings = Forums.GetForumSettings(ForumConfiguration.Instance(false));

            var response = new ResourceResponse {
                Body = forumSettings
            };
            return response;
        }
        #endregion
        #region Most Active Forum Users

        // *********************************************************************
        //  MostActiveUsersGet
        // ********************************************************************/    
        /// <summary>
        /// Gets the most active forum users.
        /// GET mostactiveusers/users
        /// </summary>
        /// <param name="ri">The normalized request information</param>
        /// <returns>A response object indicating the results of the request.</returns>
        [RestMethod("mostactiveusers", RequestType.Get, false)]
        public virtual ResourceResponse MostActiveUsersGet(RequestInfo ri)
        {
            // The query options are passed straight to GetMostActiveUsers; no rights are checked
            // here.
            var response = new ResourceResponse {
                Body = Forums.GetMostActiveUsers(ri.QueryOptions)
            };

            return response;
        }
        #endregion

        #region Common Private Methods

        /// <summary>
        /// Returns null when the forums segment gives no id above 0 or when the lookup throws, and
        /// callers treat null as not found.
        /// </summary>
        private static Discussions.Components.Forum GetForum(RequestInfo ri)
        {
            Discussions.Components.Forum csForum = null;

            var forumId = GetForumId(ri);

            if (forumId > 0)
            {
                try
                {
                    csForum = Discussions.Components.Forums.GetForum(forumId, false, true);
                }
                catch
                {
                    csForum = null;
                }
            }

            return csForum;
        }

        private static int GetForumId(RequestInfo ri)
        {
            return RequestHandler.GetId(ri, "forums");
        }

        private static int GetForumGroupId(RequestInfo ri)
        {
            return RequestHandler.GetId(ri, "forumgroups");
        }

        /// <summary>
        /// Returns null when the threads segment gives no id above 0 or when the lookup throws.
        /// </summary>
        private Discussions.Components.Thread GetThread(RequestInfo ri)
        {
            Discussions.Components.Thread csThread = null;

            var threadId = GetThreadId(ri);

            if (threadId > 0)
            {
                try
                {
                    csThread = Discussions.Components.Threads.GetThread(threadId);
                }
                catch
                {
                    csThread = null;
                }
            }

            return csThread;
        }

        private static int GetThreadId(RequestInfo ri)
        {
            return RequestHandler.GetId(ri, "threads");
        }

		/// <summary>
		/// Returns null for a missing id or a lookup that throws; the lookup passes 0 in the user
		/// position and an extra true flag, unlike the other post lookups, which pass the current
		/// user's id.
		/// </summary>
		private ForumPost GetPost(RequestInfo ri)
		{
			ForumPost post = null;

			var postId = GetPostId(ri);

			if (postId > 0)
			{
				try
				{
					post = Discussions.Components.Posts.GetPost(postId, 0, false, false, true);
				}
				catch
				{
					post = null;
				}
			}

			return post;
		}

		/// <summary>
		/// Reads the id from the replies segment first and falls back to posts when that gives 0,
		/// so routes registered under either name resolve the same post.
		/// </summary>
		private static int GetPostId(RequestInfo ri)
		{
			var postId = RequestHandler.GetId(ri, "replies");
			if(postId == 0)
				postId = RequestHandler.GetId(ri, "posts");
			return postId;
		}

        #endregion
    }
}
