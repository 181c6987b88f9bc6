/*
 * Routes REST requests for posts, comments, ratings, group forums and forum threads to handlers
 * chosen by the path keywords in the request's PreConditions list. Each dispatcher tests keywords
 * such as blog, forum and mediagallery in a fixed order and passes the whole RequestInfo to the
 * first matching handler, or returns the shared not-found response. The group forum methods
 * resolve a hub from the request, check the current user's hub permission, then read forum
 * settings or write them as extended attributes. The thread methods deserialize XML bodies,
 * validate them and check forum permissions before adding, updating or deleting threads, and turn
 * failures into HTTP error responses.
 */
using System;
using CommunityServer.Components;
using CommunityServer.WebServices.Services.Common.Rest;

namespace CommunityServer.WebServices.Services.Groups
{

  /// <summary>
  /// GroupService class. This is a facade for the various services.
  /// </summary>
  public partial class CSGroupsService : CommunityServer.WebServices.Services.Common.SectionMembershipService
  {
    #region BlogPostComment Services wrapper

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "posts",
    CommunityServer.WebServices.Serialization.Common.RequestType.Delete,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse PostDelete(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // Keywords are tested in the order blog, forum, mediagallery, so a request carrying more
      // than one goes to the first match. For example, blog and forum together reach
      // BlogPostDelete. The Count test stops the lookup early when the request has no preceding
      // path keywords.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("blog")))
      {

        return BlogPostDelete(ri);
      }


      if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forum"))
      {
        return ForumPostDelete(ri);
      }

      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("mediagallery")))
      {
        return MediaGalleryPostDelete(ri);
      }

      // An empty PreConditions list, or one with no recognised keyword, gets the shared not-found
      // response rather than a handler-specific error.
      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }
    #endregion

    #region BlogPostComment


    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "comments",
    CommunityServer.WebServices.Serialization.Common.RequestType.Get,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse CommentGet(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // Comments are dispatched only for blog and mediagallery. Unlike PostDelete, a forum keyword
      // falls through to not found here.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("blog")))
      {

        return BlogPostCommentGet(ri);
      }

      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("mediagallery")))
      {
        return MediaGalleryPostCommentGet(ri);
      }
      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "comments",
    CommunityServer.WebServices.Serialization.Common.RequestType.Put,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse CommentPut(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // PUT updates an existing comment, so the body must be XML and the query options must carry
      // an id. Both checks run before the section dispatch, so a malformed request is rejected
      // even when its section is unknown.
      if (!CommunityServer.WebServices.Services.Common.Rest.RequestHandler.HasXmlDocType(ri))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorXmlDocType;

      // The id test uses GroupBlogPostSerialized.HasId for both the blog and the media gallery
      // branch. A request without an id is told to use POST to create instead.
      if (!CommunityServer.WebServices.Serialization.Groups.GroupBlogPostSerialized.HasId(ri.QueryOptions))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorPostToCreate;


      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("blog")))
      {

        return BlogPostCommentPut(ri);
      }


      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("mediagallery")))
      {

        return MediaGalleryPostCommentPut(ri);
      }

      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "comments",
    CommunityServer.WebServices.Serialization.Common.RequestType.Post,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse CommentPost(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // This mirrors CommentPut with the id rule reversed: the body must still be XML, but an id
      // in the query options means the comment already exists.
      if (!CommunityServer.WebServices.Services.Common.Rest.RequestHandler.HasXmlDocType(ri))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorXmlDocType;

      // When an id is present, the caller is directed to PUT so that POST is kept for creating new
      // comments only.
      if (CommunityServer.WebServices.Serialization.Groups.GroupBlogPostSerialized.HasId(ri.QueryOptions))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorPutToUpdate;

      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("blog")))
      {

        return BlogPostCommentPost(ri);
      }

      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("mediagallery")))
      {

        return MediaGalleryPostCommentPost(ri);
      }

      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "comments",
    CommunityServer.WebServices.Serialization.Common.RequestType.Delete,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse CommentDelete(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // Deletion carries no body, so there is no XML or id check before the section dispatch; the
      // handlers receive the request as it stands.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("blog")))
      {

        return BlogPostCommentDelete(ri);
      }


      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("mediagallery")))
      {

        return MediaGalleryPostCommentDelete(ri);
      }
      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    #endregion

    #region Ratings

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "ratings",
    CommunityServer.WebServices.Serialization.Common.RequestType.Get,
    true)]
    public ResourceResponse RatingsGet(RequestInfo ri)
    {
      // Blog is checked first, so a request with both blog and forum keywords gets the blog rating
      // handler.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("blog")))
      {
        return BlogPostRatingsGet(ri);
      }

      // Both the forum and the threads keyword route to the forum thread rating handler, so
      // ratings reached under either path segment share one handler.
      if (ri.PreConditions.Count > 0 &&
          (ri.PreConditions.Contains("forum") || ri.PreConditions.Contains("threads")))
      {
        return FourmThreadRatingsGet(ri);
      }
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("mediagallery")))
      {
        return MediaGalleryPostRatingsGet(ri);
      }

      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "ratings",
    CommunityServer.WebServices.Serialization.Common.RequestType.Post,
    true)]    
    public ResourceResponse RatingsPost(RequestInfo ri)
    {
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("blog")))
      {
        return BlogPostRatingsPost(ri);
      }

      // The same keyword order as RatingsGet is used here, so GET and POST for one path always
      // reach handlers of the same section.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("forum") || ri.PreConditions.Contains("threads")))
      {
        return ForumThreadRatingsPost(ri);
      }
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("mediagallery")))
      {
        return MediaGalleryPostRatingsPost(ri);
      }

      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "ratings",
    CommunityServer.WebServices.Serialization.Common.RequestType.Put,
    true)]    
    public ResourceResponse RatingsPut(RequestInfo ri)
    {
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("blog")))
      {
        return BlogPostRatingsPut(ri);
      }

      if (ri.PreConditions.Count > 0 &&
          (ri.PreConditions.Contains("forum") || ri.PreConditions.Contains("threads")))
      {
        return ForumThreadRatingsPut(ri);
      }

      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("mediagallery")))
      {
        return MediaGalleryPostRatingsPut(ri);
      }

      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "ratings",
    CommunityServer.WebServices.Serialization.Common.RequestType.Delete,
    true)]
    public ResourceResponse RatingsDelete(RequestInfo ri)
    {
      // Deleting a rating is refused with 501 Not Implemented, whatever keywords the request
      // carries and before any lookup.
      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
        System.Net.HttpStatusCode.NotImplemented, "Ratings cannot be deleted at this time");
    }

    #endregion

    #region GroupForumMethods

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "forum",
    CommunityServer.WebServices.Serialization.Common.RequestType.Get,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse GroupForumGet(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // This is reachable only under a groups path segment. ParseSubRequest derives the hub
      // request from this one, and GetHub resolves it. A null hub falls through to not found.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("groups")))
      {
        var hubRequest = ParseSubRequest(ri);

        var hub = GetHub(hubRequest);

        if (hub != null)
        {
          // The hub exists at this point, so a user without READ permission gets 403 rather than
          // 404. The last argument is null because no individual item is checked.
          if (!CommunityServer.Hubs.Components.HubPermission.Validate(hub, CommunityServer.Hubs.Components.HubPermissions.READ, CSContext.Current.User, null))
            return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
              System.Net.HttpStatusCode.Forbidden, "You do not have access to this group");

          CommunityServer.WebServices.Services.Common.Rest.ResourceResponse retVal = new CommunityServer.WebServices.Services.Common.Rest.ResourceResponse();

          // The response body is built from the hub alone by GroupForums.GetGroupForum. The status
          // code is left at the ResourceResponse default.
          retVal.Body = CommunityServer.WebServices.Services.Groups.GroupForums.GetGroupForum(hub);


          return retVal;
        }
      }
      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    /// <summary>
    /// The request type flags are combined, so PUT and POST both reach this method and both update
    /// the same forum settings of an existing group.
    /// </summary>
    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "forum",
    CommunityServer.WebServices.Serialization.Common.RequestType.Put | CommunityServer.WebServices.Serialization.Common.RequestType.Post,
    true)]    
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse GroupForumSet(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // The XML check runs before the hub lookup, so a non-XML body is rejected even for a group
      // that does not exist.
      if (!CommunityServer.WebServices.Services.Common.Rest.RequestHandler.HasXmlDocType(ri))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorXmlDocType;

      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("groups")))
      {
        var hubRequest = ParseSubRequest(ri);

        var hub = GetHub(hubRequest);

        if (hub != null)
        {
          // Changing settings needs FORUM_ADMIN on the hub, a stronger permission than the READ
          // that GroupForumGet requires.
          if (!CommunityServer.Hubs.Components.HubPermission.Validate(hub,
                                                                      CommunityServer.Hubs.Components.HubPermissions.FORUM_ADMIN,
                                                                      CSContext.Current.User, null))
            return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
              System.Net.HttpStatusCode.Forbidden, "You do not have access to edit this group");

          object newObject;

          // The request input stream is read as a GroupForumSerialized. If conversion fails, the
          // error response names the expected type.
          if (!CommunityServer.WebServices.Serialization.Common.Serializer.TryConvertToObject(
            ri.Context.Request.InputStream, typeof(CommunityServer.WebServices.Serialization.Groups.GroupForumSerialized), out newObject))
            return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorDeserializing(
              typeof(CommunityServer.WebServices.Serialization.Groups.GroupForumSerialized));

          var group = (CommunityServer.WebServices.Serialization.Groups.GroupForumSerialized)newObject;

          string message;
          if (!ValidateForumPost(ri, group, out message))
            return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorValidating(message);
          
          // Each optional flag is written only when the body supplies it, so an omitted value
          // leaves the existing extended attribute as it was. The stored text is the bool's
          // ToString form, for example "True" or "False".
          try
          {
            //Only update the properties of the ForumIfo object if it exists on the Serialized Object
            if (group.EnableModeration != null)
              if (group.EnableModeration.HasValue)
                hub.SetExtendedAttribute( "Forum-EnableModeration", group.EnableModeration.Value.ToString());

            if (group.MembersCanCreateThreads != null)
              if (group.MembersCanCreateThreads.HasValue)
                hub.SetExtendedAttribute( "Forum-MembersCanCreateThreads", group.MembersCanCreateThreads.Value.ToString());

            // Enabled is passed on every call, even when other flags were omitted. The extended
            // attributes are set before Hubs.Update, so that call receives the hub with the new
            // values already applied.
            CommunityServer.Discussions.Controls.HubForumConfigurationSubForm.ConfigureHubForum(hub, group.Enabled, CSContext.Current.SettingsID );

            CommunityServer.Hubs.Components.Hubs.Update(hub);

            CommunityServer.WebServices.Services.Common.Rest.ResourceResponse retVal = new CommunityServer.WebServices.Services.Common.Rest.ResourceResponse();
            // The response is rebuilt from the updated hub, so the caller sees the settings as
            // applied rather than echoed from the request.
            retVal.Body = GroupForums.GetGroupForum(hub);

            return retVal;
          } catch (Exception ex)
          {
            // Any exception from setting attributes, configuring the forum or updating the hub
            // becomes a 500 response that carries the exception.
            return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
              System.Net.HttpStatusCode.InternalServerError, ex);
          }
        }
      }

      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
    }

    static bool ValidateForumPost(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri, CommunityServer.WebServices.Serialization.Groups.GroupForumSerialized f, out string message)
    {
      message = string.Empty;

      return message.Length == 0;
    }

    #endregion

    #region GroupForumThreads

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "threads",
    CommunityServer.WebServices.Serialization.Common.RequestType.Get,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse ForumThreadGet(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // Unlike GroupForumGet, the hub is resolved from the request directly. A missing hub is not
      // an error at this point, but an existing hub the user cannot READ gives 403.
      var retVal = new CommunityServer.WebServices.Services.Common.Rest.ResourceResponse();
      var hub = GetHub(ri);
      if (hub != null && !CommunityServer.Hubs.Components.HubPermission.Validate(hub, CommunityServer.Hubs.Components.HubPermissions.READ, CSContext.Current.User, null))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You do not have access to this group");

      // With a thread id, only that thread is returned. It gets a second READ check against the
      // thread's own hub, this time passing the thread itself.
      if (CommunityServer.WebServices.Serialization.Groups.GroupForumPostSerialized.HasId(ri.QueryOptions))
      {
        var thread = GetThread(ri);

        if (thread == null)
          return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;

        if (!CommunityServer.Hubs.Components.HubPermission.Validate(thread.Section.Hub, CommunityServer.Hubs.Components.HubPermissions.READ, CSContext.Current.User, thread))
          return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
            System.Net.HttpStatusCode.Forbidden, "You are not allowed to view this Thread");

        retVal.Body = CommunityServer.WebServices.Services.Groups.GroupForumThreads.GetThread(thread);
      } else
      {
        // A listing addressed by group key or id needs a hub with a forum sub-container. The hub's
        // section ids are then added as filters, unless the caller already supplied them. For
        // example, a hub with SectionID 12 and forum SectionID 40 adds groupids=12 and
        // forumids=40.
        if (HasGroupKeyOrId(ri))
        {
          if (hub == null || hub.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Forum, false) == null)
          {
            return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.NotFound, "Invalid Group specified, Invalid Uri");
          }
          // The request's QueryOptions list is changed in place, so any later reader of this
          // request sees the added filters.
          if (!ri.HasQueryOption("groupids="))
            ri.QueryOptions.Add("groupids=" + hub.SectionID);
          if(!ri.HasQueryOption("forumids="))
            ri.QueryOptions.Add("forumids=" + (hub.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Forum, false) as CommunityServer.Components.Section).SectionID);
         
        }
        // With no query options there is nothing to filter by, so an unfiltered thread listing is
        // refused with not found.
        if( ri.QueryOptions.Count > 0)
          retVal.Body = CommunityServer.WebServices.Services.Groups.GroupForumThreads.GetThreads(ri.QueryOptions);
        else
          return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;
      }

      return retVal;
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "threads",
    CommunityServer.WebServices.Serialization.Common.RequestType.Put,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse ForumThreadPut(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      if (!CommunityServer.WebServices.Services.Common.Rest.RequestHandler.HasXmlDocType(ri))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorXmlDocType;

      // PUT needs a thread id in the query options. Without one the caller is directed to POST.
      if (!CommunityServer.WebServices.Serialization.Groups.GroupForumPostSerialized.HasId(ri.QueryOptions))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorPostToCreate;

      object newObject;

      // The body must deserialize as GroupForumThreadSerialized, which is a different type from
      // the GroupForumPostSerialized that ForumThreadPost accepts.
      if (!CommunityServer.WebServices.Serialization.Common.Serializer.TryConvertToObject(
               ri.Context.Request.InputStream, typeof(CommunityServer.WebServices.Serialization.Groups.GroupForumThreadSerialized), out newObject))

        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorDeserializing(typeof(CommunityServer.WebServices.Serialization.Groups.GroupForumThreadSerialized));


      var thread = (CommunityServer.WebServices.Serialization.Groups.GroupForumThreadSerialized)newObject;

      string message;

      // Besides validating, ValidateForumThreadPut may set thread.Id from the query, and it
      // confirms that both the stored thread and its forum exist.
      if (!ValidateForumThreadPut(ri, thread, out message))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorValidating(message);

      CommunityServer.Hubs.Components.Hub hub = null;
      // Under a groups path segment, the hub's forum info replaces whatever ForumInfo the body
      // carried. Otherwise hub stays null and UpdateForumThread falls back to the stored thread's
      // hub.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("groups")))
      {
        hub = GetHub(ri);
        thread.ForumInfo = CommunityServer.WebServices.Services.Groups.GroupForums.GetGroupForumInfo(hub, new CommunityServer.WebServices.Serialization.Groups.GroupForumInfoSerialized());
      }

      // The first query option always overrides the body's id, so the URI decides which thread is
      // updated. int.Parse expects that option to be numeric.
      thread.Id = int.Parse(ri.QueryOptions[0]);
      // When the body has no date, the current local time is used.
      if (thread.Date == null)
        thread.Date = DateTime.Now;

      return UpdateForumThread(thread, hub);
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "threads",
    CommunityServer.WebServices.Serialization.Common.RequestType.Post,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse ForumThreadPost(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      if (!CommunityServer.WebServices.Services.Common.Rest.RequestHandler.HasXmlDocType(ri))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorXmlDocType;

      // POST creates a thread, so an id in the query options means the request should have been a
      // PUT.
      if (CommunityServer.WebServices.Serialization.Groups.GroupForumPostSerialized.HasId(ri.QueryOptions))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorPutToUpdate;

      object newObject;

      // The body is first tried as a thread object. If it converts to a non-null thread, the
      // request is refused with 409, because new threads are created from a post object.
      if (CommunityServer.WebServices.Serialization.Common.Serializer.TryConvertToObject(
          ri.Context.Request.InputStream, typeof(CommunityServer.WebServices.Serialization.Groups.GroupForumThreadSerialized), out newObject) && newObject != null)
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
          System.Net.HttpStatusCode.Conflict, "You must Post a GroupForumPost object to create a new thread");

      // The second conversion reads the same input stream as a GroupForumPostSerialized. Failure
      // returns a deserializing error naming that type.
      if (!CommunityServer.WebServices.Serialization.Common.Serializer.TryConvertToObject(
        ri.Context.Request.InputStream, typeof(CommunityServer.WebServices.Serialization.Groups.GroupForumPostSerialized), out newObject))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorDeserializing(
          typeof(CommunityServer.WebServices.Serialization.Groups.GroupForumPostSerialized));

      var post = (CommunityServer.WebServices.Serialization.Groups.GroupForumPostSerialized)newObject;

      string message;

      if (!ValidateForumThreadPost(ri, post, out message))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorValidating(message);

      
      CommunityServer.Hubs.Components.Hub hub = null;
      CommunityServer.Discussions.Components.Forum forum = null; ;
      // A new thread needs a forum. That forum is taken only from a groups path segment, as the
      // hub's forum sub-container cast to Forum.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("groups")))
      {
        hub = GetHub(ri);
        post.ForumInfo = CommunityServer.WebServices.Services.Groups.GroupForums.GetGroupForumInfo(hub, new CommunityServer.WebServices.Serialization.Groups.GroupForumInfoSerialized());
        forum = hub.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Forum, false) as CommunityServer.Discussions.Components.Forum;
      }
      // Without a groups segment, or when the hub has no Forum container, forum is still null and
      // the request gets not found.
      if (forum == null)
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorObjectNotFound;

      // A missing date defaults to local now, and a missing author defaults to the current user's
      // info, so every new thread has both.
      if (post.Date == null)
        post.Date = DateTime.Now;
      if (post.AuthorInfo == null)
        post.AuthorInfo = CommunityServer.WebServices.Services.Membership.UsersFactory.GetUserInfo(CSContext.Current.User);

      var thread = new CommunityServer.Discussions.Components.Thread();
      
      // A fresh Thread is filled from the posted data and the hub, and the result is cast back to
      // Thread for the thread-specific fields set below.
      thread = (CommunityServer.Discussions.Components.Thread)GroupForumPosts.PopulateForumPostFromPost(thread, post, hub);

      // New threads start as non-sticky, with StickyDate equal to PostDate, and take the forum's
      // default thread status rather than any value from the body.
      thread.IsSticky = false;
      thread.StickyDate = thread.PostDate;
      thread.Status = forum.DefaultThreadStatusValue;

      // The NEW_THREAD check uses the Section that PopulateForumPostFromPost set on the thread, so
      // it runs only after the thread has been populated.
      if (
        !CommunityServer.Discussions.Components.ForumPermission.Validate(thread.Section, CommunityServer.Discussions.Components.ForumPermissions.OriginalForumPermissions.NEW_THREAD, CSContext.Current.User, null))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Forbidden, "You are not allowed to add a thread");

      CommunityServer.Discussions.Components.ForumPost savePost;
      Exception ex = null;

      // The exception from AddPost is kept instead of being returned at once, so that the outcome
      // is decided in one place below.
      try
      {
        savePost = CommunityServer.Discussions.Components.Posts.AddPost(thread, CSContext.Current.User);
      } catch (Exception _ex)
      {
        savePost = null;
        ex = _ex;
      }

      // A saved post gives 201 Created. Its Location is built from the saved section and thread
      // ids, and the body is read back by thread id.
      if (savePost != null)
      {
        var retVal = new CommunityServer.WebServices.Services.Common.Rest.ResourceResponse();

        retVal.StatusCode = System.Net.HttpStatusCode.Created;
        retVal.NewLocation = urls.ForumThreadUrl(savePost.SectionID, savePost.ThreadID);
        retVal.Body = CommunityServer.WebServices.Services.Groups.GroupForumThreads.GetThread(savePost.ThreadID);

        return retVal;
     }

      // An exception gives 409 carrying that exception. A null result without an exception gives a
      // generic 409 message.
      if (ex != null)
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, ex);

      return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, "There was an unknown error saving the Post");
    }

    [CommunityServer.WebServices.Services.Common.Rest.RestMethod(
    "threads",
    CommunityServer.WebServices.Serialization.Common.RequestType.Delete,
    true)]
    public virtual CommunityServer.WebServices.Services.Common.Rest.ResourceResponse ForumThreadDelete(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri)
    {
      // Deletion needs a thread id, and the first query option is parsed as that id.
      if (!CommunityServer.WebServices.Serialization.Groups.GroupForumPostSerialized.HasId(ri.QueryOptions))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorDeleteWithoutID;

      return DeleteForumThread(int.Parse(ri.QueryOptions[0]));
    }


    #region Private Helper Methods
    /// <summary>
    /// This is a private method which is used to Update a Thread.  It takes the altered information from the object
    /// sent by the request and replaces the applicable properties with those that are different from the existing stored
    /// object.
    /// </summary>
    /// <param name="threadSerialized">The passed in object from the request</param>
    /// <param name="group">the group the Thread belongs to</param>
    /// <returns></returns>
    static CommunityServer.WebServices.Services.Common.Rest.ResourceResponse UpdateForumThread(CommunityServer.WebServices.Serialization.Groups.GroupForumThreadSerialized threadSerialized, CommunityServer.Hubs.Components.Hub group )
    {
      // The stored thread is loaded by the serialized id. A null result or a ThreadID that is not
      // positive both mean there is nothing to update.
      var thread = CommunityServer.Discussions.Components.Threads.GetThread(threadSerialized.Id);

      if(thread == null || thread.ThreadID <= 0)
      {
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
          System.Net.HttpStatusCode.NotFound, "The specified Thread does not exist to be updated");
      }

      // When the caller had no groups segment, the hub comes from the stored thread's section, so
      // PopulateForumThreadFromThread always receives a hub.
      if (group == null)
        group = thread.Section.Hub;

      // The check runs against the stored thread's section with the NEW_THREAD forum permission,
      // the same permission ForumThreadPost uses for creation.
      if (!CommunityServer.Discussions.Components.ForumPermission.Validate(thread.Section, CommunityServer.Discussions.Components.ForumPermissions.OriginalForumPermissions.NEW_THREAD, CSContext.Current.User, null))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
          System.Net.HttpStatusCode.Forbidden, "You are not allowed to update this thread");

      // The serialized values are merged into the loaded thread, which replaces the local
      // reference with the populated result.
      thread = CommunityServer.WebServices.Services.Groups.GroupForumThreads.PopulateForumThreadFromThread(thread, threadSerialized, group);

      try
      {
        // UpdatePost runs as the current user's id. A failure gives 409 carrying the exception.
        CommunityServer.Discussions.Components.Posts.UpdatePost(thread, CSContext.Current.User.UserID);
     }  catch (Exception ex)
      {
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.Conflict, ex);
      }

      var retVal = new CommunityServer.WebServices.Services.Common.Rest.ResourceResponse();

      retVal.StatusCode = System.Net.HttpStatusCode.OK;
      // The body is built from the updated thread object, not reloaded from the store.
      retVal.Body = CommunityServer.WebServices.Services.Groups.GroupForumThreads.GetThread(thread);

      return retVal;
    }

    /// <summary>
    /// Used to Delete an existing Thread
    /// </summary>
    /// <param name="threadID">The ID of the thread to Delete</param>
    /// <returns></returns>
    static CommunityServer.WebServices.Services.Common.Rest.ResourceResponse DeleteForumThread(int threadID )
    {
      // Not-found uses the same test as UpdateForumThread: a null thread or a ThreadID that is not
      // positive.
      var thread = CommunityServer.Discussions.Components.Threads.GetThread(threadID);

      if(thread == null || thread.ThreadID <= 0)
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
          System.Net.HttpStatusCode.NotFound, "The specified Thread does not exist to be deleted");

      // Deletion needs the DEL_THREAD permission on the stored thread's section, with no hub-level
      // check.
      if (!CommunityServer.Discussions.Components.ForumPermission.Validate(thread.Section,
              CommunityServer.Discussions.Components.ForumPermissions.OriginalForumPermissions.DEL_THREAD, CSContext.Current.User, null))
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(
          System.Net.HttpStatusCode.Forbidden, "You are not allowed to delete this tread");
      try
      {
 
        // Both the section id and the thread id come from the loaded thread, so the section id is
        // the stored one. Success returns 200 with no body.
        CommunityServer.Discussions.Components.Threads.DeleteThread(thread.SectionID, thread.ThreadID);
        var retVal = new CommunityServer.WebServices.Services.Common.Rest.ResourceResponse();

        retVal.StatusCode = System.Net.HttpStatusCode.OK;
        return retVal;
     }  catch (Exception ex)
      {
        // An exception from DeleteThread gives 500 carrying the exception.
        return CommunityServer.WebServices.Services.Common.Rest.RequestHandler.ErrorResponse(System.Net.HttpStatusCode.InternalServerError, ex);
      }

    }

    /// <summary>
    /// Besides validating, this method fills in threadSerialized.Id from the first query option
    /// when the body's id is zero or negative, which changes the object the caller later saves.
    /// </summary>
    bool ValidateForumThreadPut(CommunityServer.WebServices.Services.Common.Rest.RequestInfo ri, CommunityServer.WebServices.Serialization.Groups.GroupForumThreadSerialized threadSerialized, out string message)
    {
      message = string.Empty;

      if (CommunityServer.WebServices.Serialization.Groups.GroupForumPostSerialized.HasId(ri.QueryOptions) && threadSerialized.Id <= 0)
        threadSerialized.Id = int.Parse(ri.QueryOptions[0]);

      CommunityServer.Discussions.Components.Thread thread;
      // An exception during the lookup is treated the same as a missing thread, so it yields a
      // validation message instead of propagating.
      try
      {
        thread = CommunityServer.Discussions.Components.Threads.GetThread(threadSerialized.Id);
      } catch(Exception )
      {
        thread = null;
      }

      // Here existence is judged by PostID, which is not the ThreadID that UpdateForumThread tests
      // later.
      if(thread == null || thread.PostID <= 0)
      {
          message = "The requested Thread cannot be found to be updated";
          return false;
      }

      CommunityServer.Discussions.Components.Forum forum = null;

      // Under a groups path segment, the forum is the hub's forum sub-container cast to Forum.
      if (ri.PreConditions.Count > 0 && (ri.PreConditions.Contains("groups")))
      {
        var hub = GetHub(ri);
        forum = hub.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Forum, false) as CommunityServer.Discussions.Components.Forum;
      }

      // Otherwise the forum is looked up from the stored thread's SectionID, but only when the
      // body carries ForumInfo; a body without it leaves forum null.
      if (forum == null && threadSerialized.ForumInfo != null)
        forum = CommunityServer.Discussions.Components.Forums.GetForum(thread.SectionID, true, true);
      
      if(forum == null)
      {
        message = "Unable to located the Forum to which the Thread is to be updated, invalid Uri or Thread.Section.ID property";
        return false;
      }
      // Every failing path has already returned false, so reaching this line with an empty message
      // means validation passed.
      return (message.Length == 0);
    }

    #endregion
    #endregion
  }
}
