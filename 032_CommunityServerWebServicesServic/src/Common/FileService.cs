/*
 * Exposes REST endpoints for reading, creating, replacing and deleting a single file that hangs
 * off a parent object, under the "files", "attachment" and "avatar" routes. Each handler checks in
 * the same order: permission and parent lookup, then parent validation, then whether a file
 * already exists, then posted-file validation, and finally saving. Subclasses supply the parent
 * lookup and cache clearing. The default helpers handle Post parents, whose attachment is stored
 * and bound to the post, and Section parents, whose upload is only staged under a new Guid.
 */
using System;
using System.Net;
using System.Security.Permissions;

using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.Components;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace CommunityServer.WebServices.Services.Common
{
    /// <summary>
    /// Subclasses must implement GetFileParentObject and ClearFileCache; they may override the
    /// other helpers to support parent types other than Post and Section.
    /// </summary>
    public abstract class FileService : ExtendedAttributesService
    {
        #region Virtual Methods

        /// <summary>
        /// Handlers treat FilePermission.None as forbidden for GET and anything other than Update
        /// as forbidden for POST, PUT and DELETE. A null parent returned with an allowed permission
        /// becomes a not-found response.
        /// </summary>
        protected abstract FilePermission GetFileParentObject(RequestInfo ri, out object fileParent);
        /// <summary>
        /// Called with the post's section and post ids after a post attachment is deleted or
        /// replaced.
        /// </summary>
        protected abstract void ClearFileCache(RequestInfo ri, int sectionId, int postId);

        /// <summary>
        /// The result becomes the redirect Location for GET and the Location for POST and PUT. It
        /// is null when the parent is not a Post or when the attachment URL is empty.
        /// </summary>
        protected virtual string GetFileUrl(RequestInfo ri, object fileParent)
        {
            Post post = fileParent as Post;
            if (post != null)
            {
                PostAttachment attachment = post.Attachment;
                // Falls back to loading the attachment by post id when the post object does not
                // carry one.
                if (attachment == null)
                    attachment = PostAttachments.GetPostAttachtment(post.PostID);

                if (attachment.Url == String.Empty)
                {
                    return null;
                }

                // Signed-in users get the full URL with a user-name token added by SiteUrls;
                // anonymous users get the plain full path.
                if (!CSContext.Current.User.IsAnonymous)
                    return SiteUrls.FormatUrlWithUserNameToken(Globals.FullPath(attachment.Url), CSContext.Current.User);
                else
                    return Globals.FullPath(attachment.Url);
            }

            return null;
        }

        /// <summary>
        /// Fails only when the body is a URL rather than an uploaded file and the user lacks
        /// Attachments_AllowExternal on the post's section. Non-Post parents always pass.
        /// </summary>
        protected virtual bool ValidateFileParentObject(RequestInfo ri, object fileParent, out string message)
        {
            message = String.Empty;

            Post post = fileParent as Post;
            if (post != null)
            {
                if (IsPostedUrl(ri) && !Permissions.ValidatePermissions(post.Section, Permission.Attachments_AllowExternal, CSContext.Current.User))
                {
                    message = "You do not have permission to link to a remote attachment, please upload the file directly";
                }
                return (message.Length == 0);
            }

            return (message.Length == 0);
        }

        /// <summary>
        /// In the URL branch the body must pass Globals.IsValidHttpUrl. Otherwise exactly one
        /// uploaded file is required. The last matching check sets the message: with 0 files it
        /// ends as "Cannot find a posted file...", and with 2 files it is "only supports a single
        /// file".
        /// </summary>
        protected virtual bool ValidatePostedFile(RequestInfo ri, object fileParent, out string message)
        {
            message = String.Empty;

            if (IsPostedUrl(ri))
            {
                string url = Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(string)) as string;

                if (!Globals.IsValidHttpUrl(url))
                    message = "The attachment url provided does not appear to be valid";

                return (message.Length == 0);
            }

            // Validate the uploaded file
            if (ri.Context.Request.Files.Count <= 0)
                message = "Could not find any attached files";

            if (ri.Context.Request.Files.Count > 1)
                message = "Post attachments only supports a single file";

            if (ri.Context.Request.Files.Count == 0)
                message = "Cannot find a posted file in the request stream";

            return (message.Length == 0);
        }

        /// <summary>
        /// For parents other than Post this is always false, so PUT and DELETE on them return
        /// PostToCreate or not-found, while POST goes ahead.
        /// </summary>
        protected virtual bool FileExists(RequestInfo ri, object fileParent)
        {
            Post post = fileParent as Post;
            if (post != null)
                return post.HasAttachment;

            return false;
        }

        /// <summary>
        /// Returns null after a post delete, the updated Post after a post save, a Guid after a
        /// section upload, and the unchanged parent otherwise. The handlers branch on this type.
        /// </summary>
        protected virtual object SaveFile(RequestInfo ri, object fileParent)
        {
            Post post = fileParent as Post;
            if (post != null)
            {
                // Deletion happens before any staging, so a delete request never reads the body.
                if (ri.RequestType == RequestType.Delete)
                {
                    PostAttachments.Delete(post.PostID);
                    ClearFileCache(ri, post.SectionID, post.PostID);
                    return null;
                }

                // Stages the attachment under a fresh Guid: URL attachments with no stream, file
                // uploads with the first file's stream.
                Guid tempGuid = Guid.NewGuid();
                PostAttachment newAttachment;
                if (IsPostedUrl(ri))
                {
                    string url = Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(string)) as string;
                    newAttachment = new PostAttachment(url);
                    PostAttachments.AddTemporary(tempGuid, newAttachment, null);
                }
                else
                {
                    newAttachment = new PostAttachment(ri.Context.Request.Files[0]);
                    PostAttachments.AddTemporary(tempGuid, newAttachment, ri.Context.Request.Files[0].InputStream);
                }

                // Binds the staged attachment to this post under the current user's id, then
                // stores it on the post so GetFileUrl can use it without another lookup.
                PostAttachment attachment = PostAttachments.ToggleTemporary(tempGuid, newAttachment.FriendlyFileName, post.PostID, post.SectionID, CSContext.Current.User.UserID);
                post.Attachment = attachment;
                ClearFileCache(ri, post.SectionID, post.PostID);
                return post;
            }

            Section section = fileParent as Section;

            if (section != null)
            {
                // Deleting against a Section does nothing and returns null.
                if (ri.RequestType == RequestType.Delete)
                {
                    return null;
                }

                Guid tempGuid = Guid.NewGuid();
                PostAttachment newAttachment;
                if (IsPostedUrl(ri))
                {
                    string url = Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(string)) as string;
                    newAttachment = new PostAttachment(url);
                    PostAttachments.AddTemporary(tempGuid, newAttachment, null);
                }
                else
                {
                    newAttachment = new PostAttachment(ri.Context.Request.Files[0]);
                    PostAttachments.AddTemporary(tempGuid, newAttachment, ri.Context.Request.Files[0].InputStream);
                }

                // The section upload stays staged and is not bound to anything; its Guid is sent
                // back as the response body.
                return tempGuid;
            }
            // Unrecognised parent types pass through unchanged.
            return fileParent;
        }

        #endregion

        #region Rest Methods

        /// <summary>
        /// Any permission except None may read. The response is 302 Found pointing at GetFileUrl's
        /// result rather than the file content.
        /// </summary>
        [RestMethod("files", RequestType.Get, false)]
        [RestMethod("attachment", RequestType.Get, false)]
        [RestMethod("avatar", RequestType.Get, false)]
        public virtual ResourceResponse FilesGet(RequestInfo ri)
        {
            object fileParent;
            string message;

            // Permission is checked before the null-parent test, so an unauthorised caller gets
            // 403 even for a missing parent.
            if (GetFileParentObject(ri, out fileParent) == FilePermission.None)
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to view this file");

            if (fileParent == null)
                return RequestHandler.ErrorObjectNotFound;

            if (!ValidateFileParentObject(ri, fileParent, out message))
                return RequestHandler.ErrorValidating(message);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Found;
            response.NewLocation = GetFileUrl(ri, fileParent);

            return response;
        }

        /// <summary>
        /// Requires Update permission. It refuses when a file already exists, pointing the caller
        /// to PUT instead, and on success answers 201 Created.
        /// </summary>
        [RestMethod("files", RequestType.Post, true)]
        [RestMethod("attachment", RequestType.Post, true)]
        [RestMethod("avatar", RequestType.Post, true)]
        public virtual ResourceResponse FilesPost(RequestInfo ri)
        {
            object fileParent;
            string message;

            if (GetFileParentObject(ri, out fileParent) != FilePermission.Update)
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to add files");

            if (fileParent == null)
                return RequestHandler.ErrorObjectNotFound;

            if (!ValidateFileParentObject(ri, fileParent, out message))
                return RequestHandler.ErrorValidating(message);

            // The existence check runs before the body is validated, so a duplicate create is
            // rejected whatever its payload.
            if (FileExists(ri, fileParent))
                return RequestHandler.ErrorPutToUpdate;

            if (!ValidatePostedFile(ri, fileParent, out message))
                return RequestHandler.ErrorValidating(message);

            object newAttachment = SaveFile(ri, fileParent);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            // A Guid means the upload was only staged, as for a Section, so it goes in the body;
            // otherwise the returned parent is turned into a Location URL.
            if (newAttachment.GetType() == typeof(Guid))
            {
                response.Body = newAttachment;
            }
            else
            {
                response.NewLocation = GetFileUrl(ri, newAttachment);
            }

            return response;
        }

        /// <summary>
        /// Mirrors FilesPost with the existence check inverted: a missing file directs the caller
        /// to POST. Success answers 200 OK.
        /// </summary>
        [RestMethod("avatar", RequestType.Put, true)]
        [RestMethod("files", RequestType.Put, true)]
        [RestMethod("attachment", RequestType.Put, true)]
        public virtual ResourceResponse FilesPut(RequestInfo ri)
        {
            object fileParent;
            string message;

            if (GetFileParentObject(ri, out fileParent) != FilePermission.Update)
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to update files");

            if (fileParent == null)
                return RequestHandler.ErrorObjectNotFound;

            if (!ValidateFileParentObject(ri, fileParent, out message))
                return RequestHandler.ErrorValidating(message);

            if (!FileExists(ri, fileParent))
                return RequestHandler.ErrorPostToCreate;

            if (!ValidatePostedFile(ri, fileParent, out message))
                return RequestHandler.ErrorValidating(message);

            object newAttachment = SaveFile(ri, fileParent);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.OK;
            if (newAttachment.GetType() == typeof(Guid))
            {
                response.Body = newAttachment;
            }
            else
            {
                response.NewLocation = GetFileUrl(ri, newAttachment);
            }

            return response;
        }

        /// <summary>
        /// Not virtual. It skips ValidatePostedFile because no body is expected, and relies on
        /// SaveFile seeing RequestType.Delete to do the deletion.
        /// </summary>
        [RestMethod("avatar", RequestType.Delete, true)]
        [RestMethod("attachment", RequestType.Delete, true)]
        [RestMethod("files", RequestType.Delete, true)]
        public ResourceResponse FilesDelete(RequestInfo ri)
        {
            object fileParent;
            string message;

            if (GetFileParentObject(ri, out fileParent) != FilePermission.Update)
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to delete files");

            if (fileParent == null)
                return RequestHandler.ErrorObjectNotFound;

            if (!ValidateFileParentObject(ri, fileParent, out message))
                return RequestHandler.ErrorValidating(message);

            if (!FileExists(ri, fileParent))
                return RequestHandler.ErrorObjectNotFound;

            // The return value is ignored; the response carries only the status.
            SaveFile(ri, fileParent);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.OK;

            return response;
        }

        #endregion

        /// <summary>
        /// Any uploaded file means the body is not a URL. Otherwise the body counts as a URL if it
        /// deserializes to a string, and any exception during that attempt yields false.
        /// </summary>
        protected static bool IsPostedUrl(RequestInfo ri)
        {
            if (ri.Context.Request.Files.Count >= 1)
                return false;

            try
            {
                Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(string));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
