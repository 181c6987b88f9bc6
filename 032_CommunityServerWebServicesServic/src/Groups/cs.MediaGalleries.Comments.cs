/*
 * Handles the group media gallery REST endpoints for file comments and post ratings, plus a shared
 * update path for assets and comments. A comment POST runs in a fixed order: deserialize the body,
 * infer the missing post and gallery references from the request URI preconditions, check the
 * comment's shape, set the author from the calling user, then run the full parent checks before
 * creating the post. The rating GET, POST and PUT handlers each take the post id from the "posts"
 * sub-request and the user from the request's own query options. All three then pass through
 * ValidateMediaGalleryRating before reading or writing a rating, which is stored against the
 * post's thread.
 */
using System;
using System.Collections.Generic;
using System.Net;

using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.MediaGalleries;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Membership;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace CommunityServer.WebServices.Services.Groups
{
    /// <summary>
    /// Provides web services for Community Server Groups
    /// </summary>
    public partial class CSGroupsService : SectionMembershipService
    {
        #region Member Validators

        #region MediaGalleryPostComment

        #region POST
        /// <summary>
        /// Checks the comment's shape only and does not load anything. It collects every failing
        /// rule instead of stopping at the first one, so a comment with neither PostInfo nor
        /// MediaMediaGalleryInfo gets two messages and the method returns false.
        /// </summary>
        private bool ValidateMediaGalleryComment(RequestInfo ri, GroupMediaGalleryCommentSerialized c, out List<string> validationErrors)
        {
            validationErrors = new List<string>();

            if (c.PostInfo == null)
            {
                validationErrors.Add("A comment must have a valid reference to the post it is in reply to");
            }

            // The PostInfo null guard means a missing PostInfo produces only the first message and
            // never dereferences null; an Id of 0 or below, for example -3, produces this message
            // instead.
            if (c.PostInfo != null && c.PostInfo.Id <= 0)
            {
                validationErrors.Add("The comments post reference ID must be greater than zero");
            }

            if (c.MediaMediaGalleryInfo == null)
            {
                validationErrors.Add("A comment must have a valid reference to the blog it is in reply to");
            }

            // Returns true only when none of the rules above added a message.
            return validationErrors.Count == 0;
        }

        /// <summary>
        /// Mutates the comment by filling in PostInfo and MediaMediaGalleryInfo from the request
        /// URI when the body omits them. MediaGalleryPostCommentPost calls it before
        /// ValidateMediaGalleryComment, so that shape check sees the inferred references. It can
        /// fail only inside the "posts" branch: on an unresolvable post or on a mismatch between
        /// the URI and the body.
        /// </summary>
        private bool ValidateMediaGalleryCommentContext(RequestInfo ri, GroupMediaGalleryCommentSerialized c, out List<string> validationErrors)
        {
            validationErrors = new List<string>();

            // Both stay null when the URI carries no matching segments; the fallbacks after the
            // precondition block then try the body's PostInfo instead.
            MediaGalleryPost csParentPost = null;
            MediaGallery csParentGallery = null;

            //the query has a uri amd not a populated comment so try to infer the Post ID, and the MediaGalleryallery title
            if (ri.PreConditions.Count > 0)
            {
                // A "posts" precondition means the URI addresses a post; ParseSubRequest returns
                // the parent segment's request, whose first query option holds the post id.
                if (ri.PreConditions.Contains("posts"))
                {
                    RequestInfo childRequest = ParseSubRequest(ri);

                    // HasId is checked before int.Parse so that QueryOptions[0] is only parsed
                    // when it holds an id.
                    if (GroupMediaGalleryPostSerialized.HasId(childRequest.QueryOptions))
                    {
                        csParentPost = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(childRequest.QueryOptions[0]), false);
                    }

                    // A "posts" URI with no id, or with an id that matches no post, fails at once,
                    // unlike the body-only path further down, which just leaves the post null.
                    if (csParentPost == null)
                    {
                        validationErrors.Add("Invlaid Post specified, Invalid Uri");
                        return false;
                    }

                    //if post info has not been assigned update it, we need both to calculate the section it resides in
                    if (c.PostInfo == null || c.PostInfo.Id == 0)
                    {
                        c.PostInfo = GroupMediaGalleryPosts.GetPostInfo(csParentPost);
                    }

                    //if both are assigned but mis-matched reject the comment
                    if (c.PostInfo != null && c.PostInfo.Id != csParentPost.PostID)
                    {
                        validationErrors.Add("The current Uri does not match the Post.ID property provided");
                        return false;
                    }

                    if (childRequest.PreConditions.Count > 0 && childRequest.PreConditions.Contains("mediagallery"))
                    {
                        RequestInfo mediaGalleryRequest = ParseSubRequest(ri);

                        if (mediaGalleryRequest.PreConditions.Count > 0 && mediaGalleryRequest.PreConditions.Contains("groups"))
                        {
                            // The gallery is taken from the group hub resolved from the request;
                            // the "as" cast leaves csParentGallery null when the hub's container
                            // is not a MediaGallery.
                            Hub csHub = GetHub(ri);
                            csParentGallery = csHub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGallery;
                        }
                    }
                }
                else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("mediagallery"))
                {
                    RequestInfo galleryRequest = ParseSubRequest(ri);

                    if (galleryRequest.PreConditions.Count > 0 && galleryRequest.PreConditions.Contains("groups"))
                    {
                        Hub csHub = GetHub(ri);
                        csParentGallery = csHub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGallery;
                    }
                }

                //ensure that the media info is populated as it is needed later to calculate its section urn
                if (c.MediaMediaGalleryInfo == null && csParentGallery != null)
                {
                    c.MediaMediaGalleryInfo = GroupMediaGalleries.GetGroupMediaGalleryInfo(csParentGallery.Hub);
                }
            }

            // Fallback for URIs without a "posts" segment: the parent post is loaded from the id
            // the client put in PostInfo.
            if (csParentPost == null && c.PostInfo != null)
            {
                csParentPost = MediaGalleryPosts.GetMediaGalleryPost(c.PostInfo.Id, false);
            }

            // The last resort for gallery info is the hub of the parent post's section, so a body
            // carrying only PostInfo still ends up with both references.
            if (c.MediaMediaGalleryInfo == null && csParentPost != null)
            {
                c.MediaMediaGalleryInfo = GroupMediaGalleries.GetGroupMediaGalleryInfo(csParentPost.Section.Hub);
            }

            // Every error above is followed by an immediate return false, so reaching this line
            // always yields true.
            return validationErrors.Count == 0;
        }
        #endregion

        #region PUT
        /// <summary>
        /// Validates a comment that has to be updated
        /// </summary>
        /// <param name="c"></param>
        /// <param name="validationErrors"></param>
        /// <returns></returns>
        private static bool ValidateMediaGalleryCommentPut(RequestInfo ri, GroupMediaGalleryCommentSerialized c, out List<string> validationErrors)
        {
            validationErrors = new List<string>();

            MediaGalleryPost existingComment;
            // Any exception thrown by the lookup is treated the same as a missing comment.
            try { existingComment = MediaGalleryPosts.GetMediaGalleryPost(c.Id, false); }
            catch { existingComment = null; }

            // A returned post with PostID 0 or below also counts as not found.
            if (existingComment == null || existingComment.PostID <= 0)
            {
                validationErrors.Add("The requested comment cannot be found to be updated");
                return false;
            }

            MediaGalleryPost csParentPost = MediaGalleryPosts.GetMediaGalleryPost(c.PostInfo.Id, false);
            // The "as" cast yields null when the parent's section is not a MediaGallery, and that
            // null is passed on to the permission check.
            MediaGallery csParentGallery = csParentPost.Section as MediaGallery;

            // Comments may only hang off asset posts (gallery files), never off another comment or
            // another post type.
            if (csParentPost.MediaGalleryPostType != MediaGalleryPostType.MediaGalleryPostAsset)
            {
                validationErrors.Add("The Comment Parent is not a MediaGallery File");
                return false;
            }

            if (csParentPost.IsLocked)
            {
                validationErrors.Add("The current Parent Post is Locked and does not allow comments");
                return false;
            }

            if (!MediaGalleryPermission.Validate(csParentGallery, MediaGalleryPermission.Respond, CSContext.Current.User, csParentPost))
            {
                validationErrors.Add("You are not allowed to add a reply");
            }

            return validationErrors.Count == 0;
        }
        #endregion
        #endregion

        #region Ratings
        #region GET (Post Rating)        
        /// <summary>
        /// Gets the ratings of a media gallery post, or the rating a single user gave it
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        public ResourceResponse MediaGalleryPostRatingsGet(RequestInfo ri)
        {
            MediaGalleryPost csPost = null;
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
            {
                RequestInfo childRequest = ParseSubRequest(ri);
                if (MediaGalleryPostSerialized.HasId(childRequest.QueryOptions))
                {
                    csPost = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(childRequest.QueryOptions[0]));
                }
            }
            else
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.BadRequest, "You must provide the post for which you are looking for ratings");
            }

            UserSerialized user = null;
            // The user segment may carry a numeric id (HasId) or a key (HasKey); in both cases the
            // value is QueryOptions[0] of this request, not of the post sub-request.
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                user = UsersFactory.GetUser(int.Parse(ri.QueryOptions[0]));
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                user = UsersFactory.GetUser(ri.QueryOptions[0]);
            }

            // A "posts" segment whose id is missing or unknown ends here with not-found, after the
            // user lookup has already run.
            if (csPost == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            List<string> validationErrors;
            if (!ValidateMediaGalleryRating(csPost, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            ResourceResponse r = new ResourceResponse();
            // Ratings are keyed by the post's ThreadID, not its PostID, so a single user's rating
            // is read with the thread id and the user id.
            if (user != null)
            {
                r.Body = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, user.Id);
            }
            else
            {
                // The full rating set is built together with a URL made from the group's
                // HubSectionID and the post id.
                r.Body = CommunityServer.WebServices.Services.Common.Ratings.GetRatings(csPost, urls.GroupMediaGalleryPostRatingUrl(csPost.Section.HubSectionID, csPost.PostID));
            }

            return r;
        }

        /// <summary>
        /// Validates weather or not the current caller can exercise the request for a rating
        /// </summary>
        /// <param name="csPost"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool ValidateMediaGalleryRating(MediaGalleryPost csPost, out List<string> message)
        {
            message = new List<string>();

            // A HubSectionID below 1, for example 0, marks a section that is not attached to any
            // group.
            if (csPost.Section.HubSectionID < 1)
            {
                message.Add("The post specified does not appear to be part of a group, invald Uri");
                return false;
            }

            // A null container passes through the cast as null and is reported as "not enabled" on
            // the next line, as is an inactive gallery.
            MediaGallery csGallery = (MediaGallery)csPost.Section.Hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false);
            if (csGallery == null || !csGallery.IsActive)
            {
                message.Add("The current MediaGallery is not enabled");
                return false;
            }

            if (!HubPermission.Validate(csGallery.Hub, HubPermission.View, CSContext.Current.User, csPost))
            {
                message.Add("You do not have permission to view this post");
                return false;
            }

            // Every failing check returns early, so this line always yields true.
            return message.Count == 0;
        }
        #endregion
        #region POST (Post Rating)
        /// <summary>
        /// Creates a rating for a user who has not rated the post yet. The post comes from the
        /// "posts" sub-request, and the rater from this request's id or key, falling back to the
        /// caller. The order of steps is: the not-found check, the shared context check, the caller
        /// rules, the existing-rating check, and finally reading the body.
        /// </summary>
        private ResourceResponse MediaGalleryPostRatingsPost(RequestInfo ri)
        {
            #region GET post data
            MediaGalleryPost csPost = null;
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
            {
                RequestInfo childRequest = ParseSubRequest(ri);
                if (MediaGalleryPostSerialized.HasId(childRequest.QueryOptions))
                {
                    csPost = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(childRequest.QueryOptions[0]));
                }
            }
            #endregion

            #region Get the current user
            User csUser = null;
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                csUser = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                csUser = Users.GetUser(ri.QueryOptions[0]);
            }

            // Without a user segment the caller rates as themselves, so a bare ratings URI needs
            // no user id.
            if (csUser == null)
            {
                csUser = CSContext.Current.User;
            }
            #endregion

            if (csPost == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            #region Validate Context
            List<string> validationErrors;
            if (!ValidateMediaGalleryRating(csPost, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }
            #endregion

            #region Validate the current user is nt anonymous, is rating as themselves and rating is enabled
            // Any one of three conditions gives 403: an anonymous caller, ratings disabled on the
            // post, or a URI user other than the caller. For example, user 7 posting to user 9's
            // rating is refused.
            if (CSContext.Current.User.IsAnonymous || !csPost.EnableRatings || csUser.UserID != CSContext.Current.User.UserID)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to rate this item");
            }
            #endregion

            #region Validate if the current user has already rated check with the service to determine if it s a PUT
            // Any positive existing rating means the user has already rated, and the client is
            // told to use PUT.
            int r = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, csUser.UserID);
            if (r > 0)
            {
                return RequestHandler.ErrorPutToUpdate;
            }
            #endregion

            #region Get the rating from the stream
            object o;
            // The request body has to deserialize as an int; otherwise the deserialization error
            // is returned before any rating is written.
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out o))
            {
                return RequestHandler.ErrorDeserializing(typeof(int));
            }

            // SafeInt turns an unparsable value into -1, which the next check rejects; "4" becomes
            // 4 and 0 is accepted, but any negative number is refused with 400.
            int rating = Globals.SafeInt(o.ToString(), -1);
            if (rating < 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, string.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));
            }
            #endregion

            #region Write the rating
            // The rating is written against the post's thread with RatingType.Thread, which
            // matches how GetThreadRating reads it back.
            Rating csRating = new Rating(RatingType.Thread, csPost.ThreadID, csUser, rating);
            CommunityServer.Components.Ratings.Rate(csRating);
            #endregion

            ResourceResponse response = new ResourceResponse();
            // Answers 201 with the user-specific rating URL, built from the group section, the
            // post id and the rater's username, and echoes the stored value.
            response.StatusCode = System.Net.HttpStatusCode.Created;
            response.NewLocation = urls.GroupMediaGalleryPostRatingUrl(csPost.Section.HubSectionID, csPost.PostID, csUser.Username);
            response.Body = rating;
            return response;
        }
        #endregion
        #region PUT (Post Rating)
        /// <summary>
        /// Updates the rating a user has already given to a media gallery post
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        private ResourceResponse MediaGalleryPostRatingsPut(RequestInfo ri)
        {
            #region Determine the MediaGallery
            MediaGalleryPost csPost = null;
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
            {
                RequestInfo childRequest = ParseSubRequest(ri);
                if (MediaGalleryPostSerialized.HasId(childRequest.QueryOptions))
                {
                    csPost = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(childRequest.QueryOptions[0]));
                }
            }
            #endregion

            #region Get the current user
            User csUser = null;
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                csUser = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                csUser = Users.GetUser(ri.QueryOptions[0]);
            }
            #endregion

            // With no user fallback, a URI without a resolvable user id or key gives not-found,
            // just like an unknown post.
            if (csPost == null || csUser == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            #region Validate Context
            List<string> validationErrors;
            if (!ValidateMediaGalleryRating(csPost, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }
            #endregion

            #region Validate the current user is a MediaGalleryAdmin and they are changing thier own rating
            // Both conditions must hold: the caller is a media gallery administrator, and the user
            // in the URI is the caller.
            if (!CSContext.Current.User.IsMediaGalleryAdministrator || csUser.UserID != CSContext.Current.User.UserID)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to change this rating");
            }
            #endregion

            #region Validate if the current user has already rated check with the service to determine if it s a PUT
            int csRating = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, csUser.UserID);
            // A GetThreadRating result below zero is taken to mean there is nothing to update, and
            // the client is told to create the rating with POST.
            if (csRating < 0)
            {
                return RequestHandler.ErrorPostToCreate;
            }
            #endregion

            #region Get the rating from the stream
            object o;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out o))
            {
                return RequestHandler.ErrorDeserializing(typeof(int));
            }

            // Same parsing rule as in POST: unparsable input becomes -1 and is refused, while 0
            // and above are accepted.
            int rating = Globals.SafeInt(o.ToString(), -1);
            if (rating < 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, string.Format("The enclosed object does not appear to be a valid {0}", typeof(int).FullName));
            }
            #endregion

            #region Write the rating
            // The update goes through the same Rate call as creation, keyed by thread and user,
            // and the response body echoes the new value.
            Rating r = new Rating(RatingType.Thread, csPost.ThreadID, csUser, rating);
            CommunityServer.Components.Ratings.Rate(r);
            #endregion

            ResourceResponse response = new ResourceResponse();
            response.Body = rating;
            return response;
        }
        #endregion
        #endregion

        #endregion

        #region MediaGallery Posts
        #region Update MediaGallery Post
        /// <summary>
        /// Updates a post or an asset
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private static ResourceResponse UpdateMediaGalleryPost(PostInfoSerialized p)
        {
            #region Get the MediaGallery Post
            MediaGalleryPost csPost = MediaGalleryPosts.GetMediaGalleryPost(p.Id, false);
            // A missing post, or one with PostID 0 or below, gives 404 before any mapping happens.
            if (csPost == null || csPost.PostID <= 0)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.NotFound, "The specified Post does not exist to be updated");					
            }
            #endregion

            MediaGalleryPost newPost;
            // GetType() is compared for exact equality, so a subclass of
            // GroupMediaGalleryPostSerialized takes the comment branch.
            if (p.GetType() == typeof(GroupMediaGalleryPostSerialized))
            {
                //fill in the required elements from the post object
                newPost = GroupMediaGalleryPosts.PopulateMediaGalleryPostFromPost(csPost, (GroupMediaGalleryPostSerialized)p);

                // The post type is set from the branch taken, whatever the stored post had, so the
                // serializer chosen later always matches the mapping used.
                newPost.MediaGalleryPostType = MediaGalleryPostType.MediaGalleryPostAsset;
            }
            else
            {
                //fill in the required elements from the comment object
                newPost = GroupMediaGalleryComments.PopulateMediaGalleryPostFromComment(csPost, (GroupMediaGalleryCommentSerialized)p);

                newPost.MediaGalleryPostType = MediaGalleryPostType.MediaGalleryPostFileComment;
            }

            //copy the created date into the table
            newPost.UserTime = newPost.PostDate;

            #region Validate {New, Retrieved} Context
            //Does the logged in user still have edit permissions on underlying post?
            if (!MediaGalleryPermission.Validate(newPost.Section, Permission.Edit, CSContext.Current.User, null))
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to update this post");
            }
            #endregion
            try
            {
                // Update runs inside the try block, so storage exceptions become a 409 Conflict
                // response instead of escaping the handler.
                MediaGalleryPosts.Update(newPost);

                ResourceResponse response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;

                //get the correct underlying type for serialization                        
                if (newPost.MediaGalleryPostType == MediaGalleryPostType.MediaGalleryPostFileComment)
                {
                    response.Body = GroupMediaGalleryComments.GetComment(newPost);
                }
                else
                {
                    response.Body = GroupMediaGalleryPosts.GetPost(newPost);
                }

                //clear the cached content of the updated post
                MediaGalleryPosts.ClearMediaGalleryPostCache(newPost.SectionID, -1, newPost.PostID);

                // The cache entry for the post is cleared after the body has been built from the
                // in-memory newPost, so the response does not depend on a reload.
                return response;
            }
            catch (System.Exception ex)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, ex);
            }
        }
        #endregion
        #endregion

        #region Services
        /// <summary>
        /// The MediaGallery comments service interface is intended as a management only service to insert, update 
        /// and remove MediaGallery comments from community server
        /// 
        /// This method Creates a new comment
        /// URI:
        ///     POST http://<<server root>>/services/rest/mediagalleries/posts/<<postId>>/comments?apptoken=<<your app token>>
        ///     BODY: <<MediaGalleryComment>>
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        public virtual ResourceResponse MediaGalleryPostCommentPost(RequestInfo ri)
        {
            //validate the RI
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            #region Deserialize the comment and validate
            object o;
            // The comment is read straight from the request body stream; a body that does not
            // deserialize to GroupMediaGalleryCommentSerialized gives the deserialization error.
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupMediaGalleryCommentSerialized), out o))
            {
                return RequestHandler.ErrorDeserializing(typeof(GroupMediaGalleryCommentSerialized));
            }
            GroupMediaGalleryCommentSerialized comment = (GroupMediaGalleryCommentSerialized)o;
            #endregion

            #region Validate Context
            // An id in the comments URI addresses an existing comment, which must be changed with
            // PUT, so POST refuses it.
            if (GroupMediaGalleryPostSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            List<string> validationErrors;
            // Context inference runs first so that the URI can supply PostInfo and
            // MediaMediaGalleryInfo before the shape check further down requires them.
            if (!ValidateMediaGalleryCommentContext(ri, comment, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            // Any Date the client sent is overwritten with the server's local time.
            comment.Date = DateTime.Now;
            #endregion

            #region Set the author info for the comment
            //keep the submitted author values of anonymous callers
            string submittedUsername = null;
            string submittedUserAddress = null;
            // For anonymous callers the submitted name and endpoint are saved before the author
            // info is replaced, because the current user's profile cannot provide them.
            if (CSContext.Current.User.IsAnonymous && comment.AuthorInfo != null)
            {
                submittedUsername = comment.AuthorInfo.SubmittedUsername;
                submittedUserAddress = comment.AuthorInfo.Endpoint;
            }

            //validate the Comment
            if (!ValidateMediaGalleryComment(ri, comment, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            //the current user is the author
            User u = CSContext.Current.User;

            //create a new author
            GroupMediaGalleryCommentAuthorInfoSerialized auth = new GroupMediaGalleryCommentAuthorInfoSerialized();
            auth.Id = u.UserID;
            auth.Name = u.Username;
            auth.Url = u.Profile.WebLog;
            comment.AuthorInfo = auth;

            //assign the propert
            if (submittedUsername != null)
            {
                comment.AuthorInfo.SubmittedUsername = submittedUsername;
            }
            else
            {
                comment.AuthorInfo.SubmittedUsername = string.Empty;
            }

            //replace the author info with the current user's info
            comment.AuthorInfo = (GroupMediaGalleryCommentAuthorInfoSerialized)UsersFactory.GetUserInfo(CSContext.Current.User, new GroupMediaGalleryCommentAuthorInfoSerialized());

            //assign the endpoint if found
            if (submittedUserAddress != null)
            {
                // The saved endpoint is copied back after the author info has been rebuilt from
                // the current user, so an anonymous caller's endpoint is kept on the stored
                // comment.
                comment.AuthorInfo.Endpoint = submittedUserAddress;
            }

            //validate using the new context
            if (!ValidateMediaGalleryCommentPost(ri, comment, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }
            #endregion

            #region Create the MediaGalleryPost
            // The comment is mapped onto a fresh MediaGalleryPost; Section and ParentID, read just
            // below, are whatever PopulateMediaGalleryPostFromComment set from the comment's
            // references.
            MediaGalleryPost csPost = GroupMediaGalleryComments.PopulateMediaGalleryPostFromComment(new MediaGalleryPost(), comment);
            // The excerpt is cleared on every new comment.
            csPost.Excerpt = string.Empty;
            MediaGallery csBlog = (MediaGallery)csPost.Section;

            //determint the parent
            MediaGalleryPost csParent = MediaGalleryPosts.GetMediaGalleryPost(csPost.ParentID, false);

            //ensure the post is tagged as MediaGalleryPostFileComment
            csPost.PostType = PostContentType.MediaGalleryComment;
            // PostType and MediaGalleryPostType are both set, so the stored post is marked as a
            // file comment for both typings whatever the mapping produced.
            csPost.MediaGalleryPostType = MediaGalleryPostType.MediaGalleryPostFileComment;

            //ensure the date is set
            csPost.UserTime = csPost.PostDate = DateTime.Now;

            if (!string.IsNullOrEmpty(csPost.TitleUrl) && !csPost.TitleUrl.StartsWith("http://") && !csPost.TitleUrl.StartsWith("https://"))
            {
                csPost.TitleUrl = "http://" + csPost.TitleUrl;
            }
            #endregion

            // Creation, the reload and building the response all run in the try block, so any
            // exception among them is answered with 409 Conflict carrying the exception.
            try
            {
                //attempt to create the post
                csPost = MediaGalleryPosts.CreateComment(csParent.PostID, csPost);

                //reload the stored comment
                MediaGalleryPost stored = MediaGalleryPosts.GetMediaGalleryPost(csPost.PostID, false);

                ResourceResponse response = new ResourceResponse();
                response.StatusCode = HttpStatusCode.Created;
                // The Location header is built from the reloaded post's section, parent and post
                // ids, so it reflects what storage holds rather than what the client sent.
                response.NewLocation = urls.MediaGalleryCommentUrl(stored.SectionID, stored.ParentID, stored.PostID);

                //get the correct underlying type for serialization                        
                response.Body = GroupMediaGalleryComments.GetComment(stored);

                //return the response
                return response;
            }
            catch (System.Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, ex);
            }
        }

        /// <summary>
        /// Validates a comment that has to be posted to MediaGalleryPost
        /// </summary>
        /// <param name="ri"></param>
        /// <param name="Comment"></param>
        /// <param name="validationErrors"></param>
        /// <returns></returns>
        private bool ValidateMediaGalleryCommentPost(RequestInfo ri, GroupMediaGalleryCommentSerialized c, out List<string> validationErrors)
        {
            validationErrors = new List<string>();

            MediaGalleryPost csParentPost = null;
            MediaGallery csParentGallery = null;

            //the query has a uri amd not a populated comment so try to infer the Post ID, and the MediaGalleryallery title
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("posts"))
            {
                RequestInfo childRequest = ParseSubRequest(ri);

                //grab the post from the qs id
                if (GroupMediaGalleryPostSerialized.HasId(childRequest.QueryOptions))
                {
                    // HasId guards the parse, and a URI without an id leaves the post to be found
                    // through PostInfo below.
                    csParentPost = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(childRequest.QueryOptions[0]), false);
                }

                if (childRequest.PreConditions.Count > 0 && childRequest.PreConditions.Contains("mediagallery"))
                {
                    RequestInfo mediaGalleryRequest = ParseSubRequest(ri);

                    //ref the group MediaGallery from the uri MediaGallery
                    if (mediaGalleryRequest.PreConditions.Count > 0 && mediaGalleryRequest.PreConditions.Contains("groups"))
                    {
                        Hub csHub = GetHub(ri);
                        csParentGallery = csHub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGallery;
                    }

                    MediaGalleryPost csUriParentPost = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(childRequest.QueryOptions[0]), false);
                }
            }

            // Fallback for URIs without a usable post id: the parent is loaded from the comment's
            // PostInfo.
            if (csParentPost == null && c.PostInfo != null)
            {
                csParentPost = MediaGalleryPosts.GetMediaGalleryPost(c.PostInfo.Id, false);
            }

            // Both sources must agree when both are present; for example, URI post 12 with
            // PostInfo.Id 15 is rejected.
            if (csParentPost != null && c.PostInfo != null && csParentPost.PostID != c.PostInfo.Id)
            {
                validationErrors.Add("The current Uri does not match the Post.ID property provided");
                return false;
            }

            // A parent found by neither the URI nor PostInfo, or one with PostID 0 or below, fails
            // here.
            if (csParentPost == null || csParentPost.PostID <= 0)
            {
                validationErrors.Add("Unable to located the Post ID to which the comment is to be added, invalid Uri or Post.Parent property");
                return false;
            }

            // If the URI gave no group gallery, the parent post's own section is used; this direct
            // cast throws if that section is not a MediaGallery.
            if (csParentGallery == null)
            {
                csParentGallery = (MediaGallery)csParentPost.Section;
            }

            if (csParentGallery == null || csParentGallery.SectionID <= 0)
            {
                validationErrors.Add("Unable to located the MediaGalleryInfo to which the comment is to be added, invalid Uri or Post.MediaGalleryInfo property");
                return false;
            }

            // As in the PUT validator, only asset posts (gallery files) may receive comments.
            if (csParentPost.MediaGalleryPostType != MediaGalleryPostType.MediaGalleryPostAsset)
            {
                validationErrors.Add("The Comment Parent is not a MediaGallery File");
                return false;
            }

            if (csParentPost.IsLocked)
            {
                validationErrors.Add("The current Parent Post is Locked and does not allow comments");
                return false;
            }

            // Respond permission is checked against the gallery and this particular parent post.
            if (!MediaGalleryPermission.Validate(csParentGallery, MediaGalleryPermission.Respond, CSContext.Current.User, csParentPost))
            {
                validationErrors.Add("You are not allowed to update a comment");
                return false;
            }

            // The body check is the last rule and adds a message without returning, so an empty or
            // null Body still makes the result false.
            if (string.IsNullOrEmpty(c.Body))
            {
                validationErrors.Add("A Body is required to add a post");
            }

            return validationErrors.Count == 0;
        }

        /// <summary>
        /// Deletes a media gallery comment
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        public virtual ResourceResponse MediaGalleryPostCommentDelete(RequestInfo ri)
        {
            // Deleting needs a comment id in the URI; without one the delete-without-id error is
            // returned before anything is parsed.
            if (!GroupMediaGalleryCommentSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            int cId = int.Parse(ri.QueryOptions[0]);

            // The parsed comment id is passed to PostMediaGalleryDelete, which produces the
            // response.
            return PostMediaGalleryDelete(cId);
        }
        #endregion
    }
}
