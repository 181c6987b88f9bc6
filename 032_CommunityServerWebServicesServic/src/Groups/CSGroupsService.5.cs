/*
 * Serves REST requests for a group's media gallery settings and for media gallery posts and
 * comments, plus private helpers that update or delete blog posts. The handlers share one pattern:
 * check the XML doc type where a body is expected, deserialize the request stream into a
 * serialized type, validate it into a message or error list, check the current user's permission,
 * then call the component layer and wrap the result in a ResourceResponse. Group context comes
 * from request preconditions: when "groups", or "mediagallery" under "groups", precedes the
 * resource, ParseSubRequest and GetHub give the hub, and the hub's media gallery sub-application
 * supplies the section. Failures become status codes through RequestHandler error responses.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Web;
using CommunityServer.Hubs.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Controls;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Services.Membership;
using CommunityServer.Blogs.Components;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace CommunityServer.WebServices.Services.Groups {
	using MediaGalleries = CommunityServer.MediaGalleries;
	using ForumPermissions = CommunityServer.Discussions.Components.ForumPermissions;


	/// <summary>
	/// CommunityServer groups service.
	/// </summary>
	public partial class CSGroupsService : WebServices.Services.Common.SectionMembershipService {

		#region Private Properites and Methods

		/// <summary>
		/// Loads the stored post by p.Id, overlays the serialized values onto it, checks
		/// UpdatePosts on the post's section and saves it. The runtime type of p picks the populate
		/// routine: a GroupBlogPostSerialized is handled as a post, and anything else is cast to
		/// GroupBlogCommentSerialized and handled as a comment.
		/// </summary>
		private static ResourceResponse BlogPostUpdate(PostInfoSerialized p) {

			var wp = WeblogPosts.GetPost(p.Id, false, false, false);
			if (wp == null || wp.PostID <= 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Post does not exist to be updated");

			BlogPostResults result;
			WeblogPost post;

			// An exact type comparison, so a subclass of GroupBlogPostSerialized would take the
			// comment branch.
			if (p.GetType() == typeof(GroupBlogPostSerialized)) {
				post = GroupBlogPosts.PopulateWeblogPostFromPost(wp, (GroupBlogPostSerialized)p);
				post.BlogPostType = BlogPostType.Post;
			} else {
				post = GroupBlogComments.PopulateWeblogPostFromComment(wp, (GroupBlogCommentSerialized)p);
				post.BlogPostType = BlogPostType.Comment;
			}
			
			// UserTime is copied from the populated PostDate before saving.
			post.UserTime = post.PostDate;

			if (!WeblogPermission.Validate(post.Section, ForumPermissions.UpdatePosts, CSContext.Current.User, null))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this post");

			// The exception is kept so the UnknownError case below can return it as the response
			// instead of a generic message.
			Exception ex = null;
			try {
				result = WeblogPosts.Update(post);
			} catch (Exception e) {
				result = BlogPostResults.UnknownError;
				ex = e;
			}

			// Maps the save result: duplicate body or name and unknown errors give 409, OK gives
			// 200 with the re-serialized post or comment, and any other result gives 403.
			switch (result)
			{
				case BlogPostResults.DuplicateBody:
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post body is a duplicate");
				case BlogPostResults.DuplicateName:
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post name is a duplicate");
				case BlogPostResults.UnknownError:
					if (ex != null)
						return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, ex);

					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "There was an unknown error saving the Post");
				case BlogPostResults.OK:
					var rr = new ResourceResponse {StatusCode = HttpStatusCode.OK};
					
					if (post.BlogPostType == BlogPostType.Comment)
						rr.Body = GroupBlogComments.GetComment(post);
					else
						rr.Body = GroupBlogPosts.GetPost(post);
					
					// The cache is cleared only after a successful save, keyed by weblog, post id
					// and parent id, so later reads see the updated content.
					WeblogPosts.ClearPostsCache(post.Weblog, post.PostID, post.ParentID);
					return rr;
				default:
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You cannot update a Post using this API");
			}
		}

		/// <summary>
		/// Deletion requires the same UpdatePosts permission as editing, checked on the section of
		/// the stored post.
		/// </summary>
		private static ResourceResponse BlogPostDelete(int postID) {

			var p = WeblogPosts.GetPost(postID, false, false, false);
			if (p == null || p.PostID <= 0)
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Post does not exist to be deleted");

			if (!WeblogPermission.Validate(p.Section, ForumPermissions.UpdatePosts, CSContext.Current.User, null))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this post");

			try {

				// The delete records the current user's id; the cache is then cleared with the
				// weblog, id and parent id read from p before the delete. An exception from either
				// step gives 500.
				WeblogPosts.Delete(p, CSContext.Current.User.UserID);
				WeblogPosts.ClearPostsCache(p.Weblog, p.PostID, p.ParentID);
				return new ResourceResponse {StatusCode = HttpStatusCode.OK};

			} catch (Exception e) {
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, e);
			}
		}

		#endregion

		#region Groups Media Gallery

		/// <summary>
		/// Returns the group's media gallery settings, but only when the request path carries the
		/// "groups" precondition; a missing precondition or an unknown hub both give the generic
		/// not-found response. The caller needs ViewPosts on the hub.
		/// </summary>
		[WebServices.Services.Common.Rest.RestMethod("mediagallery", CommunityServer.WebServices.Serialization.Common.RequestType.Get, true)]
		public virtual ResourceResponse GroupMediaGalleryGet(RequestInfo ri) {

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups")) {

				var newRi = ParseSubRequest(ri);
				var hub = GetHub(newRi);
				if (hub != null) {

					if (!HubPermission.Validate(hub, ForumPermissions.ViewPosts, CSContext.Current.User, null))
						return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to this group");

					var info = new ResourceResponse();
					info.Body = GroupMediaGalleries.GetGroupMediaGallery(hub);

					return info;
				}
			}

			return RequestHandler.ErrorObjectNotFound;
		}

		/// <summary>
		/// Changes a group's media gallery settings from an XML body; the caller needs the hub
		/// admin ManageSecurity permission, and the response body is the gallery settings as read
		/// back after saving.
		/// </summary>
		[WebServices.Services.Common.Rest.RestMethod("mediagallery", CommunityServer.WebServices.Serialization.Common.RequestType.Post, true)]
		public virtual ResourceResponse GroupMediaGallerySet(RequestInfo ri) {

			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups")) {

				var newRi = ParseSubRequest(ri);
				var hub = GetHub(newRi);     
				if (hub != null) {

					if (!HubPermission.Validate(hub, HubAdminPermissions.ManageSecurity, CSContext.Current.User, null))
						return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to edit this group");

					object obj;
					if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupMediaGallerySerialized), out obj))
						return RequestHandler.ErrorDeserializing(typeof(GroupMediaGallerySerialized));

					var g = (GroupMediaGallerySerialized)obj;

					string message;
					if (!ValidateMediaGalleryPost(ri, g, out message))
						return RequestHandler.ErrorValidating(message);

					try {

						// These values are nullable, so only flags present in the body are written
						// to extended attributes and omitted ones keep their stored value.
						if (g.EnableModeration != null)
							if (g.EnableModeration != null)
								hub.SetExtendedAttribute("MediaGallery-EnableModeration", g.EnableModeration.Value.ToString());

						if (g.MembersCanUploadFiles != null)
							if (g.MembersCanUploadFiles != null)
								hub.SetExtendedAttribute("MediaGallery-MembersCanAddFiles", g.MembersCanUploadFiles.Value.ToString());

						// Enabled is always applied; Hubs.Update then persists the hub with the
						// extended attributes set above.
						HubMediaGalleryConfigurationSubForm.ConfigureHubMediaGallery(hub, g.Enabled, CSContext.Current.SettingsID);
						CommunityServer.Hubs.Components.Hubs.Update(hub);

						var rr = new ResourceResponse {Body = GroupMediaGalleries.GetGroupMediaGallery(hub)};
						return rr;

					} catch (Exception e) {
						return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, e);
					}
				}
			}

			return RequestHandler.ErrorObjectNotFound;
		}

		private static bool ValidateMediaGalleryPost(RequestInfo ri, GroupMediaGallerySerialized g, out string message) {

			message = string.Empty;

			return message.Length == 0;
		}

		#endregion

		#region MediaGallery Post

		/// <summary>
		/// Works in three modes: an id as the first query option returns one post; a "groups"
		/// precondition restricts the listing to that group's gallery; otherwise the query options
		/// are used as the filter directly.
		/// </summary>
		public virtual ResourceResponse MediaGalleryPostGet(RequestInfo ri) {

			var resp = new ResourceResponse();

			// return a single post
			if (GroupMediaGalleryPostSerialized.HasId(ri.QueryOptions)) {

				// The serialized post is fetched first, then the full MediaGalleryPost is loaded
				// only to check ViewPosts on its section; a lookup that throws is treated as not
				// found.
				var p = GroupMediaGalleryPosts.GetPost(int.Parse(ri.QueryOptions[0]));
				if (p == null || p.Id == 0)
					return RequestHandler.ErrorObjectNotFound;

				MediaGalleryPost post;
				try { post = MediaGalleryPosts.GetMediaGalleryPost(p.Id, false); }
				catch { post = null; }

				if (post == null || post.PostID <= 0)
					return RequestHandler.ErrorObjectNotFound;

				if (!MediaGalleryPermission.Validate(post.Section, ForumPermissions.ViewPosts, CSContext.Current.User, null))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to this post");

				resp.Body = p;
				return resp;
			}

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups")) {
				var hub = GetHub(ri);
				if (hub == null)
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid Group specified, Invalid Uri");

				if (!HubPermission.Validate(hub, ForumPermissions.ViewPosts, CSContext.Current.User, null))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to this group");

				// The hub must have a media gallery sub-application, otherwise 404.
				var mg = (CommunityServer.MediaGalleries.Components.MediaGallery)hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false);
				if (mg == null)
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "There is no MediaGallery assocaited with this Group");

				// Adds a filter on the hub's section unless the caller gave one, e.g. hub section
				// 42 adds "groupids=42" so GetPosts lists only that group's posts.
				if (!ri.HasQueryOption("groupids="))
					ri.QueryOptions.Add(string.Format("groupids={0}", hub.SectionID));
			}

			// With no query options at all, the response is not found rather than an unfiltered
			// listing.
			if (ri.QueryOptions.Count > 0)
				resp.Body = GroupMediaGalleryPosts.GetPosts(ri.QueryOptions);
			else
				return RequestHandler.ErrorObjectNotFound;

			return resp;
		}

		/// <summary>
		/// Updates an existing post; an id in the query is required, and without it the response
		/// points the caller to POST for creation. The id from the URL replaces any id in the body,
		/// and the author defaults to the current user before UpdateMediaGalleryPost saves it.
		/// </summary>
		public virtual ResourceResponse MediaGalleryPostPut(RequestInfo ri) {

			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			if (!GroupMediaGalleryPostSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPostToCreate;

			object obj;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupMediaGalleryPostSerialized), out obj))
				return RequestHandler.ErrorDeserializing(typeof(GroupMediaGalleryPostSerialized));

			var b = (GroupMediaGalleryPostSerialized)obj;

			string message;
			if (!ValidateMediaGalleryPostPut(ri, b, out message))
				return RequestHandler.ErrorValidating(message);

			// Only for a mediagallery path under groups is MediaGalleryInfo replaced with the
			// group's gallery info.
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("mediagallery")) {

				var pre = ParseSubRequest(ri);

				if (pre.PreConditions.Count > 0 && pre.PreConditions.Contains("groups")) {
					var hub = GetHub(ri);
					b.MediaGalleryInfo = GroupMediaGalleries.GetGroupMediaGalleryInfo(hub);
				}
			}

			((PostInfoSerialized)b).Id = int.Parse(ri.QueryOptions[0]);

			// An omitted author is filled with the current user's info.
			if (b.AuthorInfo == null)
				b.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);

			return UpdateMediaGalleryPost(b);
		}

		/// <summary>
		/// Fails with a message when the target post or its gallery cannot be found. The gallery
		/// comes from the hub for a "groups" path, otherwise from the stored post's section.
		/// </summary>
		private bool ValidateMediaGalleryPostPut(RequestInfo ri, GroupMediaGalleryPostSerialized p, out string message) {
			message = string.Empty;

			// A body without a positive Id takes the id from the query, so the lookup below has a
			// post to find.
			if (GroupMediaGalleryCommentSerialized.HasId(ri.QueryOptions) && ((PostInfoSerialized)p).Id <= 0)
				((PostInfoSerialized)p).Id = int.Parse(ri.QueryOptions[0]);

			MediaGalleryPost post;
			try { post = MediaGalleryPosts.GetMediaGalleryPost(((PostInfoSerialized)p).Id, false); }
			catch { post = null; }

			if (post == null || post.PostID <= 0) {
				message = "The requested Post cannot be found to be updated";
				return false;  
			}

			CommunityServer.MediaGalleries.Components.MediaGallery mg;
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups")) {
				var hub = GetHub(ri);
				mg = hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as CommunityServer.MediaGalleries.Components.MediaGallery;
			} else {
				mg = (CommunityServer.MediaGalleries.Components.MediaGallery)post.Section;
			}

			if (mg == null) {
				message = "Unable to located the MediaGallery to which the Post is to be added, invalid Uri or Post.BlogInfo.ID property";
				return false;
			}

			return message.Length == 0;
		}

		/// <summary>
		/// Creates a post from an XML body; an id in the query is rejected and the caller is
		/// pointed to PUT. The body becomes a new MediaGalleryPost, its section is set to the
		/// group's gallery, the caller needs CreateNewThread there, and the file is created from
		/// the uploaded temporary attachment.
		/// </summary>
		public virtual ResourceResponse MediaGalleryPostPost(RequestInfo ri) {

			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			if (GroupMediaGalleryPostSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPutToUpdate;

			object obj;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupMediaGalleryPostSerialized), out obj))
				return RequestHandler.ErrorDeserializing(typeof(GroupMediaGalleryPostSerialized));

			var b = (GroupMediaGalleryPostSerialized)obj;

			string message;
			if (!ValidateMediaGalleryPostPost(ri, b, out message))
				return RequestHandler.ErrorValidating(message);

			if (b.AuthorInfo == null)
				b.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
          
            var f = GroupMediaGalleryPosts.PopulateMediaGalleryPostFromPost(new MediaGalleryPost(), (GroupMediaGalleryPostSerialized)b);

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("mediagallery")) {
				var pre = ParseSubRequest(ri);

				if (pre.PreConditions.Count > 0 && pre.PreConditions.Contains("groups")) {
					var hub = GetHub(ri);
					var hubGallery = hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as CommunityServer.MediaGalleries.Components.MediaGallery;
					if (hubGallery == null)
						return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The group media gallery is not enabled");
					// ValidateMediaGalleryPostPost already rejects requests outside the
					// mediagallery-under-groups path, so this branch is where a valid create gets
					// its section.
					f.SectionID = hubGallery.SectionID;
				}
			}

			f.MediaGalleryPostType = MediaGalleryPostType.MediaGalleryPost;

			if (!MediaGalleryPermission.Validate(f.Section, ForumPermissions.CreateNewThread, CSContext.Current.User, null))
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to add a post");

			MediaGalleryPost t;

			try {
				// TemporaryFileId.Value cannot be null here because validation rejected null and
				// empty ids. The created post is reloaded by id so the response body and the 201
				// location describe the stored post.
				t = MediaGalleryPosts.CreateFile(f.SectionID, f, b.TemporaryFileId.Value);
				t = MediaGalleryPosts.GetMediaGalleryPost(t.PostID, false);
                
                var rr = new ResourceResponse();
				rr.StatusCode = HttpStatusCode.Created;
				rr.NewLocation = urls.MediaGalleryPostUrl(t.SectionID, t.PostID);
                rr.Body = GroupMediaGalleryPosts.GetPost(t);
				return rr;

			} catch (Exception e) {
				// Any failure while creating or reloading gives 409 with the exception.
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, e);
			}
		}

		/// <summary>
		/// Checks run in order and the first failure returns its message: no body id, a non-empty
		/// title, a resolvable group gallery, a non-empty TemporaryFileId, and a temporary
		/// attachment held under that id for the current user.
		/// </summary>
		private bool ValidateMediaGalleryPostPost(RequestInfo ri, GroupMediaGalleryPostSerialized p, out string message) {
			message = string.Empty;

			if (((PostInfoSerialized)p).Id > 0) {
				message = "You cannot specify the post id on create";
				return false;
			}

			if (Globals.IsNullorEmpty(p.Title)) {
				message = "You must specify a value for Post.Title";
				return false;
			}

			MediaGalleries.Components.MediaGallery mg = null;
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("mediagallery")) {
				var newRi = ParseSubRequest(ri);
				if (newRi.PreConditions.Count > 0 && newRi.PreConditions.Contains("groups")) {
					var hub = GetHub(ri);
					mg = hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGalleries.Components.MediaGallery;
				}
			}

			if (mg == null) {
				message = "Unable to located the MediaGallery to which the Post is to be added, invalid Uri or Post.MediaGalleryInfo.ID property";
				return false;
			}

			PostAttachment attachment;
			List<ICentralizedFile> attachmentList;
			// Both a missing value and Guid.Empty count as no temporary file.
			if (p.TemporaryFileId == null || p.TemporaryFileId == Guid.Empty) {
				message = "Included TemporaryFileId is not a valid Guid identifier for the intended attachment.";
				return false;
			}
			else {
				attachment = PostAttachments.GetTemporaryPostAttachment(p.TemporaryFileId.Value, 0, CSContext.Current.User.UserID);
				if (attachment == null) {
					message = "Included TemporaryFileId does not reference a valid Temporary Post Attachment.";
					return false;
				}

				// Only local attachments are checked against temporary file storage, which must
				// hold at least one file in the attachment's folder; remote attachments pass on
				// the attachment record alone.
				if (!attachment.IsRemote) {
					attachmentList = CentralizedFileStorageProvider.Instance("CommunityServer.Components.PostAttachments.Temporary").GetFiles(CommunityServer.Components.PostAttachments.MakePath(p.TemporaryFileId.Value), PathSearchOption.TopDirectoryOnly);
					if (attachmentList.Count == 0) {
						message = "The TemporaryFileId does not match a current temporary attachment.  Please upload your file first.";
						return false;
					}
				}
			}

			return message.Length == 0;
		}

		/// <summary>
		/// Deletion needs an id in the query; the first query option is parsed as that id and
		/// passed on.
		/// </summary>
		public virtual ResourceResponse MediaGalleryPostDelete(RequestInfo ri) {
			if (!GroupMediaGalleryPostSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorDeleteWithoutID;

			return PostMediaGalleryDelete(int.Parse(ri.QueryOptions[0]));
		}

		#endregion

		#region MediaGallery Post Comment

		/// <summary>
		/// Works like the post GET: an id returns one comment; a "posts" precondition resolves the
		/// parent post from the sub-request and filters on it; otherwise the query options are the
		/// filter.
		/// </summary>
		public virtual ResourceResponse MediaGalleryPostCommentGet(RequestInfo ri) {

			var resp = new ResourceResponse();

			// return a single post
			if (GroupMediaGalleryCommentSerialized.HasId(ri.QueryOptions)) {

				var p = GroupMediaGalleryComments.GetComment(int.Parse(ri.QueryOptions[0]));
				if (p == null || p.Id == 0)
					return RequestHandler.ErrorObjectNotFound;

				resp.Body = p;
				return resp;
			}

			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts")) {
				var nri = ParseSubRequest(ri);
				if (!GroupMediaGalleryPostSerialized.HasId(nri.QueryOptions))
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the Post to retrieve comments on, Invalid Uri");

				// This lookup is not wrapped in a try block, so an exception from it is not turned
				// into not found here.
				var wp = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(nri.QueryOptions[0]));
				if (wp == null)
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid Post specified, Invalid Uri");

				if (!MediaGalleryPermission.Validate(wp.Section, ForumPermissions.ViewPosts, CSContext.Current.User, null))
					return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to this post");

				// Filters are added only when absent, e.g. post 17 in the gallery of hub section
				// 42 adds "postid=17" and "groupids=42".
				if (!ri.HasQueryOption("postid="))
					ri.QueryOptions.Add("postid=" + wp.PostID);

				if (!ri.HasQueryOption("groupids="))
					ri.QueryOptions.Add("groupids=" + wp.Section.HubSectionID);
			}

			if (ri.QueryOptions.Count > 0)
				resp.Body = GroupMediaGalleryComments.GetComments(ri.QueryOptions);
			else
				return RequestHandler.ErrorObjectNotFound;

			return resp;
		}

		/// <summary>
		/// Updates a comment; the body is deserialized before the query id is checked. Context
		/// validation runs before the Id is set from the URL, while the comment and put checks run
		/// after it, and each returns its error list as the response. The save goes through
		/// UpdateMediaGalleryPost, the same method used for post updates.
		/// </summary>
		public virtual ResourceResponse MediaGalleryPostCommentPut(RequestInfo ri) {

			if (!RequestHandler.HasXmlDocType(ri))
				return RequestHandler.ErrorXmlDocType;

			object obj;
			if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupMediaGalleryCommentSerialized), out obj))
				return RequestHandler.ErrorDeserializing(typeof(GroupMediaGalleryCommentSerialized));

			var b = (GroupMediaGalleryCommentSerialized)obj;

			if (!GroupMediaGalleryPostSerialized.HasId(ri.QueryOptions))
				return RequestHandler.ErrorPostToCreate;

			List<string> errors;
			if (!ValidateMediaGalleryCommentContext(ri, (GroupMediaGalleryCommentSerialized)b, out errors))
				return RequestHandler.ErrorResponse(errors);

			((PostInfoSerialized)b).Id = int.Parse(ri.QueryOptions[0]);

			if (!ValidateMediaGalleryComment(ri, b, out errors))
				return RequestHandler.ErrorResponse(errors);

			if (!ValidateMediaGalleryCommentPut(ri, b, out errors))
				return RequestHandler.ErrorResponse(errors);

			return UpdateMediaGalleryPost(b);

		}

		#endregion

	}
}
