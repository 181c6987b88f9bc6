/*
 * Implements REST handlers for rating forum threads and for group blogs, their posts and the
 * comments on those posts. Each handler reads the target through RequestInfo: a PreConditions
 * entry such as "groups", "threads" or "posts" tells it to call ParseSubRequest, which yields a
 * nested RequestInfo whose first query option identifies the parent. Writes deserialize the
 * request InputStream with Serializer.TryConvertToObject, run validation helpers that return false
 * with messages, and then check HubPermission on the relevant hub. Only then do they call the data
 * layer and wrap the outcome in a ResourceResponse, or return a RequestHandler error.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using CommunityServer.Blogs.Components;
using CommunityServer.Blogs.Controls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Services.Membership;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace CommunityServer.WebServices.Services.Groups {
    public partial class CSGroupsService : SectionMembershipService {

        #region Implementation of ISectionService

        #region Post Ratings
        /// <summary>
        /// Creates the current rating of a thread for a user. The thread comes from the parent
        /// segment and the user from this segment's query. The request body holds the integer
        /// rating, and a success response is 201 Created with the rating URL.
        /// </summary>
        private ResourceResponse ForumThreadRatingsPost(RequestInfo ri) {
            ForumPost p = null;

            // The thread can only be resolved through a "threads" parent; without it p stays null
            // and the request ends as not found.
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads")) {
                RequestInfo si = this.ParseSubRequest(ri);
                if (ForumPostSerialized.HasId(si.QueryOptions))
                    p = Threads.GetThread(int.Parse(si.QueryOptions[0]));
            }

            User u = null;
            // The first query option names the user either by numeric id or by key; HasId is
            // tested first, so a numeric value is always treated as an id.
            if (UserSerialized.HasId(ri.QueryOptions))
                u = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            else if (UserSerialized.HasKey(ri.QueryOptions))
                u = Users.GetUser(ri.QueryOptions[0]);
            // With no user in the URI, the rating is recorded for the caller.
            if (u == null)
                u = CSContext.Current.User;

            if (p == null)
                return RequestHandler.ErrorObjectNotFound;

            List<String> messages;
            // Thread-level rules are checked before the caller's identity, so an invalid thread
            // reports its own messages even to anonymous callers.
            if (!this.ValidateThreadRating(p, out messages))
                return RequestHandler.ErrorResponse(messages);

            // The anonymous test is made on the caller, not on u, so anonymous requests are
            // refused even when they name another user.
            if (CSContext.Current.User.IsAnonymous)
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to rate this item");

            int existingRating = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(p.ThreadID, u.UserID);
            // A positive stored rating means this user already rated the thread, so the client is
            // told to use PUT instead of creating a second rating.
            if (existingRating > 0)
                return RequestHandler.ErrorPutToUpdate;

            object o;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out o))
                return RequestHandler.ErrorDeserializing(typeof(int));

            // SafeInt falls back to -1 on text that is not a number, which the next test turns
            // into 400. For example, a body of "abc" gives -1 and is rejected, while "0" passes
            // and is stored as a rating of zero.
            int rating = Globals.SafeInt(o.ToString(), -1);
            if (rating < 0)
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, String.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));

            Rating r = new Rating(RatingType.ForumThread, p.ThreadID, u, rating);
            CommunityServer.Components.Ratings.Rate(r);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            // The Location header is built from the hub section, post id and username, so it
            // points at this user's rating rather than at the thread.
            response.NewLocation = urls.GroupForumPostRatingUrl(p.Section.HubSectionID, p.PostID, u.Username);
            response.Body = rating;

            return response;
        }

        /// <summary>
        /// Replaces an existing thread rating. It follows the same steps as the POST handler but
        /// adds ownership and existence checks, and it returns the plain default response status
        /// instead of 201.
        /// </summary>
        private ResourceResponse ForumThreadRatingsPut(RequestInfo ri) {
            ForumPost p = null;

            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("threads")) {
                RequestInfo si = this.ParseSubRequest(ri);
                if (ForumPostSerialized.HasId(si.QueryOptions))
                    p = Threads.GetThread(int.Parse(si.QueryOptions[0]));
            }

            User u = null;
            if (UserSerialized.HasId(ri.QueryOptions))
                u = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            else if (UserSerialized.HasKey(ri.QueryOptions))
                u = Users.GetUser(ri.QueryOptions[0]);

            // Unlike the POST handler, there is no fallback to the caller, so a PUT must name the
            // user in the URI.
            if (p == null || u == null)
                return RequestHandler.ErrorObjectNotFound;

            List<String> messages;
            if (!this.ValidateThreadRating(p, out messages))
                return RequestHandler.ErrorResponse(messages);

            // Callers may change only their own rating, unless they are forum administrators, who
            // may change anyone's.
            if (!CSContext.Current.User.IsForumAdministrator && u.UserID != CSContext.Current.User.UserID)
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to change this rating");

            int existingRating = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(p.ThreadID, u.UserID);
            // A negative stored value is treated as "no rating yet", so the client is sent back to
            // POST. A stored zero passes here.
            if (existingRating < 0)
                return RequestHandler.ErrorPostToCreate;

            object o;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out o))
                return RequestHandler.ErrorDeserializing(typeof(int));

            int rating = Globals.SafeInt(o.ToString(), -1);
            if (rating < 0)
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, String.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));

            Rating r = new Rating(RatingType.ForumThread, p.ThreadID, u, rating);
            CommunityServer.Components.Ratings.Rate(r);

            ResourceResponse response = new ResourceResponse();
            // StatusCode is not set, so the response keeps the ResourceResponse default while
            // echoing the accepted rating.
            response.Body = rating;

            return response;
        }
        #endregion // Ratings

        #region Blogs

        #region Group Blog
        /// <summary>
        /// Returns the blog settings of a group that is addressed through a "groups" parent
        /// segment. Any other URI shape, or an unknown group, ends in ObjectNotFound.
        /// </summary>
        [RestMethod("blog", RequestType.Get, true)]
        public virtual ResourceResponse GroupBlogGet(RequestInfo ri) {
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups")) {
                RequestInfo si = this.ParseSubRequest(ri);
                Hub h = GetHub(si);
                if (h != null) {
                    // Reading the group's blog needs FullAccess on the hub; a hub that exists but
                    // denies it gives 403 rather than 404.
                    if (!HubPermission.Validate(h, Permission.FullAccess, CSContext.Current.User, null))
                        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to this group");

                    ResourceResponse response = new ResourceResponse();
                    response.Body = GroupBlogs.GetGroupBlog(h);
                    return response;
                }
            }
            return RequestHandler.ErrorObjectNotFound;
        }

        /// <summary>
        /// Updates a group's blog settings from an XML GroupBlogSerialized body, then returns the
        /// refreshed settings.
        /// </summary>
        [RestMethod("blog", RequestType.Set, true)]
        public virtual ResourceResponse GroupBlogSet(RequestInfo ri) {
            // We should be enforcing Content-Type: application/xml
            // Since we're just passing the stream to the serializer, and we're not handling serialization ourselves.
            if (!RequestHandler.HasXmlDocType(ri))
                return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorXmlDocType;

            // The body's content type is checked before the group is resolved, so a request with
            // the wrong type fails even for a group that does not exist.
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups")) {
                RequestInfo si = this.ParseSubRequest(ri);
                Hub h = GetHub(si);
                if (h != null) {
                    // Changing blog settings requires AdministerGroup, a stricter permission than
                    // the FullAccess used by GroupBlogGet.
                    if (!HubPermission.Validate(h, Permission.AdministerGroup, CSContext.Current.User, null))
                        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to edit this group");

                    object o;
                    if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupBlogSerialized), out o))
                        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorDeserializing(typeof(GroupBlogSerialized));

                    GroupBlogSerialized ser = (GroupBlogSerialized)o;

                    String messages;
                    // Acts as an extension point between deserializing and saving; a false result
                    // stops the update with the returned message.
                    if (!ValidateBlogPost(ri, ser, out messages))
                        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorValidating(messages);
                    try {
                        // Only the Enabled, EnableRatings, EnableComments and DisplayTrackbacks
                        // flags of the body are applied, scoped to the current site's SettingsID.
                        HubWeblogConfigurationSubForm.ConfigureHubBlog(h, ser.Enabled, ser.EnableRatings, ser.EnableComments, ser.DisplayTrackbacks, CSContext.Current.SettingsID);
                        ResourceResponse response = new ResourceResponse();
                        // The response body is read back from the hub after configuring, so it
                        // shows the stored state rather than echoing the request.
                        response.Body = GroupBlogs.GetGroupBlog(h);
                        return response;
                    } catch (Exception ex) {
                        // Any failure while configuring or reloading is returned as 500 carrying
                        // the exception.
                        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
                    }
                }
            }
            return RequestHandler.ErrorObjectNotFound;
        }

        /// <summary>
        /// Helper method, to extend the validation of the post
        /// </summary>
        /// <param name="ri"></param>
        /// <param name="g"></param>
        /// <returns>Return true to continue processing, otherwise return false and message with descriptive error</returns>
        static bool ValidateBlogPost(RequestInfo ri, GroupBlogSerialized g, out String message) {
            // With the message left empty, the length test below yields true, so the caller always
            // proceeds to configure the blog.
            message = String.Empty;
            return message.Length == 0;
        }
        #endregion

        #region Group Blog Posts
        /// <summary>
        /// Lists group blog posts, or returns one post. An id in this segment wins outright;
        /// otherwise a "groups" parent narrows the listing to that group; otherwise the raw query
        /// options are passed to GetPosts as filters.
        /// </summary>
        private ResourceResponse BlogPostGet(RequestInfo ri) {
            ResourceResponse response = new ResourceResponse();
            //check to see if we have an ID in the query, if we do then all other options are ignored and we return just the one post requested
            if (GroupBlogPostSerialized.HasId(ri.QueryOptions)) {
                GroupBlogPostSerialized post = GroupBlogPosts.GetPost(Int32.Parse(ri.QueryOptions[0]));
                // A lookup can yield either null or an object with Id 0; both are treated as
                // missing.
                if (post == null || post.Id == 0) {
                    return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
                } else {
                    response.Body = post;
                    return response;
                }
            }

            // If the request was a subrequest, override the QueryOptions, else don't even look
            RequestInfo si = this.ParseSubRequest(ri);

            // The group comes from one level below the sub-request parsed above, which is why
            // ParseSubRequest is applied twice.
            if (si.PreConditions.Count > 0 && si.PreConditions.Contains("groups")) {
                RequestInfo osi = this.ParseSubRequest(si);
                if (GroupSerialized.HasId(osi.QueryOptions) || GroupSerialized.HasKey(osi.QueryOptions)) {
                    Hub h = GetHub(osi);
                    if (h == null)
                        return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid Group specified, Invalid Uri");

                    if (!HubPermission.Validate(h, Permission.FullAccess, CSContext.Current.User, null))
                        return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to this group");

                    // A group without a Weblog sub-application has no posts to list, so it is
                    // reported as 404 instead of returning an empty set.
                    Weblog b = (Weblog)h.GetSubApplicationContainer(ApplicationType.Weblog, false);
                    if (b == null)
                        return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "There is no Blog assocaited with this Group");

                    // A groupids filter is added only if the client did not supply one, so an
                    // explicit filter in the URI is kept.
                    if (!ri.HasQueryOption("groupids="))
                        ri.QueryOptions.Add(String.Format("groupids={0}", h.SectionID));
                    //check to see if we have an ID in the query, if we do then all other options are ignored and we return just the one post requested
                    if (GroupBlogPostSerialized.HasId(ri.QueryOptions)) {
                        response.Body = GroupBlogPosts.GetPost(Int32.Parse(ri.QueryOptions[0]));
                    } else {
                        // GetPosts receives the query options with the injected groupids filter,
                        // which limits the listing to this group.
                        response.Body = GroupBlogPosts.GetPosts(ri.QueryOptions);
                    }
                    return response;
                }
            }
            // Without a usable "groups" parent, posts are listed with no group restriction beyond
            // what the client's query options say.
            response.Body = GroupBlogPosts.GetPosts(ri.QueryOptions);
            return response;
        }

        /// <summary>
        /// Updates an existing group blog post from the request body. It validates that the post
        /// exists, fills in the group and author when they are missing, checks permission on both
        /// the post's current hub and the target hub, then delegates to BlogPostUpdate.
        /// </summary>
        private ResourceResponse BlogPostPut(RequestInfo ri) {
            Object o;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupBlogPostSerialized), out o))
                return RequestHandler.ErrorDeserializing(typeof(GroupBlogPostSerialized));

            GroupBlogPostSerialized ser = (GroupBlogPostSerialized)o;

            String message;
            // ValidatePostPut may copy the URI id into ser.Id when the body carries none, so it
            // has to run before the post is loaded here.
            if (!ValidatePostPut(ri, ser, out message))
                return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorValidating(message);

            // The group is taken from the URI only when the body omits it; a body that names a
            // group keeps that value.
            if (ser.GroupInfo == null && ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups"))
                ser.GroupInfo = (GroupInfoSerialized)GetGroup(ri);

            //Old clients will not be sending back a post id, so we want to use the one in the URI
            ser.Id = Int32.Parse(ri.QueryOptions[0]);

            if (ser.UserInfo == null) {
                // A post with no author info is attributed to the caller.
                ser.UserInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

            WeblogPost existing;
            try {
                existing = WeblogPosts.GetPost(ser.Id, false, false, false);
            } catch {
                existing = null;
            }

            if (existing == null || existing.PostID <= 0 || existing.Section == null)
                return RequestHandler.ErrorObjectNotFound;

            // The caller must be able to moderate applications on the hub that currently owns the
            // post, not just the hub named in the body, so a post cannot be edited through a group
            // the caller controls.
            Hub postHub = CommunityServer.Hubs.Components.Hubs.GetHub(existing.Section.HubSectionID, false, true);
            if (postHub == null || !HubPermission.Validate(postHub, Permission.ModerateGroupApplications, CSContext.Current.User, null))
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to post to this groups blog");

            // A second check is made on the group named in ser.GroupInfo. Both hubs must grant
            // ModerateGroupApplications.
            Hub h = CommunityServer.Hubs.Components.Hubs.GetHub(ser.GroupInfo.Id,false, true);
            if (!HubPermission.Validate(h, Permission.ModerateGroupApplications, CSContext.Current.User, null))
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to post to this groups blog");

            return BlogPostUpdate(ser);
        }

        /// <summary>
        /// Ensures the post to be updated exists, borrowing the URI id when the body's id is zero
        /// or negative. It returns false with a message if the lookup fails or throws.
        /// </summary>
        private bool ValidatePostPut(RequestInfo ri, GroupBlogPostSerialized p, out String message) {
            message = string.Empty;

            if (PostInfoSerialized.HasId(ri.QueryOptions) && p.Id <= 0)
                p.Id = Int32.Parse(ri.QueryOptions[0]);

            WeblogPost blog;
            try {
                // An exception from the lookup is treated the same as a missing post instead of
                // escaping the handler.
                blog = WeblogPosts.GetPost(p.Id, false, false, false);
            } catch {
                blog = null;
            }

            if (blog == null || blog.PostID <= 0) {
                message = "The requested Post cannot be found to be updated";
                return false;
            }

            return message.Length == 0;
        }

        /// <summary>
        /// Creates a new group blog post. The body is turned into a WeblogPost, the blog's default
        /// settings are applied, and the caller's right to post in the group is checked. The result
        /// code from WeblogPosts.Add is then mapped to an HTTP response.
        /// </summary>
        private ResourceResponse BlogPostPost(RequestInfo ri) {
            Object o;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupBlogPostSerialized), out o))
                return RequestHandler.ErrorDeserializing(typeof(GroupBlogPostSerialized));

            GroupBlogPostSerialized ser = (GroupBlogPostSerialized)o;

            String message;
            // Creation rejects a body that carries its own id or lacks a title before any group or
            // user data is filled in.
            if (!ValidatePostPost(ri, ser, out message))
                return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorValidating(message);

            if (ser.GroupInfo == null && ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups"))
                ser.GroupInfo = (GroupInfoSerialized)GetGroup(ri);

            if (ser.UserInfo == null) {
                ser.UserInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

            // The post's Section is taken from what PopulateWeblogPostFromPost set, and it is cast
            // to Weblog on the next lines to read the blog's defaults.
            WeblogPost p = GroupBlogPosts.PopulateWeblogPostFromPost(new WeblogPost(), ser);
            p.BlogPostType = BlogPostType.BlogPost;
            p.PostType = PostContentType.HTML;

            Weblog w = (Weblog)p.Section;
            p.PostConfig = w.DefaultPostConfig;
            p.EnableRatings = w.EnableRatingsDefault;
            p.EnableTrackBacks = w.EnableTrackbacksDefault;
            p.EnableAllOwnerNotification = w.EnableAllOwnerNotification;
            p.FeedbackNotificationType = w.FeedbackNotificationType;
            p.ModerationType = w.ModerationTypeDefault;
            p.EnableCrossPosting = w.EnableCrossPostingDefault;
            // Comments are turned off by locking the post whenever the blog's default disables
            // comments.
            p.IsLocked = !w.EnableCommentsDefault;

            Hub h = CommunityServer.Hubs.Components.Hubs.GetHub(ser.GroupInfo.Id, false, true);
            // Posting requires ModerateGroupApplications on the group named in the body or taken
            // from the URI.
            if (!HubPermission.Validate(h, Permission.ModerateGroupApplications, CSContext.Current.User, null))
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to post to this groups blog");

            BlogPostResults result;
            int groupBlogPostId = 0;
            Exception ex = null;
            // Exceptions from Add are folded into the Unknown result and kept in ex, so the switch
            // below can report them through the normal error path.
            try {
                result = WeblogPosts.Add(p, CSContext.Current.User, out groupBlogPostId);
            } catch (Exception ex2) {
                result = BlogPostResults.Unknown;
                ex = ex2;
            }

            // Duplicates and unknown failures map to 409 Conflict. OK returns 201 with the stored
            // post, and any other result code maps to 403.
            switch (result) {
                case BlogPostResults.DuplicateBody:
                    return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post body is a duplicate");
                case BlogPostResults.DuplicateName:
                    return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The speificed Post name is a duplicate");
                case BlogPostResults.Unknown:
                    if (ex != null)
                        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Conflict, ex);
                    return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "There was an unknown error saving the Post");
                case BlogPostResults.OK:
                    // The post is read back by the id that Add returned, so the response and
                    // Location reflect the stored post, including any values the data layer
                    // assigned.
                    WeblogPost newPost = WeblogPosts.GetPost(groupBlogPostId, true, false, true);

                    ResourceResponse response = new ResourceResponse();
                    response.StatusCode = HttpStatusCode.Created;
                    response.NewLocation = urls.BlogPostUrl(newPost.SectionID, newPost.PostID);
                    response.Body = GroupBlogPosts.GetPost(newPost);

                    return response;
                default:
                    return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You cannot create a new Post using this API");
            }
        }

        /// <summary>
        /// Requires that a new post has no id and has a non-empty Title. It stops at the first
        /// failing rule, so only one message is returned.
        /// </summary>
        private bool ValidatePostPost(RequestInfo ri, GroupBlogPostSerialized p, out String message) {
            message = string.Empty;

            if (p.Id > 0) {
                message = "You cannot specify the post id on create";
                return false;
            }

            if (Globals.IsNullorEmpty(p.Title)) {
                message = "You must specify a value for Post.Title";
                return false;
            }

            return message.Length == 0;
        }

        /// <summary>
        /// Deletion needs a post id in the URI; the numeric overload does the actual work.
        /// </summary>
        private ResourceResponse BlogPostDelete(RequestInfo ri) {
            if (!GroupBlogPostSerialized.HasId(ri.QueryOptions))
                return RequestHandler.ErrorDeleteWithoutID;

            return BlogPostDelete(Int32.Parse(ri.QueryOptions[0]));
        }
        #endregion

        #region Group Blog Post Comments
        /// <summary>
        /// Returns one comment by id, or lists comments. Under a "posts" parent, the listing is
        /// filtered to that post and its hub unless the client already supplied those filters.
        /// </summary>
        private ResourceResponse BlogPostCommentGet(RequestInfo ri) {
            ResourceResponse response = new ResourceResponse();
            if (PostInfoSerialized.HasId(ri.QueryOptions)) {
                GroupBlogCommentSerialized comment = GroupBlogComments.GetComment(Int32.Parse(ri.QueryOptions[0]));
                if (comment == null || comment.Id == 0) {
                    return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
                } else {
                    response.Body = comment;
                    return response;
                }
            }

            // If the request was a subrequest, override the QueryOptions, else don't even look
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts")) {
                // The parent post is loaded from the sub-request; a missing id or an unknown post
                // both give 404 with a specific message.
                RequestInfo si = this.ParseSubRequest(ri);
                if (!GroupBlogPostSerialized.HasId(si.QueryOptions))
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the Post to retrieve comments on, Invalid Uri");

                WeblogPost posts = WeblogPosts.GetPost(int.Parse(si.QueryOptions[0]), true, false, true);
                if (posts == null)
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid Post specified, Invalid Uri");

                // The postid and groupids filters are added only when absent, so filters already
                // given by the client win.
                if (!ri.HasQueryOption("postid="))
                    ri.QueryOptions.Add("postid=" + posts.PostID);
                if (!ri.HasQueryOption("groupids="))
                    ri.QueryOptions.Add("groupids=" + posts.Section.HubSectionID);
            }

            // With no query options at all, nothing identifies which comments to return, so the
            // result is not found. After the "posts" branch there is always at least a postid
            // filter.
            if (ri.QueryOptions.Count > 0)
                response.Body = GroupBlogComments.GetComments(ri.QueryOptions);
            else
                return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;

            return response;
        }

        /// <summary>
        /// Updates a blog comment. The validators run in a fixed order: request context, the
        /// comment's own references, then existence and permissions. The update is delegated to
        /// BlogPostUpdate.
        /// </summary>
        private ResourceResponse BlogPostCommentPut(RequestInfo ri) {
            // We should be enforcing Content-Type: application/xml
            // Since we're just passing the stream to the serializer, and we're not handling serialization ourselves.
            if (!RequestHandler.HasXmlDocType(ri))
                return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorXmlDocType;

            Object o;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupBlogCommentSerialized), out o))
                return RequestHandler.ErrorDeserializing(typeof(GroupBlogCommentSerialized));

            GroupBlogCommentSerialized ser = (GroupBlogCommentSerialized)o;

            // An update needs an id in the URI; without one the client is pointed to POST instead.
            if (!GroupBlogPostSerialized.HasId(ri.QueryOptions))
                return RequestHandler.ErrorPostToCreate;

            List<String> messages;
            if (!ValidateBlogCommentContext(ri, ser, out messages))
                return RequestHandler.ErrorResponse(messages);

            //Old clients will not be sending back a post id, so we want to use the one in the URI
            ser.Id = Int32.Parse(ri.QueryOptions[0]);

            // ValidateBlogComment must pass before ValidateBlogCommentPut, because the latter
            // reads c.PostInfo.Id and c.GroupInfo.Id, which are checked here to be set and
            // positive.
            if (!ValidateBlogComment(ri, ser, out messages))
                return RequestHandler.ErrorResponse(messages);

            if (!ValidateBlogCommentPut(ri, ser, out messages))
                return RequestHandler.ErrorResponse(messages);

            return BlogPostUpdate(ser);
        }

        /// <summary>
        /// Checks that the comment exists, that its parent is an unlocked blog post or article, and
        /// that the caller may reply both in the group named in the body and in the comment's own
        /// hub. Missing records stop at once, while permission failures are collected and the
        /// checks continue.
        /// </summary>
        private bool ValidateBlogCommentPut(RequestInfo ri, GroupBlogCommentSerialized c, out List<String> validationErrors) {
            validationErrors = new List<string>();
            WeblogPost comment;
            try {
                // A lookup that throws is treated as a missing comment.
                comment = WeblogPosts.GetPost(c.Id, false, false, false);
            } catch {
                comment = null;
            }

            if (comment == null || comment.PostID <= 0) {
                validationErrors.Add("The requested comment cannot be found to be updated");
                return false;
            }

            WeblogPost blog = WeblogPosts.GetPost(c.PostInfo.Id, false, false, false);

            Hub h = CommunityServer.Hubs.Components.Hubs.GetHub(c.GroupInfo.Id, false, true);
            // Comments may only belong to posts of type BlogPost or Article; any other parent type
            // is refused.
            if (blog.BlogPostType != BlogPostType.BlogPost && blog.BlogPostType != BlogPostType.Article) {
                validationErrors.Add("The Comment Parent is not a Blog Post or Article");
                return false;
            }
            if (blog.IsLocked) {
                validationErrors.Add("The current Parent Post is Locked and does not allow comments");
                return false;
            }
            // This denial does not return immediately, so a caller refused by both hubs gets the
            // same message twice.
            if (!HubPermission.Validate(h, Permission.ReplyToPost, CSContext.Current.User, blog))
                validationErrors.Add("You are not allowed to add a reply");
            if (comment.Section == null) {
                validationErrors.Add("The requested comment cannot be found to be updated");
                return false;
            }
            Hub commentHub = CommunityServer.Hubs.Components.Hubs.GetHub(comment.Section.HubSectionID, false, true);
            // The second check uses the hub that actually owns the comment, so a body naming a
            // different group cannot bypass the comment's own permissions.
            if (commentHub == null || !HubPermission.Validate(commentHub, Permission.ReplyToPost, CSContext.Current.User, comment))
                validationErrors.Add("You are not allowed to add a reply");
            return validationErrors.Count == 0;
        }

        /// <summary>
        /// Collects every problem with the comment's post and group references instead of stopping
        /// at the first. For example, a null PostInfo together with a GroupInfo whose Id is 0
        /// yields two messages.
        /// </summary>
        private bool ValidateBlogComment(RequestInfo ri, GroupBlogCommentSerialized c, out List<String> message) {
            message = new List<String>();
            if (c.PostInfo == null)
                message.Add("A comment must have a valid reference to the post it is in reply to");
            else if (c.PostInfo.Id <= 0)
                message.Add("The comments post reference ID must be greater than zero");
            if (c.GroupInfo == null)
                message.Add("A comment must have a valid reference to the group it is in reply to");
            else if (c.GroupInfo.Id <= 0)
                message.Add("The comments group reference ID must be greater than zero");
            return message.Count == 0;
        }
        #endregion

        #endregion // Blog
        #endregion // ISectionService
    }
}
