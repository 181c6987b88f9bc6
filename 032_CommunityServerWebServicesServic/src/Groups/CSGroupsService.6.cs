/*
 * Serves the REST endpoints that a group (a Hub) exposes. Group pages can be read, created,
 * updated and deleted, and activity messages can be read and posted. It also overrides
 * base-service hooks that decide file access, validate uploaded files, clear file caches and map a
 * user's role in a group to a membership permission. Most handlers first resolve the Hub from the
 * "groups" segment of the URI, by numeric id or by key. They then check the current user's role
 * (administrator, owner, moderator or member) before calling the data layer. Each result is
 * wrapped in a ResourceResponse with an HTTP status.
 */
namespace CommunityServer.WebServices.Services.Groups {
    using System;
    using CommunityServer.Components;
    using CommunityServer.WebServices.Serialization.Common;
    using CommunityServer.WebServices.Serialization.Groups;
    using CommunityServer.WebServices.Services.Common;
    using CommunityServer.WebServices.Services.Common.Rest;
    using CommunityServer.WebServices.Services.Membership;
    using CommunityServer.Blogs.Components;
    using CommunityServer.Discussions.Components;
    using CommunityServer.Hubs.Components;
    using CommunityServer.Messages;
    using CommunityServer.MediaGalleries.Components;
    using System.Net;
    using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

    public partial class CSGroupsService : SectionMembershipService
    {
        /// <summary>
        /// Deletes a media gallery post: 404 if it cannot be loaded, 403 without Delete permission
        /// on its section, otherwise delete, clear its cache and return 200.
        /// </summary>
        private static ResourceResponse PostMediaGalleryDelete(int postID)
        {
            var post = MediaGalleryPosts.GetMediaGalleryPost(postID, false);
            // A loaded post with a non-positive PostID is treated as missing, the same as null.
            if (post == null || post.PostID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Post does not exist to be deleted");
            }
            if (!MediaGalleryPermission.Validate(post.Section, Permission.Delete, CSContext.Current.User, null))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this post");
            }

            try
            {
                MediaGalleryPosts.Delete(post);
                // SectionID and PostID are read from the in-memory post after Delete has run. The
                // -1 middle argument is passed as it stands.
                MediaGalleryPosts.ClearMediaGalleryPostCache(post.SectionID, -1, post.PostID);
                var response = new ResourceResponse();
                response.StatusCode = HttpStatusCode.OK;
                return response;
            }
            catch (Exception e)
            {
                // Any exception from the delete or the cache clear becomes a 500 response carrying
                // that exception.
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, e);
            }
        }

        /// <summary>
        /// Works in two modes. With a page id in QueryOptions it returns that single page, and the
        /// group in the URI is optional. Without a page id it lists the pages of the group named in
        /// the URI.
        /// </summary>
        [RestMethod("pages", RequestType.GetContent)]
        public ResourceResponse PagesGet(RequestInfo ri)
        {
            GetGroupId(ri); GetGroupKey(ri);

            Hub group = null;
            // A group is looked up only when the URI carries a group id or key. An id or key that
            // resolves to nothing returns 404 instead of falling through to the other branches.
            if (HasGroupKeyOrId(ri))
            {
                group = GetHub(ri);
                if (group == null)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified group does not exist.  Invalid URI.");
                }
            }

            ResourceResponse response = new ResourceResponse();
            if (GroupPageSerialized.HasId(ri.QueryOptions))
            {
                // Int32.Parse throws on non-numeric text, so this relies on HasId having accepted
                // QueryOptions[0].
                int pageId = Int32.Parse(ri.QueryOptions[0]);
                HubPage page = HubPages.GetHubPage(pageId, false);

                GroupPageSerialized resource = GroupPages.GetPage(page);
                if (resource == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // The section match is enforced only when a group was given. For example,
                // /groups/5/pages/12, where page 12 lives in section 7, returns 409, while
                // /pages/12 alone skips this check.
                if (group != null && page.SectionID != group.SectionID)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The page does not belong to the group specified, Invalid URI.");
                }

                // Read permission is checked against the page's own section, with the page passed
                // as the object.
                if (!HubPermission.Validate(page.Section, Permission.Read, CSContext.Current.User, page))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to view this page");
                }

                response.Body = resource;

                return response;
            }
            else if (group != null)
            {
                // In list mode, read permission is checked on the group viewed as a Section, with
                // no object.
                if (!HubPermission.Validate((Section)group, Permission.Read, CSContext.Current.User, null))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to view this group's pages");
                }

                response.Body = GroupPages.GetPages(group.SectionID, ri.QueryOptions);
                return response;
            }

            // Reached when there is neither a page id nor a group.
            return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Unable to process request");
        }

        /// <summary>
        /// Creates a page in the group named by the parent URI segment, using the title and body
        /// from the request body.
        /// </summary>
        [RestMethod("pages", RequestType.PostContent, true)]
        public ResourceResponse PagesPost(RequestInfo ri)
        {
            // A page id in the URI means the page already exists, so the caller is told to use
            // PUT.
            if (GroupPageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // The group id or key comes from the parent segment's QueryOptions, not from this
            // request's own options. A numeric id is tried before a key.
            RequestInfo subRi = ParseSubRequest(ri);
            Hub hub;

            if (GroupSerialized.HasId(subRi.QueryOptions))
            {
                hub = Hubs.GetHub(Int32.Parse(subRi.QueryOptions[0]), false);
            }
            else if (GroupSerialized.HasKey(subRi.QueryOptions))
            {
                hub = Hubs.GetHub(subRi.QueryOptions[0], false);
            }
            else
            {
                // Without a group id or key there is no group to create the page in.
                return RequestHandler.ErrorObjectNotFound;
            }

            if (hub == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified group does not exist.  Invalid URI.");
            }

            // The body is deserialized from the raw input stream. Anything that is not a
            // GroupPageSerialized becomes null through "as" and is answered with 400.
            GroupPageSerialized groupPage = Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(GroupPageSerialized)) as GroupPageSerialized;
            if (groupPage == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid group page.");
            }

            // Only site administrators, group owners and group moderators may create pages. The
            // body is parsed before this check, so a malformed body from any user gets 400 rather
            // than 403.
            if (!CSContext.Current.User.IsAdministrator
                && !hub.IsMember(CSContext.Current.User, SectionMembershipType.IsOwner)
                && !hub.IsMember(CSContext.Current.User, SectionMembershipType.IsModerator))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to this group.");
            }

            // Only SectionID, Subject (taken from Title) and Body are set on the new page.
            HubPage page = new HubPage();
            page.SectionID = hub.SectionID;
            page.Subject = groupPage.Title;
            page.Body = groupPage.Body;
            HubPages.Create(hub.SectionID, page);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            // The response is re-read by page.PostID after Create, so it reflects whatever id
            // Create assigned.
            response.Body = GroupPages.GetPage(page.PostID);
            return response;
        }

        /// <summary>
        /// Replaces the title and body of an existing page. The page id comes from this request and
        /// the group from the parent segment.
        /// </summary>
        [RestMethod("pages", RequestType.PutContent, true)]
        public ResourceResponse PagesPut(RequestInfo ri)
        {
            // Without a page id there is nothing to update, so the caller is told to use POST.
            if (!GroupPageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            RequestInfo subRi = ParseSubRequest(ri);
            Hub hub;

            if (GroupSerialized.HasId(subRi.QueryOptions))
            {
                hub = Hubs.GetHub(Int32.Parse(subRi.QueryOptions[0]), false);
            }
            else if (GroupSerialized.HasKey(subRi.QueryOptions))
            {
                hub = Hubs.GetHub(subRi.QueryOptions[0], false);
            }
            else
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            if (hub == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified group does not exist.  Invalid URI.");
            }

            GroupPageSerialized groupPage = Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(GroupPageSerialized)) as GroupPageSerialized;
            if (groupPage == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid group page.");
            }

            // The page id comes from this request's own QueryOptions, while the group came from
            // the parent segment above.
            int pageId = Int32.Parse(ri.QueryOptions[0]);
            HubPage page = HubPages.GetHubPage(pageId, false);
            if (page == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            // Stops a page from being updated through a group URI it does not belong to, with 409.
            if (page.SectionID != hub.SectionID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The page does not belong to the group specified, Invalid URI.");
            }

            // The same administrator, owner or moderator rule as create applies.
            if (!CSContext.Current.User.IsAdministrator
                && !hub.IsMember(CSContext.Current.User, SectionMembershipType.IsOwner)
                && !hub.IsMember(CSContext.Current.User, SectionMembershipType.IsModerator))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to create group page denied.");
            }

            // Only Subject and Body are overwritten. SectionID and all other stored fields keep
            // their loaded values.
            page.Subject = groupPage.Title;
            page.Body = groupPage.Body;
            HubPages.Update(page);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.OK;
            response.Body = GroupPages.GetPage(page.PostID);
            return response;
        }

        /// <summary>
        /// Deletes a page by id. The group is taken from the page's own section rather than from
        /// the URI, so no group segment is needed.
        /// </summary>
        [RestMethod("pages", RequestType.DeleteContent, true)]
        public ResourceResponse PagesDelete(RequestInfo ri)
        {
            if (!GroupPageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            int pageId = Int32.Parse(ri.QueryOptions[0]);
            HubPage page = HubPages.GetHubPage(pageId, false);
            if (page == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            // If the page's section is not a Hub, the cast yields null and the request is answered
            // as not found.
            Hub group = page.Section as Hub;
            if (group == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            if (!CSContext.Current.User.IsAdministrator
                && !group.IsMember(CSContext.Current.User, SectionMembershipType.IsOwner)
                && !group.IsMember(CSContext.Current.User, SectionMembershipType.IsModerator))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to delete group page denied.");
            }

            HubPages.Delete(page);
            // The response status is not set here, so it is whatever a new ResourceResponse
            // carries by default.
            return new ResourceResponse();
        }

        /// <summary>
        /// Picks the object that files attach to and returns the caller's file access. That object
        /// is either a post (when the URI has a post or reply id) or the Hub's sub-application
        /// section for the request's application type.
        /// </summary>
        protected override FilePermission GetFileParentObject(RequestInfo ri, out object fileParent)
        {
            // Stays NoAccess when no permission section can be found and the application type is
            // one of the three handled.
            FilePermission permission = FilePermission.NoAccess;

            Hub requestHub = null;
            // The hub is resolved only when the request path includes the "groups" precondition.
            if (ri.PreConditions.Contains("groups"))
            {
                requestHub = GetHub(ri);
            }

            Section permissionSection = null;
            // A post id takes precedence over the hub. GetPostId prefers a "replies" id over a
            // "posts" id.
            if (GetPostId(ri) > 0)
            {
                Post parent = null;
                ApplicationType postType = RequestApplicationType(ri);
                switch (postType)
                {
                    case ApplicationType.Weblog:
                        parent = WeblogPosts.GetPost(GetPostId(ri), true, !CSContext.Current.User.IsBlogAdministrator, true);
                        break;
                    case ApplicationType.Forum:
                        parent = Posts.GetPost(GetPostId(ri), 0, false, false, true);
                        break;
                    case ApplicationType.MediaGallery:
                        parent = MediaGalleryPosts.GetMediaGalleryPost(GetPostId(ri));
                        break;
                    // An unhandled application type leaves parent null and grants ReadOnlyAccess,
                    // which the section checks below cannot change because permissionSection stays
                    // null.
                    default:
                        permission = FilePermission.ReadOnlyAccess;
                        break;
                }

                if (parent != null)
                {
                    permissionSection = parent.Section;
                }

                // fileParent is assigned even when the lookup found no post, so callers can
                // receive null here.
                fileParent = parent;
            }
            else if (requestHub != null)
            {
                // With no post, the permission section is the hub's container for the application
                // type. The "as Section" cast yields null when the container is not a Section.
                ApplicationType postType = RequestApplicationType(ri);
                switch (postType)
                {
                    case ApplicationType.Weblog:
                        permissionSection = requestHub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Section;
                        break;
                    case ApplicationType.Forum:
                        permissionSection = requestHub.GetSubApplicationContainer(ApplicationType.Forum, false) as Section;
                        break;
                    case ApplicationType.MediaGallery:
                        permissionSection = requestHub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as Section;
                        break;
                    default:
                        permission = FilePermission.ReadOnlyAccess;
                        break;
                }
                fileParent = permissionSection;
            }
            else
            {
                // With neither a post nor a hub there is no parent, and the result stays NoAccess.
                fileParent = null;
            }

            // inject additional logic for group permissions
            if (permissionSection != null)
            {
                // When IsPostedUrl is false, ModifyObjectFile grants full access. When it is true,
                // CreateObjectFile does instead. Otherwise ReadObjectFile gives read-only access.
                // If none match, the earlier value is kept. For example, a forum post whose
                // section grants only ReadObjectFile yields ReadOnlyAccess.
                if (!FileService.IsPostedUrl(ri) && Permissions.ValidatePermissions(permissionSection, (Permission)FilePermission.ModifyObjectFile, CSContext.Current.User))
                {
                    permission = FilePermission.FullAccess;
                }
                else if (FileService.IsPostedUrl(ri) && Permissions.ValidatePermissions(permissionSection, (Permission)FilePermission.CreateObjectFile, CSContext.Current.User))
                {
                    permission = FilePermission.FullAccess;
                }
                else if (Permissions.ValidatePermissions(permissionSection, (Permission)FilePermission.ReadObjectFile, CSContext.Current.User))
                {
                    permission = FilePermission.ReadOnlyAccess;
                }
            }

            return permission;
        }

        /// <summary>
        /// Validity is decided by message alone. The base call sets it first, and each later
        /// failing check overwrites it, so only the last failing check's message survives.
        /// </summary>
        protected override bool ValidatePostedFile(RequestInfo ri, object fileParent, out string message)
        {
            base.ValidatePostedFile(ri, fileParent, out message);

            // inject additional logic for group permissions
            if (RequestApplicationType(ri) == ApplicationType.Forum && !CSContext.Current.User.IsForumAdministrator)
            {
                // Forum limits apply only to users who are not forum administrators.
                ForumAttachmentSettings forumAttachmentSettings = ForumConfiguration.Instance().AttachmentSettings;

                // Only the first uploaded file, Files[0], is checked. In the message the
                // configured list has semicolons turned into commas, so "jpg;png" is shown as
                // "jpg,png".
                if (forumAttachmentSettings.ValidateExtensions && !forumAttachmentSettings.ValidationRegex.IsMatch(ri.Context.Request.Files[0].FileName))
                {
                    message = String.Format("Only files with the following extensions are allowed: {0}", forumAttachmentSettings.Extensions.Replace(";", ","));
                }

                // ContentLength / 1024 is integer division, so sizes are whole kB rounded down.
                // With a limit of 500, a 512,500-byte file counts as 500 and passes, while 513,024
                // bytes counts as 501 and fails. A limit of 0 or less disables the check. If both
                // checks fail, this message replaces the extension message.
                if (forumAttachmentSettings.MaxAttachmentSize > 0 && ri.Context.Request.Files[0].ContentLength / 1024 > forumAttachmentSettings.MaxAttachmentSize)
                {
                    message = String.Format("The maximum file size allowed is {0}kB", forumAttachmentSettings.MaxAttachmentSize);
                }
            }

            // Media gallery uploads by non-administrators get an extension check only, with no
            // size limit here.
            if (RequestApplicationType(ri) == ApplicationType.MediaGallery && !CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                CommunityServer.MediaGalleries.Components.MediaGalleryAttachmentSettings mediaGalleryAttachmentSettings = MediaGalleryConfiguration.Instance().AttachmentSettings;

                if (mediaGalleryAttachmentSettings.ValidateExtensions && !mediaGalleryAttachmentSettings.ValidationRegex.IsMatch(ri.Context.Request.Files[0].FileName))
                {
                    message = String.Format("Only files with the following extensions are allowed: {0}", mediaGalleryAttachmentSettings.Extensions.Replace(";", ","));
                }
            }

            // Weblog uploads by non-administrators also get an extension check only.
            if (RequestApplicationType(ri) == ApplicationType.Weblog && !CSContext.Current.User.IsBlogAdministrator)
            {
                WeblogAttachmentSettings weblogAttachmentSettings = WeblogConfiguration.Instance().AttachmentSettings;

                if (weblogAttachmentSettings.ValidateExtensions && !weblogAttachmentSettings.ValidationRegex.IsMatch(ri.Context.Request.Files[0].FileName))
                {
                    message = String.Format("Only files with the following extensions are allowed: {0}", weblogAttachmentSettings.Extensions.Replace(";", ","));
                }
            }

            return message.Length == 0;
        }

        protected override void ClearFileCache(RequestInfo ri, int sectionId, int postId)
        {
            // Need to clear Post folder file lists also so that they can include new file (File List is cached by SectionID)
            var post = WeblogPosts.GetPost(postId, false, false, false);
            // Clears the weblog caches keyed by the post's weblog, id and parent id, before any
            // branching on application type. The post is fetched through WeblogPosts whatever that
            // type is.
            WeblogPosts.ClearPostsCache(post.Weblog, post.PostID, post.ParentID);

            ApplicationType postType = RequestApplicationType(ri);

            // Forum and other application types get no clearing beyond the step above.
            switch (postType)
            {
                case ApplicationType.Weblog:
                    WeblogPosts.ClearPostsCache(post.Weblog, post.PostID, post.ParentID);
                    break;
                case ApplicationType.MediaGallery:
                    // Media gallery caches are cleared by section and post id, with the same -1
                    // middle argument used by the delete above.
                    MediaGalleryPosts.ClearMediaGalleryPostCache(sectionId, -1, postId);
                    break;
            }
        }

        /// <summary>
        /// Maps the current user's role in the group from the parent URI segment to a membership
        /// permission. The section is returned through out, and it is null when no group is named
        /// or found.
        /// </summary>
        protected override SectionMembershipPermission GetSection(RequestInfo ri, out Section section)
        {
            Hub group = null;
            SectionMembershipPermission accessPermission = SectionMembershipPermission.NoAccess;

            // Only URIs nested under "groups" resolve a group. Any other request gets NoAccess
            // with a null section.
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups"))
            {
                RequestInfo parentRi = ParseSubRequest(ri);
                User user = CSContext.Current.User;

                group = GetHub(parentRi);

                if (group != null)
                {
                    // Administrators, owners and moderators get full access. A user pending
                    // approval, or any user when membership is open, gets read-only access.
                    // Everyone else, including members with other membership types, gets NoAccess.
                    if (user.IsAdministrator
                        || group.IsMember(user, SectionMembershipType.IsOwner)
                        || group.IsMember(user, SectionMembershipType.IsModerator))
                    {
                        accessPermission = SectionMembershipPermission.FullAccess;
                    }
                    else if (group.IsMember(user, SectionMembershipType.IsPendingApproval) || group.MembershipIsOpen)
                    {
                        accessPermission = SectionMembershipPermission.ReadOnlyAccess;
                    }
                    else
                    {
                        accessPermission = SectionMembershipPermission.NoAccess;
                    }
                }
            }

            section = group;
            return accessPermission;
        }

        protected override string GetSectionMembershipUrl(SectionMembership sm)
        {
            // Builds the membership URL from the section id and user id through the inherited urls
            // object.
            return urls.GroupMembershipUrl(sm.SectionID, sm.UserID);
        }

        /// <summary>
        /// Groups add no membership validation: the message is always empty and the result is
        /// always true.
        /// </summary>
        protected override bool ValidateSectionMembership(RequestInfo ri, SectionMembership sm, out string message)
        {
            message = String.Empty;
            return message.Length == 0;
        }

        #region Activity Messages

        /// <summary>
        /// Works in two modes. With a Guid in QueryOptions it returns one activity message.
        /// Otherwise it lists the activity messages of the group in the URI.
        /// </summary>
        [RestMethod("activitymessages", RequestType.GetContent, true)]
        public ResourceResponse MessagesGet(RequestInfo ri)
        {
            var response = new ResourceResponse();

            if (ActivityMessageSerialized.HasId(ri.QueryOptions))
            {
                // The Guid constructor throws on text that is not in Guid format.
                var id = new Guid(ri.QueryOptions[0]);
                ActivityMessage fullActivityMessage = Messaging.GetActivityMessage(id);

                if (fullActivityMessage == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                if (ri.Method == "activitymessages")
                {
                    User user = CSContext.Current.User;
                }

                var messageResource = MessagesFactory.GetActivityMessage(fullActivityMessage);
                // Access to a single message follows the group embedded in it. A non-public group
                // requires an administrator or a member. A message without GroupInfo, or whose
                // group cannot be loaded, is returned without a group check.
                if (messageResource != null && messageResource.GroupInfo != null)
                {
                    // GroupInfo.Id is converted to an int to load the Hub.
                    Hub messageGroup = Hubs.GetHub(Convert.ToInt32(messageResource.GroupInfo.Id), false, true);
                    User currentUser = CSContext.Current.User;
                    if (messageGroup != null && !messageGroup.IsPublic && !currentUser.IsAdministrator && !messageGroup.IsMember(currentUser.UserID))
                    {
                        return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get group's activity messages denied.");
                    }
                }

                response.Body = messageResource;
                return response;
            }

            Hub group = GetHub(ri);
            if (group != null)
            {
                User user = CSContext.Current.User;

                // The list applies the same rule: public groups are open, and private ones need an
                // administrator or a member.
                if (!group.IsPublic && !user.IsAdministrator && !group.IsMember(user.UserID))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get group's activity messages denied.");
                }

                response.Body = MessagesFactory.GetActivityMessages(group, ri.QueryOptions);
                return response;
            }

            // Reached when the URI has neither a message id nor a resolvable group.
            return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Unable to process request");
        }

        /// <summary>
        /// Lets a system administrator create an activity message logged against the group in the
        /// URI.
        /// </summary>
        [RestMethod("activitymessages", RequestType.PostContent, true)]
        public ResourceResponse ActivityMessagesPost(RequestInfo ri)
        {
            if (ActivityMessageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            Hub group = GetHub(ri);
            if (group == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the hub to retrieve.  Invalid URI.");
            }

            ActivityMessageSerialized activityMessage = Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(ActivityMessageSerialized)) as ActivityMessageSerialized;
            if (activityMessage == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid message.");
            }

            // A body that already carries an Id is treated as an update, so the caller is told to
            // use PUT.
            if (activityMessage.Id != null)
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // Non-administrators are refused with 409 rather than 403.
            if (!CSContext.Current.User.IsAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Activity Messages can only be created by a system administrator");
            }

            // A missing GroupInfo defaults to the URI's group, so the id comparison below then
            // always matches. A body naming group 7 under /groups/5 returns 409.
            if (activityMessage.GroupInfo == null)
            {
                activityMessage.GroupInfo = GroupsFactory.GetGroupInfo(group.SectionID, new GroupInfoSerialized());
            }

            if (activityMessage.GroupInfo.Id != group.SectionID)
            { 
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The group id provided in the activity message does not match the current context, Invalid Uri.");
            }

            // The author defaults to the calling user when the body leaves it empty.
            if (activityMessage.Author == null)
            {
                activityMessage.Author = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

            ActivityMessage msg = new ActivityMessage();
            // The populated instance returned by the factory replaces the blank one created above.
            msg = MessagesFactory.PopulateActivityMessagefromMessage(msg, activityMessage);

            // A message with a non-empty Subject is rejected, and this happens before LogActivity,
            // so nothing is logged for it.
            if (!String.IsNullOrEmpty(msg.Subject))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Activity Messages dont support the Message Subject property, it must be null or empty");
            }
            // Logged against the group's section id only after every check above has passed.
            msg.LogActivity(group.SectionID);

            var response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            response.Body = MessagesFactory.GetActivityMessage(msg);
            return response;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Serializes the Hub resolved from the request. GetHub returns null when the URI names no
        /// group or the group is not found.
        /// </summary>
        private static GroupSerialized GetGroup(RequestInfo ri)
        {
            return GroupsFactory.GetGroup(GetHub(ri));
        }

        private static bool HasGroupKeyOrId(RequestInfo ri)
        {
            // True when the "groups" segment carries an id above 0 or any non-null key.
            return GetGroupId(ri) > 0 || GetGroupKey(ri) != null;
        }

        /// <summary>
        /// A numeric id is preferred over a key. The result is null when neither is present or the
        /// lookup finds nothing.
        /// </summary>
        private static Hub GetHub(RequestInfo ri)
        {
            int groupId = GetGroupId(ri);

            if (groupId > 0)
            {
                return Hubs.GetHub(groupId, false, true);
            }

            if (GetGroupKey(ri) != null)
            {
                return Hubs.GetHub(GetGroupKey(ri), false, true);
            }

            return null;
        }


        private static int GetGroupId(RequestInfo ri)
        {
            // Callers treat values above 0 as a present group id.
            return RequestHandler.GetId(ri, "groups");
        }

        /// <summary>
        /// Returns null when there is no thread id, and also when Threads.GetThread throws any
        /// exception, which is swallowed.
        /// </summary>
        private Thread GetThread(RequestInfo ri)
        {
            Thread thread = null;
            int threadId = GetThreadId(ri);
            if (threadId > 0)
            {
                try
                {
                    thread = Threads.GetThread(threadId);
                }
                catch
                {
                    thread = null;
                }
            }
            return thread;
        }

        private static int GetThreadId(RequestInfo ri)
        {
            return RequestHandler.GetId(ri, "threads");
        }

        private static int GetPostId(RequestInfo ri)
        {
            // A "replies" id wins. The "posts" id is used only when the replies lookup gives 0, so
            // /posts/10/replies/25 yields 25.
            int postId = RequestHandler.GetId(ri, "replies");
            if (postId == 0)
            {
                postId = RequestHandler.GetId(ri, "posts");
            }
            return postId;
        }

        private static string GetGroupKey(RequestInfo ri)
        {
            // Callers treat a null result as meaning no key was given.
            return RequestHandler.GetKey(ri, "groups");
        }

        #endregion
    }
}
