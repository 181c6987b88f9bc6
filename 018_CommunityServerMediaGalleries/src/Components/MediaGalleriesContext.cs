/*
 * Resolves, per request, which media gallery objects the request is about: group, hub, gallery,
 * post, post category, user and section membership. It reads query-string values such as
 * SectionID, GalleryApp, App, PostID, GroupID and CategoryID from the wrapped CSContext. Each
 * public property loads its object once and caches it in a field. Only non-null results are
 * cached, so a failed lookup is retried on the next access. The private Get* helpers take a flag
 * that stops the hub and gallery lookups from calling back into each other, and GetCurrent<T>
 * tries the properties in a fixed order and returns the first object that matches the requested
 * type.
 */
using System;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.MediaGalleries;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.MediaGalleries.Components
{
    public class MediaGalleriesContext : IApplicationContext
    {
        /// <summary>
        /// Supplies every input the lookups use: the query string, the signed-in user and its
        /// administrator flags, and the per-request current objects.
        /// </summary>
        private CSContext _csContext;
        public MediaGalleriesContext(CSContext csContext)
        {
            _csContext = csContext;
        }

        private Group _group;
        /// <summary>
        /// The group comes from an explicit GroupID if there is one; otherwise it is derived from
        /// the current gallery. It stays null, and is looked up again on the next access, when
        /// neither source yields a group.
        /// </summary>
        public Group CurrentGroup
        {
            get
            {
                if (_group == null)
                {
                    // A GroupID in the query string wins over any group implied by the gallery,
                    // even when a gallery is also addressed.
                    int groupID = _csContext.GetIntFromQueryString("GroupID", -1);
                    if (groupID != -1)
                    {
                        _group = MediaGalleries.GetMediaGalleryGroup(groupID, true, _csContext.User.IsMediaGalleryAdministrator);
                    }
                    else if (CurrentMediaGallery != null)
                    {
                        // A gallery that belongs to a hub takes its group from the hub groups and
                        // is checked against the group-administrator flag. A standalone gallery
                        // uses its own media gallery group and the gallery-administrator flag.
                        if (CurrentMediaGallery.Hub != null)
                            _group = HubGroups.GetHubGroup(CurrentMediaGallery.Hub.GroupID, true, _csContext.User.IsGroupAdministrator);
                        else
                            _group = MediaGalleries.GetMediaGalleryGroup(CurrentMediaGallery.GroupID, true, _csContext.User.IsMediaGalleryAdministrator);
                    }
                }
                return _group;
            }
        }

        private Hub _hub;
        /// <summary>
        /// Calls GetCurrentHub with the flag set, so a hub is first taken from the current gallery
        /// and only then from the query string.
        /// </summary>
        public Hub CurrentHub
        {
            get
            {
                if (_hub == null)
                {
                    _hub = GetCurrentHub(true);
                }
                return _hub;
            }
        }

        private MediaGallery _gallery;
        /// <summary>
        /// Calls GetCurrentMediaGallery with the flag set, so the post, hub and invitation
        /// fallbacks are tried when no explicit gallery is addressed.
        /// </summary>
        public MediaGallery CurrentMediaGallery
        {
            get
            {
                if (_gallery == null)
                {
                    _gallery = GetCurrentMediaGallery(true);
                }
                return _gallery;
            }
        }

        private MediaGalleryPost _post = null;
        /// <summary>
        /// Posts that are hidden from the current user come back as null and are not cached, so
        /// each access repeats the lookup.
        /// </summary>
        public MediaGalleryPost CurrentMediaGalleryPost
        {
            get
            {
                if (_post == null)
                {
                    _post = GetCurrentMediaGalleryPost(true);
                }
                return _post;
            }
        }

        private PostCategory _postCategory;
        public PostCategory CurrentPostCategory
        {
            get
            {
                if (_postCategory == null)
                {
                    int categoryID = _csContext.GetIntFromQueryString("CategoryID", -1);
                    // A CategoryID alone is not enough, because categories are looked up within
                    // the current gallery's section. Without a gallery the property stays null.
                    if (categoryID != -1 && CurrentMediaGallery != null)
                    {
                        _postCategory = PostCategories.GetCategory(categoryID, CurrentMediaGallery.SectionID);
                    }
                }
                return _postCategory;
            }
        }

        private User _user;
        /// <summary>
        /// Resolves the user through a chain of sources until one yields a value. The order is the
        /// core context's current user, then the author of the current post, then the first user
        /// with edit access to the current gallery, and finally the context's own current user for
        /// ApplicationType.Unknown.
        /// </summary>
        public virtual User CurrentUser
        {
            get
            {
                if (_user == null)
                {
                    _user = (new CoreContext(_csContext)).CurrentUser;
                    if (_user == null)
                    {
                        // The post is checked before the gallery, so a request that addresses a
                        // post reports that post's author rather than a gallery owner.
                        if (CurrentMediaGalleryPost != null)
                        {
                            _user = CurrentMediaGalleryPost.User;
                        }
                        else if (CurrentMediaGallery != null)
                        {
                            System.Collections.Generic.List<User> owners = CurrentMediaGallery.GetUsers(SectionMembershipType.EditAccess);
                            // When several users have edit access, the first one in the returned
                            // list is used. An empty list leaves the user null for the last
                            // fallback.
                            if (owners.Count > 0)
                            {
                                _user = owners[0];
                            }
                        }
                    }

                    if (_user == null)
                    {
                        _user = _csContext.GetCurrent<User>(ApplicationType.Unknown);
                    }
                }
                return _user;
            }
        }

        private SectionMembership _sectionMembership;
        public virtual SectionMembership CurrentSectionMembership
        {
            get
            {
                // Anonymous users and requests without a gallery always get null. Otherwise the
                // gallery's memberships are scanned, and the first one whose section and user IDs
                // both match the signed-in user is kept.
                if (_sectionMembership == null && CurrentMediaGallery != null && !_csContext.User.IsAnonymous)
                {
                    foreach (SectionMembership m in CurrentMediaGallery.SectionMembership)
                    {
                        if (m.SectionID == CurrentMediaGallery.SectionID && m.UserID == _csContext.User.UserID)
                        {
                            _sectionMembership = m;
                            break;
                        }
                    }
                }

                return _sectionMembership;
            }
        }

        /// <summary>
        /// With allowAccessToOtherProperties true, the hub of the current gallery is preferred. The
        /// gallery lookup is made with the flag false, so it cannot call back into this method and
        /// recurse.
        /// </summary>
        private Hub GetCurrentHub(bool allowAccessToOtherProperties)
        {
            if (allowAccessToOtherProperties)
            {
                MediaGallery gallery = GetCurrentMediaGallery(false);
                if (gallery != null && gallery.Hub != null)
                {
                    return gallery.Hub;
                }
            }

            Hub hub = null;
            // The same SectionID parameter is read as a gallery ID elsewhere. Here only positive
            // values are treated as a hub ID, so 0 falls through to the App key.
            int hubID = _csContext.GetIntFromQueryString("SectionID", -1);
            if (hubID > 0)
            {
                hub = CommunityServer.Hubs.Components.Hubs.GetHub(hubID, true, _csContext.User.IsGroupAdministrator, true);
            }
            else
            {
                // The App key is consulted only when no positive SectionID was given.
                string hubAppKey = _csContext.QueryString["App"];
                if (!string.IsNullOrEmpty(hubAppKey))
                {
                    hub = CommunityServer.Hubs.Components.Hubs.GetHub(hubAppKey, true, _csContext.User.IsGroupAdministrator, true);
                }
            }
            return hub;
        }

        /// <summary>
        /// The explicit sources are tried first: a SectionID, then the GalleryApp key. With the
        /// flag true, the gallery is then inferred from the current post, the current hub's media
        /// gallery sub-application and a pending user invitation, in that order. The helpers are
        /// called with the flag false so they do not recurse back here.
        /// </summary>
        private MediaGallery GetCurrentMediaGallery(bool allowAccessToOtherProperties)
        {
            MediaGallery gallery = null;
            int mediaGalleryID = _csContext.GetIntFromQueryString("SectionID", -1);
            string mediaGalleryKey = _csContext.QueryString["GalleryApp"];

            // Any SectionID other than -1, including 0, is passed to the gallery lookup, and
            // GalleryApp is then ignored.
            if (mediaGalleryID != -1)
            {
                gallery = MediaGalleries.GetMediaGallery(mediaGalleryID, true, true);
            }
            else if (!string.IsNullOrEmpty(mediaGalleryKey))
            {
                gallery = MediaGalleries.GetMediaGallery(mediaGalleryKey, true, true);
            }

            if (gallery == null)
            {
                if (allowAccessToOtherProperties)
                {
                    MediaGalleryPost post = GetCurrentMediaGalleryPost(false);
                    if (post != null)
                    {
                        gallery = post.Section as MediaGallery;
                    }

                    if (gallery == null)
                    {
                        Hub hub = GetCurrentHub(false);
                        if (hub != null)
                        {
                            // A hub's media gallery is taken from its sub-application container. A
                            // container of another type gives null through the as cast.
                            gallery = hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGallery;
                        }
                    }

                    if (gallery == null)
                    {
                        // An invitation only yields a gallery when its section is a media gallery.
                        // Other section types cast to null.
                        UserInvitation invitation = _csContext.GetCurrent<UserInvitation>();
                        if (invitation != null && invitation.Section != null)
                        {
                            gallery = invitation.Section as MediaGallery;
                        }
                    }
                }
            }

            if (gallery == null)
            {
                // The configured default gallery is the last resort and applies whatever the flag.
                // A request with no identifying parameters therefore still gets the default
                // gallery when a key is configured.
                if (!Globals.IsNullorEmpty(MediaGalleryConfiguration.Instance().DefautApplicationKey))
                {
                    gallery = MediaGalleries.GetMediaGallery(MediaGalleryConfiguration.Instance().DefautApplicationKey);
                }
            }

            return gallery;
        }

        /// <summary>
        /// The flag is accepted but not read: the post comes only from PostID. Unapproved posts,
        /// and posts whose section is inactive, are returned only to gallery administrators or
        /// users who hold MediaGalleryAdministration on that section. Everyone else gets null.
        /// </summary>
        private MediaGalleryPost GetCurrentMediaGalleryPost(bool allowAccessToOtherProperties)
        {
            MediaGalleryPost mediaGalleryPost = null;
            int postID = _csContext.GetIntFromQueryString("PostID", -1);

            if (postID != -1)
            {
                mediaGalleryPost = MediaGalleryPosts.GetMediaGalleryPost(postID);

                if (mediaGalleryPost != null)
                {
                    if (!mediaGalleryPost.IsApproved || !mediaGalleryPost.Section.IsActive)
                    {
                        if (!_csContext.User.IsMediaGalleryAdministrator && !(Permissions.ValidatePermissions(mediaGalleryPost.Section, Permission.MediaGalleryAdministration, _csContext.User)))
                        {
                            mediaGalleryPost = null;
                        }
                    }
                }
            }
            return mediaGalleryPost;
        }

        /// <summary>
        /// Candidates are tried in this order: group, gallery, hub, hub-related section, post,
        /// category, user and membership. A block runs only when Globals.MayBeType accepts the
        /// requested type. The first non-null result is returned, and when nothing matches the
        /// result is null.
        /// </summary>
        public T GetCurrent<T>() where T : class
        {
            T obj = default(T);
            Type tType = typeof(T);

            // Group-related objects
            if (Globals.MayBeType(typeof(Group), tType))
            {
                obj = CurrentGroup as T;
                if (obj != null) return obj;
            }

            // MediaGallery-related objects
            if (Globals.MayBeType(typeof(MediaGallery), tType))
            {
                obj = CurrentMediaGallery as T;
                if (obj != null) return obj;
            }

            if (Globals.MayBeType(typeof(Hub), tType))
            {
                obj = CurrentHub as T;
                if (obj != null) return obj;
            }

            // Reading CurrentHub here triggers the hub lookup. The hub decides which related
            // object, if any, fits T, and reports through its return value whether it supplied
            // one.
            if (Globals.MayBeType(typeof(Section), tType) && CurrentHub != null)
            {
                if (CurrentHub.GetCurrentRelated<T>(out obj))
                {
                    return obj;
                }
            }

            if (Globals.MayBeType(typeof(MediaGalleryPost), tType))
            {
                obj = CurrentMediaGalleryPost as T;
                if (obj != null) return obj;
            }

            if (Globals.MayBeType(typeof(PostCategory), tType))
            {
                obj = CurrentPostCategory as T;
                if (obj != null) return obj;
            }

            if (Globals.MayBeType(typeof(User), tType))
            {
                obj = CurrentUser as T;
                if (obj != null) return obj;
            }

             if (Globals.MayBeType(typeof(SectionMembership), tType))
             {
                 obj = CurrentSectionMembership as T;
                 if (obj != null) return obj;
             }

             // Reached only when every applicable candidate was null, so this returns null.
             return obj;
         }
    }
}
