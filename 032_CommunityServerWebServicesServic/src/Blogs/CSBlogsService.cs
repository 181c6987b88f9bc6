using System;
using System.Collections.Generic;
using System.Web;
using System.Net;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Blogs;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Base;
using CommunityServer.WebServices.Services.Common.Rest;
using c = CommunityServer.Components;
using Users = CommunityServer.Components.Users;

namespace CommunityServer.WebServices.Services.Blogs
{
	public class CSBlogsService : SectionMembershipService
	{
		private readonly ServiceUrls urls = new ServiceUrls(c.CSContext.Current.FullSiteUrl);

		#region Constructors

		public CSBlogsService()
		{
		}

		#endregion

		#region IRestService Members

		protected override string WriteHelp(HttpContext context)
		{
			return "<h1>Welcome to the Blog REST API</h1>";
		}

		#endregion

		#region Blogs

		[RestMethod("blogs", RequestType.Get)]
		public virtual ResourceResponse BlogGet(RequestInfo ri)
		{

			ResourceResponse response = new ResourceResponse();

			int blogGroupId = GetBlogGroupId(ri);

			if (BlogSerialized.HasId(ri.QueryOptions) || BlogSerialized.HasKey(ri.QueryOptions))
			{
				CommunityServer.Blogs.Components.Weblog weblog = GetBlog(ri);

				if (weblog == null)
					return RequestHandler.ErrorObjectNotFound;

				//is this user allowed to view this?
				if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(weblog, CommunityServer.Components.Permission.View, c.CSContext.Current.User, null))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Blog");

				// if they passed in a bloggroup id validate it
				if (blogGroupId > 0 && blogGroupId != weblog.GroupID)
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The BlogGroup Specified is invalid for this blog, Invlaid URI");

				response.Body = BlogsFactory.GetBlog(weblog);
			}
			else
			{
				if (blogGroupId > 0)
					ri.QueryOptions.Add("groupids=" + blogGroupId);

				response.Body = BlogsFactory.GetBlogs(ri.QueryOptions);
			}

			return response;
		}

		[RestMethod("blogs", RequestType.Put, true)]
		public virtual ResourceResponse BlogPut(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//did they specify an ID or Key on the URI
			if (!BlogSerialized.HasId(ri.QueryOptions) && !BlogSerialized.HasKey(ri.QueryOptions))
				return RequestHandler.ErrorPostToCreate;

			// can we get the section based on ID or key in the query options?
			CommunityServer.Blogs.Components.Weblog weblog = GetBlog(ri);
			if (weblog == null || weblog.SectionID <= 0)
				return RequestHandler.ErrorObjectNotFound;

			//ok, we should have something we can deserialize into a blog object, but will it be valid?
			object oblog;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(BlogSerialized), out oblog))
				return RequestHandler.ErrorDeserializing(typeof(BlogSerialized));

			BlogSerialized updated = (BlogSerialized)oblog;

			// now validate the received blog vs the Uri
			string message;
			if (!ValidateBlogPut(ri, updated, out message))
				return RequestHandler.ErrorValidating(message);

			if (!c.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this Blog");

			//ok, we are good to update the blog!
			if (BlogSerialized.HasKey(ri.QueryOptions) && !c.Globals.IsNullorEmpty(updated.Key))
				updated.Key = ri.QueryOptions[0];

			if (BlogSerialized.HasId(ri.QueryOptions) && updated.Id <= 0)
				updated.Id = int.Parse(ri.QueryOptions[0]);

			try
			{
				//go ahead an populate the object
				CommunityServer.Blogs.Components.Weblog temp = BlogsFactory.PopulateWeblogFromBlog(weblog, updated);
				CommunityServer.Blogs.Components.Weblogs.Update(temp);
				CommunityServer.Blogs.Components.Weblogs.ExpireCache(temp);

				//Get the refreshed blog!
				CommunityServer.Blogs.Components.Weblog blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(updated.Id);

				//and return ok
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.OK;
				response.Body = BlogsFactory.GetBlog(blog);
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}

		}

		private static bool ValidateBlogPut(RequestInfo ri, BlogSerialized b, out string message)
		{
			message = string.Empty;

			// if we have an id put it on, we assume they passed in a good thing.
			if (BlogSerialized.HasId(ri.QueryOptions) && b.Id <= 0)
				b.Id = int.Parse(ri.QueryOptions[0]);

			CommunityServer.Blogs.Components.Weblog section;

			// Try to find the blog by ID
			try
			{
				section = CommunityServer.Blogs.Components.Weblogs.GetWeblog(b.Id, false, true);
			}
			catch
			{
				section = null;
			}

			// Try to find the blog by KEY if not found by ID
			if (section == null && !c.Globals.IsNullorEmpty(b.Key))
				section = CommunityServer.Blogs.Components.Weblogs.GetWeblog(b.Key, false, true, true);

			// sanity chec the id between uri and object
			if (BlogSerialized.HasId(ri.QueryOptions) && b.Id != int.Parse(ri.QueryOptions[0]))
			{
				message = "The current Uri does not match the BlogInfo.ID property provided";
				return false;
			}

			// Key Check
			if (BlogSerialized.HasKey(ri.QueryOptions) && !c.Globals.IsNullorEmpty(b.Key))
				b.Key = ri.QueryOptions[0];

			// sanity chec the key between uri and object
			if (BlogSerialized.HasKey(ri.QueryOptions) && b.Key != ri.QueryOptions[0])
			{
				message = "The current Uri does not match the BlogInfo.Key property provided";
				return false;
			}

			// if they didnt' specify a key, stop
			if (c.Globals.IsNullorEmpty(b.Key))
			{
				message = "You must specify a value for Blog Key";
				return false;
			}

			// if its a bad url, stop
			string key;
			CommunityServer.Components.Globals.ValidateApplicationKey(b.Key, out key);
			if (key != b.Key.ToLower())
			{
				message = "Blog Key is not in a URL-friendly format";
				return false;
			}

			//see if there are another blog with this key
			CommunityServer.Blogs.Components.Weblog keySection = CommunityServer.Blogs.Components.Weblogs.GetWeblog(b.Key, false, true, true);

			// if we are in a state that the id passed does not match the key, use the key blog as the winner
			if (section == null && keySection != null) section = keySection;

			// if the key and id blogs are still different, the new key already exists on another blog!
			if (section != null && keySection != null && section.SectionID != keySection.SectionID)
			{
				message = "The specified Key is already in use by a different section";
				return false;
			}

			return message.Length == 0;
		}

		[RestMethod("blogs", RequestType.Post, true)]
		public virtual ResourceResponse BlogPost(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//did they specify an id or key on the uri?
			if (BlogSerialized.HasId(ri.QueryOptions) || BlogSerialized.HasKey(ri.QueryOptions))
				return RequestHandler.ErrorPutToUpdate;

			//ok, we should have something we can deserialize into a weblog object, but will it be valid?
			object oblog;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(BlogSerialized), out oblog))
				return RequestHandler.ErrorDeserializing(typeof(BlogSerialized));

			BlogSerialized updated = (BlogSerialized)oblog;

			// now validate the received blog
			string message;
			if (!ValidateBlogPost(ri, updated, out message))
				return RequestHandler.ErrorValidating(message);

			if (!c.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to create this Blog");

			//ok, we are good to update the blog!
			if (BlogSerialized.HasKey(ri.QueryOptions) && !c.Globals.IsNullorEmpty(updated.Key))
				updated.Key = ri.QueryOptions[0];

			if (BlogSerialized.HasId(ri.QueryOptions) && updated.Id <= 0)
				updated.Id = int.Parse(ri.QueryOptions[0]);

			try
			{
				//go ahead an populate the object
				int id = CommunityServer.Blogs.Components.Weblogs.Add(BlogsFactory.PopulateWeblogFromBlog(new CommunityServer.Blogs.Components.Weblog(), updated));

				// refresh the blog!
				CommunityServer.Blogs.Components.Weblog blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(id);

				// and return ok
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.Created;
				response.NewLocation = urls.BlogUrl(blog.SectionID);
				response.Body = BlogsFactory.GetBlog(blog);
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}

		}

		private static bool ValidateBlogPost(RequestInfo ri, BlogSerialized b, out string message)
		{
			message = string.Empty;

			if (b.Id > 0)
			{
				message = "You cannot specify the section id on create";
				return false;
			}

			if (c.Globals.IsNullorEmpty(b.Key))
			{
				message = "You must specify a value for Blog Key";
				return false;
			}

			string key;
			CommunityServer.Components.Globals.ValidateApplicationKey(b.Key, out key);
			if (key != b.Key.ToLower())
			{
				message = "Blog Key is not in a URL-friendly format";
				return false;
			}

			//see if there are another blog with this key
			CommunityServer.Blogs.Components.Weblog keySection = CommunityServer.Blogs.Components.Weblogs.GetWeblog(b.Key, false, true, true);
			if (keySection != null)
			{
				message = "The specified Key is already in use by a different section";
				return false;
			}

			return message.Length == 0;
		}

		[RestMethod("blogs", RequestType.Delete, true)]
		public virtual ResourceResponse BlogDelete(RequestInfo ri)
		{

			//if we don't have an id query option, don't do anything!
			if (!BlogSerialized.HasId(ri.QueryOptions) && !BlogSerialized.HasKey(ri.QueryOptions))
				return RequestHandler.ErrorDeleteWithoutID;

			CommunityServer.Blogs.Components.Weblog section = GetBlog(ri);
			if (section == null || section.SectionID <= 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Blog does not exist to be deleted");

			if (!c.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this Blog");

			try
			{

				//go ahead an delete the object
				CommunityServer.Blogs.Components.Weblogs.Delete(section);
				CommunityServer.Blogs.Components.Weblogs.ExpireCache(section);

				//and return ok
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.OK;
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}
		}

		#endregion

		#region Posts

		[RestMethod("posts", RequestType.Get)]
		public virtual ResourceResponse PostGet(RequestInfo ri)
		{

			ResourceResponse response = new ResourceResponse();

			if (PostInfoSerialized.HasId(ri.QueryOptions) || PostInfoSerialized.HasKey(ri.QueryOptions) && ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{
				CommunityServer.Blogs.Components.WeblogPost post = GetPost(ri);

				if (post == null)
					return RequestHandler.ErrorObjectNotFound;

				//is this user allowed to view this?

				if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(post.Section, CommunityServer.Components.Permission.View, c.CSContext.Current.User, post))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Post");

				response.Body = BlogPosts.GetPost(post);

				return response;
			}

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{
				CommunityServer.Blogs.Components.Weblog blogWeblog = GetBlog(ri);

				if (blogWeblog == null)
					return RequestHandler.ErrorObjectNotFound;

				ri.QueryOptions.Add("blogids=" + blogWeblog.SectionID);
			}

			if (ri.QueryOptions.Count > 0)
				response.Body = BlogPosts.GetPosts(ri.QueryOptions);
			else
				return RequestHandler.ErrorObjectNotFound;

			return response;
		}

		[RestMethod("posts", RequestType.Put, true)]
		public virtual ResourceResponse PostPut(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//did they specify an id or key on the uri?
			if (!PostInfoSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPostToCreate;

			//ok, we should have something we can deserialize into a weblog object, but will it be valid?
			object opost;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(BlogPostSerialized), out opost))
				return RequestHandler.ErrorDeserializing(typeof(BlogPostSerialized));

			BlogPostSerialized post = (BlogPostSerialized)opost;

			// now validate the received blog
			string message;
			if (!ValidatePostPut(ri, post, out message))
				return RequestHandler.ErrorValidating(message);

			//in order to work the service needs to have a valid Blog ID but it may not exist on the object.
			if (post.BlogInfo == null && ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{				
				RequestInfo ri2 = ParseSubRequest(ri);
				CommunityServer.Blogs.Components.Weblog w = GetBlog(ri2);
				post.BlogInfo = BlogsFactory.GetBlogInfo(w, new BlogInfoSerialized());
			}

			//ensure the id from the uri is the id for the update
			post.Id = int.Parse(ri.QueryOptions[0]);

			// ensure we have a create user - should we check it's a real valid user?
			if (post.UserInfo == null)
				post.UserInfo = CommunityServer.WebServices.Services.Membership.UsersFactory.GetUserInfo(c.CSContext.Current.User);

			// try to update the blog post!
			return UpdatePost(post);
		}

		private bool ValidatePostPut(RequestInfo ri, BlogPostSerialized p, out string message)
		{
			message = string.Empty;

			//ensure the id from the uri is set on the Post object
			if (PostInfoSerialized.HasId(ri.QueryOptions) && p.Id <= 0)
				p.Id = int.Parse(ri.QueryOptions[0]);

			// try to find the post
			CommunityServer.Blogs.Components.WeblogPost csPost;
			try
			{
				csPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(p.Id, false, false, false);
			}
			catch
			{
				csPost = null;
			}

			// ensure we have a valid post
			if (csPost == null || csPost.PostID <= 0)
			{
				message = "The requested Post cannot be found to be updated";
				return false;
			}

			// get the target blog if there was one in the BlogPostSerialized
			CommunityServer.Blogs.Components.Weblog blog = null;

			// get the target blog if there was one in the uri
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{	
				RequestInfo ri2 = ParseSubRequest(ri);
				blog = GetBlog(ri2);
			}

			// don't think we are using this anywhere anymore, but just in case?
			if (blog == null && p.BlogInfo != null)
				blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(p.BlogInfo.Id, true, true);
			else if (blog != null && p.BlogInfo != null && blog.SectionID != p.BlogInfo.Id)
			{
				message = "The current Uri does not match the Post.BlogInfo.ID property provided";
				return false;
			}

			// if we don't have a blog we can't update the post
			if (blog == null)
			{
				message = "Unable to located the Blog to which the Post is to be added, invalid Uri or Post.BlogInfo.ID property";
				return false;
			}

			return message.Length == 0;
		}

		[RestMethod("posts", RequestType.Post, true)]
		public virtual ResourceResponse PostPost(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//did they specify an id or key on the uri?
			if (PostInfoSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPutToUpdate;

			//ok, we should have something we can deserialize into a weblog object, but will it be valid?
			object opost;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(BlogPostSerialized), out opost))
				return RequestHandler.ErrorDeserializing(typeof(BlogPostSerialized));

			BlogPostSerialized post = (BlogPostSerialized)opost;

			// now validate the received blog
			string message;
			if (!ValidatePostPost(ri, post, out message))
				return RequestHandler.ErrorValidating(message);

			CommunityServer.Blogs.Components.Weblog blog = null;

			// fixup the input object if need be from the uri arguements, perhaps I should violate the post object here, but..
			if (post.BlogInfo == null && ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				blog = GetBlog(ri2);
				post.BlogInfo = BlogsFactory.GetBlogInfo(blog, new BlogInfoSerialized());
			}

			// ensure we have a create user - should we check it's a real valid user?
			if (post.UserInfo == null)
				post.UserInfo = CommunityServer.WebServices.Services.Membership.UsersFactory.GetUserInfo(c.CSContext.Current.User);

			//go ahead an populate the object
			CommunityServer.Blogs.Components.WeblogPost temp = BlogPosts.PopulateWeblogPostFromPost(new CommunityServer.Blogs.Components.WeblogPost(), post);

			temp.BlogPostType = CommunityServer.Blogs.Components.BlogPostType.BlogPost;
			temp.PostType = c.PostContentType.Normal;

			if (blog == null)
				blog = (CommunityServer.Blogs.Components.Weblog)temp.Section;			

			//set the permissions
			temp.PostConfig = blog.DefaultPostConfig;
			temp.EnableRatings = blog.EnableRatingsDefault;
			temp.EnableTrackBacks = blog.EnableTrackbacksDefault;
			temp.EnableAllOwnerNotification = blog.EnableAllOwnerNotification;
			temp.FeedbackNotificationType = blog.FeedbackNotificationType;
			temp.ModerationType = blog.ModerationTypeDefault;
			temp.EnableCrossPosting = blog.EnableCrossPostingDefault;
			temp.IsLocked = !blog.EnableCommentsDefault;

			//did we find a section? this should only not be found if they used the collection method on a service without an id in the uri
			if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(temp.Section, CommunityServer.Components.Permission.Post, c.CSContext.Current.User, null))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to add a post");

			// add the post!
			int postId = 0;
			CommunityServer.Blogs.Components.BlogPostResults result;
			Exception exc = null;
			try
			{
				result = CommunityServer.Blogs.Components.WeblogPosts.Add(temp, c.CSContext.Current.User, out postId);
			}
			catch (Exception ex)
			{
				result = CommunityServer.Blogs.Components.BlogPostResults.UnknownError;
				exc = ex;
			}

			switch (result)
			{
				case CommunityServer.Blogs.Components.BlogPostResults.DuplicateBody:
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post body is a duplicate");

				case CommunityServer.Blogs.Components.BlogPostResults.DuplicateName:
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post name is a duplicate");

				case CommunityServer.Blogs.Components.BlogPostResults.UnknownError:
					if (exc != null)
						return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, exc);
					else
						return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "There was an unknown error saving the Post");

				case CommunityServer.Blogs.Components.BlogPostResults.OK:

					// and return ok
					// refresh the blog!

					CommunityServer.Blogs.Components.WeblogPost post2 = CommunityServer.Blogs.Components.WeblogPosts.GetPost(postId, true, false, true);
					ResourceResponse response = new ResourceResponse();
					response.StatusCode = HttpStatusCode.Created;
					response.NewLocation = urls.BlogPostUrl(post2.SectionID, post2.PostID);

					response.Body = BlogPosts.GetPost(post2);
					return response;

				default:
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You cannot create a new Post using this API");
			}
		}

		private bool ValidatePostPost(RequestInfo ri, BlogPostSerialized p, out string message)
		{
			message = string.Empty;

			//did the have an ID?
			if (p.Id > 0)
			{
				message = "You cannot specify the post id on create";
				return false;
			}

			//do we have a title?
			if (c.Globals.IsNullorEmpty(p.Title))
			{
				message = "You must specify a value for Post.Title";
				return false;
			}

			// get the target blog if there was one in the uri
			CommunityServer.Blogs.Components.Weblog blog = null;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				blog = GetBlog(ri2);
			}

			// get the target blog if there was one in the PostSerialized
			if (blog == null && p.BlogInfo != null)
				blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(p.BlogInfo.Id, true, true);

			// if we don't have a blog we can't update the post
			if (blog == null)
			{
				message = "Unable to located the Blog to which the Post is to be added, invalid Uri or Post.BlogInfo.ID property";
				return false;
			}

			return message.Length == 0;
		}

		[RestMethod("posts", RequestType.Delete, true)]
		public virtual ResourceResponse PostDelete(RequestInfo ri)
		{

			//if we don't have an id query option, don't do anything!
			if (!PostInfoSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorDeleteWithoutID;

			return PostDelete(int.Parse(ri.QueryOptions[0]));

		}

		#endregion

		#region Comments

		[RestMethod("comments", RequestType.Get)]
		public virtual ResourceResponse CommentGet(RequestInfo ri)
		{
			ResourceResponse response = new ResourceResponse();

			// grab just 1 comment based on an ID in the uri or an ID and a Post on the Uri
			if (PostInfoSerialized.HasId(ri.QueryOptions))
			{
				CommunityServer.Blogs.Components.WeblogPost comment = GetComment(ri);

				if (comment == null)
					return RequestHandler.ErrorObjectNotFound;

				//is this user allowed to view this?
				if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(comment.Section, CommunityServer.Components.Permission.View, c.CSContext.Current.User, comment))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Comment");

				response.Body = Comments.GetComment(comment);

				return response;
			}

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
			{
				CommunityServer.Blogs.Components.WeblogPost post = GetPost(ri);

				if (post == null)
					return RequestHandler.ErrorObjectNotFound;

				//is this user allowed to view this?
				if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(post.Section, CommunityServer.Components.Permission.View, c.CSContext.Current.User, post))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Post");

				ri.QueryOptions.Add("postid=" + post.PostID);
			}

			if (ri.QueryOptions.Count > 0)
				response.Body = Comments.GetComments(ri.QueryOptions);
			else
				return RequestHandler.ErrorObjectNotFound;

			return response;

		}

		[RestMethod("comments", RequestType.Put, true)]
		public virtual ResourceResponse CommentPut(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//ok, we should have something we can deserialize into a comment object, but will it be valid?
			object ocomment;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(CommentSerialized), out ocomment))
				return RequestHandler.ErrorDeserializing(typeof(CommentSerialized));

			//convert the anonymous object into a comment type
			CommentSerialized cs = (CommentSerialized)ocomment;

			//we need to have a post id on the query to update
			if (!PostInfoSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPostToCreate;

			List<string> validationErrors;

			// ensure the input object has valid references for update
			if (!ValidateCommentContext(ri, cs, out validationErrors))
				return RequestHandler.ErrorResponse(validationErrors);

			//ensure the id from the uri is the id for the update
			cs.Id = int.Parse(ri.QueryOptions[0]);

			//this should cover the input context!
			if (!ValidateComment(ri, cs, out validationErrors))
				return RequestHandler.ErrorResponse(validationErrors);

			//this should last check on the comment to be modified as well as the user permissions
			if (!ValidateCommentPut(ri, cs, out validationErrors))
				return RequestHandler.ErrorResponse(validationErrors);

			//try to actually update the comment.
			return UpdatePost(cs);

		}

		private bool ValidateComment(RequestInfo ri, CommentSerialized c, out List<string> validationErrors)
		{
			validationErrors = new List<string>();

			if (c.PostInfo == null)
				validationErrors.Add("A comment must have a valid reference to the post it is in reply to");
			else if (c.PostInfo.Id <= 0)
				validationErrors.Add("The comments post reference ID must be greater than zero");

			if (c.BlogInfo == null)
				validationErrors.Add("A comment must have a valid reference to the blog it is in reply to");
			else if (c.BlogInfo.Id <= 0)
				validationErrors.Add("The comments blog reference ID must be greater than zero");

			return validationErrors.Count == 0;
		}

		private bool ValidateCommentContext(RequestInfo ri, CommentSerialized c, out List<string> validationErrors)
		{
			validationErrors = new List<string>();

			CommunityServer.Blogs.Components.WeblogPost csPost = null;
			CommunityServer.Blogs.Components.Weblog blog = null;

			// try to get the target info from the context, we'll overwrite them if we don't have them already
			if (ri.PreConditions.Count > 0)
			{
				if (ri.PreConditions.Contains("posts"))
				{
					// get post from uri
					RequestInfo ri2 = ParseSubRequest(ri);
					if (PostInfoSerialized.HasId(ri2.QueryOptions))
						csPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(int.Parse(ri2.QueryOptions[0]), false, false, false);

					if (csPost == null)
					{
						validationErrors.Add("Invlaid Post specified, Invalid Uri");
						return false;
					}

					if (c.PostInfo == null || c.PostInfo.Id == 0)
						c.PostInfo = BlogPosts.GetPostInfo(csPost);

					if (c.PostInfo != null && c.PostInfo.Id != csPost.PostID)
					{
						validationErrors.Add("The current Uri does not match the Post.ID property provided");
						return false;
					}

					// get blog from uri post
					if (ri2.PreConditions.Count > 0 && ri2.PreConditions.Contains("blogs"))
					{
						RequestInfo ri3 = ParseSubRequest(ri2);
						if (BlogSerialized.HasId(ri3.QueryOptions) || BlogSerialized.HasKey(ri3.QueryOptions))
							blog = GetBlog(ri3);
					}

				}
				else if (ri.PreConditions.Contains("blogs"))
				{
					RequestInfo ri2 = ParseSubRequest(ri);
					if (BlogSerialized.HasId(ri2.QueryOptions) || BlogSerialized.HasKey(ri2.QueryOptions))
						blog = GetBlog(ri2);
				}

				// want blog info if we have it
				if (c.BlogInfo == null || c.BlogInfo.Id == 0)
				{
					if (blog != null)
						c.BlogInfo = BlogsFactory.GetBlogInfo(blog, new BlogInfoSerialized());
				}

				// check input for blog vs input post blog
				if (c.BlogInfo != null && blog != null && c.BlogInfo.Id != blog.SectionID)
				{
					validationErrors.Add("The current Uri does not match the BlogInfo.ID property provided");
					return false;
				}

			}

			//fix-up the input context, for comments inthe body.
			if (csPost == null && c.PostInfo != null)
				csPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(c.PostInfo.Id, false, false, false);

			//check input post vs input blog
			if (c.BlogInfo != null && csPost != null && c.BlogInfo.Id != csPost.SectionID)
			{
				validationErrors.Add("The current Parent Post BlogInfo does not match the BlogInfo.ID property provided");
				return false;
			}

			if (c.BlogInfo == null && csPost != null)
				c.BlogInfo = BlogsFactory.GetBlogInfo((CommunityServer.Blogs.Components.Weblog)csPost.Section, new BlogInfoSerialized());


			//at this point blog and csPost should both be null or id to the section where the comment is being added and post we are replying to
			return validationErrors.Count == 0;

		}

		private static bool ValidateCommentPut(RequestInfo ri, CommentSerialized c, out List<string> validationErrors)
		{

			validationErrors = new List<string>();

			// try to find the target comment
			CommunityServer.Blogs.Components.WeblogPost csPost;
			try
			{
				csPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(c.Id, false, false, false);
			}
			catch
			{
				csPost = null;
			}

			//make sure we actually have something to update
			if (csPost == null || csPost.PostID <= 0)
			{
				validationErrors.Add("The requested comment cannot be found to be updated");
				return false;
			}

			//we need to validate the post to be in the blog specified
			CommunityServer.Blogs.Components.WeblogPost parentPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(c.PostInfo.Id, false, false, false);
			CommunityServer.Blogs.Components.Weblog blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(c.BlogInfo.Id, false, true);

			//validate that the parent post is not commentable
			if (parentPost.BlogPostType != CommunityServer.Blogs.Components.BlogPostType.BlogPost && parentPost.BlogPostType != CommunityServer.Blogs.Components.BlogPostType.Article)
			{
				validationErrors.Add("The Comment Parent is not a Blog Post or Article");
				return false;
			}

			if (parentPost.IsLocked)
			{
				validationErrors.Add("The current Parent Post is Locked and does not allow comments");
				return false;
			}

			if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(blog, CommunityServer.Components.Permission.CreateComment, CommunityServer.Components.CSContext.Current.User, parentPost))
			{
				validationErrors.Add("You are not allowed to update a comment");
			}

			return validationErrors.Count == 0;


		}

		[RestMethod("comments", RequestType.Post, true)]
		public virtual ResourceResponse CommentPost(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//ok, we should have something we can deserialize into a weblog object, but will it be valid?
			object ocomment;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(CommentSerialized), out ocomment))
				return RequestHandler.ErrorDeserializing(typeof(CommentSerialized));

			//convert the anonymous object into a post type
			CommentSerialized cs = (CommentSerialized)ocomment;

			//we need to have a post id on the query to update
			if (PostInfoSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPutToUpdate;

			List<string> validationErrors;

			if (!ValidateCommentContext(ri, cs, out validationErrors))
				return RequestHandler.ErrorResponse(validationErrors);

			// setup date for comments only
			cs.Date = DateTime.Now;

			//if we are anonymous, be sure not to overwrite any submitted information before we replace things
			string sub = null;
			string end = null;
			if (c.CSContext.Current.User.IsAnonymous && cs.AuthorInfo != null)
			{
				sub = cs.AuthorInfo.SubmittedUsername;
				end = cs.AuthorInfo.Endpoint;
			}

			if (!ValidateComment(ri, cs, out validationErrors))
				return RequestHandler.ErrorResponse(validationErrors);

			// setup author info
			c.User user = c.CSContext.Current.User;
			CommentAuthorInfoSerialized author = new CommentAuthorInfoSerialized();
			author.Id = user.UserID;
			author.Name = user.Username;
			author.Url = user.Profile.WebLog;
			cs.AuthorInfo = author;

			//overwrite the user specified data
			if (sub != null)
				cs.AuthorInfo.SubmittedUsername = sub;
			else
				cs.AuthorInfo.SubmittedUsername = string.Empty;

			cs.AuthorInfo = (CommentAuthorInfoSerialized)CommunityServer.WebServices.Services.Membership.UsersFactory.GetUserInfo(c.CSContext.Current.User, new CommentAuthorInfoSerialized());

			// reset these back to what they were
			if (end != null)
				cs.AuthorInfo.Endpoint = end;

			if (!ValidateCommentPost(ri, cs, out validationErrors))
				return RequestHandler.ErrorResponse(validationErrors);

			//convert the serialized comment into a native comment
			CommunityServer.Blogs.Components.WeblogPost temp = Comments.PopulateWeblogPostFromComment(new CommunityServer.Blogs.Components.WeblogPost(), cs);

			// summary should be empty
			temp.Excerpt = string.Empty;

			//get parent blog
			CommunityServer.Blogs.Components.Weblog parentBlog = (CommunityServer.Blogs.Components.Weblog)temp.Section; 			
			CommunityServer.Blogs.Components.WeblogPost post = CommunityServer.Blogs.Components.WeblogPosts.GetPost(temp.ParentID, false, false, true);

			// do moderation checks
			if (!cs.IsPublished.HasValue || (!parentBlog.IsOwner(c.CSContext.Current.User.Username) && !c.CSContext.Current.User.IsBlogAdministrator))
				temp.IsApproved = !parentBlog.IsPostModerated(post, c.CSContext.Current.User);

			// can't have a body AND link for posts
			temp.PostType = c.PostContentType.Normal;

			// comment dates don't get set by anyone else
			temp.UserTime = temp.PostDate = DateTime.Now;

			//make sure the titleurl will be a valid url!
			if (!String.IsNullOrEmpty(temp.TitleUrl) && !temp.TitleUrl.StartsWith("http://") && !temp.TitleUrl.StartsWith("https://"))
			{
				temp.TitleUrl = "http://" + temp.TitleUrl;
			}

			// can't have a body AND link for posts
			temp.PostType = c.PostContentType.Normal;

			// set the posttype to comment
			temp.BlogPostType = CommunityServer.Blogs.Components.BlogPostType.Comment;

			//add the comment
			int postId = 0;
			CommunityServer.Blogs.Components.BlogPostResults result;
			Exception exc = null;
			try
			{
				result = CommunityServer.Blogs.Components.WeblogPosts.Add(temp, c.CSContext.Current.User, out postId);
			}
			catch (Exception ex)
			{
				result = CommunityServer.Blogs.Components.BlogPostResults.UnknownError;
				exc = ex;
			}

			switch (result)
			{
				case CommunityServer.Blogs.Components.BlogPostResults.DuplicateBody:
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post body is a duplicate");

				case CommunityServer.Blogs.Components.BlogPostResults.DuplicateName:
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post name is a duplicate");

				case CommunityServer.Blogs.Components.BlogPostResults.UnknownError:
					if (exc != null)
						return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, exc);
					else
						return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "There was an unknown error saving the Post");

				case CommunityServer.Blogs.Components.BlogPostResults.OK:

					// and return ok
					// refresh the blog!

					CommunityServer.Blogs.Components.WeblogPost post2 = CommunityServer.Blogs.Components.WeblogPosts.GetPost(postId, true, false, true);

					ResourceResponse response = new ResourceResponse();
					response.StatusCode = HttpStatusCode.Created;
					response.NewLocation = urls.BlogCommentUrl(post2.SectionID, post2.ParentID, post2.PostID);
					response.Body = Comments.GetComment(post2);
					return response;


				default:
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You cannot create a new Comment using this API");
			}
		}

		private bool ValidateCommentPost(RequestInfo ri, CommentSerialized comment, out List<string> validationErrors)
		{
			validationErrors = new List<string>();

			CommunityServer.Blogs.Components.WeblogPost csPost = null;
			CommunityServer.Blogs.Components.Weblog csBlog = null;

			// get target post from uri
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (PostInfoSerialized.HasId(ri2.QueryOptions))
					csPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(int.Parse(ri2.QueryOptions[0]), false, false, false);

				//check to see if we have the target blog from the uri. The blog should be validated to match the post.					
				if (ri2.PreConditions.Count > 0 && ri2.PreConditions.Contains("blogs"))
				{
					RequestInfo ri3 = ParseSubRequest(ri2);
					if (BlogSerialized.HasId(ri3.QueryOptions) || BlogSerialized.HasKey(ri3.QueryOptions))
						csBlog = GetBlog(ri3);
				}
			}

			//try to find the target post if we didn't get it from uri
			if (csPost == null && comment.PostInfo != null)
				csPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(comment.PostInfo.Id, false, false, false);

			//check the post from the uri vs the post from the object
			if (csPost != null && comment.PostInfo != null && csPost.PostID != comment.PostInfo.Id)
			{
				validationErrors.Add("The current Uri does not match the Post.ID property provided");
				return false;
			}

			//we need to find the post that we are doing whatever we are doing to
			if (csPost == null || csPost.PostID <= 0)
			{
				validationErrors.Add("Unable to located the Post ID to which the comment is to be added, invalid Uri or Post.Parent property");
				return false;
			}

			//get the target blog from the object we overrode it from the target uri above if we have one
			if (csBlog == null && comment.BlogInfo != null)
				csBlog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(comment.BlogInfo.Id, false, true);

			//check the blog from the uri vs the blog from the object we overrode it from the target uri above if we have one
			if (csBlog != null && comment.BlogInfo != null)
			{
				if (comment.BlogInfo.Id > 0 && csBlog.SectionID != comment.BlogInfo.Id)
				{
					validationErrors.Add("The current Uri does not match the BlogInfo.ID property provided");
					return false;
				}

				//ensure the blog of the parent post is the same as the section from the object and uri we did above.
				if (comment.BlogInfo.Id > 0 && csPost.SectionID != comment.BlogInfo.Id)
				{
					validationErrors.Add("The current Parent Post BlogInfo does not match the BlogInfo.ID property provided");
					return false;
				}
			}

			// do final check on blogs and overwrite if empty based on the parent post
			if (csBlog != null && csBlog.SectionID != csPost.SectionID)
			{
				validationErrors.Add("The current Uri does not match the BlogInfo.ID property provided");
				return false;
			}

			if (csBlog == null)
				csBlog = (CommunityServer.Blogs.Components.Weblog)csPost.Section;									


			//throw final checks on valid blog, this is different from sanity post check.
			if (csBlog == null || csBlog.SectionID <= 0)
			{
				validationErrors.Add("Unable to located the BlogInfo to which the comment is to be added, invalid Uri or Post.BlogInfo property");
				return false;
			}

			//validate that the parent post is not commentable
			if (csPost.BlogPostType != CommunityServer.Blogs.Components.BlogPostType.BlogPost && csPost.BlogPostType != CommunityServer.Blogs.Components.BlogPostType.Article)
			{
				validationErrors.Add("The Comment Parent is not a Blog Post or Article");
				return false;
			}

			if (csPost.IsLocked)
			{
				validationErrors.Add("The current Parent Post is Locked and does not allow comments");
				return false;
			}

			if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(csBlog, CommunityServer.Components.Permission.CreateComment, c.CSContext.Current.User, csPost))
			{
				validationErrors.Add("You are not allowed to post a comment");
				return false;
			}

			if (string.IsNullOrEmpty(comment.Body))
				validationErrors.Add("A Body is required to add a post");

			return validationErrors.Count == 0;

		}

		[RestMethod("comments", RequestType.Delete, true)]
		public virtual ResourceResponse CommentDelete(RequestInfo ri)
		{

			//if we don't have an id query option, don't do anything!
			if (!PostInfoSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorDeleteWithoutID;

			return PostDelete(int.Parse(ri.QueryOptions[0]));

		}

		#endregion

		#region Trackbacks

		[RestMethod("trackbacks", RequestType.Get)]
		public virtual ResourceResponse TrackbacksGet(RequestInfo ri)
		{
			ResourceResponse response = new ResourceResponse();

			// grab just 1 comment based on an ID in the uri or an ID and a Post on the Uri
			if (PostInfoSerialized.HasId(ri.QueryOptions))
			{
				CommunityServer.Blogs.Components.WeblogPost trackback = GetTrackback(ri);

				if (trackback == null)
					return RequestHandler.ErrorObjectNotFound;

				//is this user allowed to view this?
				if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(trackback.Section, CommunityServer.Components.Permission.View, c.CSContext.Current.User, trackback))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Trackback");

				response.Body = Trackbacks.GetTrackback(trackback);

				return response;
			}

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
			{
				CommunityServer.Blogs.Components.WeblogPost post = GetPost(ri);

				if (post == null)
					return RequestHandler.ErrorObjectNotFound;

				//is this user allowed to view this?
				if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(post.Section, CommunityServer.Components.Permission.View, c.CSContext.Current.User, post))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Post");

				ri.QueryOptions.Add("postid=" + post.PostID);
			}

			if (ri.QueryOptions.Count > 0)
				response.Body = Trackbacks.GetTrackbacks(ri.QueryOptions);
			else
				return RequestHandler.ErrorObjectNotFound;

			return response;

		}

		[RestMethod("trackbacks", RequestType.Delete, true)]
		public virtual ResourceResponse TrackbacksDelete(RequestInfo ri)
		{

			//if we don't have an id query option, don't do anything!
			if (!PostInfoSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorDeleteWithoutID;

			return PostDelete(int.Parse(ri.QueryOptions[0]));

		}

		#endregion

		#region Referrals

		[RestMethod("referrals", RequestType.Get, true)]
		public virtual ResourceResponse ReferralsGet(RequestInfo ri)
		{

			ResourceResponse response = new ResourceResponse();

			//blog admins only.
			if (!c.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view referrals");

			if (ReferralSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorResponse(HttpStatusCode.NotImplemented, "Cannot retrieve individual referrals");

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
			{
				CommunityServer.Blogs.Components.WeblogPost post = GetPost(ri);

				if (post == null)
					return RequestHandler.ErrorObjectNotFound;

				response.Body = Referrals.GetReferrals(post);

				return response;
			}

			// not supporting getting all referrals across multiple posts
			return RequestHandler.ErrorObjectNotFound;
		}

		#endregion

		#region Ratings

		[RestMethod("ratings", RequestType.Get)]
		public ResourceResponse RatingsGet(RequestInfo ri)
		{
			CommunityServer.Blogs.Components.WeblogPost csPost = GetPost(ri);

			if (csPost == null)
				return RequestHandler.ErrorObjectNotFound;

			//is this user allowed to view this?
			if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(csPost.Section, CommunityServer.Components.Permission.View, c.CSContext.Current.User, csPost))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view this Post");

			//if we have a user, return this user's rating of this post
			UserSerialized user = null;

			if (UserSerialized.HasId(ri.QueryOptions))
				user = CommunityServer.WebServices.Services.Membership.UsersFactory.GetUser(int.Parse(ri.QueryOptions[0]));
			else if (UserSerialized.HasKey(ri.QueryOptions))
				user = CommunityServer.WebServices.Services.Membership.UsersFactory.GetUser(ri.QueryOptions[0]);

			List<string> message;
			if (!ValidateBlogRating(csPost, out message))
				return RequestHandler.ErrorResponse(message);

			//now, finally actaully try to return the ratings
			ResourceResponse rr = new ResourceResponse();
			if (user != null)
				rr.Body = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, user.Id);
			else
				rr.Body = CommunityServer.WebServices.Services.Common.Ratings.GetRatings(csPost, urls.BlogPostRatingUrl(csPost.SectionID, csPost.PostID));

			return rr;

		}

		private bool ValidateBlogRating(CommunityServer.Blogs.Components.WeblogPost csPost, out List<string> message)
		{

			message = new List<string>();

			//was the post a blog sub post
			if (csPost.Section.HubSectionID > 0)
			{
				message.Add("The post specified appears to be part of a group, invald Uri");
				return false;
			}

			CommunityServer.Blogs.Components.Weblog blog = (CommunityServer.Blogs.Components.Weblog)csPost.Section;

			if (blog == null || !blog.IsActive)
			{
				message.Add("The current blog is not enabled");
				return false;
			}

			if (!blog.EnableRatingsDefault)
			{
				message.Add("The current blog does not have ratings enalbed");
				return false;
			}

			//if the user doesn't have access to view this blog they can't rate by default
			if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(blog, CommunityServer.Components.Permission.View, c.CSContext.Current.User, csPost))
			{
				message.Add("You do not have permission to view this post");
				return false;
			}

			return message.Count == 0;
		}


		[RestMethod("ratings", RequestType.Post, true)]
		public ResourceResponse RatingsPost(RequestInfo ri)
		{

			CommunityServer.Blogs.Components.WeblogPost csPost = null;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);

				if (PostInfoSerialized.HasId(ri2.QueryOptions))
					csPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(int.Parse(ri2.QueryOptions[0]), true, !c.CSContext.Current.User.IsBlogAdministrator, true);

			}
			c.User user = null;

			if (UserSerialized.HasId(ri.QueryOptions))
				user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
			else if (UserSerialized.HasKey(ri.QueryOptions))
				user = Users.GetUser(ri.QueryOptions[0]);

			if (user == null)
				user = c.CSContext.Current.User;

			// it's a bad url, no section, no post, no action.
			if (csPost == null)
				return RequestHandler.ErrorObjectNotFound;

			//all sorts of surity check...
			List<string> message;
			if (!ValidateBlogRating(csPost, out message))
				return RequestHandler.ErrorResponse(message);

			if (c.CSContext.Current.User.IsAnonymous || !csPost.EnableRatings)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to rate this item");

			//can't create a rating for someone else
			if (!c.CSContext.Current.User.IsBlogAdministrator && user.UserID != c.CSContext.Current.User.UserID)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to rate this item");

			//does the rating already exist (rating type is always 1 for blogs)
			int value = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, user.UserID);

			if (value > 0)
				return RequestHandler.ErrorPutToUpdate;
			//indicate you need to used put to update

			object ovalue;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out ovalue))
				return RequestHandler.ErrorDeserializing(typeof(int));

			int iValue = c.Globals.SafeInt(ovalue.ToString(), -1);

			if (iValue < 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, string.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));

			c.Rating rating = new c.Rating((c.RatingType)1, csPost.ThreadID, user, iValue);

			c.Ratings.Rate(rating);

			ResourceResponse rr = new ResourceResponse();
			rr.StatusCode = HttpStatusCode.Created;
			rr.NewLocation = urls.BlogPostRatingUrl(csPost.SectionID, csPost.PostID, user.Username);
			rr.Body = iValue;
			return rr;
		}


		[RestMethod("ratings", RequestType.Put, true)]
		public ResourceResponse RatingsPut(RequestInfo ri)
		{

			CommunityServer.Blogs.Components.WeblogPost csPost = null;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (PostInfoSerialized.HasId(ri2.QueryOptions))
					csPost = CommunityServer.Blogs.Components.WeblogPosts.GetPost(int.Parse(ri2.QueryOptions[0]), true, !c.CSContext.Current.User.IsBlogAdministrator, true);

			}
			c.User user = null;

			if (UserSerialized.HasId(ri.QueryOptions))
				user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
			else if (UserSerialized.HasKey(ri.QueryOptions))
				user = Users.GetUser(ri.QueryOptions[0]);

			// it's a bad url, no section, no post, no action.
			if (csPost == null || user == null)
				return RequestHandler.ErrorObjectNotFound;

			//all sorts of surity check...

			List<string> message;
			if (!ValidateBlogRating(csPost, out message))
				return RequestHandler.ErrorResponse(message);

			//can't overwrite someone elses rating
			if (!c.CSContext.Current.User.IsBlogAdministrator && user.UserID != c.CSContext.Current.User.UserID)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to change this rating");

			//we can only update a rating that is already there
			int value = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, user.UserID);

			if (value < 0)
				return RequestHandler.ErrorPostToCreate;
			//indicate you need to used post to create

			object ovalue;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out ovalue))
				return RequestHandler.ErrorDeserializing(typeof(int));

			int iValue = c.Globals.SafeInt(ovalue.ToString(), -1);

			if (iValue < 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, string.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));

			//ok, now we can do what we came here to do, create the rating object and NUKE all the caches
			c.Rating rating = new c.Rating((c.RatingType)1, csPost.ThreadID, user, iValue);

			c.Ratings.Rate(rating);

			//finish up by returning the resource
			ResourceResponse rr = new ResourceResponse();
			rr.Body = iValue;
			return rr;
		}

		[RestMethod("ratings", RequestType.Delete, true)]
		public ResourceResponse RatingsDelete(RequestInfo ri)
		{
			return RequestHandler.ErrorResponse(HttpStatusCode.NotImplemented, "Ratings cannot be deleted at this time");
		}
		#endregion

		#region Permissions

		[RestMethod("permissions", RequestType.Get)]
		public virtual ResourceResponse PermissionGet(RequestInfo ri)
		{
			ResourceResponse response = new ResourceResponse();

			// only blog admins, no exceptions
			if (!CommunityServer.Components.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to view permissions");

			// global permissions
			BlogPermissionListSerialized list;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{
				CommunityServer.Blogs.Components.Weblog section = GetBlog(ri);

				//did we fail to find the section, but there's a URI, don't do anything
				if (section == null)
					return RequestHandler.ErrorObjectNotFound;

				//all permissions for the section, not implied...
				list = CommunityServer.WebServices.Services.Common.Base.Permissions.GetBlogPermissions(section.SectionID);
			}
			else
				//just get the global permission, no section...
				list = CommunityServer.WebServices.Services.Common.Base.Permissions.GetBlogPermissions(-1);

			if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
				response.Body = list;
			else
			{
				BlogPermissionSerialized single = null;

				foreach (BlogPermissionSerialized sec in list)
					if (sec.RoleName.ToLower() == ri.QueryOptions[0].ToLower())
					{
						single = sec;
						break;
					}

				if (single != null)
					response.Body = single;
				else
					return RequestHandler.ErrorObjectNotFound;
			}

			return response;


		}

		[RestMethod("permissions", RequestType.Put, true)]
		public virtual ResourceResponse PermissionPut(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//did they specify a role name or key on the uri if not copout
			if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
				return RequestHandler.ErrorPostToCreate;

			//only blog admins, no exceptions
			if (!CommunityServer.Components.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to manage permissions");

			//ok, we should have something we can deserialize into a weblog object, but will it be valid?
			object opermission;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(BlogPermissionSerialized), out opermission))
				return RequestHandler.ErrorDeserializing(typeof(BlogPermissionSerialized));

			BlogPermissionSerialized permission = (BlogPermissionSerialized)opermission;

			string message;
			if (!ValidatePermissionPutPost(ri, permission, out message))
				return RequestHandler.ErrorValidating(message);

			//final double sanity check, we have to have a valid role
			CommunityServer.Components.Role role = CommunityServer.Components.Roles.GetRole(ri.QueryOptions[0]);
			permission.RoleName = role.Name;
			permission.RoleId = role.RoleID;

			//if they are trying to put a default permission fail the call!
			CommunityServer.Blogs.Components.WeblogPermission check = CommunityServer.Blogs.Components.WeblogPermissions.GetBlogPermission((int)permission.SectionId, permission.RoleId);

			if (check == null || (check.SectionID != -1 && check.Implied))
				return RequestHandler.ErrorPostToCreate;

			//everything looks copacetic
			try
			{
				//update the permissions!
				CommunityServer.Blogs.Components.WeblogPermission blog = CommunityServer.WebServices.Services.Common.Base.Permissions.GetWeblogPermission(permission);

				blog.SettingsID = c.CSContext.Current.SettingsID;
				CommunityServer.Components.Permissions.AddPermission(blog);

				//return ok - perhaps return the object that was updated?
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.OK;

				// fetch it back out
				response.Body = CommunityServer.WebServices.Services.Common.Base.Permissions.GetBlogPermissions(blog, urls.BlogPermissionsUrl(blog.SectionID, blog.Name));
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}
		}

		private bool ValidatePermissionPutPost(RequestInfo ri, BlogPermissionSerialized p, out string message)
		{
			message = string.Empty;

			//ensure the role from the on the uri is set on the Post object
			if (BasePermissionSerialized.HasKey(ri.QueryOptions) && c.Globals.IsNullorEmpty(p.RoleName))
				p.RoleName = ri.QueryOptions[0];

			CommunityServer.Blogs.Components.Weblog blog;

			// this might be good, if it's not empty ensure we have a section id and blog for the parent and use that id!
			if (ri.PreConditions.Count >= 0 && ri.PreConditions.Contains("blogs"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				blog = GetBlog(ri2);

				if (blog != null && blog.SectionID > 0)
					p.SectionId = blog.SectionID;
				else
				{
					message = "The blog specified on the url can not be found, invlaid Uri";
					return false;
				}
			}
			else
				p.SectionId = -1; // set to default folder in the new system there is a special permission id for this

			// someone has to determine where this permission is from, sn passed in on Uri?  passed in on object? or from the parent thread...

			//sanity check we don't have a role name to overwrite
			if (BasePermissionSerialized.HasKey(ri.QueryOptions) && p.RoleName.ToLower() != ri.QueryOptions[0].ToLower())
			{
				message = "The current Uri does not match the Permissions.RoleName property provided";
				return false;
			}


			//did we get a valid role name?
			c.Role role = CommunityServer.Components.Roles.GetRole(p.RoleName);
			if (role == null)
			{
				message = "The role name does not appear to be valid";
				return false;
			}

			//make sure we didnt get told a different role ID
			if (p.RoleId == System.Guid.Empty)
				p.RoleId = role.RoleID;
			else if (p.RoleId != role.RoleID)
			{
				message = "The current Uri / RoleName does not match the Permissions.RoleID property provided";
				return false;
			}

			// can't put or post system and anonymous roles.
			if (CommunityServer.Components.Permissions.HiddenRoles.Contains(p.RoleName))
			{
				message = "This is a system role and cannot be modified using this service. Invalid role";
				return false;
			}

			return message.Length == 0;

		}

		[RestMethod("permissions", RequestType.Post, true)]
		public virtual ResourceResponse PermissionPost(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?

			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//did they specify a role name or key on the uri if not copout
			if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
				return RequestHandler.ErrorPutToUpdate;

			//only blog admins, no exceptions
			if (!CommunityServer.Components.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to manage permissions");

			//ok, we should have something we can deserialize into a weblog object, but will it be valid?
			object opermission;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(BlogPermissionSerialized), out opermission))
				return RequestHandler.ErrorDeserializing(typeof(BlogPermissionSerialized));

			BlogPermissionSerialized permission = (BlogPermissionSerialized)opermission;

			string message;
			if (!ValidatePermissionPutPost(ri, permission, out message))
				return RequestHandler.ErrorValidating(message);

			//final double sanity checks, we have to have a valid role
			CommunityServer.Components.Role role = CommunityServer.Components.Roles.GetRole(ri.QueryOptions[0]);
			permission.RoleName = role.Name;
			permission.RoleId = role.RoleID;

			//if they are tryign to create an existing permission fail the call!
			CommunityServer.Blogs.Components.WeblogPermission blogPermission = CommunityServer.Blogs.Components.WeblogPermissions.GetBlogPermission((int)permission.SectionId, permission.RoleId);

			if (blogPermission != null && blogPermission.SectionID != -1 && !blogPermission.Implied)
				return RequestHandler.ErrorPutToUpdate;



			try
			{

				CommunityServer.Blogs.Components.WeblogPermission blog = CommunityServer.WebServices.Services.Common.Base.Permissions.GetWeblogPermission(permission);

				CommunityServer.Components.Permissions.AddPermission(blog);

				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.Created;
				response.NewLocation = urls.BlogPermissionsUrl(blog.SectionID, blog.Name);

				BlogPermissionSerialized listitem = new BlogPermissionSerialized();
				listitem = (BlogPermissionSerialized)CommunityServer.WebServices.Services.Common.Base.Permissions.GetPermissions(blog, urls.BlogPermissionsUrl(blog.SectionID, blog.Name), listitem);

				response.Body = listitem;
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}
		}

		[RestMethod("permissions", RequestType.Delete, true)]
		public virtual ResourceResponse PermissionDelete(RequestInfo ri)
		{

			//if we don't have an id or role name Query Options, don't do anything!
			if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
				return RequestHandler.ErrorDeleteWithoutID;

			//if we attempt to DELETE an existing permission fail the call
			if (!BasePermissionSerialized.HasKey(ri.QueryOptions) || ri.PreConditions.Count <= 0 || !ri.PreConditions.Contains("blogs"))
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "You cant use this service to delete a default permission, Invalid Uri");

			//only blog admins, no exceptions
			if (!CommunityServer.Components.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to manage permissions");

			// get the target blog if there was one in the uri
			RequestInfo ri2 = ParseSubRequest(ri);
			CommunityServer.Blogs.Components.Weblog blog = GetBlog(ri2);

			if (blog == null)
				return RequestHandler.ErrorObjectNotFound;

			CommunityServer.Blogs.Components.WeblogPermission permission = CommunityServer.WebServices.Services.Common.Base.Permissions.GetWeblogPermission(blog.SectionID, ri.QueryOptions[0]);

			if (permission == null || permission.Implied)
				return RequestHandler.ErrorObjectNotFound;


			//everything looks copacetic
			try
			{
				permission.ApplicationType = CommunityServer.Components.ApplicationType.Weblog;
				CommunityServer.Components.Permissions.RemovePermission(permission);

				//return ok
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.OK;
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}
		}
		#endregion

		#region Private Methods

		private static ResourceResponse UpdatePost(PostInfoSerialized p)
		{
			//ok, try to get the post!
			CommunityServer.Blogs.Components.WeblogPost post = CommunityServer.Blogs.Components.WeblogPosts.GetPost(p.Id, false, false, false);

			if (post == null || post.PostID <= 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Post does not exist to be updated");


			CommunityServer.Blogs.Components.BlogPostResults result;


			//do conversion on the object to get an assitionicasl blog post
			CommunityServer.Blogs.Components.WeblogPost temp;
			if (typeof(BlogPostSerialized) == p.GetType())
			{
				temp = BlogPosts.PopulateWeblogPostFromPost(post, (BlogPostSerialized)p);
				temp.BlogPostType = CommunityServer.Blogs.Components.BlogPostType.BlogPost;
			}
			else
			{
				temp = Comments.PopulateWeblogPostFromComment(post, (CommentSerialized)p);
				temp.BlogPostType = CommunityServer.Blogs.Components.BlogPostType.Comment;
			}

			// set the valid date for the object
			temp.UserTime = temp.PostDate;

			//did we find a section? this should only not be found if they used the collection method on a service without an id in the uri
			if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(temp.Section, CommunityServer.Components.Permission.EditPost, c.CSContext.Current.User, null))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this post");

			// try to update the post
			Exception exc = null;
			try
			{
				result = CommunityServer.Blogs.Components.WeblogPosts.Update(temp);
			}
			catch (Exception ex)
			{
				result = CommunityServer.Blogs.Components.BlogPostResults.UnknownError;
				exc = ex;
			}

			switch (result)
			{
				//there was one of about 10 different error conditions from the lower layers indicate we failed with a bad status code
				case CommunityServer.Blogs.Components.BlogPostResults.DuplicateBody:
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post body is a duplicate");

				case CommunityServer.Blogs.Components.BlogPostResults.DuplicateName:
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post name is a duplicate");

				case CommunityServer.Blogs.Components.BlogPostResults.UnknownError:
					if (exc != null)
						return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, exc);
					else
						return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "There was an unknown error saving the Post");

				case CommunityServer.Blogs.Components.BlogPostResults.OK:

					//and return ok
					ResourceResponse response = new ResourceResponse();
					response.StatusCode = HttpStatusCode.OK;

					if (temp.BlogPostType == CommunityServer.Blogs.Components.BlogPostType.Comment)
						response.Body = Comments.GetComment(temp);
					else
						response.Body = BlogPosts.GetPost(temp);

					CommunityServer.Blogs.Components.WeblogPosts.ClearPostsCache(temp.Weblog, temp.PostID, temp.ParentID);
					return response;

				default:
					//this should not happen with this API
					//it indicates that the Post passed in was moderated somehow

					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You cannot update a Post using this API");
			}
		}

		private static ResourceResponse PostDelete(int postID)
		{
			//ok, try to get the post!
			CommunityServer.Blogs.Components.WeblogPost post = CommunityServer.Blogs.Components.WeblogPosts.GetPost(postID, false, false, false);

			//handle not founds
			if (post == null || post.PostID <= 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Post does not exist to be deleted");

			if (!CommunityServer.Blogs.Components.WeblogPermission.Validate(post.Section, CommunityServer.Components.Permission.EditPost, c.CSContext.Current.User, null))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this post");

			try
			{
				//go ahead an delete the object
				CommunityServer.Blogs.Components.WeblogPosts.Delete(post, c.CSContext.Current.User.UserID);
				CommunityServer.Blogs.Components.WeblogPosts.ClearPostsCache(post.Weblog, post.PostID, post.ParentID);

				//and return ok
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.OK;
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}
		}


	

		#endregion

		#region BlogGroup

		[RestMethod("bloggroups", RequestType.Get)]
		public virtual ResourceResponse BlogGroupGet(RequestInfo ri)
		{
			ResourceResponse response = new ResourceResponse();

			if (BlogGroupSerialized.HasId(ri.QueryOptions))
			{
				BlogGroupSerialized group = BlogGroups.GetBlogGroup(int.Parse(ri.QueryOptions[0]));
				if (group == null || group.Id == 0)
					return RequestHandler.ErrorObjectNotFound;
				response.Body = group;
			}
			else
			{
				response.Body = BlogGroups.GetBlogGroups();
			}

			return response;
		}

		[RestMethod("bloggroups", RequestType.Put, true)]
		public virtual ResourceResponse BlogGroupPut(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//did they specify an id or key on the URI
			if (!BlogGroupSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPostToCreate;

			//ok, we should have something we can deserialize into a bloggroup object, but will it be valid?
			object oblog;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(BlogGroupSerialized), out oblog))
				return RequestHandler.ErrorDeserializing(typeof(BlogGroupSerialized));

			if ((!c.CSContext.Current.User.IsBlogAdministrator))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this BlogGroup");

			// get the target bloggroup from the url
			c.Group group = CommunityServer.Blogs.Components.WeblogGroups.GetWeblogGroup(int.Parse(ri.QueryOptions[0]), true, true, true);

			//go ahead an populate the object
			c.Group temp = BlogGroups.PopulateGroupFromBlogGroup(group, (BlogGroupSerialized)oblog);

			try
			{
				//go ahead an populate the object
				temp.ApplicationType = CommunityServer.Components.ApplicationType.Weblog;
				c.Groups.UpdateGroup(temp);

				//Get the refreshed blog!
				CommunityServer.Components.Group blog = CommunityServer.Blogs.Components.WeblogGroups.GetWeblogGroup(temp.GroupID, true, true, true);

				//and return ok
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.OK;
				response.Body = BlogGroups.GetBlogGroup(blog);
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, exc);
			}

		}

		[RestMethod("bloggroups", RequestType.Post, true)]
		public virtual ResourceResponse BlogGroupPost(RequestInfo ri)
		{
			//did we get valid xml formated correctly in the doc type?
			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			//did they specify an id or key on the uri?
			if (BlogGroupSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPutToUpdate;

			//ok, we should have something we can deserialize into a weblog object, but will it be valid?
			object oblog;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(BlogGroupSerialized), out oblog))
				return RequestHandler.ErrorDeserializing(typeof(BlogGroupSerialized));

			if ((!c.CSContext.Current.User.IsBlogAdministrator))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to create BlogGroups");

			//go ahead an populate the object
			c.Group temp = BlogGroups.PopulateGroupFromBlogGroup(new c.Group(), (BlogGroupSerialized)oblog);

			try
			{
				//go ahead an populate the object
				temp.ApplicationType = CommunityServer.Components.ApplicationType.Weblog;
				int id = c.Groups.AddGroup(temp);

				// refresh the blog!
				CommunityServer.Components.Group blog = CommunityServer.Blogs.Components.WeblogGroups.GetWeblogGroup(id, true, true, true);

				// and return ok
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.Created;
				response.NewLocation = urls.BlogGroupUrl(id);
				response.Body = BlogGroups.GetBlogGroup(blog);
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, exc);
			}

		}

		[RestMethod("bloggroups", RequestType.Delete, true)]
		public virtual ResourceResponse BlogGroupDelete(RequestInfo ri)
		{

			//if we don't have an id query option, don't do anything!
			if (!BlogSerialized.HasId(ri.QueryOptions) && !BlogSerialized.HasKey(ri.QueryOptions))
				return RequestHandler.ErrorDeleteWithoutID;

			c.Group group = null;

			if (BlogGroupSerialized.HasId(ri.QueryOptions))
				group = CommunityServer.Blogs.Components.WeblogGroups.GetWeblogGroup(int.Parse(ri.QueryOptions[0]), true, true);

			if (group == null || group.GroupID <= 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified BlogGroup does not exist to be deleted");

			if (!CommunityServer.Components.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this BlogGroup");

			try
			{

				//go ahead an delete the object
				c.Groups.DeleteGroup(group);

				//and return ok
				ResourceResponse response = new ResourceResponse();
				response.StatusCode = HttpStatusCode.OK;
				return response;
			}
			catch (System.Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}
		}
		#endregion

		#region ExtendedAttributes

		protected override ExtendedAttributePermission GetExtendedAttributeObject(RequestInfo ri, out CommunityServer.Components.ExtendedAttributes eaobj)
		{
			CommunityServer.Components.ExtendedAttributes csEa = null;
			ExtendedAttributePermission permission = ExtendedAttributePermission.None;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("comments"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (PostInfoSerialized.HasId(ri2.QueryOptions))
					csEa = CommunityServer.Blogs.Components.WeblogPosts.GetPost(int.Parse(ri2.QueryOptions[0]), true, !c.CSContext.Current.User.IsBlogAdministrator, true);

				if (csEa != null && c.CSContext.Current.User.IsBlogAdministrator)
					permission = ExtendedAttributePermission.Write;
			}
			else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (PostInfoSerialized.HasId(ri2.QueryOptions))
					csEa = CommunityServer.Blogs.Components.WeblogPosts.GetPost(int.Parse(ri2.QueryOptions[0]), true, !c.CSContext.Current.User.IsBlogAdministrator, true);

				if (csEa != null && c.CSContext.Current.User.IsBlogAdministrator)
					permission = ExtendedAttributePermission.Write;
			}
			else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (BlogSerialized.HasId(ri2.QueryOptions))
					csEa = CommunityServer.Blogs.Components.Weblogs.GetWeblog(int.Parse(ri2.QueryOptions[0]));
				else if (BlogSerialized.HasKey(ri2.QueryOptions))
					csEa = CommunityServer.Blogs.Components.Weblogs.GetWeblog(ri2.QueryOptions[0]);

				if (csEa != null && c.CSContext.Current.User.IsBlogAdministrator)
					permission = ExtendedAttributePermission.Write;
			}


			eaobj = csEa;
			return permission;
		}

		protected override string GetExtendedAttributeUrl(CommunityServer.Components.ExtendedAttributes eaobj, string key)
		{
			CommunityServer.Blogs.Components.Weblog blog = eaobj as CommunityServer.Blogs.Components.Weblog;
			if (blog != null)
				return urls.BlogAttributeUrl(blog.SectionID, key);

			CommunityServer.Blogs.Components.WeblogPost post = eaobj as CommunityServer.Blogs.Components.WeblogPost;

			if (post != null)
			{
				if (post.BlogPostType == CommunityServer.Blogs.Components.BlogPostType.Comment)
					return urls.BlogCommentAttributeUrl(post.SectionID, post.ParentID, post.PostID, key);

				return urls.BlogPostAttributeUrl(post.SectionID, post.PostID, key);
			}

			return null;
		}

		protected override void SaveExtendedAttribute(CommunityServer.Components.ExtendedAttributes eaobj)
		{
			CommunityServer.Blogs.Components.Weblog blog = eaobj as CommunityServer.Blogs.Components.Weblog;
			if (blog != null)
			{
				CommunityServer.Blogs.Components.Weblogs.Update(blog);
				CommunityServer.Blogs.Components.Weblogs.ExpireCache(blog);
			}

			CommunityServer.Blogs.Components.WeblogPost post = eaobj as CommunityServer.Blogs.Components.WeblogPost;
			if (post != null)
			{
				CommunityServer.Blogs.Components.WeblogPosts.Update(post);
				CommunityServer.Blogs.Components.WeblogPosts.ClearPostsCache(post.Weblog, post.PostID, post.ParentID);
			}
		}

		#endregion

		#region Membership

		protected override SectionMembershipPermission GetSection(RequestInfo ri, out CommunityServer.Components.Section section)
		{
			CommunityServer.Components.Section s = null;
			SectionMembershipPermission permission = SectionMembershipPermission.None;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{
				RequestInfo ri2 = ParseSubRequest(ri);
				if (BlogSerialized.HasId(ri2.QueryOptions))
					s = CommunityServer.Blogs.Components.Weblogs.GetWeblog(int.Parse(ri2.QueryOptions[0]));
				else if (BlogSerialized.HasKey(ri2.QueryOptions))
					s = CommunityServer.Blogs.Components.Weblogs.GetWeblog(ri2.QueryOptions[0]);

				if (s != null)
				{
					//sys admins have total power
					if (c.CSContext.Current.User.IsBlogAdministrator)
						permission = SectionMembershipPermission.Write;
					//if this is a private blog only those who can view can write to it
					else if (c.Permissions.ValidatePermissions(s, CommunityServer.Components.Permission.Read, c.CSContext.Current.User))
						permission = SectionMembershipPermission.Read;
				}
			}

			section = s;
			return permission;
		}

		protected override string GetSectionMembershipUrl(CommunityServer.Components.SectionMembership sm)
		{
			return urls.BlogMembershipUrl(sm.SectionID, sm.UserID);
		}

		protected override bool ValidateSectionMembership(RequestInfo ri, CommunityServer.Components.SectionMembership sm, out string message)
		{
			message = string.Empty;

			if (sm.MembershipType != CommunityServer.Components.SectionMembershipType.Owner)
				message = "Blogs supports only Owner membership types";

			return message.Length == 0;
		}

		#endregion

		#region Files

		protected override FilePermission GetFileParentObject(RequestInfo ri, out object fileParent)
		{
			FilePermission permission = FilePermission.None;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
			{
				CommunityServer.Blogs.Components.WeblogPost post = null;

				RequestInfo ri2 = ParseSubRequest(ri);
				if (PostInfoSerialized.HasId(ri2.QueryOptions))
					post = CommunityServer.Blogs.Components.WeblogPosts.GetPost(int.Parse(ri2.QueryOptions[0]), true, !c.CSContext.Current.User.IsBlogAdministrator, true);

				if (post != null)
				{
					// deciding to do exclusive delete and attach permissions, they may only want one and which is right when updating?  create? doh...
					if (!FileService.IsPostedUrl(ri) && c.Permissions.ValidatePermissions(post.Section, CommunityServer.Components.Permission.FileUpload, c.CSContext.Current.User))
						permission = FilePermission.AttachOnly;
					else if (FileService.IsPostedUrl(ri) && c.Permissions.ValidatePermissions(post.Section, CommunityServer.Components.Permission.FileDelete, c.CSContext.Current.User))
						permission = FilePermission.AttachOnly;
					else if (c.Permissions.ValidatePermissions(post.Section, CommunityServer.Components.Permission.Read, c.CSContext.Current.User))
						permission = FilePermission.Read;
				}

				fileParent = post;
				return permission;
			}

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("blogs"))
			{
				CommunityServer.Blogs.Components.Weblog blog = null;

				RequestInfo ri2 = ParseSubRequest(ri);
				if (BlogSerialized.HasId(ri2.QueryOptions))
					blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(int.Parse(ri2.QueryOptions[0]));
				else if (BlogSerialized.HasKey(ri2.QueryOptions))
					blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(ri2.QueryOptions[0]);

				if (blog != null)
				{
					if (c.Permissions.ValidatePermissions(blog, CommunityServer.Components.Permission.EditPost, c.CSContext.Current.User))
						permission = FilePermission.AttachOnly;
					else if (c.Permissions.ValidatePermissions(blog, CommunityServer.Components.Permission.Read, c.CSContext.Current.User))
						permission = FilePermission.Read;
				}

				fileParent = blog;
				return permission;
			}

			fileParent = null;
			return FilePermission.Read;
		}

		protected override bool ValidatePostedFile(RequestInfo ri, object fileParent, out string message)
		{
			base.ValidatePostedFile(ri, fileParent, out message);

			if (!c.CSContext.Current.User.IsBlogAdministrator)
			{
				CommunityServer.Blogs.Components.WeblogAttachmentSettings settings = CommunityServer.Blogs.Components.WeblogConfiguration.Instance().AttachmentSettings;

				if (settings.ValidateExtensions)
				{
					if (!settings.ValidationRegex.IsMatch(ri.Context.Request.Files[0].FileName))

						message = string.Format("Only files with the following extensions are allowed: {0}", settings.Extensions.Replace(";", ","));
				}
			}

			return message.Length == 0;
		}

		protected override void ClearFileCache(RequestInfo ri, int sectionId, int postId)
		{
			CommunityServer.Blogs.Components.WeblogPost post = CommunityServer.Blogs.Components.WeblogPosts.GetPost(postId, false, false, false);
			CommunityServer.Blogs.Components.WeblogPosts.ClearPostsCache(post.Weblog, post.PostID, post.ParentID);
		}
		#endregion

		#region Service Config

		[RestMethod("settings", RequestType.Get, true)]
		public virtual ResourceResponse BlogSettingsGet(RequestInfo ri)
		{
			//Only Administrators can access service settings.
			if (!c.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get settings denied.");

			ResourceResponse response = new ResourceResponse();

			// don't have anything else to fetch settings by!
			if (ri.QueryOptions.Count > 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invalid Uri");

			response.Body = CommunityServer.WebServices.Services.Blogs.BlogSettingsFactory.GetBlogSettings(CommunityServer.Blogs.Components.WeblogConfiguration.Instance());

			return response;

		}

		[RestMethod("settings", RequestType.Post | RequestType.Put, true)]
		public virtual ResourceResponse BlogSettingsPost(RequestInfo ri)
		{
			//Can we deserialze the object correctly?
			BlogSettingsSerialized serialized = Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(BlogSettingsSerialized)) as BlogSettingsSerialized;

			if (serialized == null)
				return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid settings.");

			//Only Administrators can access service settings.
			if (!CommunityServer.Components.CSContext.Current.User.IsBlogAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to change settings denied.");

			CommunityServer.Blogs.Components.WeblogConfiguration config = CommunityServer.Blogs.Components.WeblogConfiguration.Instance(false);

			config = BlogSettingsFactory.PopulateWeblogConfigurationFromBlogApplicaitonSettings(serialized, config);

			config.Save();

			//refetch!
			serialized = BlogSettingsFactory.GetBlogSettings(config);

			ResourceResponse response = new ResourceResponse();
			response.Body = serialized;

			return response;

		}
		#endregion

		#region Private Routines
		private static BlogSerialized GetBlogSerialized(RequestInfo ri)
		{
			return BlogsFactory.GetBlog(GetBlog(ri));
		}

		private static CommunityServer.Blogs.Components.Weblog GetBlog(RequestInfo ri)
		{
			CommunityServer.Blogs.Components.Weblog blog = null;

			int blogId = GetBlogId(ri);

			if (blogId > 0)
			{
				try
				{
					blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(blogId, false, true);
				}
				catch
				{
					blog = null;
				}
			}
			else
			{
				string blogKey = GetBlogKey(ri);
				try
				{
					blog = CommunityServer.Blogs.Components.Weblogs.GetWeblog(blogKey, false, true, true);
				}
				catch
				{
					blog = null;
				}
			}

			return blog;
		}


		private static int GetBlogId(RequestInfo ri)
		{
			return RequestHandler.GetId(ri, "blogs");
		}

		private static int GetBlogGroupId(RequestInfo ri)
		{
			return RequestHandler.GetId(ri, "bloggroups");
		}

		private static string GetBlogKey(RequestInfo ri)
		{
			return RequestHandler.GetKey(ri, "blogs");
		}

		private CommunityServer.Blogs.Components.WeblogPost GetComment(RequestInfo ri)
		{
			CommunityServer.Blogs.Components.WeblogPost post = null;

			int commentId = GetCommentId(ri);

			if (commentId > 0)
			{
				try
				{
					post = CommunityServer.Blogs.Components.WeblogPosts.GetPost(commentId,true,false,true);
				}
				catch
				{
					post = null;
				}
			}

			return post;
		}

		// trackbacks are just posts in the Blogs system, so this is coser to 'post' implementation than 'comment'
		private static int GetTrackbackId(RequestInfo ri)
		{
			return RequestHandler.GetId(ri, "trackbacks");
		}
		private CommunityServer.Blogs.Components.WeblogPost GetTrackback(RequestInfo ri)
		{
			CommunityServer.Blogs.Components.WeblogPost comment = null;

			int commentId = GetTrackbackId(ri);

			if (commentId > 0)
			{
				try
				{
					comment = CommunityServer.Blogs.Components.WeblogPosts.GetPost(commentId, true, false, true);
				}
				catch
				{
					comment = null;
				}
			}

			return comment;
		}

		private static int GetCommentId(RequestInfo ri)
		{
			return RequestHandler.GetId(ri, "comments");
		}

		private CommunityServer.Blogs.Components.WeblogPost GetPost(RequestInfo ri)
		{
			CommunityServer.Blogs.Components.WeblogPost post = null;

			int postId = GetPostId(ri);

			if (postId > 0)
			{
				try
				{
					post = CommunityServer.Blogs.Components.WeblogPosts.GetPost(postId, true, false, true);
				}
				catch
				{
					post = null;
				}
			}
			else
			{
				CommunityServer.Blogs.Components.Weblog blog = GetBlog(ri);

				if (blog != null)
				{
					//try to grab the thread
					CommunityServer.Blogs.Components.BlogThreadQuery query = new CommunityServer.Blogs.Components.BlogThreadQuery();
					query.PostName = GetPostName(ri);
					query.IncludeCategories = true;
					query.ReturnFullThread = false;

					if (c.CSContext.Current.User.IsBlogAdministrator || c.Permissions.ValidatePermissions(blog, CommunityServer.Components.Permission.EditPost, c.CSContext.Current.User))
					{
						query.RequireSectionIsActive = false;
						query.PostStatus = c.PostStatus.None;
					}
					else
					{
						query.RequireSectionIsActive = true;
						query.PostStatus = c.PostStatus.Published;
					}

					query.SectionID = blog.SectionID;

					c.PostSet postSet = CommunityServer.Blogs.Components.WeblogPosts.GetPosts(query, true);
					if (postSet != null)
					{
						postSet.Organize();
						post = postSet.ThreadStarter as CommunityServer.Blogs.Components.WeblogPost;
					}
				}
			}

			return post;
		}

		private static int GetPostId(RequestInfo ri)
		{
			return RequestHandler.GetId(ri, "posts");
		}

		private static string GetPostName(RequestInfo ri)
		{
			return c.Globals.UrlDecodeFileComponent(RequestHandler.GetKey(ri, "posts"));
		}
		#endregion
	}
}
