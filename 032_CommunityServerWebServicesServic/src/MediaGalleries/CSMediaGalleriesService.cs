/*
 * Serves a REST API for media galleries, their file posts, the comments on those posts, per-post
 * ratings, role permissions and gallery groups. It also supplies the gallery-specific hooks that
 * the SectionMembershipService base calls for extended attributes, section membership and file
 * uploads. Each public handler carries a RestMethod attribute naming a resource and its HTTP
 * verbs. Handlers read the target id or key from the first query option and reach parent resources
 * through PreConditions and ParseSubRequest. Writes run in a fixed order: check the XML doc type,
 * deserialize the body, validate (helpers may fill Id, Key and parent references into the
 * payload), check the current user's rights, call the CommunityServer API, then reload the stored
 * object for the response. The shared urls field supplies every Location header and every rating
 * or attribute link.
 */
using System;
using System.Collections.Generic;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.MediaGalleries;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Base;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Services.Membership;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace CommunityServer.WebServices.Services.MediaGalleries
{
    using MediaGalleries = CommunityServer.MediaGalleries.Components.MediaGalleries;

	/// <summary>
	/// The REST handlers and the base-class overrides below all share the urls field. Apart from
	/// that field they keep no state between calls: each request's context comes from RequestInfo
	/// and CSContext.Current.
	/// </summary>
	public class CSMediaGalleriesService : SectionMembershipService
	{
        /// <summary>
        /// Built once per service instance from CSContext.Current.FullSiteUrl, so a current context
        /// must exist when the service is constructed. It builds the NewLocation values for created
        /// galleries, posts, comments, ratings, permissions and groups, plus rating, attribute and
        /// membership links.
        /// </summary>
        private readonly ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

        /// <summary>
        /// Returns the same fixed HTML heading on every call and never reads the context.
        /// </summary>
        protected override string WriteHelp(HttpContext context)
        {
            return "<h1>Welcome to the MediaGallery REST API</h1>";
        }

        #region MediaGallery Methods

        /// <summary>
        /// One handler answers both GET and HEAD. It returns a single gallery when the query
        /// carries an id or key, and otherwise a filtered list of galleries.
        /// </summary>
        [RestMethod("mediagalleries", RequestType.Get | RequestType.Head)]
        public virtual ResourceResponse MediaGalleryGet(RequestInfo ri)
        {
            var r = new ResourceResponse();

            // Taken from the mediagallerygroups segment of the request. A value of zero or less
            // means no group was named, and then neither the conflict check nor the list filter
            // below applies.
            int groupId = GetMediaGalleryGroupId(ri);

            // The single-gallery path has three gates in order: the gallery must exist, the user
            // needs View permission on it, and a named group must match the gallery's GroupID.
            if (MediaGallerySerialized.HasId(ri.QueryOptions) || MediaGallerySerialized.HasKey(ri.QueryOptions))
            {
                //Get from ID

                var ca = GetMediaGallery(ri);
                if (ca == null)
                {
                    // A gallery that GetMediaGallery cannot resolve becomes null, because lookup
                    // exceptions are swallowed there, so both a bad id and a failed lookup end
                    // here as not found.
                    return RequestHandler.ErrorObjectNotFound;
                }

                //check perms
                if (!MediaGalleryPermission.Validate(ca, Permission.View, CSContext.Current.User, null))
                {
                    // The permission check passes null for the post argument, because the check is
                    // made on the gallery itself.
                    return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to view this MediaGallery");
                }

                //Check to see if groupid is valid
                if ((groupId > 0) && (groupId != ca.GroupID))
                {
                    // Example: a request under group 3 for a gallery whose GroupID is 5 gets 409
                    // Conflict. If no group is named (groupId 0), any gallery passes this check.
                    return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, "The MediaGalleryGroup Specified is invalid for this MediaGallery, Invlaid URI");
                }

                // The stored gallery is turned into its serialized form for the response body. A
                // HEAD request runs the same path.
                r.Body = MediaGalleriesFactory.GetMediaGallery(ca);
            }
            else
            {
                // The group filter is appended to ri.QueryOptions itself, e.g. "groupids=3", so
                // GetMediaGalleries sees it as if the client had sent it. Without a group, the
                // client's own query options drive the list unchanged.
                if (groupId > 0)
                    ri.QueryOptions.Add("groupids=" + groupId);
         
                r.Body = MediaGalleriesFactory.GetMediaGalleries(ri.QueryOptions);
            }

            return r;

        }

        /// <summary>
        /// Updates an existing gallery. The gallery must already resolve from the URL id or key,
        /// and the payload is merged onto the loaded object rather than replacing it. Only gallery
        /// administrators pass, and that check runs after validation, so a non-admin with an
        /// invalid payload sees the validation error first.
        /// </summary>
        [RestMethod("mediagalleries", RequestType.Put, true)]
        public virtual ResourceResponse MediaGalleryPut(RequestInfo ri)
        {
            var message = string.Empty;

            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            // A PUT that names no gallery is refused with the error that points the client to POST
            // for creation.
            if (!MediaGallerySerialized.HasId(ri.QueryOptions) && !MediaGallerySerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            var can = GetMediaGallery(ri);
            // A loaded gallery with SectionID zero or less is treated the same as a missing one.
            if (can == null || can.SectionID <= 0)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            // deserialize
            object des = null;
            // The XML body is read from the request InputStream and converted to
            // MediaGallerySerialized. A body that does not convert stops the request before any
            // validation or permission check.
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGallerySerialized), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGallerySerialized));
            }
            // The cast is safe because TryConvertToObject was asked for exactly this type.
            var c = (MediaGallerySerialized) des;

            // Validate
            if (!ValidateMediaGalleryPut(ri, c, out message))
            {
                return RequestHandler.ErrorValidating(message);
            }

            // Check Perms
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to update this MediaGallery");
            }

            // When the URL addresses the gallery by key and the payload key is not empty, the
            // payload key is replaced with the first query option.
            if (MediaGallerySerialized.HasKey(ri.QueryOptions))
            {
                if (!Globals.IsNullorEmpty(c.Key))
                {
                    c.Key = ri.QueryOptions[0];
                }
            }

            // A payload id of zero or less takes the numeric URL id. int.Parse throws if that
            // query option is not an integer, and this happens outside the try block below.
            if (MediaGallerySerialized.HasId(ri.QueryOptions) && (c.Id <= 0))
            {
                c.Id = int.Parse(ri.QueryOptions[0]);
            }

            // Invoke CS API to perform the update
            try
            {
                // The payload is merged onto the gallery loaded from the URL, so fields the
                // factory does not copy keep their stored values.
                var csCA = MediaGalleriesFactory.PopulateMediaGalleryFromMediaGallerySerialized(can, c);

                MediaGalleries.Update(csCA);
                // The cached gallery is expired right after the update and before the re-read by
                // c.Id that builds the response.
                MediaGalleries.ExpireCache(csCA);

                var updatedSection = MediaGalleries.GetMediaGallery(c.Id);

                // return success
                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;
                response.Body = MediaGalleriesFactory.GetMediaGallery(updatedSection);
                return response;
            }
            catch (Exception e)
            {
                // Any failure in populate, update or re-read is answered with 500 carrying the
                // exception.
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, e);
            }
        }

        /// <summary>
        /// Validates a gallery update and normalizes the payload on the way: it may set b.Id from
        /// the URL and b.Key from the query option. It returns false with a single message at the
        /// first failed rule: id mismatch, key mismatch, empty key, key format, or a key already
        /// held by another gallery.
        /// </summary>
        private static bool ValidateMediaGalleryPut(RequestInfo ri, MediaGallerySerialized b, out string message)
        {
            message = string.Empty;

            // Same fill-in as in MediaGalleryPut. Doing it here lets the id comparison below pass
            // when the payload left Id at zero.
            if (MediaGallerySerialized.HasId(ri.QueryOptions) && (b.Id <= 0))
            {
                b.Id = int.Parse(ri.QueryOptions[0]);
            }

            MediaGallery sec;
            try
            {
                // Looks the gallery up by id with the second argument false. A lookup that throws,
                // for example for an id that does not exist, is turned into null so that the key
                // lookup can be tried instead.
                sec = MediaGalleries.GetMediaGallery(b.Id,false);
            }
            catch
            {
                sec = null;
            }

            // The gallery is looked up by key only when the id found nothing and the payload has a
            // key.
            if ((sec == null) && (!Globals.IsNullorEmpty(b.Key)))
            {
                sec = MediaGalleries.GetMediaGallery(b.Key, false, true);
            }

            // Example: URL id 7 with payload Id 9 fails. A payload Id of 0 was already turned into
            // 7 above, so it passes.
            if (MediaGallerySerialized.HasId(ri.QueryOptions) && (b.Id != int.Parse(ri.QueryOptions[0])))
            {
                message = "The current Uri does not match the MediaGalleryInfo.ID property provided";
                return false;
            }

            // check Key
            if (MediaGallerySerialized.HasKey(ri.QueryOptions))
            {
                // Mirrors the key fill-in in MediaGalleryPut: a non-empty payload key is replaced
                // with the first query option when the URL uses a key.
                if (!Globals.IsNullorEmpty(b.Key))
                {
                    b.Key = ri.QueryOptions[0];
                }
            }

            // The key comparison is exact and case-sensitive. It only runs when the URL addresses
            // the gallery by key.
            if (MediaGallerySerialized.HasKey(ri.QueryOptions) && (b.Key != ri.QueryOptions[0]))
            {
                message = "The current Uri does not match the MediaGalleryInfo.Key property provided";
                return false;
            }

            // A key is required even when the gallery is addressed by id, so every updated gallery
            // keeps a non-empty key.
            if (Globals.IsNullorEmpty(b.Key))
            {
                message = "You must specify a value for MediaGallery Key";
                return false;
            }

            var key = string.Empty;
            // The normalized output of ValidateApplicationKey is compared with the lowercased key.
            // The key is accepted only when the two strings are identical.
            Globals.ValidateApplicationKey(b.Key, out key);
            if (key != b.Key.ToLower())
            {
                message = "MediaGallery Key is not in a URL-friendly format";
                return false;
            }

            // This second lookup finds whoever currently owns the key, which may be a different
            // gallery from the one being updated.
            var sectionkey = MediaGalleries.GetMediaGallery(b.Key, false, true);
            // If neither id nor key resolved a gallery before, the key's owner becomes the gallery
            // under check.
            if ((sec == null) && (sectionkey != null))
            {
                sec = sectionkey;
            }

            // Example: the URL targets section 7 but the key belongs to section 9, so the update
            // is refused and two galleries cannot share a key.
            if (sec != null && (sectionkey != null) && (sec.SectionID != sectionkey.SectionID))
            {
                message = "The specified Key is already in use by a different section";
                return false;
            }

            // Every failed rule above returns early, so reaching this line means the message is
            // still empty and the result is true.
            return message.Length == 0;
        }

        /// <summary>
        /// Creates a gallery from the XML body. The URL must name no id or key. The new gallery is
        /// then reloaded by its returned section id and answered with 201 Created and a Location
        /// pointing at it.
        /// </summary>
        [RestMethod("mediagalleries", RequestType.Post, true)]
        public virtual ResourceResponse MediaGalleryPost(RequestInfo ri)
        {
            var message = string.Empty;

            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            // A POST aimed at an existing gallery is refused with the error that points the client
            // to PUT.
            if (MediaGallerySerialized.HasId(ri.QueryOptions) || MediaGallerySerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // deserialize
            object des = null;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGallerySerialized), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGallerySerialized));
            }
            var c = (MediaGallerySerialized) des;

            // Validate
            if (!ValidateMediaGalleryPost(ri, c, out message))
            {
                return RequestHandler.ErrorValidating(message);
            }

            // Check Perms
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to create this MediaGallery");
            }

            if (MediaGallerySerialized.HasKey(ri.QueryOptions))
            {
                if (!Globals.IsNullorEmpty(c.Key))
                {
                    c.Key = ri.QueryOptions[0];
                }
            }

            if (MediaGallerySerialized.HasId(ri.QueryOptions) && (c.Id <= 0))
            {
                c.Id = int.Parse(ri.QueryOptions[0]);
            }

            // Invoke CS API to perform the create
            try
            {
                // A new empty MediaGallery receives the payload through the same factory that the
                // update path uses.
                var csCA = new MediaGallery();
                var csCAB = MediaGalleriesFactory.PopulateMediaGalleryFromMediaGallerySerialized(csCA, c);

                // Create returns the new section id, which is used to reload the stored gallery so
                // the response shows what was actually saved.
                var sectionId = MediaGalleries.Create(csCAB);

                var createdSection = MediaGalleries.GetMediaGallery(sectionId, false);

                // return success
                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.Created;
                // The Location header is built from the reloaded gallery's SectionID.
                response.NewLocation = this.urls.MediaGalleryUrl(createdSection.SectionID);
                response.Body = MediaGalleriesFactory.GetMediaGallery(createdSection);
                return response;
            }
            catch (Exception e)
            {
                // Errors thrown while creating or reloading become 500 with the exception.
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, e);
            }
        }

        /// <summary>
        /// Checks a create payload and returns false with a single message at the first failure.
        /// Unlike the update validator it never writes into the payload.
        /// </summary>
        private static bool ValidateMediaGalleryPost(RequestInfo ri, MediaGallerySerialized g, out string message)
        {
            message = string.Empty;

            // Ids are assigned by Create, so any payload Id above zero is refused.
            if (g.Id > 0)
            {
                message = "You cannot specify the section id on create";
                return false;
            }

            if (Globals.IsNullorEmpty(g.Key))
            {
                message = "You must specify a value for MediaGallery Key";
                return false;
            }

            var key = string.Empty;
            // Uses the same format rule as updates: the key must equal ValidateApplicationKey's
            // output once lowercased.
            Globals.ValidateApplicationKey(g.Key, out key);
            if (key != g.Key.ToLower())
            {
                message = "MediaGallery Key is not in a URL-friendly format";
                return false;
            }

            // Any existing gallery with this key blocks the create. Example: creating with key
            // "travel" when some gallery already uses "travel" fails.
            var k = MediaGalleries.GetMediaGallery(g.Key, false, true);
            if (k != null)
            {
                message = "The specified Key is already in use by a different MediaGallery";
                return false;
            }

            // All failures return early, so this returns true.
            return message.Length == 0;
        }

        /// <summary>
        /// Deletes a gallery addressed by id or key. Only gallery administrators may do it, and the
        /// existence check runs first, so a missing gallery gives 404 before the permission check.
        /// </summary>
        [RestMethod("mediagalleries", RequestType.Delete, true)]
        public virtual ResourceResponse MediaGalleryDelete(RequestInfo ri)
        {
            if (!MediaGallerySerialized.HasId(ri.QueryOptions) && !MediaGallerySerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            MediaGallery c = GetMediaGallery(ri);

            // A gallery with SectionID zero or less counts as missing here as well, and gets its
            // own 404 message.
            if ((c == null) || (c.SectionID <= 0))
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.NotFound,
                                                    "The specified MediaGallery does not exist to be deleted");
            }

            //Permissions
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to delete this MediaGallery");
            }

            //Delete
            try
            {
                // The section is deleted by id, then the cache entry is expired using the gallery
                // object loaded before the delete.
                MediaGalleries.Delete(c.SectionID);
                MediaGalleries.ExpireCache(c);
                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;
                return response;
            }
            catch (Exception e)
            {
                // Failures during delete or cache expiry return 500.
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, e);
            }
        }

        #endregion

        #region Post Methods

        /// <summary>
        /// Serves posts in three ways: a single post by id, the posts of a parent gallery, or a
        /// list driven by query options. With none of these it answers 404.
        /// </summary>
        [RestMethod("posts", RequestType.Get | RequestType.Head)]
        public virtual ResourceResponse PostGet(RequestInfo ri)
        {
            var response = new ResourceResponse();

            // The single-post path ignores any parent gallery in the URL and checks only View
            // permission on the post's own section.
            if (MediaGalleryPostSerialized.HasId(ri.QueryOptions))
            {
                // get from ID
                MediaGalleryPost c = GetPost(ri);
                if (c == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // PermissionSet Set
                if (!MediaGalleryPermission.Validate(c.Section, Permission.View, CSContext.Current.User, c))
                {
                    return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                        "You are not allowed to view this Post");
                }
                response.Body = MediaGalleryPostsFactory.GetPost(c);
                return response;
            }

            // When the request is nested under a gallery, that gallery must exist. A missing
            // gallery ends in 404 rather than falling through to an unfiltered list.
            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("mediagalleries")))
            {
                MediaGallery c = GetMediaGallery(ri);
                if (c == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }
                // Appends a filter such as "mediagalleryids=5" to the request's own query options,
                // which also makes the count check below non-zero.
                ri.QueryOptions.Add("mediagalleryids=" + c.SectionID);                
            }

            // Example: a bare request for posts with no query options and no parent gallery has
            // nothing to list by and falls through to 404.
            if (ri.QueryOptions.Count > 0)
            {
                response.Body = MediaGalleryPostsFactory.GetPosts(ri.QueryOptions);
                return response;
            }

            return RequestHandler.ErrorObjectNotFound;
        }

        /// <summary>
        /// Updates an existing file post. The URL must carry the post id. Validation must pass, a
        /// missing gallery reference is filled from the URL parent, the id is forced from the URL,
        /// and the author defaults to the current user before UpdatePost merges and saves.
        /// </summary>
        [RestMethod("posts", RequestType.Put, true)]
        public virtual ResourceResponse PostPut(RequestInfo ri)
        {
            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            // A PUT without a post id is refused with the error that points the client to POST.
            if (!MediaGalleryPostSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            object desp = null;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGalleryPostSerialized),
                                               out desp))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGalleryPostSerialized));
            }
            var p = (MediaGalleryPostSerialized) desp;
            string message;

            // ValidatePostPut confirms the post exists and that a target gallery resolves and
            // agrees with the URL.
            if (!ValidatePostPut(ri, p, out message))
            {
                return RequestHandler.ErrorValidating(message);
            }

            // The gallery reference is taken from the URL parent only when the payload omitted it.
            // A payload reference is kept as is, because validation already checked it against the
            // URL.
            if ((p.MediaGalleryInfo == null) && (ri.PreConditions.Count > 0) &&
                (ri.PreConditions.Contains("mediagalleries")))
            {
                RequestInfo subparent = ParseSubRequest(ri);
                MediaGallery mg = GetMediaGallery(subparent);
                p.MediaGalleryInfo = MediaGalleriesFactory.GetMediaGalleryInfo(mg,
                                                                          new MediaGalleryInfoSerialized());
            }

            // Unlike the gallery update, the URL id always overwrites the payload id here, so the
            // post addressed by the URL is the one updated.
            p.Id = int.Parse(ri.QueryOptions[0]);

            if (p.AuthorInfo == null)
            {
                // Without AuthorInfo in the payload, the current user is recorded as the author.
                p.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

            // UpdatePost is shared with comment updates. It picks the conversion from the
            // payload's runtime type and checks Post permission there.
            return UpdatePost(p);
        }

        /// <summary>
        /// Validates a post update: the post must exist, and a gallery must resolve from the URL
        /// parent or from the payload. The two must agree when both are given. Returns false with
        /// one message at the first failure.
        /// </summary>
        private bool ValidatePostPut(RequestInfo ri, MediaGalleryPostSerialized p, out string message)
        {
            message = "";

            // Like the gallery validator, a payload id of zero or less takes the first query
            // option before the post is looked up.
            if (MediaGalleryCommentSerialized.HasId(ri.QueryOptions) && (p.Id <= 0))
            {
                p.Id = int.Parse(ri.QueryOptions[0]);
            }

            MediaGalleryPost mgp;
            try
            {
                // A lookup that throws is treated like a missing post, so both cases produce the
                // same not-found message.
                mgp = MediaGalleryPosts.GetMediaGalleryPost(p.Id, false);
            }
            catch
            {
                mgp = null;
            }

            if ((mgp == null) || (mgp.PostID <= 0))
            {
                message = "The requested Post cannot be found to be updated";
                return false;
            }

            MediaGallery mg = null;

            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("mediagalleries")))
            {
                // The gallery comes from the parent part of the URL, parsed with ParseSubRequest.
                RequestInfo subparent = ParseSubRequest(ri);
                mg = GetMediaGallery(subparent);
            }

            // Example: with no gallery in the URL and payload MediaGalleryInfo.Id 6, gallery 6 is
            // loaded. With gallery 4 in the URL and payload id 6, the request fails as a mismatch.
            if ((mg == null) && (p.MediaGalleryInfo != null))
            {
                mg = MediaGalleries.GetMediaGallery(p.MediaGalleryInfo.Id, false);
            }
            else if ((mg != null) && (p.MediaGalleryInfo != null) && (mg.SectionID != p.MediaGalleryInfo.Id))
            {
                message = "The current Uri does not match the Post.MediaGalleryInfo.ID property provided";
                return false;
            }

            // The gallery must resolve by one of the two routes. Otherwise the update is refused
            // even though the post exists.
            if (mg == null)
            {
                message =
                    "Unable to located the MediaGallery to which the Post is to be added, invalid Uri or Post.MediaGalleryInfo.ID property";
                return false;
            }

            // All failures return early, so this returns true.
            return message.Length == 0;
        }

        /// <summary>
        /// Creates a file post from an upload already held as a temporary attachment. Validation
        /// requires a usable TemporaryFileId, the post type is forced to MediaGalleryFile, and the
        /// caller needs Post permission on the target section. Creation errors become 409 Conflict.
        /// </summary>
        [RestMethod("posts", RequestType.Post, true)]
        public virtual ResourceResponse PostPost(RequestInfo ri)
        {
            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            // A POST that names a post id is refused with the error that points the client to PUT.
            if (MediaGalleryPostSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // deserialize
            object des = null;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGalleryPostSerialized), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGalleryPostSerialized));
            }
            var p = (MediaGalleryPostSerialized) des;
            string message;

            // ValidatePostPost checks the title and the target gallery, and confirms the temporary
            // file exists before anything is created.
            if (!ValidatePostPost(ri, p, out message))
            {
                return RequestHandler.ErrorValidating(message);
            }

            // As in PostPut, the gallery reference is filled from the URL parent only when the
            // payload lacks it.
            if ((p.MediaGalleryInfo == null) && (ri.PreConditions.Count > 0) &&
                (ri.PreConditions.Contains("mediagalleries")))
            {
                RequestInfo subparent = ParseSubRequest(ri);
                MediaGallery mg = GetMediaGallery(subparent);
                p.MediaGalleryInfo = MediaGalleriesFactory.GetMediaGalleryInfo(mg,
                                                                          new MediaGalleryInfoSerialized());
            }

            if (p.AuthorInfo == null)
            {
                p.AuthorInfo = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

            var csPost = new MediaGalleryPost();
            // The permission check below needs csPostB.Section, which only exists once the payload
            // has been copied onto the new post, so the post is populated first.
            var csPostB = MediaGalleryPostsFactory.PopulateMediaGalleryPostFromPost(csPost, p);
            // The type is set explicitly, whatever the payload carried, so this endpoint only
            // creates file posts.
            csPostB.MediaGalleryPostType = MediaGalleryPostType.MediaGalleryFile;

            // Post permission is checked on the section resolved from the payload. The null post
            // argument reflects that the post does not exist yet.
            if (!MediaGalleryPermission.Validate(csPostB.Section,Permission.Post,CSContext.Current.User, null))
             {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to add a post");
            }

            try
            {
                // TemporaryFileId.Value cannot throw here, because ValidatePostPost refused a
                // missing or empty id.
                var createdPost = MediaGalleryPosts.CreateFile(csPostB.SectionID, csPostB, p.TemporaryFileId.Value);
                // The created post is reloaded by id so that the response body and Location
                // reflect the stored section and post ids.
                var newPost = MediaGalleryPosts.GetMediaGalleryPost(createdPost.PostID, false);

                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.Created;
                response.NewLocation = this.urls.MediaGalleryPostUrl(newPost.SectionID, newPost.PostID);
                response.Body = MediaGalleryPostsFactory.GetPost(newPost);
                return response;
            }
            catch (Exception e)
            {
                // Creation failures map to 409 Conflict rather than 500.
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, e);
            }
        }

        /// <summary>
        /// Validates a create: no post id, a non-empty title, a resolvable gallery, and a temporary
        /// attachment owned by the current user. Local attachments must also have files in
        /// temporary storage. Returns false with one message at the first failure.
        /// </summary>
        private bool ValidatePostPost(RequestInfo ri, MediaGalleryPostSerialized p, out string message)
        {
            message = string.Empty;

            if (p.Id > 0)
            {
                message = "You cannot specify the post id on create";
                return false;
            }

            if (Globals.IsNullorEmpty(p.Title))
            {
                message = "You must specify a value for Post.Title";
                return false;
            }

            MediaGallery mg = null;

            // The URL parent gallery wins. The payload's MediaGalleryInfo.Id is only used when the
            // URL names no gallery or it does not resolve, and no mismatch check is made between
            // the two.
            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("mediagalleries")))
            {
                RequestInfo subparent = ParseSubRequest(ri);
                mg = GetMediaGallery(subparent);
            }

            if ((mg == null) && (p.MediaGalleryInfo != null))
            {
                mg = MediaGalleries.GetMediaGallery(p.MediaGalleryInfo.Id, false);
            }

            if (mg == null)
            {
                message =
                    "Unable to located the MediaGallery to which the Post is to be added, invalid Uri or Post.MediaGalleryInfo.ID property";
                return false;
            }

            PostAttachment attachment;

            // A missing id or Guid.Empty is rejected before any attachment lookup.
            if ((!p.TemporaryFileId.HasValue) || (p.TemporaryFileId.Value == Guid.Empty))
            {
                message = "Included TemporaryFileId is not a valid Guid identifier for the intended attachment.";
                return false;
            }
            else
            {
                // The temporary attachment is looked up with the current user's id, so the lookup
                // is tied to the uploader's own attachments.
                attachment = PostAttachments.GetTemporaryPostAttachment(p.TemporaryFileId.Value, 0, CSContext.Current.User.UserID);
                if (attachment == null)
                {
                    message = "Included TemporaryFileId does not reference a valid Temporary Post Attachment.";
                    return false;
                }
            }

            // Remote attachments skip the storage check. For local ones, the temporary file store
            // is searched at all levels under the path built from the id, and at least one file
            // must be found.
            if (!attachment.IsRemote)
            {
                var files = CentralizedFileStorageProvider.Instance("CommunityServer.Components.PostAttachments.Temporary")
                                                          .GetFiles(PostAttachments.MakePath(p.TemporaryFileId.Value),PathSearchOption.AllLevels);

                if (files.Count == 0)
                {
                    message =
                        "The TemporaryFileId does not match a current temporary attachment.  Please upload your file first.";
                    return false;
                }
            }

            return message.Length == 0;
        }

        /// <summary>
        /// Requires a post id in the URL and hands it to the shared PostDelete(int). That method
        /// loads the post, checks Post permission, deletes it and clears its cache.
        /// </summary>
        [RestMethod("posts", RequestType.Delete, true)]
        public virtual ResourceResponse PostDelete(RequestInfo ri)
        {
            if (!MediaGalleryPostSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            // int.Parse throws if the first query option is not an integer.
            return PostDelete(int.Parse(ri.QueryOptions[0]));
        }

        #endregion

        #region Comment Methods

        /// <summary>
        /// Serves comments: a single comment by id, the comments of a parent post, or a list driven
        /// by query options. Otherwise it answers 404.
        /// </summary>
        [RestMethod("comments", RequestType.Get | RequestType.Head)]
        public virtual ResourceResponse CommentGet(RequestInfo ri)
        {
            var response = new ResourceResponse();

            // A single comment is loaded as a MediaGalleryPost through GetComment and shown only
            // if the user has View permission on it and its section.
            if (MediaGalleryCommentSerialized.HasId(ri.QueryOptions))
            {
                //single
                MediaGalleryPost c = GetComment(ri);
                if (c == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // PermissionSet Set
                if (!MediaGalleryPermission.Validate(c.Section, Permission.View, CSContext.Current.User, c))
                {
                    return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                        "You are not allowed to view this Comment");
                }


                // MediaGalleryComments turns the stored post into the comment serialization rather
                // than the file-post one.
                response.Body = MediaGalleryComments.GetComment(c);
                return response;
            }

            // When nested under a post, the post must exist and be viewable before its comments
            // are listed. Either failure stops the request.
            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("posts")))
            {
                //single thread
                MediaGalleryPost d = GetPost(ri);
                if (d == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // PermissionSet Set
                if (!MediaGalleryPermission.Validate(d.Section, Permission.View, CSContext.Current.User, d))
                {
                    return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                        "You are not allowed to view this Post");
                }

                // Appends a filter such as "postid=12" to the query options, which limits the
                // listing to that post's comments.
                ri.QueryOptions.Add("postid=" + d.PostID);
            }

            // With no filter added and no client query options, there is nothing to list and 404
            // follows.
            if (ri.QueryOptions.Count > 0)
            {
                response.Body = MediaGalleryComments.GetComments(ri.QueryOptions);

                return response;
            }


            return RequestHandler.ErrorObjectNotFound;
        }

        /// <summary>
        /// Updates a comment. The order of checks matters: ValidateCommentContext reconciles the
        /// URL parents with the payload, the id is forced from the URL, ValidateComment confirms
        /// both parent references are present, and only then does ValidateCommentPut dereference
        /// those references.
        /// </summary>
        [RestMethod("comments", RequestType.Put, true)]
        public virtual ResourceResponse CommentPut(RequestInfo ri)
        {
            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }


            List<string> validationErrors;
            object des = null;
            // Unlike the other PUT handlers, the body is deserialized before the id check, so a
            // malformed body is reported even when no id is given.
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGalleryCommentSerialized), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGalleryCommentSerialized));
            }
            var c = (MediaGalleryCommentSerialized) des;

            // The comment id is tested with the post serializer's id check, and its value is taken
            // from the first query option.
            if (!MediaGalleryPostSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            //Validate the whole object, so we can use CS API to update.
            if (!ValidateCommentContext(ri, c, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            // The URL id is set after context validation and before ValidateCommentPut, which
            // loads the comment by this id.
            c.Id = int.Parse(ri.QueryOptions[0]);

            if (!ValidateComment(ri, c, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            // This check runs last because it reads c.PostInfo.Id and c.MediaGalleryInfo.Id
            // without null checks, relying on ValidateComment having passed.
            if (!ValidateCommentPut(ri, c, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            //use CS API for update, which calls patch controller
            return UpdatePost(c);
        }

        /// <summary>
        /// Collects every problem instead of stopping at the first one. Example: a payload with no
        /// PostInfo and MediaGalleryInfo.Id 0 yields two messages. It never reads ri.
        /// </summary>
        private bool ValidateComment(RequestInfo ri, MediaGalleryCommentSerialized c, out List<string> validationErrors)
        {
            validationErrors = new List<string>();

            if (c.PostInfo == null)
            {
                validationErrors.Add("A comment must have a valid reference to the post it is in reply to");
            }
            else if (c.PostInfo.Id <= 0)
            {
                validationErrors.Add("The comments post reference ID must be greater than zero");
            }

            if (c.MediaGalleryInfo == null)
            {
                validationErrors.Add("A comment must have a valid reference to the mediagallery it is in reply to");
            }
            else if (c.MediaGalleryInfo.Id <= 0)
            {
                validationErrors.Add("The comments mediagallery reference ID must be greater than zero");
            }

            return validationErrors.Count == 0;
        }

        /// <summary>
        /// Matches the URL's parent chain against the payload's PostInfo and MediaGalleryInfo, and
        /// fills whichever references are missing. Parents come from a post in the URL (with an
        /// optional gallery above it), or from a gallery directly in the URL, and finally from the
        /// payload's own post reference. Every error returns false at once.
        /// </summary>
        private bool ValidateCommentContext(RequestInfo ri, MediaGalleryCommentSerialized c, out List<string> validationErrors)
        {
            validationErrors = new List<string>();
            MediaGalleryPost parentPostContext = null;
            MediaGallery parentMediaGalleryContext = null;

            if (ri.PreConditions.Count > 0)
            {
                if (ri.PreConditions.Contains("posts"))
                {
                    // ParseSubRequest yields the request for the parent post segment. The first
                    // query option of that parent request is the post id.
                    RequestInfo subparent = ParseSubRequest(ri);

                    if (MediaGalleryPostSerialized.HasId(subparent.QueryOptions))
                    {
                        parentPostContext =
                            MediaGalleryPosts.GetMediaGalleryPost(int.Parse(subparent.QueryOptions[0]), false);
                    }

                    //Good parent post specified in URL??
                    if (parentPostContext == null)
                    {
                        // A URL that nests the comment under a post that does not resolve is
                        // rejected here, before the payload is considered.
                        validationErrors.Add("Invlaid Post specified, Invalid Uri");
                        return false;
                    }

                    //incase its missing just set it here
                    if ((c.PostInfo == null) || (c.PostInfo.Id == 0))
                    {
                        // A missing or zero PostInfo is filled from the URL post, so that post is
                        // the one the comment belongs to.
                        c.PostInfo = MediaGalleryPostsFactory.GetPostInfo(parentPostContext);
                    }

                    //Valid uri and payload matched?
                    if ((c.PostInfo != null) && (c.PostInfo.Id != parentPostContext.PostID))
                    {
                        // Example: the URL names post 12 while the payload says PostInfo.Id 15, so
                        // the request fails. A payload id of 0 was replaced above, so it passes.
                        validationErrors.Add("The current Uri does not match the Post.ID property provided");
                        return false;
                    }

                    //at this point the posts is valid, but comment parent could store the mg id to save follow lookup
                    //Pick up the parent , could be for future comment parent type might point to comment post (double nested)
                    if (subparent.PreConditions.Count > 0)
                    {
                        if (subparent.PreConditions.Contains("mediagalleries"))
                        {
                            // For a comment nested as gallery, then post, then comment, the
                            // grandparent request carries the gallery id or key. The gallery is
                            // only loaded when one of them is present.
                            RequestInfo grandparent = ParseSubRequest(subparent);
                            if (MediaGallerySerialized.HasId(grandparent.QueryOptions) ||
                                MediaGallerySerialized.HasKey(grandparent.QueryOptions))
                            {
                                parentMediaGalleryContext = GetMediaGallery(grandparent);
                            }
                        }
                    }
                }
                else
                {
                    // Handles a comment addressed directly under a gallery, with no post in
                    // between.
                    if (ri.PreConditions.Contains("mediagalleries"))
                    {
                        RequestInfo subparent = ParseSubRequest(ri);
                        if (MediaGallerySerialized.HasId(subparent.QueryOptions) ||
                            MediaGallerySerialized.HasKey(subparent.QueryOptions))
                        {
                            parentMediaGalleryContext = GetMediaGallery(subparent);
                        }
                    }
                }

                if ((c.MediaGalleryInfo == null) || (c.MediaGalleryInfo.Id == 0))
                {
                    if (parentMediaGalleryContext != null)
                    {
                        // A missing or zero MediaGalleryInfo is filled from the gallery found in
                        // the URL, if any.
                        c.MediaGalleryInfo = MediaGalleriesFactory.GetMediaGalleryInfo(parentMediaGalleryContext,
                                                                                  new MediaGalleryInfoSerialized());
                    }
                }

                // Example: URL gallery 3 with payload MediaGalleryInfo.Id 5 fails the request.
                if ((c.MediaGalleryInfo != null) && (parentMediaGalleryContext != null) &&
                    (c.MediaGalleryInfo.Id != parentMediaGalleryContext.SectionID))
                {
                    validationErrors.Add("The current Uri does not match the MediaGalleryInfo.ID property provided");
                    return false;
                }
            }

            // Used the payload context so we can pull true parent's MediaGalleryInfo
            // Instead of trying to PATCH from parent, we use the null paths above to detect missing context, and use the
            // parent from the payload instead.
            if ((parentPostContext == null) && (c.PostInfo != null))
            {
                // With no post in the URL, the payload's PostInfo.Id decides the parent post. This
                // gives a plain comments URL the same parent context as a nested one.
                parentPostContext = MediaGalleryPosts.GetMediaGalleryPost(c.PostInfo.Id, false);
            }

            //incase its missing just set it here, were cool with posts being orphaned as per base MediaGallery
            if ((c.MediaGalleryInfo == null) || (c.MediaGalleryInfo.Id == 0))
            {
                if (parentPostContext != null)
                {
                    // If no gallery reference exists yet, it is derived from the parent post's
                    // section id.
                    c.MediaGalleryInfo =
                        MediaGalleriesFactory.GetMediaGalleryInfo(parentPostContext.Section.SectionID,
                                                             new MediaGalleryInfoSerialized());
                }
            }

            //validate parent post if specified
            if ((c.MediaGalleryInfo != null) && (parentPostContext != null) &&
                (c.MediaGalleryInfo.Id != parentPostContext.SectionID))
            {
                // Example: parent post 12 lives in section 3 while the payload names gallery 5, so
                // the request fails.
                validationErrors.Add("The current Parent Post MediaGalleryInfo does not match the MediaGalleryInfo.ID property provided");
                return false;
            }

            //Add Null State Patch from Post
            if ((c.MediaGalleryInfo == null) && (parentPostContext != null))
            {
                // This covers a MediaGalleryInfo that is still null after the steps above. It
                // casts the post's Section to MediaGallery for the factory.
                c.MediaGalleryInfo =
                    MediaGalleriesFactory.GetMediaGalleryInfo((MediaGallery) parentPostContext.Section,
                                                         new MediaGalleryInfoSerialized());
            }
            // Every error above returns at once, so the list is empty here and the result is true.
            return validationErrors.Count == 0;
        }

        /// <summary>
        /// Final gate for a comment update: the comment must exist, its parent must be a file post
        /// that is not locked, and the user needs Reply permission on the gallery for that parent.
        /// The parent and gallery are read from the payload references.
        /// </summary>
        private static bool ValidateCommentPut(RequestInfo ri, MediaGalleryCommentSerialized c, out List<string> validationErrors)
        {
            validationErrors = new List<string>();

            MediaGalleryPost cp;
            try
            {
                // Lookup exceptions are swallowed so that a missing comment gives the not-found
                // message.
                cp = MediaGalleryPosts.GetMediaGalleryPost(c.Id, false);
            }
            catch
            {
                cp = null;
            }

            if ((cp == null) || (cp.PostID <= 0))
            {
                validationErrors.Add("The requested comment cannot be found to be updated");
                return false;
            }

            // Both ids are read without null checks, so this method must run after ValidateComment
            // has confirmed the references.
            var parent = MediaGalleryPosts.GetMediaGalleryPost(c.PostInfo.Id, false);
            var mg = MediaGalleries.GetMediaGallery(c.MediaGalleryInfo.Id, false);

            //must be in reply to a post
            if (parent.MediaGalleryPostType != MediaGalleryPostType.MediaGalleryFile)
            {
                // Only file posts can carry comments. A parent of any other type, such as another
                // comment, is refused.
                validationErrors.Add("The Comment Parent is not a MediaGallery File");
                return false;
            }

            // A locked parent blocks the update, whoever the caller is.
            if (parent.IsLocked)
            {
                validationErrors.Add("The current Parent Post is Locked and does not allow comments");
                return false;
            }

            if (!MediaGalleryPermission.Validate(mg, Permission.Reply, CSContext.Current.User, parent))
            {
                // A failed permission check adds the error without returning. The count check
                // below still makes the result false.
                validationErrors.Add("You are not allowed to add a reply");
            }

            return validationErrors.Count == 0;
        }

        /// <summary>
        /// Creates a comment. The payload is reconciled with the URL, dated with the server clock,
        /// given author info built from the current user (keeping an anonymous caller's endpoint),
        /// then ValidateCommentPost checks the parent post, gallery, lock state, Reply permission
        /// and body. The comment is created under the resolved parent post and answered with 201
        /// Created.
        /// </summary>
        [RestMethod("comments", RequestType.Post, true)]
        public virtual ResourceResponse CommentPost(RequestInfo ri)
        {
            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }


            List<string> validationErrors;
            object des = null;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGalleryCommentSerialized), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGalleryCommentSerialized));
            }
            var c = (MediaGalleryCommentSerialized) des;

            // reject POSTs to existing objects
            if (MediaGalleryPostSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            //Validate the whole object, with respect to uri parent
            if (!ValidateCommentContext(ri, c, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            //Over rride the creation date with the server date.
            c.Date = DateTime.Now;

            //make sure authors submitted username are NOT overriden when the user is an authenticated user iff serializer is
            // for 'anonymous' user
            string submittedUsername = null;
            string authorEndpoint = null;

            //Double check if this is an anon comment we preserve, else we ingore authorinfo context within the thread object
            if (CSContext.Current.User.IsAnonymous)
            {
                //if no accompaning author info element then no author context!
                if (c.AuthorInfo != null)
                {
                    submittedUsername = c.AuthorInfo.SubmittedUsername;
                    authorEndpoint = c.AuthorInfo.Endpoint;
                }
            }

            // ValidateComment runs after the context step, because the context step may have
            // filled the post and gallery references this check needs.
            if (!ValidateComment(ri, c, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            //change the null author to the user context logged in, iff serializer is for 'anon' role
            var u = CSContext.Current.User;
            // The author is built from the current user's id, username and profile weblog,
            // whatever author the payload named.
            var m = new MediaGalleryCommentAuthorInfoSerialized();
            m.Id = u.UserID;
            m.Name = u.Username;
            m.Url = u.Profile.WebLog;
            c.AuthorInfo = m;

            //restore anon comment properties when serializer is for anon role
            if (submittedUsername != null)
            {
                c.AuthorInfo.SubmittedUsername = submittedUsername;
            }
            else
            {
                //no context for anonymous user
                c.AuthorInfo.SubmittedUsername = string.Empty;
            }

            // AuthorInfo is replaced by the object UsersFactory.GetUserInfo fills for the current
            // user, and the saved endpoint, if any, is then placed on it.
            c.AuthorInfo = (MediaGalleryCommentAuthorInfoSerialized) UsersFactory.GetUserInfo(CSContext.Current.User,
                                                                                              new
                                                                                                  MediaGalleryCommentAuthorInfoSerialized
                                                                                                  ());
            if (authorEndpoint != null)
            {
                c.AuthorInfo.Endpoint = authorEndpoint;
            }

            //Do a full patch, from xml doc to csMediaGalleryPost using endpoints for conversions

            if (!ValidateCommentPost(ri, c, out validationErrors))
            {
                return RequestHandler.ErrorResponse(validationErrors);
            }

            var csPost = new MediaGalleryPost();
            // The comment payload is copied onto a new MediaGalleryPost, and its excerpt is
            // cleared.
            var csPostB = MediaGalleryComments.PopulateMediaGalleryPostFromComment(csPost, c);
            csPostB.Excerpt = string.Empty;
            var csSec = (MediaGallery)csPostB.Section;
            //hack until we get thread reply objects or parent posts bool
            var csParent = MediaGalleryPosts.GetMediaGalleryPost(csPostB.ParentID, false);

            //Patch from factory to data member
            csPostB.PostType = PostContentType.Comment;
            //hack hard set type to comment
            csPostB.MediaGalleryPostType = MediaGalleryPostType.Comment;
            // Both UserTime and PostDate are set to the same server time at the moment of
            // creation.
            csPostB.UserTime = csPostB.PostDate = DateTime.Now;

            //Patch hack for lcase url to make friendlier for user to enter before add create/update
            if (!string.IsNullOrEmpty(csPostB.TitleUrl) && (!csPostB.TitleUrl.StartsWith("http://") && !csPostB.TitleUrl.StartsWith("https://")))
            {
                csPostB.TitleUrl = "http://" + csPostB.TitleUrl;
            }

            try
            {
                // The comment is created under the parent post loaded by ParentID. If that lookup
                // returned null, the failure falls into the catch and becomes 409.
                csPostB = MediaGalleryPosts.CreateComment(csParent.PostID, csPostB);
                var csPostC = MediaGalleryPosts.GetMediaGalleryPost(csPostB.PostID, false);

                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.Created;
                // The Location of a comment includes its section, its parent post and its own id.
                response.NewLocation = this.urls.MediaGalleryCommentUrl(csPostC.SectionID, csPostC.ParentID, csPostC.PostID);
                response.Body = MediaGalleryComments.GetComment(csPostC);
                return response;
            }
            catch (Exception e)
            {
                // Creation failures map to 409 Conflict.
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, e);
            }
        }

        /// <summary>
        /// Validates a new comment's parents. The parent post comes from the URL or else from the
        /// payload, and must match the payload's post id. The gallery comes from the URL, the
        /// payload, or the post's section, and must agree with the post. It then checks the parent
        /// is an unlocked file post, that the user may reply, and that the body is not empty.
        /// </summary>
        private bool ValidateCommentPost(RequestInfo ri, MediaGalleryCommentSerialized c, out List<string> validationErrors)
        {
            validationErrors = new List<string>();
            MediaGalleryPost parentPostContext = null;
            MediaGallery parentMediaGalleryContext = null;

            if (ri.PreConditions.Count > 0)
            {
                if (ri.PreConditions.Contains("posts"))
                {
                    RequestInfo subparent = ParseSubRequest(ri);

                    if (MediaGalleryPostSerialized.HasId(subparent.QueryOptions))
                    {
                        // The parent post id comes from the first query option of the parent
                        // request.
                        parentPostContext =
                            MediaGalleryPosts.GetMediaGalleryPost(int.Parse(subparent.QueryOptions[0]), false);
                    }

                    //at this point the posts is valid, but comment parent could store the mg id to save follow lookup
                    //Pick up the parent , could be for future comment parent type might point to comment post (double nested)
                    if (subparent.PreConditions.Count > 0)
                    {
                        if (subparent.PreConditions.Contains("mediagalleries"))
                        {
                            RequestInfo grandparent = ParseSubRequest(subparent);
                            if (MediaGallerySerialized.HasId(grandparent.QueryOptions) ||
                                MediaGallerySerialized.HasKey(grandparent.QueryOptions))
                            {
                                parentMediaGalleryContext = GetMediaGallery(grandparent);
                            }

                            MediaGalleryPosts.GetMediaGalleryPost(int.Parse(grandparent.QueryOptions[0]), false);
                        }
                    }
                }
            }

            // Used the payload as overloaded check, if it didn't get discovered from the binding process we have a valid
            // exclusive comment entity endpoint so resync
            if ((parentPostContext == null) && (c.PostInfo != null))
            {
                // If the URL gave no parent post, the payload's PostInfo.Id supplies it.
                parentPostContext = MediaGalleryPosts.GetMediaGalleryPost(c.PostInfo.Id, false);
            }

            // Example: URL post 12 with payload PostInfo.Id 15 fails. When the post came from the
            // payload itself this check always passes.
            if ((parentPostContext != null) && (c.PostInfo != null) && (parentPostContext.PostID != c.PostInfo.Id))
            {
                validationErrors.Add("The current Uri does not match the Post.ID property provided");
                return false;
            }

            //Validate the parent
            if ((parentPostContext == null) || (parentPostContext.PostID <= 0))
            {
                validationErrors.Add("Unable to located the Post ID to which the comment is to be added, invalid Uri or Post.Parent property");
                return false;
            }

            if ((parentMediaGalleryContext == null) && (c.MediaGalleryInfo != null))
            {
                // If the URL gave no gallery, the payload's MediaGalleryInfo.Id is looked up.
                parentMediaGalleryContext = MediaGalleries.GetMediaGallery(c.MediaGalleryInfo.Id, false);
            }

            if ((parentMediaGalleryContext != null) && (c.MediaGalleryInfo != null))
            {
                // A payload gallery id of zero or less skips both comparisons in this block.
                if ((c.MediaGalleryInfo.Id > 0) && (parentMediaGalleryContext.SectionID != c.MediaGalleryInfo.Id))
                {
                    validationErrors.Add("The current Uri does not match the MediaGalleryInfo.ID property provided");
                    return false;
                }

                // Example: the payload names gallery 5 but the parent post is in section 3, so the
                // request fails.
                if ((c.MediaGalleryInfo.Id > 0) && (parentPostContext.SectionID != c.MediaGalleryInfo.Id))
                {
                    validationErrors.Add("The current Parent Post MediaGalleryInfo does not match the MediaGalleryInfo.ID property provided");
                    return false;
                }
            }

            // A gallery taken from the URL must also hold the parent post. This applies even when
            // the payload carried no gallery reference.
            if ((parentMediaGalleryContext != null) &&
                (parentMediaGalleryContext.SectionID != parentPostContext.SectionID))
            {
                validationErrors.Add("The current Uri does not match the MediaGalleryInfo.ID property provided");
                return false;
            }

            if (parentMediaGalleryContext == null)
            {
                // Without any gallery reference, the parent post's own section becomes the
                // gallery.
                parentMediaGalleryContext = (MediaGallery) parentPostContext.Section;
            }

            if ((parentMediaGalleryContext == null) || (parentMediaGalleryContext.SectionID <= 0))
            {
                validationErrors.Add("Unable to located the MediaGalleryInfo to which the comment is to be added, invalid Uri or Post.MediaGalleryInfo property");
                return false;
            }

            //must be in reply to a post
            if (parentPostContext.MediaGalleryPostType != MediaGalleryPostType.MediaGalleryFile)
            {
                validationErrors.Add("The Comment Parent is not a MediaGallery File");
                return false;
            }

            if (parentPostContext.IsLocked)
            {
                validationErrors.Add("The current Parent Post is Locked and does not allow comments");
                return false;
            }

            // Reply permission is checked on the resolved gallery together with the parent post.
            if (!MediaGalleryPermission.Validate(parentMediaGalleryContext, Permission.Reply,
                                        CSContext.Current.User, parentPostContext))
            {
                validationErrors.Add("You are not allowed to update a comment");
                return false;
            }

            // A missing body adds an error without returning. It is the only check that does not
            // stop at once.
            if (string.IsNullOrEmpty(c.Body))
            {
                validationErrors.Add("A Body is required to add a post");
            }

            return validationErrors.Count == 0;
        }

        /// <summary>
        /// Deletes a comment through the same PostDelete(int) path used for posts, so the same Post
        /// permission rule applies.
        /// </summary>
        [RestMethod("comments", RequestType.Delete, true)]
        public virtual ResourceResponse CommentDelete(RequestInfo ri)
        {
            if (!MediaGalleryCommentSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            return PostDelete(int.Parse(ri.QueryOptions[0]));
        }

        #endregion

        #region RATING

        /// <summary>
        /// Returns ratings for a post named by the URL. With a user id or name in the query it
        /// returns that user's rating of the post's thread, and otherwise all ratings of the post
        /// with a link to its rating resource.
        /// </summary>
        [RestMethod("ratings", RequestType.Get | RequestType.Head)]
        public ResourceResponse RatingsGet(RequestInfo ri)
        {
            // GetPost reads the post id from the posts segment of the request, and a missing post
            // ends in 404.
            var csPost = GetPost(ri);

            if (csPost == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            // PermissionSet Set
            if (!MediaGalleryPermission.Validate(csPost.Section, Permission.View,
                                        CSContext.Current.User, csPost))
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to view this Post");
            }

            UserSerialized u = null;

            // The first query option is read as a numeric user id or as a user name, depending on
            // which test passes. With neither, every rating of the post is returned.
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                u = UsersFactory.GetUser(int.Parse(ri.QueryOptions[0]));
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                u = UsersFactory.GetUser(ri.QueryOptions[0]);
            }

            List<string> message;
            // ValidateMediaGalleryRating repeats the View check and also refuses posts in hub
            // sections or inactive galleries.
            if (!ValidateMediaGalleryRating(csPost, out message))
            {
                return RequestHandler.ErrorResponse(message);
            }

            var response = new ResourceResponse();

            if (u != null)
            {
                // Ratings are stored per thread, so the post's ThreadID and the user's id select
                // the single rating.
                response.Body = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, u.Id);
            }
            else
            {
                response.Body = CommunityServer.WebServices.Services.Common.Ratings.GetRatings(csPost,
                                                   urls.MediaGalleryPostRatingUrl(csPost.SectionID, csPost.PostID));
            }
            return response;
        }

        /// <summary>
        /// Shared by all rating handlers. It refuses posts whose section has a HubSectionID above
        /// zero, galleries that are null or not active, and users without View permission on the
        /// post. It stops at the first failure.
        /// </summary>
        private bool ValidateMediaGalleryRating(MediaGalleryPost csPost, out List<string> message)
        {
            message = new List<string>();

            if (csPost.Section.HubSectionID > 0)
            {
                message.Add("The post specified appears to be part of a group, invald uri");
                return false;
            }

            var csSection = (MediaGallery) csPost.Section;
            if ((csSection == null) || (!csSection.IsActive))
            {
                message.Add("The current MediaGallery is not enabled");
                return false;
            }

            //Is PermissionSet Set
            if (
                !MediaGalleryPermission.Validate(csSection, Permission.View, CSContext.Current.User,
                                        csPost))
            {
                message.Add("You do not have permission to view this post");
                return false;
            }

            return message.Count == 0;
        }

        /// <summary>
        /// Records a new rating. The post must come from a parent posts segment in the URL. The
        /// rater is the user named in the query, or else the caller. Anonymous callers and posts
        /// with ratings disabled are refused, and an existing rating above zero sends the client to
        /// PUT. Answers 201 with a Location naming the rater.
        /// </summary>
        [RestMethod("ratings", RequestType.Post, true)]
        public ResourceResponse RatingsPost(RequestInfo ri)
        {
            MediaGalleryPost csPost = null;

            // Unlike RatingsGet, the post is found only through the parent posts segment, so a URL
            // without it ends in 404.
            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("posts")))
            {
                RequestInfo subparent = ParseSubRequest(ri);

                if (MediaGalleryPostSerialized.HasId(subparent.QueryOptions))
                {
                    csPost = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(subparent.QueryOptions[0]), false);
                }
            }

            User u = null;

            if (UserSerialized.HasId(ri.QueryOptions))
            {
                u = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                u = Users.GetUser(ri.QueryOptions[0]);
            }

            if (u == null)
            {
                // Without a user in the query, the rating is recorded for the calling user.
                u = CSContext.Current.User;
            }

            if (csPost == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            List<string> message;
            if (!ValidateMediaGalleryRating(csPost, out message))
            {
                return RequestHandler.ErrorResponse(message);
            }

            // This check looks at the caller, not at u, so an anonymous caller is refused even
            // when the query names a user.
            if (CSContext.Current.User.IsAnonymous || (!csPost.EnableRatings))
            {
                return RequestHandler.ErrorResponse(
                    System.Net.HttpStatusCode.Forbidden, "You are not allowed to rate this item");
            }

            //block rating by default
            int currentRating = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, u.UserID);
            // Example: a stored rating of 4 sends the client to PUT. A result of 0 or less counts
            // as no rating yet.
            if (currentRating > 0)
            {
                //already exists
                return RequestHandler.ErrorPutToUpdate;
            }

            object des;
            // The body is deserialized as a plain int.
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(int));
            }
            // Passes -1 as the fallback to SafeInt. Any result below zero, including that
            // fallback, is answered with 400 below.
            var ratingValue = Globals.SafeInt(des.ToString(), -1);
            if (ratingValue < 0)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.BadRequest,
                                                    string.Format("The enclosed object does not appear to be a valid {0}",
                                                                  typeof(int).FullName));
            }

            // The rating is recorded against the post's thread, for user u, with
            // RatingType.Default.
            var r = new Rating(RatingType.Default, csPost.ThreadID, u, ratingValue);
            CommunityServer.Components.Ratings.Rate(r);

            //return success with created rating url           
            var response = new ResourceResponse();
            response.StatusCode = System.Net.HttpStatusCode.Created;

            // The Location of the new rating includes the post's section and id and the rater's
            // username.
            response.NewLocation = urls.MediaGalleryPostRatingUrl(csPost.SectionID, csPost.PostID, u.Username);

            response.Body = ratingValue;
            return response;
        }

        /// <summary>
        /// Changes an existing rating. It requires a parent post in the URL and a user in the
        /// query, and allows the change only when the caller is a gallery administrator and is that
        /// same user. The body must hold a non-negative integer.
        /// </summary>
        [RestMethod("ratings", RequestType.Put, true)]
        public ResourceResponse RatingsPut(RequestInfo ri)
        {
            MediaGalleryPost csPost = null;

            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("posts")))
            {
                RequestInfo subparent = ParseSubRequest(ri);

                if (MediaGalleryPostSerialized.HasId(subparent.QueryOptions))
                {
                    csPost = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(subparent.QueryOptions[0]), false);
                }
            }

            User u = null;

            if (UserSerialized.HasId(ri.QueryOptions))
            {
                u = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                u = Users.GetUser(ri.QueryOptions[0]);
            }

            // There is no fallback to the caller here: without a user in the query the result is
            // 404.
            if ((csPost == null) || (u == null))
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            List<string> message;
            if (!ValidateMediaGalleryRating(csPost, out message))
            {
                return RequestHandler.ErrorResponse(message);
            }

            // Both conditions must hold: the caller is a gallery administrator, and the rated user
            // is the caller.
            if (!CSContext.Current.User.IsMediaGalleryAdministrator ||
                (u.UserID != CSContext.Current.User.UserID))
            {
                return RequestHandler.ErrorResponse(
                    System.Net.HttpStatusCode.Forbidden, "You are not allowed to change this rating");
            }

            int currentRating = CommunityServer.WebServices.Services.Common.Ratings.GetThreadRating(csPost.ThreadID, u.UserID);
            // A negative thread rating sends the client to POST to create one instead.
            if (currentRating < 0)
            {
                return RequestHandler.ErrorPostToCreate;
            }

            object des;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(int), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(int));
            }
            var ratingValue = Globals.SafeInt(des.ToString(), -1);
            if (ratingValue < 0)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.BadRequest,
                                                    string.Format("The enclosed object does not appear to be a valid {0}",
                                                                  typeof(int).FullName));
            }

            // The new value is saved through the same Rate call that creation uses.
            var r = new Rating(RatingType.Default, csPost.ThreadID, u, ratingValue);
            CommunityServer.Components.Ratings.Rate(r);

            //return success with serialized payload literal
            var response = new ResourceResponse();
            // The response keeps the default status and echoes the stored value.
            response.Body = ratingValue;
            return response;
        }

        [RestMethod("ratings", RequestType.Delete, true)]
        public ResourceResponse RatingsDelete(RequestInfo ri)
        {
            // Every delete request gets 501 Not Implemented.
            return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.NotImplemented, "Ratings cannot be deleted at this time");
        }

        #endregion

        #region Permission Methods

        /// <summary>
        /// Lists role permissions for gallery administrators. It returns the set for a parent
        /// gallery or, without one, the application-level set. A role name in the query narrows the
        /// result to that role, or 404.
        /// </summary>
        [RestMethod("permissions", RequestType.Get | RequestType.Head)]
        public virtual ResourceResponse PermissionGet(RequestInfo ri)
        {
            var response = new ResourceResponse();

            // permissions deemed not public
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return
                    RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                 "You are not allowed to view permissions");
            }

            //you MUST have a section context
            MediaGalleryPermissionListSerialized allPermissions;
            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("mediagalleries")))
            {
                // GetMediaGallery reads the gallery id or key from the whole request, and a
                // gallery that does not resolve ends in 404.
                MediaGallery parent = GetMediaGallery(ri);

                if (parent == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                //special case, permissions are on application level, but service is testing for section MGs
                allPermissions = CommunityServer.WebServices.Services.Common.Base.Permissions.GetMediaGalleryPermissions(parent.SectionID);
            }
            else
            {
                // Section id -1 requests the permissions that are not tied to any gallery.
                allPermissions = CommunityServer.WebServices.Services.Common.Base.Permissions.GetMediaGalleryPermissions(-1);
            }

            //If there is no validation requested, then get the global permission set
            if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
            {
                response.Body = allPermissions;
                return response;
            }

            MediaGalleryPermissionSerialized currentPermission = null;
            // The first permission whose role name matches the query, ignoring case, is returned.
            // Example: "Registered Users" matches a query of "registered users".
            foreach (MediaGalleryPermissionSerialized p in allPermissions)
            {
                if (p.RoleName.ToLower() == ri.QueryOptions[0].ToLower())
                {
                    currentPermission = p;
                    break;
                }
            }

            if (currentPermission != null)
            {
                response.Body = currentPermission;
                return response;
            }
            else
            {
                return RequestHandler.ErrorObjectNotFound;
            }
        }

        /// <summary>
        /// Updates a role's permission for a gallery, or for the application when no gallery is in
        /// the URL. It requires a role key and administrator rights, validates the payload, and
        /// refuses with ErrorPostToCreate when no permission is found or when a section-specific
        /// one is marked Implied. The change is then saved with AddPermission under the current
        /// SettingsID.
        /// </summary>
        [RestMethod("permissions", RequestType.Put, true)]
        public virtual ResourceResponse PermissionPut(RequestInfo ri)
        {
            string message;

            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            // permissions deemed not public
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return
                    RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                 "You are not allowed to manage permissions");
            }

            // deserialize
            object des = null;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGalleryPermissionSerialized),
                                               out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGalleryPermissionSerialized));
            }
            var p = (MediaGalleryPermissionSerialized) des;

            // ValidatePermissionPutPost fills RoleName, SectionId and RoleId on the payload.
            // SectionId is always set when it succeeds, which makes the .Value below safe.
            if (!ValidatePermissionPutPost(ri, p, out message))
            {
                return RequestHandler.ErrorValidating(message);
            }

            // The role is fetched again by the query key, and its canonical name and id overwrite
            // the payload's.
            var role = Roles.GetRole(ri.QueryOptions[0]);
            p.RoleName = role.Name;
            p.RoleId = role.RoleID;

            var csPermission =
                MediaGalleryPermissions.GetMediaGalleryPermission(p.SectionId.Value, p.RoleId);

            // Example: a permission for section 3 that is Implied is refused, while an
            // application-level one (SectionID -1) may be updated whether Implied or not.
            if ((csPermission == null) ||
                ((csPermission.SectionID != -1) && (csPermission.Implied)))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            // think we'll create rather than update since they both use the same call
            try
            {
                var csPermissionB = CommunityServer.WebServices.Services.Common.Base.Permissions.GetMediaGalleryPermission(p);
                csPermissionB.SettingsID = CSContext.Current.SettingsID;

                // Creation and update both go through AddPermission, as the comment above says.
                CommunityServer.Components.Permissions.AddPermission((PermissionBase) csPermissionB);

                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;

                // The response body is the stored permission re-serialized with its permission
                // URL.
                response.Body = CommunityServer.WebServices.Services.Common.Base.Permissions.GetMediaGalleryPermissions(csPermissionB,
                                                                  urls.MediaGalleryPermissionsUrl(
                                                                      csPermissionB.SectionID, csPermissionB.Name));

                return response;
            }
            catch (Exception e)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, e);
            }
        }

        /// <summary>
        /// Prepares a permission payload: it fills RoleName from the URL if empty, and sets
        /// SectionId from a parent gallery or to -1. It requires the name to match the URL ignoring
        /// case, the role to exist, RoleId to match the role, and the role not to be hidden.
        /// Returns false with one message at the first failure.
        /// </summary>
        private bool ValidatePermissionPutPost(RequestInfo ri, MediaGalleryPermissionSerialized p, out string message)
        {
            message = string.Empty;

            if (BasePermissionSerialized.HasKey(ri.QueryOptions))
            {
                if (Globals.IsNullorEmpty(p.RoleName))
                {
                    p.RoleName = ri.QueryOptions[0];
                }
            }

            // A gallery in the URL must resolve to a positive SectionID, or the request fails.
            // Without a gallery in the URL, the permission is application-level with SectionId -1.
            if ((ri.PreConditions.Count >= 0) && (ri.PreConditions.Contains("mediagalleries")))
            {
                RequestInfo subparent = ParseSubRequest(ri);

                MediaGallery parent = GetMediaGallery(subparent);

                if ((parent != null) && (parent.SectionID > 0))
                {
                    p.SectionId = parent.SectionID;
                }
                else
                {
                    message = "The mediagallery specified on the url can not be found, invlaid Uri";
                    return false;
                }
            }
            else
            {
                p.SectionId = -1;
            }

            // The name comparison ignores case, so "Moderators" in the payload matches
            // "moderators" in the URL.
            if (BasePermissionSerialized.HasKey(ri.QueryOptions) && (p.RoleName.ToLower() != ri.QueryOptions[0].ToLower()))
            {
                message = "The current Uri does not match the Permissions.RoleName property provided";
                return false;
            }

            var role = Roles.GetRole(p.RoleName);

            if (role == null)
            {
                message = "The role name does not appear to be valid";
                return false;
            }

            // A payload RoleId of Guid.Empty takes the role's id, and any other value must equal
            // it.
            if (p.RoleId == Guid.Empty)
            {
                p.RoleId = role.RoleID;
            }
            else if (p.RoleId != role.RoleID)
            {
                message = "The current Uri / RoleName does not match the Permissions.RoleID property provided";
                return false;
            }

            // Roles listed in Permissions.HiddenRoles cannot be managed through this service.
            if (CommunityServer.Components.Permissions.HiddenRoles.Contains(p.RoleName))
            {
                message = "This is a system role and cannot be modified using this service. Invalid role";
                return false;
            }

            return message.Length == 0;
        }

        /// <summary>
        /// Creates a role permission for a gallery or for the application. It requires a role key
        /// and administrator rights, and refuses with ErrorPutToUpdate only when an explicit,
        /// section-specific permission already exists. Answers 201 with a Location built from the
        /// section and role name.
        /// </summary>
        [RestMethod("permissions", RequestType.Post, true)]
        public virtual ResourceResponse PermissionPost(RequestInfo ri)
        {
            string message;

            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            // A permission POST still needs the role key in the URL, because the role is taken
            // from it below.
            if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // permissions deemed not public
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return
                    RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                 "You are not allowed to manage permissions");
            }

            // deserialize
            object des = null;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGalleryPermissionSerialized),
                                               out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGalleryPermissionSerialized));
            }
            var p = (MediaGalleryPermissionSerialized) des;

            if (!ValidatePermissionPutPost(ri, p, out message))
            {
                return RequestHandler.ErrorValidating(message);
            }

            var role = Roles.GetRole(ri.QueryOptions[0]);
            p.RoleName = role.Name;
            p.RoleId = role.RoleID;

            var csPermission =
                MediaGalleryPermissions.GetMediaGalleryPermission(p.SectionId.Value, p.RoleId);

            // Example: an existing permission for section 3 that is not Implied sends the client
            // to PUT. An Implied one, or an application-level one, may be written again here.
            if ((csPermission != null) &&
                ((csPermission.SectionID != -1) && (csPermission.Implied == false)))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            try
            {
                var csPermissionB = CommunityServer.WebServices.Services.Common.Base.Permissions.GetMediaGalleryPermission(p);

                CommunityServer.Components.Permissions.AddPermission((PermissionBase) csPermissionB);

                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.Created;
                response.NewLocation = urls.MediaGalleryPermissionsUrl(csPermissionB.SectionID, csPermissionB.Name);

                var presult = new MediaGalleryPermissionSerialized();
                // The stored permission is serialized into a new MediaGalleryPermissionSerialized
                // that includes its URL, and that object becomes the response body.
                presult = (MediaGalleryPermissionSerialized) CommunityServer.WebServices.Services.Common.Base.Permissions.GetPermissions(csPermissionB,
                                                                      urls.MediaGalleryPermissionsUrl(
                                                                          csPermissionB.SectionID, csPermissionB.Name),
                                                                      presult);
                response.Body = presult;
                return response;
            }
            catch (Exception e)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, e);
            }
        }

        /// <summary>
        /// Removes a permission that belongs to a specific gallery. Both a role key and a parent
        /// gallery are required, so application-level defaults cannot be deleted here. Implied
        /// permissions count as not found, and only gallery administrators may delete.
        /// </summary>
        [RestMethod("permissions", RequestType.Delete, true)]
        public virtual ResourceResponse PermissionDelete(RequestInfo ri)
        {
            if (!BasePermissionSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            // cannot delete a default permission, only a section based permission may be removed
            if (!BasePermissionSerialized.HasKey(ri.QueryOptions) || ri.PreConditions.Count <= 0 ||
                !ri.PreConditions.Contains("mediagalleries"))
            {
                return
                    RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict,
                                                 "You cant use this service to delete a default permission, Invalid Uri");
            }

            // permissions deemed not public
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return
                    RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                 "You are not allowed to manage permissions");
            }

            RequestInfo subparent = ParseSubRequest(ri);

            MediaGallery parent = GetMediaGallery(subparent);

            if (parent == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }


            // The permission is looked up by the gallery's section id and the role name taken from
            // the first query option.
            MediaGalleryPermission c =
                CommunityServer.WebServices.Services.Common.Base.Permissions.GetMediaGalleryPermission(parent.SectionID, ri.QueryOptions[0]);

            if ((c == null) || (c.Implied))
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            try
            {
                // The application type is set to MediaGalleryServer on the permission before
                // RemovePermission is called.
                c.ApplicationType = ApplicationType.MediaGalleryServer;
                CommunityServer.Components.Permissions.RemovePermission(c);

                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;

                return response;
            }
            catch (Exception e)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, e);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Shared save path for post and comment updates. It loads the stored post by p.Id, merges
        /// the payload with the factory that matches its exact runtime type, checks Post permission
        /// on the merged section, and updates. The response is built in the matching serialization,
        /// then the post cache is cleared. Update errors become 409.
        /// </summary>
        private static ResourceResponse UpdatePost(PostInfoSerialized p)
        {
            var csEntry = MediaGalleryPosts.GetMediaGalleryPost(p.Id, false);
            //check container based on model
            if ((csEntry == null) || (csEntry.PostID <= 0))
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.NotFound,
                                                    "The specified Post does not exist to be updated");
            }

            MediaGalleryPost csEntryB;

            // Only an exact MediaGalleryPostSerialized takes the file-post branch. Every other
            // payload type is cast to MediaGalleryCommentSerialized.
            if (p.GetType() == typeof (MediaGalleryPostSerialized))
            {
                csEntryB = MediaGalleryPostsFactory.PopulateMediaGalleryPostFromPost(csEntry, (MediaGalleryPostSerialized) p);
                csEntryB.MediaGalleryPostType = MediaGalleryPostType.MediaGalleryFile;
            }
            else
            {
                csEntryB = MediaGalleryComments.PopulateMediaGalleryPostFromComment(csEntry, (MediaGalleryCommentSerialized) p);
                csEntryB.MediaGalleryPostType = MediaGalleryPostType.Comment;
            }
            // UserTime is copied from the merged PostDate, so both match after the update.
            csEntryB.UserTime = csEntryB.PostDate;



            // Permission Set Check
            if (!MediaGalleryPermission.Validate(csEntryB.Section, Permission.Post,
                                        CSContext.Current.User, null))
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to update this post");
            }

            try
            {
                MediaGalleryPosts.Update(csEntryB);
                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;
                // The response is serialized as a comment or as a file post, following the type
                // set above.
                if (csEntryB.MediaGalleryPostType == MediaGalleryPostType.Comment)
                {
                    response.Body = MediaGalleryComments.GetComment(csEntryB);
                }
                else
                {
                    response.Body = MediaGalleryPostsFactory.GetPost(csEntryB);
                }

                // The cache is cleared after the response body is built, with -1 passed as the
                // middle argument.
                MediaGalleryPosts.ClearMediaGalleryPostCache(csEntryB.SectionID, -1, csEntryB.PostID);

                return response;
            }
            catch (Exception e)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, e);
            }
        }

        /// <summary>
        /// Shared delete path for posts and comments. It loads by id, answers 404 for a missing
        /// post or a PostID of zero or less, and requires Post permission on the post's section. It
        /// then deletes and clears that post's cache entry.
        /// </summary>
        private static ResourceResponse PostDelete(int postID)
        {
            MediaGalleryPost csPost = MediaGalleryPosts.GetMediaGalleryPost(postID, false);

            //check container based on model
            if ((csPost == null) || (csPost.PostID <= 0))
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.NotFound,
                                                    "The specified Post does not exist to be deleted");
            }

            // Permission Set Check
            if (!MediaGalleryPermission.Validate(csPost.Section, Permission.Post,
                                        CSContext.Current.User, null))
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to delete this post");
            }

            //Delete
            try
            {
                // The post object loaded above still holds its section and id after the delete,
                // and the cache clear uses them.
                MediaGalleryPosts.Delete(csPost);
                MediaGalleryPosts.ClearMediaGalleryPostCache(csPost.SectionID, -1, csPost.PostID);

                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;
                return response;
            }
            catch (Exception e)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, e);
            }
        }

        #endregion

        /// <summary>
        /// Returns one group by id, or every group when no id is given. A group whose serialized Id
        /// is 0 counts as not found.
        /// </summary>
        [RestMethod("mediagallerygroups", RequestType.Get | RequestType.Head)]
        public virtual ResourceResponse MediaGalleryGroupGet(RequestInfo ri)
        {
            var response = new ResourceResponse();

            if (MediaGalleryGroupSerialized.HasId(ri.QueryOptions))
            {
                //Get from ID
                MediaGalleryGroupSerialized g = MediaGalleryGroups.GetMediaGalleryGroup(int.Parse(ri.QueryOptions[0]));

                if ((g == null) || (g.Id == 0))
                {
                    return RequestHandler.ErrorObjectNotFound;           
                }
                response.Body = g;
            }
            else
            {
                response.Body = MediaGalleryGroups.GetMediaGalleryGroups();
            }

            return response;
        }

        /// <summary>
        /// Updates a gallery group. It needs the group id in the URL and administrator rights,
        /// merges the body onto the stored group, and saves it with the MediaGalleryServer
        /// application type. The group is then reloaded for the response, and failures become 409.
        /// </summary>
        [RestMethod("mediagallerygroups", RequestType.Put, true)]
        public virtual ResourceResponse MediaGalleryGroupPut(RequestInfo ri)
        {
            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            if (!MediaGalleryGroupSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            // deserialize
            object des = null;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGalleryGroupSerialized), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGalleryGroupSerialized));
            }

            //Note: We wont add for now, only administration allowed, and delete controlled.
            // Check Perms
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to update this MediaGalleryGroup");
            }

            //Hack: non-enforced application type patch, so we wont conflict with forums
            var csg = MediaGalleries.GetMediaGalleryGroup(int.Parse(ri.QueryOptions[0]), true, true);

            var csgB = MediaGalleryGroups.PopulateGroupFromMediaGalleryGroupSerialized(csg, (MediaGalleryGroupSerialized) des);

            // Invoke CS API to perform the update
            try
            {
                // The application type is set just before UpdateGroup, as the Hack comment above
                // explains.
                csgB.ApplicationType = ApplicationType.MediaGalleryServer;
                CommunityServer.Components.Groups.UpdateGroup(csgB);

                //requery to pickup props
                var csG = MediaGalleries.GetMediaGalleryGroup(csgB.GroupID, true, true);

                // return success
                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;
                response.Body = MediaGalleryGroups.GetMediaGalleryGroup(csG);

                return response;
            }
            catch (Exception e)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, e);
            }
        }

        /// <summary>
        /// Creates a gallery group from the body for gallery administrators. AddGroup returns the
        /// new id, which the Location header and the reload for the response body both use.
        /// </summary>
        [RestMethod("mediagallerygroups", RequestType.Post, true)]
        public virtual ResourceResponse MediaGalleryGroupPost(RequestInfo ri)
        {
            // check XML document type
            if (!RequestHandler.HasXmlDocType(ri))
            {
                return RequestHandler.ErrorXmlDocType;
            }

            if (MediaGalleryGroupSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            object des = null;
            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(MediaGalleryGroupSerialized), out des))
            {
                return RequestHandler.ErrorDeserializing(typeof(MediaGalleryGroupSerialized));
            }

            //Note: We wont add for now, only administration allowed, and delete controlled.
            // Check Perms
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to create MediaGalleryGroups");
            }


            // A new empty Group is filled from the payload by the same populate method that the
            // update path uses.
            var csg = new CommunityServer.Components.Group();
            var csgB = MediaGalleryGroups.PopulateGroupFromMediaGalleryGroupSerialized(csg, (MediaGalleryGroupSerialized) des);


            // Invoke CS API to perform the create
            try
            {
                var groupId = CommunityServer.Components.Groups.AddGroup(csgB);

                //Advanced Rebind
                MediaGalleries.GetMediaGalleryGroups(true, true, true);

                //requery for the properies
                var final = MediaGalleries.GetMediaGalleryGroup(groupId, true, true);

                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.Created;
                response.NewLocation = urls.MediaGalleryGroupUrl(groupId);

                response.Body = MediaGalleryGroups.GetMediaGalleryGroup(final);

                return response;
            }
            catch (Exception e)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, e);
            }
        }

        /// <summary>
        /// Deletes a group for gallery administrators. The first check accepts an id or key in the
        /// URL, but a group is only loaded through the group id test.
        /// </summary>
        [RestMethod("mediagallerygroups", RequestType.Delete, true)]
        public ResourceResponse MediaGalleryGroupDelete(RequestInfo ri)
        {
            // adetermiine id
            if (!MediaGallerySerialized.HasId(ri.QueryOptions) && !MediaGallerySerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            CommunityServer.Components.Group c = null;

            // With only a key in the URL, c stays null and the request ends in 404.
            if (MediaGalleryGroupSerialized.HasId(ri.QueryOptions))
            {
                c = MediaGalleries.GetMediaGalleryGroup(int.Parse(ri.QueryOptions[0]), true, true);
            }

            // check
            if ((c == null) || (c.GroupID <= 0))
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.NotFound,
                                                    "The specified MediaGalleryGroup does not exist to be deleted");
            }

            // Permissions
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden,
                                                    "You are not allowed to delete this MediaGalleryGroup");
            }

            // Delete
            try
            {
                CommunityServer.Components.Groups.DeleteGroup(c);

                var response = new ResourceResponse();
                response.StatusCode = System.Net.HttpStatusCode.OK;
                return response;
            }
            catch (Exception e)
            {
                return RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, e);
            }
        }

        /// <summary>
        /// Tells the base class which object's extended attributes a request targets and what the
        /// caller may do with them. The first parent found among comments, posts and mediagalleries
        /// supplies the object. Gallery administrators get Write on any object found, and everyone
        /// else gets None.
        /// </summary>
        protected override ExtendedAttributePermission GetExtendedAttributeObject(RequestInfo ri,
                                                                                      out ExtendedAttributes eaobj)
        {
            ExtendedAttributes eaobject = null;
            ExtendedAttributePermission permissions = ExtendedAttributePermission.None;

            // The checks run in the order comments, posts, mediagalleries, so the first listed
            // name present in PreConditions decides the parent, even if the request also has
            // another.
            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("comments")))
            {
                RequestInfo subparent = ParseSubRequest(ri);

                if (MediaGalleryPostSerialized.HasId(subparent.QueryOptions))
                {
                    // Comment attributes live on the comment's MediaGalleryPost, loaded with the
                    // second argument true, which the posts branch also uses.
                    eaobject = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(subparent.QueryOptions[0]), true);
                }

                if (eaobject != null && CSContext.Current.User.IsMediaGalleryAdministrator)
                {
                    permissions = ExtendedAttributePermission.Write;
                }
            }
            else if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("posts")))
            {
                RequestInfo subparent = ParseSubRequest(ri);

                if (MediaGalleryPostSerialized.HasId(subparent.QueryOptions))
                {
                    eaobject = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(subparent.QueryOptions[0]), true);
                }

                if (eaobject != null && CSContext.Current.User.IsMediaGalleryAdministrator)
                {
                    permissions = ExtendedAttributePermission.Write;
                }
            }
            else if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("mediagalleries")))
            {
                RequestInfo subparent = ParseSubRequest(ri);

                if (MediaGallerySerialized.HasId(subparent.QueryOptions))
                {
                    // Galleries are looked up here by id or key through the single-argument
                    // overloads.
                    eaobject = MediaGalleries.GetMediaGallery(int.Parse(subparent.QueryOptions[0]));
                }
                else if (MediaGallerySerialized.HasKey(subparent.QueryOptions))
                {
                    eaobject = MediaGalleries.GetMediaGallery(subparent.QueryOptions[0]);
                }

                if (eaobject != null && CSContext.Current.User.IsMediaGalleryAdministrator)
                {
                    permissions = ExtendedAttributePermission.Write;
                }
            }

            // The out parameter is null and the result is None when no parent matched or the
            // object did not resolve.
            eaobj = eaobject;
            return permissions;
        }

        // MG version specific service uris
        // In form "mediagalleries/2/attributes/category"
        protected override string GetExtendedAttributeUrl(ExtendedAttributes eaobj, string key)
        {
            // Builds the attribute URL from the object's runtime type. Comment URLs also need the
            // parent post id, and any type other than a gallery or gallery post gives null.
            if (eaobj is MediaGallery)
            {
                return urls.MediaGalleryAttributeUrl(((MediaGallery) eaobj).SectionID, key);
            }
            if (eaobj is MediaGalleryPost)
            {
                var f = eaobj as MediaGalleryPost;

                if (f.MediaGalleryPostType == MediaGalleryPostType.Comment)
                {
                    return urls.MediaGalleryCommentAttributeUrl(f.SectionID, f.ParentID, f.PostID, key);
                }

                return urls.MediaGalleryPostAttributeUrl(f.SectionID, f.PostID, key);
            }
            return null;
        }

        protected override void SaveExtendedAttribute(ExtendedAttributes eaobj)
        {
            // Saves attributes by updating the owning object and then clearing its cache. Objects
            // of any other type are neither saved nor cleared.
            if (eaobj is MediaGallery)
            {
                MediaGalleries.Update(eaobj as MediaGallery);
                MediaGalleries.ExpireCache(eaobj as MediaGallery);
                return;
            }
            if (eaobj is MediaGalleryPost)
            {
                var f = eaobj as MediaGalleryPost;
                MediaGalleryPosts.Update(f);
                MediaGalleryPosts.ClearMediaGalleryPostCache(f.SectionID, -1, f.PostID);
            }
        }

        /// <summary>
        /// Resolves the gallery for a membership request from a mediagalleries parent. Gallery
        /// administrators get Administrator, users with Read permission get ReadOnly, and anyone
        /// else, or a gallery that is missing, gets None.
        /// </summary>
        protected override SectionMembershipPermission GetSection(RequestInfo ri, out Section section)
        {
            Section section1 = null;
            SectionMembershipPermission permissions = SectionMembershipPermission.None;

            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("mediagalleries")))
            {
                RequestInfo subparent = ParseSubRequest(ri);

                if (MediaGallerySerialized.HasId(subparent.QueryOptions))
                {
                    // The gallery is loaded by id when present, otherwise by key, through the
                    // single-argument overloads.
                    section1 = MediaGalleries.GetMediaGallery(int.Parse(subparent.QueryOptions[0]));
                }
                else if (MediaGallerySerialized.HasKey(subparent.QueryOptions))
                {
                    section1 = MediaGalleries.GetMediaGallery(subparent.QueryOptions[0]);
                }

                if (section1 != null)
                {
                    if (CSContext.Current.User.IsMediaGalleryAdministrator)
                    {
                        permissions = SectionMembershipPermission.Administrator;
                    }
                    else if (CommunityServer.Components.Permissions.ValidatePermissions(section1,
                                                             Permission.Read,
                                                             CSContext.Current.User))
                    {
                        permissions = SectionMembershipPermission.ReadOnly;
                    }
                }
            }

            section = section1;
            return permissions;
        }

        protected override string GetSectionMembershipUrl(SectionMembership sm)
        {
            // Membership URLs combine the membership's section id and user id.
            return urls.MediaGalleryMembershipUrl(sm.SectionID, sm.UserID);
        }

        /// <summary>
        /// Galleries accept only Owner memberships, so any other membership type gets a message and
        /// a false result.
        /// </summary>
        protected override bool ValidateSectionMembership(RequestInfo ri, SectionMembership sm, out string message)
        {
            message = string.Empty;

            if (sm.MembershipType != SectionMembershipType.Owner)
            {
                message = "MediaGalleries supports only Owner membership types";
            }

            return message.Length == 0;
        }

        /// <summary>
        /// Works out the parent of a file request and what the caller may do with files there.
        /// Under a post, uploading needs LocalAttachment or RemoteAttachment permission depending
        /// on FileService.IsPostedUrl, and otherwise Read allows listing. Under a gallery, Post
        /// allows uploading and Read allows listing.
        /// </summary>
        protected override FilePermission GetFileParentObject(RequestInfo ri, out object fileParent)
        {
            FilePermission returnPermission = FilePermission.None;

            // Post / MediaGallery
            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("posts")))
            {
                MediaGalleryPost f = null;
                RequestInfo subparent = ParseSubRequest(ri);

                if (MediaGalleryPostSerialized.HasId(subparent.QueryOptions))
                {
                    f = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(subparent.QueryOptions[0]), false);
                }

                if (f != null)
                {
                    //create file preconditions - preconditions are mutually exclusive when creating new files/new blog posts
                    if ((!FileService.IsPostedUrl(ri)) &&
                        (CommunityServer.Components.Permissions.ValidatePermissions(f.Section, Permission.LocalAttachment,
                                                         CSContext.Current.User)))
                    {
                        returnPermission = FilePermission.PostFile;
                    }
                        // post a temporary file  - preconditions are mutually exclusive when creating new files/new blog posts
                    else if (FileService.IsPostedUrl(ri) &&
                             (CommunityServer.Components.Permissions.ValidatePermissions(f.Section,
                                                              Permission.RemoteAttachment,
                                                              CSContext.Current.User)))
                    {
                        returnPermission = FilePermission.PostFile;
                    }
                        // list files
                    else if (CommunityServer.Components.Permissions.ValidatePermissions(f.Section, Permission.Read,
                                                             CSContext.Current.User))
                    {
                        returnPermission = FilePermission.GetFiles;
                    }
                }

                // A post that does not resolve gives a null parent with FilePermission.None.
                fileParent = f;
                return returnPermission;
            }
            if ((ri.PreConditions.Count > 0) && (ri.PreConditions.Contains("mediagalleries")))
            {
                MediaGallery mg = null;
                RequestInfo subparent = ParseSubRequest(ri);

                if (MediaGallerySerialized.HasId(subparent.QueryOptions))
                {
                    mg = MediaGalleries.GetMediaGallery(int.Parse(subparent.QueryOptions[0]));
                }
                else if (MediaGallerySerialized.HasKey(subparent.QueryOptions))
                {
                    mg = MediaGalleries.GetMediaGallery(subparent.QueryOptions[0]);
                }

                if (mg != null)
                {
                    // For a gallery parent, the Post permission alone allows uploading, with no
                    // distinction between local and remote attachments.
                    if (CommunityServer.Components.Permissions.ValidatePermissions(mg, Permission.Post,
                                                        CSContext.Current.User))
                    {
                        returnPermission = FilePermission.PostFile;
                    }
                    else if (CommunityServer.Components.Permissions.ValidatePermissions(mg, Permission.Read,
                                                             CSContext.Current.User))
                    {
                        returnPermission = FilePermission.GetFiles;
                    }
                }

                fileParent = mg;
                return returnPermission;
            }

            // With neither a post nor a gallery parent, the parent is null and file listing is
            // allowed.
            fileParent = null;
            return FilePermission.GetFiles;
        }

        /// <summary>
        /// Runs the base validation, then adds an extension check for non-administrators when the
        /// gallery attachment settings ask for it. Only the message decides the result, so any base
        /// failure counts only through the message it sets.
        /// </summary>
        protected override bool ValidatePostedFile(RequestInfo ri, object fileParent, out string message)
        {
            base.ValidatePostedFile(ri, fileParent, out message);

            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                var settings = MediaGalleryConfiguration.Instance().AttachmentSettings;

                if (settings.ValidateExtensions)
                {
                    // Only the first uploaded file's name is tested against the configured regex.
                    if (!(settings.ValidationRegex.IsMatch(ri.Context.Request.Files[0].FileName)))
                    {
                        // The allowed-extension list is shown with each ";" turned into ",", e.g.
                        // "jpg;png" becomes "jpg,png". This message replaces any message set by
                        // the base call.
                        message = string.Format("Only files with the following extensions are allowed: {0}",
                                     settings.Extensions.Replace(";", ","));
                    }
                }
            }

            return message.Length == 0;
        }

        /// <summary>
        /// Clears the post cache the same way as the update and delete paths, passing -1 as the
        /// middle argument. The request itself is not used.
        /// </summary>
        protected override void ClearFileCache(RequestInfo ri, int sectionId, int postId)
        {
            MediaGalleryPosts.ClearMediaGalleryPostCache(sectionId, -1,
                                                         postId);
        }

        /// <summary>
        /// Finds the gallery a request addresses: by id when a positive id is present, otherwise by
        /// key. Any exception from either lookup is turned into null, so callers only need a null
        /// test.
        /// </summary>
        private static MediaGallery GetMediaGallery(RequestInfo ri)
        {
            //Return NULL if NA otherwise parse and return object
            MediaGallery mgc;
            // The id is read from the mediagalleries segment of the request. A result of zero or
            // less switches to the key lookup.
            int mediaGalleryId = GetMediaGalleryId(ri);

            if (mediaGalleryId > 0)
            {
                try
                {
                    mgc = MediaGalleries.GetMediaGallery(mediaGalleryId,false);
                }
                catch
                {
                    mgc = null;
                }
            }
            else
            {
                try
                {
                    mgc = MediaGalleries.GetMediaGallery(GetMediaGalleryKey(ri),false,true);
                }
                catch
                {
                    mgc = null;
                }
            }


            return mgc;
        }

        private static int GetMediaGalleryId(RequestInfo ri)
        {
            int p;

            // The id lookup is delegated to RequestHandler.GetId with the mediagalleries resource
            // name.
            p = RequestHandler.GetId(ri, "mediagalleries");

            return p;
        }

        private static string GetMediaGalleryKey(RequestInfo ri)
        {
            // The key lookup is delegated to RequestHandler.GetKey with the same resource name.
            string p = RequestHandler.GetKey(ri, "mediagalleries");

            return p;
        }

        private static int GetMediaGalleryGroupId(RequestInfo ri)
        {
            // Used by MediaGalleryGet to read the group id from the mediagallerygroups segment.
            return RequestHandler.GetId(ri, "mediagallerygroups");
        }

        // Comment related Service aux (not REST addressable)
        private MediaGalleryPost GetComment(RequestInfo ri)
        {
            // Loads a comment as a MediaGalleryPost from the comments id in the request. An id of
            // zero or less, or a lookup that throws, returns null.
            MediaGalleryPost mgp = null;
            int serialctr = GetCommentId(ri);

            if (serialctr > 0)
            {
                try
                {
                     mgp = MediaGalleryPosts.GetMediaGalleryPost(serialctr, false);
                }
                catch
                {
                    mgp = null;
                }
            }
            return mgp;
        }

        private static int GetCommentId(RequestInfo ri)
        {
            // Reads the id from the comments segment of the request.
            return RequestHandler.GetId(ri, "comments");
        }

        /// <summary>
        /// Loads a post from the posts id in the request, with the same null handling as
        /// GetComment. Ratings and comment listings use it to resolve their parent post.
        /// </summary>
        private MediaGalleryPost GetPost(RequestInfo ri)
        {
            MediaGalleryPost mgp = null;
            int serialctr = GetPostId(ri);

            if (serialctr > 0)
            {
                try
                {
                    mgp = MediaGalleryPosts.GetMediaGalleryPost(serialctr, false);
                }
                catch
                {
                    mgp = null;
                }
            }
            return mgp;
        }

        private static int GetPostId(RequestInfo ri)
        {
            // Reads the id from the posts segment of the request.
            return RequestHandler.GetId(ri, "posts");
        }

    }
}
