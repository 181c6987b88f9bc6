/*
 * Works out, for one request, which group, hub, weblog, post, category, user, section membership
 * and theme settings a blog page concerns. It reads the wrapped CSContext's query string first,
 * then falls back to related objects and configured defaults. Each public property stores its
 * first non-null result and reuses it; a null result is not stored, so the lookup runs again on
 * the next read. The private GetCurrentHub, GetCurrentWeblog and GetCurrentWeblogPost helpers call
 * one another, and their boolean flags cut off any call that would lead back to the caller.
 * GetCurrent<T> exposes all of this through IApplicationContext.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// Holds context information for Blog items
    /// </summary>
    public class BlogsContext : IApplicationContext
    {
        /// <summary>
        /// Every lookup reads its query string, current user and theme preview cookie from here;
        /// the constructor sets it once.
        /// </summary>
        private CSContext _csContext;
        /// <summary>
        /// These fields cache the properties below; null means either not resolved yet or not
        /// found, and both cases cause a fresh lookup on the next read.
        /// </summary>
        private Group _group;
        private Hub _hub;
        private Weblog _blog;
        private WeblogPost _post;
        private PostCategory _postCategory;
        private User _user;
        private SectionMembership _sectionMembership;
        /// <summary>
        /// Empty by default, which makes WeblogThemeConfigurationData fall back to the weblog's
        /// stored theme.
        /// </summary>
        private string _blogTheme = string.Empty;
        private ThemeConfigurationData _weblogThemeData;


        public BlogsContext(CSContext csContext)
        {
            _csContext = csContext;
        }

        /// <summary>
        /// Gets the current group
        /// </summary>
        public Group CurrentGroup
        {
            get
            {
                if (_group == null)
                {
                    int groupId = _csContext.GetIntFromQueryString("GroupID", -1);
                    // -1 is the default for a missing key, so any other value, including 0, is
                    // looked up as a weblog group.
                    if (groupId != -1)
                    {
                        _group = WeblogGroups.GetWeblogGroup(groupId, true, false);
                    }
                    else if(CurrentWeblog != null)
                    {
                        // A hub-owned weblog takes its group from the hub, using the
                        // group-administrator flag; a standalone weblog uses its own GroupID with
                        // the blog-administrator flag.
                        if (CurrentWeblog.Hub != null)
                        {
                            _group = HubGroups.GetHubGroup(CurrentWeblog.Hub.GroupID, true, _csContext.User.IsGroupAdministrator);
                        }
                        else
                        {
                            _group = WeblogGroups.GetWeblogGroup(CurrentWeblog.GroupID, true, _csContext.User.IsBlogAdministrator);
                        }
                    }

                }
                return _group;
            }
        }

        /// <summary>
        /// Gets the current hub
        /// </summary>
        public Hub CurrentHub
        {
            get
            {
                if (_hub == null)
                {
                    // Passing true lets a hub that owns the resolved weblog win before the query
                    // string is tried.
                    _hub = GetCurrentHub(true);
                }
                return _hub;
            }
        }
        
        /// <summary>
        /// Gets the current weblog
        /// </summary>
        public Weblog CurrentWeblog
        {
            get
            {
                if (_blog == null)
                {
                    // All fallbacks are enabled: the URL, then the post, then the hub, then an
                    // invitation, then the configured default.
                    _blog = GetCurrentWeblog(true, true, true);
                }
                return _blog;
            }
        }

        /// <summary>
        /// Gets the current Weblog Post
        /// </summary>
        public WeblogPost CurrentWeblogPost
        {
            get
            {
                if (_post == null)
                {
                    // Passing true allows the PostName lookup, which needs the weblog, when no
                    // PostID is given.
                    _post = GetCurrentWeblogPost(true);
                }
                return _post;
            }
        }

        /// <summary>
        /// Gets the current Post Category
        /// </summary>
        public PostCategory CurrentPostCategory
        {
            get
            {
                if (_postCategory == null)
                {
                    int categoryId = _csContext.GetIntFromQueryString("CategoryID", -1);
                    // A category id alone is not enough: the category is resolved inside the
                    // current weblog's section, so with no weblog it stays null.
                    if (categoryId != -1 && CurrentWeblog != null)
                    {
                        _postCategory = PostCategories.GetCategory(categoryId, CurrentWeblog.SectionID);
                    }
                }
                return _postCategory;
            }
        }

        public virtual User CurrentUser
        {
            get
            {
                if (_user == null)
                {
                    // The user is resolved in this order: the CoreContext user, then the current
                    // post's author, then the weblog's first owner, then whatever CSContext holds
                    // for ApplicationType.Unknown.
                    _user = new CoreContext(_csContext).CurrentUser;
                    if (_user == null)
                    {
                        if (CurrentWeblogPost != null)
                        {
                            _user = CurrentWeblogPost.User;
                        }
                        else if (CurrentWeblog != null)
                        {
                            System.Collections.Generic.List<User> owners = CurrentWeblog.GetUsers(SectionMembershipType.Owner);
                            // Only the first owner returned is used; an empty owner list leaves
                            // the user null for the last fallback.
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

        public virtual SectionMembership CurrentSectionMembership
        {
            get
            {
                // Stays null for anonymous users and when no weblog is resolved; because null is
                // not cached, the scan repeats on each read in those cases.
                if (_sectionMembership == null && CurrentWeblog != null)
                {
                    if (!_csContext.User.IsAnonymous)
                    {
                        foreach (SectionMembership member in CurrentWeblog.SectionMembership)
                        {
                            // Both the weblog's SectionID and the signed-in user's id must match;
                            // the first matching entry wins.
                            if (member.SectionID == CurrentWeblog.SectionID && member.UserID == _csContext.User.UserID)
                            {
                                _sectionMembership = member;
                                break;
                            }
                        }
                    }
                }

                return _sectionMembership;
            }
        }

        /// <summary>
        /// Gets a string value indicating the name of the theme to use.
        /// </summary>
        public virtual string WeblogTheme
        {
            get
            {
                return _blogTheme;
            }
            // Changing the theme after WeblogThemeConfigurationData has been read has no effect,
            // because that value is cached and this setter does not clear it.
            set
            {
                _blogTheme = value;
            }
        }

        /// <summary>
        /// Gets the currently relevant weblog theme settings
        /// </summary>
        public virtual ThemeConfigurationData WeblogThemeConfigurationData
        {
            get
            {
                // Hub support
                if (_weblogThemeData == null && CurrentWeblog != null && CurrentWeblog.Hub == null)
                {
                    // A theme preview cookie for this section takes precedence and loads the
                    // previewed settings by PreviewID; weblogs that belong to a hub never reach
                    // this point and get null.
                    if (_csContext.ThemePreviewCookie.IsPreviewing(CurrentWeblog.SectionID))
                    {
                        _weblogThemeData = ThemeConfigurationDatas.GetThemeConfigurationData(CurrentWeblog.Theme, WeblogConfiguration.Instance().ThemeLocation, CurrentWeblog.SectionID, _csContext.ThemePreviewCookie.PreviewID, true);
                    }
                    else if (!string.IsNullOrEmpty(WeblogTheme))
                    {
                        // An explicitly set WeblogTheme overrides the weblog's stored Theme but
                        // still loads settings for this weblog's section.
                        _weblogThemeData = ThemeConfigurationDatas.GetThemeConfigurationData(WeblogTheme, WeblogConfiguration.Instance().ThemeLocation, CurrentWeblog.SectionID, true);
                    }
                    else
                    {
                        _weblogThemeData = ThemeConfigurationDatas.GetThemeConfigurationData(CurrentWeblog.Theme, WeblogConfiguration.Instance().ThemeLocation, CurrentWeblog.SectionID, true);
                    }
                }
                return _weblogThemeData;
            }
        }
        
        /// <summary>
        /// With the flag set, a hub that owns the resolved weblog is preferred. That weblog lookup
        /// passes allowAccessToHub false, so it cannot call back here; with the flag false only the
        /// URL is read, which is how GetCurrentWeblog uses this method.
        /// </summary>
        private Hub GetCurrentHub(bool allowAccessToOtherProperties)
        {
            if (allowAccessToOtherProperties)
            {
                Weblog currentWeblog = GetCurrentWeblog(true, false, true);
                if (currentWeblog != null && currentWeblog.Hub != null)
                {
                    return currentWeblog.Hub;
                }
            }

            // Try the url
            Hub item = null;
            int sectionId = _csContext.GetIntFromQueryString("SectionID", -1);
            // Unlike the weblog lookup, only a positive SectionID counts; 0 or a negative value
            // falls through to the App key.
            if (sectionId > 0)
            {
                item = Hubs.Components.Hubs.GetHub(sectionId, true, false, true);
            }
            else
            {
                string appKey = _csContext.QueryString["App"];
                if (!string.IsNullOrEmpty(appKey))
                {
                    item = Hubs.Components.Hubs.GetHub(appKey, true, false, true);
                }
            }
            
            return item;

        }

        /// <summary>
        /// Gets the current Weblog
        /// </summary>
        private Weblog GetCurrentWeblog(bool allowAccessToOtherProperties, bool allowAccessToHub, bool allowAccessToPost)
        {
            // Example: a URL carrying only PostID=42 matches neither URL key, so the weblog
            // becomes the section of post 42. GetCurrentWeblogPost(false) is used for this so that
            // the post lookup cannot call back into this method.
            Weblog blog = null;

            //Try the URL First
            int sectionId = _csContext.GetIntFromQueryString("SectionID", -1);
            string appKey = _csContext.QueryString[WeblogQueryStringProperties.ApplicationKey];
            // SectionID takes precedence over the application key when both are present.
            if (sectionId != -1)
            {
                blog = Weblogs.GetWeblog(sectionId, true, false, true);
            }
            else if (!string.IsNullOrEmpty(appKey))
            {
                blog = Weblogs.GetWeblog(appKey, true, false, true);
            }
            if (blog == null)
            {
                if (allowAccessToOtherProperties)
                {
                    if (allowAccessToPost)
                    {
                        // List other ways to get it quickly
                        WeblogPost post = GetCurrentWeblogPost(false);
                        if (post != null)
                        {
                            blog = post.Section as Weblog;
                        }
                    }
                    if (blog == null)
                    {
                        if (allowAccessToHub)
                        {
                            // Add Hub support
                            Hub hub = GetCurrentHub(false);
                            if (hub != null)
                            {
                                // The hub's weblog sub-application stands in when the URL names a
                                // hub rather than a weblog.
                                blog = hub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;
                            }
                        }
                    }

                    if (blog == null)
                    {
                        // A user invitation in the context supplies the section as the last
                        // fallback before the configured default.
                        UserInvitation invitation = _csContext.GetCurrent<UserInvitation>();
                        if (invitation != null && invitation.Section != null)
                        {
                            blog = invitation.Section as Weblog;
                        }
                    }

                }
            }

            //Default Weblog
            if (blog == null && !Globals.IsNullorEmpty(WeblogConfiguration.Instance().DefautApplicationKey))
            {
                // The configured default applies even when the other fallbacks were disabled, so a
                // caller passing false can still get a weblog.
                blog = Weblogs.GetWeblog(WeblogConfiguration.Instance().DefautApplicationKey);
            }

            return blog;
        }

        /// <summary>
        /// Gets the current WeblogPost
        /// </summary>
        private WeblogPost GetCurrentWeblogPost(bool allowAccessToOtherProperties)
        {
            WeblogPost post = null;

            //Try the URL First
            int postId = _csContext.GetIntFromQueryString("PostID", -1);
            if (postId != -1)
            {
                post = WeblogPosts.GetPost(postId, true, false, true);
                // A post found by id that is unapproved, or whose section is inactive, is dropped
                // unless the user is a blog administrator or holds Permission.Bit2 on its weblog.
                if (post != null && (!post.IsApproved || !post.Section.IsActive))
                {
                    if (!_csContext.User.IsBlogAdministrator && !Permissions.ValidatePermissions(post.Weblog, Permission.Bit2, _csContext.User))
                    {
                        // Not live
                        post = null;
                    }
                }
            }
            else if (allowAccessToOtherProperties)
            {
                // The weblog is resolved without post access, because post access would lead back
                // into this method.
                Weblog blog = GetCurrentWeblog(true, true, false);
                //No PostID, check for PostName
                string postName = Globals.UrlDecodeFileComponent(_csContext.QueryString["PostName"]);
                if ((post == null && !String.IsNullOrEmpty(postName)) && blog != null)
                {
                    //Try and find the Post based on PostName
                    BlogThreadQuery postQuery = new BlogThreadQuery();
                    postQuery.PostName = postName;
                    postQuery.IncludeCategories = true;
                    postQuery.ReturnFullThread = false;

                    // Permission
                    if (_csContext.User.IsBlogAdministrator || Permissions.ValidatePermissions(CurrentWeblog, Permission.Bit2, _csContext.User))
                    {
                        postQuery.RequireSectionIsActive = false;
                        postQuery.PostStatus = PostStatus.None;
                    }
                    else
                    {
                        postQuery.RequireSectionIsActive = true;
                        postQuery.PostStatus = PostStatus.IsLive;
                    }
                    // Scopes the name match to the resolved weblog, so the same PostName in
                    // another blog is not returned.
                    postQuery.SectionID = blog.SectionID;
                    PostSet set = WeblogPosts.GetPosts(postQuery, true);
                    if (set != null)
                    {
                        // The set is organized before its ThreadStarter is read, and that starter
                        // becomes the post.
                        set.Organize();
                        post = set.ThreadStarter as WeblogPost;
                    }
                }
            }
            return post;
        }

        #region IApplicationContext Members

        /// <summary>
        /// Each probe is guarded by Globals.MayBeType against T, and the first probe that yields a
        /// non-null value is returned, so earlier probes take precedence over later ones.
        /// </summary>
        public T GetCurrent<T>() where T : class
        {
            T item = default(T);
            System.Type searchType = typeof(T);

            if (Globals.MayBeType(typeof(Group), searchType))
            {
                item = CurrentGroup as T;
                if (item != null) { return item; }
            }

            if (Globals.MayBeType(typeof(Weblog), searchType))
            {
                item = CurrentWeblog as T;
                if (item != null) { return item; }
            }

            if (Globals.MayBeType(typeof(Hub), searchType))
            {
                item = CurrentHub as T;
                if (item != null) { return item; }
            }

            // A Section request goes to the hub's GetCurrentRelated, which fills item through its
            // out parameter; this runs after the Group, Weblog and Hub probes and before the rest.
            if (Globals.MayBeType(typeof(Section), searchType) && CurrentHub != null)
            {
                if (CurrentHub.GetCurrentRelated(out item))
                {
                    return item;
                }
            }

            if (Globals.MayBeType(typeof(WeblogPost), searchType))
            {
                item = CurrentWeblogPost as T;
                if (item != null) { return item; }
            }

            if (Globals.MayBeType(typeof(PostCategory), searchType))
            {
                item = CurrentPostCategory as T;
                if (item != null) { return item; }
            }

            if (Globals.MayBeType(typeof(User), searchType))
            {
                item = CurrentUser as T;
                if (item != null) { return item; }
            }

            if (Globals.MayBeType(typeof(ThemeConfigurationData), searchType))
            {
                item = WeblogThemeConfigurationData as T;
                if (item != null) { return item; }
            }

            if (Globals.MayBeType(typeof(SectionMembership), searchType))
            {
                item = CurrentSectionMembership as T;
                if (item != null) { return item; }
            }

            // Reached only when no probe produced a value.
            return item;
        }

        #endregion
    }
}
