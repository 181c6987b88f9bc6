using System;
using System.Collections.Generic;
using System.Net;

namespace CommunityServer.WebServices.Services.Groups {
	using Blogs = CommunityServer.Blogs;
	using Users = CommunityServer.Components.Users;

	/// <summary>
	/// The services to manage Groups web services
	/// </summary>
	public partial class CSGroupsService : Common.SectionMembershipService {
		#region Private Members

		#region Blogs Comments

		/// <summary>
		/// Fills in PostInfo, GroupInfo and BlogInfo on c when the Uri supplies them and they are
		/// missing, then checks that the ids sent in the body agree with the Uri. The comment
		/// object is changed in place, and the method returns false at the first mismatch.
		/// </summary>
		private bool ValidateBlogCommentContext(Common.Rest.RequestInfo ri, WebServices.Serialization.Groups.GroupBlogCommentSerialized c, out List<string> validationErrors) {
			validationErrors = new List<string>();

			Blogs.Components.WeblogPost csPost = null;
			Blogs.Components.Weblog csBlog = null;
			Hubs.Components.Hub grp = null;

			if (ri.PreConditions.Count > 0) {
				// handle all the precondicitions to look for a parnet post
				if (ri.PreConditions.Contains("posts")) {
					// The sub request is the parent segment of the Uri, so its first query option
					// holds the id of the parent post.
					Common.Rest.RequestInfo subRi = ParseSubRequest(ri);

					// comments and users .....
					if (WebServices.Serialization.Groups.GroupBlogPostSerialized.HasId(subRi.QueryOptions)) {
						// this should exist as it was required to allow for a context validation to pass (in RestService.ValidateRequest)
						//  we still get the Post here as we need to find the Section and related Hub that it is a part of
						csPost = Blogs.Components.WeblogPosts.GetPost(int.Parse(subRi.QueryOptions[0]), false, false, false);
					}

					if (csPost == null) {
						validationErrors.Add("Invlaid Post specified, Invalid Uri");
						return false;
					}
					// Update the members of the comment in case they are empty (this is a precondition for DeSerializable Objects
					if (c.PostInfo == null || c.PostInfo.Id == 0) {
						c.PostInfo = new WebServices.Serialization.Common.PostInfoSerialized();
						c.PostInfo.Id = csPost.PostID;
					}

					// This fails only when the client sent a nonzero Post id that differs from the
					// Uri, because an empty one was just replaced above.
					if (c.PostInfo != null && c.PostInfo.Id != csPost.PostID) {
						validationErrors.Add("The current Uri does not match the Post.ID property provided");
						return false;
					}


					// handle the situation of the Uri /groups/2/blogs/posts/1/comments (which was only validated at the context validation {must have a Group})
					if (subRi.PreConditions.Count > 0 && subRi.PreConditions.Contains("groups")) {
						// we have to get the hub as we will need it to get the containing Blog, as well as use it for validation
						grp = GetHub(ri);
						// get the Group's Blog (Apps will be updated at the Initial Context Validation
						csBlog = (Blogs.Components.Weblog)grp.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Weblog, false);
					}
				}
				else if (ri.PreConditions.Contains("groups")) { 
					// get the Group by ID
					grp = GetHub(ri);
					// get the Group's Blog
					csBlog = (Blogs.Components.Weblog)grp.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Weblog, false);
				} 
				// Perform the Group Validation checks ... to ensure we always have a Group
				if (c.GroupInfo == null || c.GroupInfo.Id == 0) {
					if (grp != null) { 
						c.GroupInfo = GroupsFactory.GetGroupInfo(grp, new WebServices.Serialization.Groups.GroupInfoSerialized());
					}
				} 
				// csBlog is set only in branches that also set grp, so grp is not null when this
				// comparison runs.
				if (c.GroupInfo != null && csBlog != null && c.GroupInfo.Id != grp.SectionID) { 
					validationErrors.Add("The current Uri does not match the GroupInfo.ID property provided");
					return false;
				}
			}
			// preconditions.Count > 0

			// Perform the Group Validation checks ... to ensure we always have a Group

			if (c.GroupInfo == null || c.GroupInfo.Id == 0) {
				// When the Uri had no group, the group is taken from the hub of the post's
				// section.
				if (csPost != null) { 
					c.GroupInfo = GroupsFactory.GetGroupInfo(csPost.Section.Hub, new WebServices.Serialization.Groups.GroupInfoSerialized());
				}
			}

			if (csPost == null && c.PostInfo != null) {
				// get the Post by ID
				csPost = Blogs.Components.WeblogPosts.GetPost(c.PostInfo.Id, false, false, false);
			}

			// The body's group must be the group that owns the parent post, whether the group came
			// from the Uri or from the client.
			if (c.GroupInfo != null && csPost != null && c.GroupInfo.Id != csPost.Section.HubSectionID) { 
				validationErrors.Add("The current Parent Post GroupInfo does not match the GroupInfo.ID property provided");
				return false;
			}

			// BlogInfo is derived from the post's hub only when the client sent none. A supplied
			// BlogInfo is kept as it is.
			if (c.BlogInfo == null && csPost != null) {
				c.BlogInfo = GroupBlogs.GetGroupBlogInfo(csPost.Section.Hub, new WebServices.Serialization.Groups.GroupBlogInfoSerialized());
			}

			if (validationErrors.Count > 0) {
				return false;
			} 


			return true;
		}

		/// <summary>
		/// The order matters: doc type, then deserializing, then the id check, context validation,
		/// input validation, replacing the author, rule validation, and finally the save. Context
		/// validation fills in the ids that the later steps read.
		/// </summary>
		private Common.Rest.ResourceResponse BlogPostCommentPost(Common.Rest.RequestInfo ri) {
			// for now all POST requests must have the XmlDocType 
			if (!Common.Rest.RequestHandler.HasXmlDocType(ri)) {
				return Common.Rest.RequestHandler.ErrorXmlDocType;
			}

			// Deserialize the object from the stream
			object serializedObject;

			if (!WebServices.Serialization.Common.Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(WebServices.Serialization.Groups.GroupBlogCommentSerialized), out serializedObject)) {
				return Common.Rest.RequestHandler.ErrorDeserializing(typeof(WebServices.Serialization.Groups.GroupBlogCommentSerialized));
			}

			WebServices.Serialization.Groups.GroupBlogCommentSerialized comment = (WebServices.Serialization.Groups.GroupBlogCommentSerialized)serializedObject;

			// Cannot Create with an explicit ID ... must use a PUT
			if (WebServices.Serialization.Common.PostInfoSerialized.HasId(ri.QueryOptions)) {
				return Common.Rest.RequestHandler.ErrorPutToUpdate;
			}

			// Perform a Context Validation to ensure the resource exists (to will transfer
			List<string> validationErrors;
			if (!ValidateBlogCommentContext(ri, comment, out validationErrors)) {
				return Common.Rest.RequestHandler.ErrorResponse(validationErrors);
			}

			// update the date of the comment to now
			comment.Date = DateTime.Now;

			// get these, just in case this is an anonymous user that has passed these in
			string username = null;
			// The anonymous name and email are captured here because AuthorInfo is replaced
			// further down, and the submitted values would otherwise be lost.
			string email = null;

			// Anonymous user updates
			if (Components.CSContext.Current.User.IsAnonymous && comment.AuthorInfo != null) {
				username = comment.AuthorInfo.SubmittedUsername;
				email = comment.AuthorInfo.Endpoint;
			}


			// perform validation of user input
			if (!ValidateBlogComment(ri, comment, out validationErrors)) {
				return Common.Rest.RequestHandler.ErrorResponse(validationErrors);
			}

			// make sure that the authoring user is from the context
			WebServices.Serialization.Blogs.CommentAuthorInfoSerialized authorInfo = new WebServices.Serialization.Blogs.CommentAuthorInfoSerialized();
			// The author always comes from the current context user, whatever author the body
			// supplied.
			CommunityServer.Components.User user = CommunityServer.Components.CSContext.Current.User;
			authorInfo.Id = user.UserID;
			authorInfo.Name = user.Username;
			authorInfo.Url = user.Profile.WebLog;
			comment.AuthorInfo = authorInfo;

			if (username != null) {
				comment.AuthorInfo.SubmittedUsername = username;
			}
			else {
				comment.AuthorInfo.SubmittedUsername = String.Empty;
			}
			// update the users info base on the current user
			comment.AuthorInfo = (WebServices.Serialization.Blogs.CommentAuthorInfoSerialized)WebServices.Services.Membership.UsersFactory.GetUserInfo(Components.CSContext.Current.User, new WebServices.Serialization.Blogs.CommentAuthorInfoSerialized());

			// The email is applied again after GetUserInfo, because that call replaced AuthorInfo
			// with a new object.
			if (email != null) {
				comment.AuthorInfo.Endpoint = email;
			}

			// validate user based licensing conditions and other rules that are used in the Blogs for validation
			if (!ValidateBlogCommentPost(ri, comment, out validationErrors)) {
				return Common.Rest.RequestHandler.ErrorResponse(validationErrors);
			}
			// Transfer the serialized object to a CS Object
			Blogs.Components.WeblogPost csPost = WebServices.Services.Groups.GroupBlogComments.PopulateWeblogPostFromComment(new Blogs.Components.WeblogPost(), comment);

			// if not excerpt.... let CS generate it
			csPost.Excerpt = String.Empty;

			// The section and parent of the new post come from the comment fields that were
			// validated above.
			Blogs.Components.Weblog blog = (Blogs.Components.Weblog)csPost.Section;
			Blogs.Components.WeblogPost parentPost = Blogs.Components.WeblogPosts.GetPost(csPost.ParentID, true, false, true);

			// calc if this needs to be moderated
			csPost.IsApproved = !blog.IsPostModerated(parentPost, Components.CSContext.Current.User);

			// this is a comment
			csPost.PostType = Components.PostContentType.Comment;
			// Both type fields are set so that the new post is stored as a blog comment rather
			// than as a blog post.
			csPost.BlogPostType = Blogs.Components.BlogPostType.Comment;
			// make sure this post happens now
			csPost.UserTime = csPost.PostDate = DateTime.Now;

			if (!String.IsNullOrEmpty(csPost.TitleUrl) && !csPost.TitleUrl.StartsWith("http://") && !csPost.TitleUrl.StartsWith("https://")) {
				csPost.TitleUrl = "http://" + csPost.TitleUrl;
			}

			int postID = 0;
			// Create the new post with favorites notification support
			Blogs.Components.BlogPostResults ret;
			System.Exception ex = null;
			// Any exception from Add is mapped to Failed. The exception is kept so that the 409
			// response can carry its detail.
			try {
				ret = Blogs.Components.WeblogPosts.Add(csPost, Components.CSContext.Current.User, out postID);
			} catch (Exception e) {
				ret = Blogs.Components.BlogPostResults.Failed;
				ex = e;
			}

			
			switch (ret) {
				case Blogs.Components.BlogPostResults.DuplicatePostBody:
					return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post body is a duplicate");

				case Blogs.Components.BlogPostResults.DuplicatePostName:
					return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post name is a duplicate");

				case Blogs.Components.BlogPostResults.Failed:
					// when we dont know the reason for a failth, send back more context (no reports)
					if (ex != null) { 
						return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Conflict, ex);
					} else { 
						return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "There was an unknown error saving the Post");
					}

				case Blogs.Components.BlogPostResults.OK:
					// The post is reloaded by its new id to build the response body and the
					// Location url.
					csPost = Blogs.Components.WeblogPosts.GetPost(postID, true, false, true);
					var response = new Common.Rest.ResourceResponse();
					response.StatusCode = HttpStatusCode.Created;
					response.NewLocation = urls.BlogCommentUrl(csPost.SectionID, csPost.ParentID, csPost.PostID);
					response.Body = GroupBlogComments.GetComment(csPost);
					return response;

				// Any result not handled above, including permission style results, is returned as
				// 403.
				default:
					return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You cannot create a new Comment using this API");
			}
		}


		/// <summary>
		/// This repeats the post, group and blog resolution of the context check. A post, a group
		/// and a blog must all be found. The parent must be an unlocked BlogPost or Article, the
		/// user needs CreateComment permission, and the body must not be empty.
		/// </summary>
		private bool ValidateBlogCommentPost(Common.Rest.RequestInfo ri, WebServices.Serialization.Groups.GroupBlogCommentSerialized c, out List<string> validationErrors) {
			validationErrors = new List<string>();

			Blogs.Components.WeblogPost csPost = null;
			Hubs.Components.Hub hub = null;
			Blogs.Components.Weblog csBlog = null;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts")) {
				Common.Rest.RequestInfo subRi = ParseSubRequest(ri);

				// comments and users .....
				if (WebServices.Serialization.Common.PostInfoSerialized.HasId(subRi.QueryOptions)) {
					// this should exist as it was required to allow for a context validation to pass (in RestService.ValidateRequest)
					//  we still get the Post here as we need to find the Section and related Hub that it is a part of
					csPost = Blogs.Components.WeblogPosts.GetPost(int.Parse(subRi.QueryOptions[0]), false, false, false);
				}
				
				// handle the situation of the Uri /groups/2/blogs/posts/1/comments (which was only validated at the context validation {must have a Group})
				if (subRi.PreConditions.Count > 0 && subRi.PreConditions.Contains("groups")) {
					// we have to get the hub as we will need it to get the containing Blog, as well as use it for validation
					hub = GetHub(ri);
					// get the Group's Blog (Apps will be updated at the Initial Context Validation
					csBlog = (Blogs.Components.Weblog)hub.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Weblog, false);
					// Get the actual Post to use with the validation
					Blogs.Components.WeblogPosts.GetPost(int.Parse(subRi.QueryOptions[0]), false, false, false);
				}
			}
			// The group is needed even without a post in the Uri, because the blog cannot be
			// reached without it.
			if (hub == null && ri.PreConditions.Contains("groups")) {
				// We still dont have a hub, but we need it for validation (we need to validate the Group existence as we cannot get to the Blog if its not valid)
				hub = GetHub(ri);
			}



			if (csPost == null && c.PostInfo != null) {
				// get the Post by ID
				csPost = Blogs.Components.WeblogPosts.GetPost(c.PostInfo.Id, false, false, false);
			}

			// we should have a Post by now from the Provided Uri if one was provided
			if (csPost != null && hub == null) { 
				// get this from the post (which Context Validation has validated
				hub = csPost.Section.Hub;
			}

			if (csPost != null && csBlog == null) {
				// also get the hub from the Row as well ...
				csBlog = (Blogs.Components.Weblog)csPost.Section;
			}

			if (hub == null) {
				validationErrors.Add("Unable to detnermin the group to which the blog post belongs, Invlaid Uri");
				return false;
			}
			if (csPost != null && c.PostInfo != null && csPost.PostID != c.PostInfo.Id) {
				validationErrors.Add("The current Uri does not match the Post.ID property provided");
				return false;
			}
			// A post id of zero or below is treated the same as a missing post.
			if (csPost == null || csPost.PostID <= 0) {
				validationErrors.Add("Unable to located the Post ID to which the comment is to be added, invalid Uri or Post.Parent property");
				return false;
			}
			if (csBlog == null && c.BlogInfo != null) {
				csBlog = (Blogs.Components.Weblog)hub.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Weblog, false);
			}
			if (hub != null && c.GroupInfo != null) { 
				// csBlog cannot be null here: the check above ensured csPost exists, so csBlog was
				// already taken from its section.
				if (c.GroupInfo.Id > 0 && csBlog.HubSectionID != c.GroupInfo.Id) {
					validationErrors.Add("The current Uri does not match the GroupInfo.ID property provided");
					return false;
				}
				if (csPost.Section.HubSectionID != c.GroupInfo.Id) {
					validationErrors.Add("The current Parent Post Group Id does not match the GroupInfo.ID property provided");
					return false;
				}
			}
			// The blog resolved from the Uri must be the section that actually holds the parent
			// post.
			if (csBlog != null && (csBlog.SectionID != csPost.SectionID)) {
				validationErrors.Add("The current Uri does not match the BlogInfo.ID property provided");
				return false;
			}
			if (csBlog == null) {
				csBlog = (Blogs.Components.Weblog)csPost.Section; 
			}
			if (csBlog == null || csBlog.SectionID <= 0) {
				validationErrors.Add("Unable to located the BlogInfo to which the comment is to be added, invalid Uri or Post.BlogInfo property");
				return false;
			}
			if (
				csPost.BlogPostType != Blogs.Components.BlogPostType.BlogPost && 
				csPost.BlogPostType != Blogs.Components.BlogPostType.Article
			) { 
				validationErrors.Add("The Comment Parent is not a Blog Post or Article");
				return false;
			}

			if (csPost.IsLocked) {
				validationErrors.Add("The current Parent Post is Locked and does not allow comments");
				return false;
			}
			// validate a user has permissions to create a post in this Group
			if (!Blogs.Components.WeblogPermission.Validate(csBlog, Blogs.Components.WeblogPermissions.CreateComment, Components.CSContext.Current.User, csPost)) {
				validationErrors.Add("You are not allowed to create a comment");
				return false;
			}
			// A missing body is recorded without returning early, so the final count decides the
			// result.
			if (String.IsNullOrEmpty(c.Body)) {
				validationErrors.Add("A Body is required to add a post");
			}

			return validationErrors.Count == 0;
		}


		/// <summary>
		/// The id in the Uri is the comment's own post id, and the comment is deleted like any
		/// other post.
		/// </summary>
		private Common.Rest.ResourceResponse BlogPostCommentDelete(Common.Rest.RequestInfo ri) {
			// Cannot Delete anything without an ID
			if (!WebServices.Serialization.Common.PostInfoSerialized.HasId(ri.QueryOptions)) {
				return Common.Rest.RequestHandler.ErrorDeleteWithoutID;
			}

			return BlogPostDelete(int.Parse(ri.QueryOptions[0]));
		}
		#endregion

		#region TrackBacks
		/// <summary>
		/// Gets trackbacks
		/// </summary>
		/// <example>
		///	OK		http://localhost/CommunityServer/Services/Rest.ashx/groups/trackbacks/5
		/// OK		http://localhost/CommunityServer/Services/Rest.ashx/groups/2/blogs/posts/1/trackbacks
		///	OK		http://localhost/CommunityServer/Services/Rest.ashx/groups/2/blogs/posts/1/trackbacks/20
		/// OK		http://localhost/CommunityServer/Services/Rest.ashx/groups/2/blogs/posts/1/trackbacks?postid=20
		///	OK		http://localhost/CommunityServer/Services/Rest.ashx/groups/2/blogs/posts/1/trackbacks?postdate=10/6/2007^
		///	OK		http://localhost/CommunityServer/Services/Rest.ashx/groups/2/blogs/posts/1/trackbacks?i=post&n=author&s=date&d=asc&t=10/1/2007&c=100
		/// </example>
		[Common.Rest.RestMethod("trackbacks", WebServices.Serialization.Common.RequestType.GET, true)]
		public virtual Common.Rest.ResourceResponse TrackbacksGet(Common.Rest.RequestInfo ri) {
			Common.Rest.ResourceResponse response = new Common.Rest.ResourceResponse();


			// A direct trackback id takes priority over any parent post in the Uri.
			if (WebServices.Serialization.Groups.GroupBlogPostSerialized.HasId(ri.QueryOptions)) {
				WebServices.Serialization.Groups.GroupBlogTrackbackSerialized trackback = WebServices.Services.Groups.GroupBlogTrackbacks.GetTrackback(int.Parse(ri.QueryOptions[0]));
				if (trackback == null || trackback.Id == 0) {
					return Common.Rest.RequestHandler.ErrorObjectNotFound;
				}
				response.Body = trackback;
				return response;
			} 
			else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts")) {
				// if we have a post, it will be in the parent uri
				Common.Rest.RequestInfo subRi = ParseSubRequest(ri);
				if (!WebServices.Serialization.Groups.GroupBlogPostSerialized.HasId(subRi.QueryOptions)) {
					return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the Post to retrieve trackbacks on, Invalid Uri");
				}
				Blogs.Components.WeblogPost post = Blogs.Components.WeblogPosts.GetPost(int.Parse(subRi.QueryOptions[0]), true, false, true);
				if (post == null) {
					return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid Post specified, Invalid Uri");
				}

				// The post and group filters are added only when the caller did not give them, so
				// explicit query options win.
				if (!ri.HasQueryOption("postid=")) {
					ri.QueryOptions.Add("postid=" + post.PostID);
				}

				if (!ri.HasQueryOption("groupids=")) {
					ri.QueryOptions.Add("groupids=" + post.Section.HubSectionID);
				}
			}

			// With no query options at all, the request returns 404 instead of listing every
			// trackback.
			if (ri.QueryOptions.Count > 0) {
				response.Body = WebServices.Services.Groups.GroupBlogTrackbacks.GetTrackbacks(ri.QueryOptions);
			}
			else {
				return Common.Rest.RequestHandler.ErrorObjectNotFound;
			}

			return response;
		}


		/// <summary>
		/// Handles the deleting a group trackback via the rest api Here
		/// </summary>
		/// <remarks>Same code used for /groups/trackbacks/id and /groups/id/blogs/posts/id/trackbacks/id</remarks>
		/// <param name="ri"></param>
		/// <returns></returns>
		[Common.Rest.RestMethod("trackbacks", WebServices.Serialization.Common.RequestType.DELETE, true)]
		public virtual Common.Rest.ResourceResponse TrackbacksDelete(Common.Rest.RequestInfo ri) {
			// Cannot Delete anything without an ID
			if (!WebServices.Serialization.Groups.GroupBlogPostSerialized.HasId(ri.QueryOptions)) {
				// Only the post id is used. The group and post parts of the Uri are not checked
				// against it.
				return Common.Rest.RequestHandler.ErrorDeleteWithoutID;
			}

			// We can Actually get here in the case of a user and a group, but we dont need anything
			//   more that the post ... posts are Global correct!  All the Post/Group ids would act as a check
			//   to ensure that deletes cannot happen outside of a groups context that was not requested.  But we dont need that now
			return BlogPostDelete(int.Parse(ri.QueryOptions[0]));
		}
		#endregion

		#region Ratings

		/// <summary>
		/// A parent post is required. A user id or key in the query narrows the result to that
		/// user's rating.
		/// </summary>
		public Common.Rest.ResourceResponse BlogPostRatingsGet(Common.Rest.RequestInfo ri) {
			Blogs.Components.WeblogPost post = null; 
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts")) {
				Common.Rest.RequestInfo subRi = ParseSubRequest(ri);
				// get the post info (so we know where to post the call)
				// we have to load a full post in order to check the permissions
				if (WebServices.Serialization.Common.PostInfoSerialized.HasId(subRi.QueryOptions)) {
					// The third argument depends on whether the current user is a blog
					// administrator.
					post = Blogs.Components.WeblogPosts.GetPost(int.Parse(subRi.QueryOptions[0]), true, !Components.CSContext.Current.User.IsBlogAdministrator, true);
				}
			} else { 
				return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "You must provide the post for which you are looking for ratings");
			}
			// if we have a user, the Query will be the id or username
			WebServices.Serialization.Membership.UserSerialized queryUser = null;
			// The user is looked up by numeric id first, then by key. Both read the first query
			// option.
			if (WebServices.Serialization.Membership.UserSerialized.HasId(ri.QueryOptions)) {
				queryUser = WebServices.Services.Membership.UsersFactory.GetUser(int.Parse(ri.QueryOptions[0]));
			} else if (WebServices.Serialization.Membership.UserSerialized.HasKey(ri.QueryOptions)) {
				queryUser = WebServices.Services.Membership.UsersFactory.GetUser(ri.QueryOptions[0]);
			} 

			if (post == null) {
				return Common.Rest.RequestHandler.ErrorObjectNotFound;
			}
			List<string> message;
			if (!ValidateBlogRating(post, out message)) {
				return Common.Rest.RequestHandler.ErrorResponse(message);
			}

			var response = new Common.Rest.ResourceResponse();

			// With a user, the result is that user's rating on the post's thread. Otherwise the
			// result is all ratings, with a link to each.
			if (queryUser != null) { 
				response.Body = Common.Ratings.GetThreadRating(post.ThreadID, queryUser.Id);
			} else { 
				response.Body = Common.Ratings.GetRatings(post, urls.GroupBlogPostRatingUrl(post.Section.HubSectionID, post.PostID));
			}

			return response;
		}

		/// <summary>
		/// Rating is only allowed when the post belongs to a group (HubSectionID 1 or more), the
		/// group's blog exists and is active, ratings are enabled on the blog, and the user can
		/// view the hub.
		/// </summary>
		private bool ValidateBlogRating(Blogs.Components.WeblogPost csPost, out List<string> message) {
			message = new List<string>();
			if (csPost.Section.HubSectionID < 1) {
				message.Add("The post specified does not appear to be part of a group, invald Uri");
				return false;
			}

			// check the blog to see if ratings are enabled
			Blogs.Components.Weblog blog = (Blogs.Components.Weblog)csPost.Section.Hub.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Weblog, false);
			if (blog == null || !blog.IsActive) {
				message.Add("The current blog is not enabled");
				return false;
			}
			if (!blog.EnableRatingsDefault) {
				message.Add("The current blog does not have ratings enalbed");
				return false;
			}
			// by default ... cs rating only works on the front page ... see: PostList.aspx.cs
			if (!Hubs.Components.HubPermission.Validate(blog.Hub, Hubs.Components.HubPermissions.View, Components.CSContext.Current.User, csPost)) {
				message.Add("You do not have permission to view this post");
				return false;
			}
			return message.Count == 0;
		}

		/// <summary>
		/// Posts a new Rating to a blog post
		/// 
		/// POST
		///		URI:	/groups/2/blogs/posts/22/ratings
		///		Body:	`4`
		///		Headers:
		///			Content-Type:	text/xml; charset=utf-8
		///		Auth:		Token base 64 encoded `username:sha1key`
		///	RESULT
		///		200 OK		Rating
		///	  OR
		///		400 Bad Request - Content-Type not specified in the correct format
		///		401 Unauthorized - Authorization header is missing
		///		403 Forbidden - Invalid UserName or Key
		///		500 Internal Server Error - General error
		/// </summary>
		/// <param name="ri"></param>
		/// <returns></returns>
		private Common.Rest.ResourceResponse BlogPostRatingsPost(Common.Rest.RequestInfo ri) {
			// POST creates the first rating for a user. When no user is given, it rates as the
			// current user.
			Blogs.Components.WeblogPost csPost = null;
			if (ri.PreConditions.Count > 0) {
				if (ri.PreConditions.Contains("posts")) {
					Common.Rest.RequestInfo subRi = ParseSubRequest(ri);
					// get the post info (so we know where to post the call)
					// we have to load a full post in order to check the permissions
					if (WebServices.Serialization.Common.PostInfoSerialized.HasId(subRi.QueryOptions)) {
						csPost = Blogs.Components.WeblogPosts.GetPost(int.Parse(subRi.QueryOptions[0]), true, !Components.CSContext.Current.User.IsBlogAdministrator, true);
					}
				}
			}
			CommunityServer.Components.User user = null;

			if (WebServices.Serialization.Membership.UserSerialized.HasId(ri.QueryOptions)) {
				user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
			} else if (WebServices.Serialization.Membership.UserSerialized.HasKey(ri.QueryOptions)) {
				user = Users.GetUser(ri.QueryOptions[0]);
			}
			// When there is no user query option, or the lookup failed, the rating is made for the
			// current user.
			if (user == null) {
				user = Components.CSContext.Current.User;
			} 
			
			if (csPost == null) {
				return Common.Rest.RequestHandler.ErrorObjectNotFound;
			}

			List<string> message;
			if (!ValidateBlogRating(csPost, out message)) {
				return Common.Rest.RequestHandler.ErrorResponse(message);
			}


			// Anonymous users are always refused, and so are posts with ratings turned off, even
			// after the blog level checks pass.
			if (Components.CSContext.Current.User.IsAnonymous || !csPost.EnableRatings) {
				return Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to rate this item");
			}
			// verify this is the users rating 
			if (!Components.CSContext.Current.User.IsBlogAdministrator && user.UserID != Components.CSContext.Current.User.UserID) {
				return Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to rate this item");
			}
			// A rating above zero means the user has already rated, so the client must use PUT. A
			// stored value of 0 counts as no rating.
			int currentUserRating = Common.Ratings.GetThreadRating(csPost.ThreadID, user.UserID);
			if (currentUserRating > 0) {
				return Common.Rest.RequestHandler.ErrorPutToUpdate;
			}
			// Deserialize the object from the stream
			object serializedObject;
			if (!WebServices.Serialization.Common.Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out serializedObject)) {
				return Common.Rest.RequestHandler.ErrorDeserializing(typeof(int));
			}
			// Unparsable values become -1 through the default and are rejected. A value of 0 is
			// accepted.
			int rating = Components.Globals.SafeInt(serializedObject.ToString(), -1);
			if (rating < 0) {
				return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, String.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));
			}
			// Ratings are keyed by the post's ThreadID, with the Forum rating type.
			Components.Rating csRating = new CommunityServer.Components.Rating(Components.RatingType.Forum, csPost.ThreadID, user, rating);

			Components.Ratings.Rate(csRating);

			// Send back a Rating Linkable & Option Resource
			Common.Rest.ResourceResponse response = new Common.Rest.ResourceResponse();
			response.StatusCode = HttpStatusCode.Created;
			// The Location of the new rating ends with the rated user's name.
			response.NewLocation = urls.GroupBlogPostRatingUrl(csPost.Section.HubSectionID, csPost.PostID, user.Username);
			response.Body = rating;
			return response;
		}

		/// <summary>
		/// PUT changes an existing rating. Unlike POST, it needs the user to be named explicitly in
		/// the Uri.
		/// </summary>
		private Common.Rest.ResourceResponse BlogPostRatingsPut(Common.Rest.RequestInfo ri) { 
			Blogs.Components.WeblogPost csPost = null;
			if (ri.PreConditions.Count > 0) {
				if (ri.PreConditions.Contains("posts")) {
					Common.Rest.RequestInfo subRi = ParseSubRequest(ri);
					// get the post info (so we know where to post the call)
					// we have to load a full post in order to check the permissions
					if (WebServices.Serialization.Common.PostInfoSerialized.HasId(subRi.QueryOptions)) {
						csPost = Blogs.Components.WeblogPosts.GetPost(int.Parse(subRi.QueryOptions[0]), true, !Components.CSContext.Current.User.IsBlogAdministrator, true);
					}
				}
			}
			CommunityServer.Components.User user = null;
			if (WebServices.Serialization.Membership.UserSerialized.HasId(ri.QueryOptions)) {
				user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
			} else if (WebServices.Serialization.Membership.UserSerialized.HasKey(ri.QueryOptions)) {
				user = Users.GetUser(ri.QueryOptions[0]);
			}
			// A missing user fails here with 404, rather than falling back to the current user.
			if (csPost == null || user == null) {
				return Common.Rest.RequestHandler.ErrorObjectNotFound;
			}
			List<string> message;
			if (!ValidateBlogRating(csPost, out message)) {
				return Common.Rest.RequestHandler.ErrorResponse(message);
			}
			// verify this is the users rating 
			if (!Components.CSContext.Current.User.IsBlogAdministrator && user.UserID != Components.CSContext.Current.User.UserID) {
				return Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to change this rating");
			}
			// make sure the rating exists
			int currentUserRating = Common.Ratings.GetThreadRating(csPost.ThreadID, user.UserID);
			// A negative stored rating means none exists, so the client must use POST.
			if (currentUserRating < 0) {
				return Common.Rest.RequestHandler.ErrorPostToCreate;
			}
			// Deserialize the object from the stream
			object serializedObject;
			if (!WebServices.Serialization.Common.Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out serializedObject)) {
				return Common.Rest.RequestHandler.ErrorDeserializing(typeof(int));
			}
			// The same parsing rule as in POST applies: -1 marks a bad value and 0 is allowed.
			int rating = Components.Globals.SafeInt(serializedObject.ToString(), -1);
			if (rating < 0) {
				return Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, String.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));
			}

			Components.Rating csRating = new CommunityServer.Components.Rating(Components.RatingType.Forum, csPost.ThreadID, user, rating);
			Components.Ratings.Rate(csRating);

			// Send back a Rating Linkable & Option Resource
			Common.Rest.ResourceResponse response = new Common.Rest.ResourceResponse();
			response.Body = rating;
			return response;
		}
		#endregion
		#endregion
	}
}
