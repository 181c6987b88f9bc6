using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Wikis.Components
{
    /// <summary>
    /// Provides access to the properties and methods of the HttpContext
    /// as they pertain to the CSWiki Web Application, and more importantly
    /// manages the loading sequence of related assets based on the HttpContext's
    /// assets defined in the HttpContext.QueryString and HttpContext.Requests
    /// collections.
    /// </summary>
    public class WikisContext : IApplicationContext
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WikisContext"/> class.
        /// </summary>
        /// <param name="csContext">CommunityServer CSContext</param>
        public WikisContext(CSContext csContext)
        {
            _csContext = csContext;
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets the Hub as defined by the current contexts HttpContext.QueryString["App"] property.
        /// </summary>
        /// <value>The current Hub.</value>
        public CommunityServer.Hubs.Components.Hub CurrentHub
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

        /// <summary>
        /// Gets the Wiki as defined by the current contexts HttpContext.QueryString["WikiApp"] property.
        /// </summary>
        /// <value>The current Wiki.</value>
        public Wiki CurrentWiki
        {
            get
            {
                if (_wiki == null)
                {
                    _wiki = GetCurrentWiki(true, true, true);
                }

                return _wiki;
            }
        }

        /// <summary>
        /// Gets the Page as defined by the current contexts HttpContext.QueryString["PageID"] property.
        /// </summary>
        /// <value>The current Page.</value>
        public Page CurrentPage
        {
            get
            {
                if (_page == null)
                {
                    _page = GetCurrentPage();
                }

                return _page;
            }
        }

        /// <summary>
        /// Gets the Page as defined by the current contexts HttpContext.QueryString["ParentPageID"] property.
        /// </summary>
        /// <value>The current Parent Page.</value>
        public virtual Page CurrentParentPage
        {
            get
            {
                if (_parentPage == null)
                {
                    if (CurrentPage != null)
                    {
                        _parentPage = CurrentPage.ParentPage;
                    }
                    else
                    {
                        // Used only when there is no current page; -1 or any value of zero or less
                        // means there is no parent.
                        int pageId = _csContext.GetIntFromQueryString("ParentPageID", -1);

                        if (pageId > 0)
                        {
                            _parentPage = CommunityServer.Wikis.Components.Wikis.GetPage(pageId);
                        }
                    }
                }

                return _parentPage;
            }
        }

        /// <summary>
        /// Gets the PageComment as defined by the current contexts HttpContext.QueryString["PageCommentID"] property.
        /// </summary>
        /// <value>The current PageComment.</value>
        public PageComment CurrentPageComment
        {
            get
            {
                if (_pageComment == null)
                {
                    int pageCommentId = _csContext.GetIntFromQueryString("PageCommentID", -1);

                    if (pageCommentId > 0)
                    {
                        _pageComment = CommunityServer.Wikis.Components.Wikis.GetPageComment(pageCommentId);
                    }
                }

                return _pageComment;
            }
        }

        /// <summary>
        /// Gets the PageRevision as defined by the current contexts HttpContext.QueryString["Revision"] property.
        /// </summary>
        /// <value>The current PageRevision.</value>
        public PageRevision CurrentPageRevision
        {
            get
            {
                if (_pageRevision == null)
                {
                    _pageRevision = GetCurrentPageRevision();
                }

                return _pageRevision;
            }
        }

        /// <summary>
        /// Gets the User as defined by the current context
        /// or as defined by the Request.QueryString["UserID"] property.
        /// </summary>
        /// <value>The viewing user.</value>
        public virtual CommunityServer.Components.User CurrentUser
        {
            get
            {
                if (_user == null)
                {
                    // Order: the signed-in core user first, then the revision author, then the
                    // page author, then the community user from context.
                    _user = new CoreContext(_csContext).CurrentUser;

                    if (_user == null)
                    {
                        if (CurrentPageRevision != null)
                            _user = CurrentPageRevision.User;
                        else if (CurrentPage != null)
                            _user = CurrentPage.User;
                    }

                    if (_user == null)
                        _user = _csContext.GetCurrent<User>(ApplicationType.CommunityUser);
                }

                return _user;
            }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Gets the Hub associated with the Current Wiki or the current Hub as defined by the HttpContext.Request.QueryString["SectionID"] or ["App"]
        /// </summary>
        /// <param name="allowAccessToOtherProperties">allow access to other properties.</param>
        /// <returns>The current Hub</returns>
        private Hub GetCurrentHub(bool allowAccessToOtherProperties)
        {
            Wiki wiki;
            // The flag stops a loop, because GetCurrentWiki calls back into this method with
            // false.
            if (allowAccessToOtherProperties)
            {
                wiki = GetCurrentWiki(true, false, true);

                if (wiki != null && wiki.Hub != null)
                {
                    return wiki.Hub;
                }
            }

            // check HttpContext for defined Hub
            Hub hub = null;

            //Provide backward compatibility.
            int groupId = _csContext.GetIntFromQueryString("SectionID", -1);

            // SectionID is checked before App, so when both are given SectionID wins.
            if (groupId > 0)
            {
                //Get the hub so that the access check is done properly
                hub = CommunityServer.Hubs.Components.Hubs.GetHub(groupId, true, _csContext.User.IsGroupAdministrator, true);
            }
            else
            {
                string appKey = _csContext.QueryString["App"];
                if (!string.IsNullOrEmpty(appKey))
                {
                    //Get the hub so that the access check is done properly
                    hub = CommunityServer.Hubs.Components.Hubs.GetHub(appKey, true, _csContext.User.IsGroupAdministrator, true);
                }
            }

            return hub;
        }

        /// <summary>
        /// Gets the current Wiki, first checking the HttpContext.Request.QueryString
        /// and then checking the CurrentPage.Wiki, CurrentHub, CurrentPageComment and UserInvitation, respectively
        /// </summary>
        /// <returns>The current Wiki</returns>
        private Wiki GetCurrentWiki(bool allowAccessToOtherProperties, bool allowAccessToHub, bool allowAccessToPage)
        {
            Wiki wiki = null;

            // check HttpContext for defined wiki
            int wikiID = _csContext.GetIntFromQueryString("WikiID", -1);

            string wikiApp = _csContext.QueryString["WikiApp"];
            // An explicit WikiID beats WikiApp, and either one that matches no wiki throws
            // ApplicationNotFound further down.
            if (wikiID != -1)
            {
                //Get the wiki so that the access check is done properly
                wiki = CommunityServer.Wikis.Components.Wikis.GetWiki(wikiID);
            }
            else if (!string.IsNullOrEmpty(wikiApp))
            {
                //Get the wiki so that the access check is done properly
                wiki = CommunityServer.Wikis.Components.Wikis.GetWiki(wikiApp);
            }

            // check related items for defined Wiki
            if (wiki == null && allowAccessToOtherProperties)
            {
                // Page lookup is turned off when a page key is being resolved, because resolving
                // it needs the wiki and would otherwise recurse.
                if (allowAccessToPage)
                {
                    // check CurrentPage for defined Wiki
                    Page currentPage = GetCurrentPage();
                    if (currentPage != null)
                    {
                        wiki = currentPage.Wiki as Wiki;
                    }
                }

                if (wiki == null)
                {
                    if (allowAccessToHub)
                    {
                        // check CurrentHub for defined Wiki
                        Hub currentHub = GetCurrentHub(false);
                        if (currentHub != null)
                        {
                            wiki = currentHub.GetSubApplicationContainer(ApplicationType.CommunityWiki, false) as Wiki;
                        }
                    }
                }

                if (wiki == null)
                {
                    // check CurrentPageComment for defined Wiki.
                    if (CurrentPageComment != null)
                    {
                        // Assumes the comment's Page is not null.
                        wiki = CurrentPageComment.Page.Wiki;
                    }
                }

                // check UserInvitation for defined Wiki
                if (wiki == null)
                {
                    UserInvitation invite = _csContext.GetCurrent<UserInvitation>();
                    if (invite != null)
                        invite.GetCurrentRelated<Wiki>(out wiki);
                }
            }

            if (wiki == null)
            {
                //A wiki was requested explicitly but could not be found
                if (!string.IsNullOrEmpty(wikiApp) || wikiID != -1)
                {
                    throw new CSException(CSExceptionType.ApplicationNotFound);
                }
            }

            return wiki;
        }

        /// <summary>
        /// Gets the current Page, first checking the HttpContext.Request.QueryString
        /// and then getting the page of the current page comment.
        /// </summary>
        /// <returns>The current Page</returns>
        private Page GetCurrentPage()
        {
            Page page = null;

            // check HttpContext for defined group
            int pageID = _csContext.GetIntFromQueryString("PageID", -1);
            string pageKey = _csContext.QueryString["PageKey"];
            // Decoded so that keys taken from file-name-style URLs match the stored page key.
            string pageKeyEncoded = Globals.UrlDecodeFileComponent(pageKey);
            int revisionId = _csContext.GetIntFromQueryString("Revision", 0);

            if (pageID != -1)
            {
                //Get the page so that the access check is done properly
                page = CommunityServer.Wikis.Components.Wikis.GetPage(pageID);
            }
            else if (!string.IsNullOrEmpty(pageKeyEncoded))
            {
                //within the current CurrentWiki
                Wiki wiki = GetCurrentWiki(true, true, false);
                //Get the page so that the access check is done properly
                page = CommunityServer.Wikis.Components.Wikis.GetPage(wiki.ID, pageKeyEncoded);
            }
            else if (CurrentPageComment != null)
            {
                page = CurrentPageComment.Page;
            }

            return page;
        }

        /// <summary>
        /// Gets the current PageRevision of the current Page
        /// as defined by the HttpContext.Request.QueryString["Revision"].
        /// </summary>
        /// <returns>The current PageRevision</returns>
        private PageRevision GetCurrentPageRevision()
        {
            // check HttpContext for defined group
            PageRevision pageRevision = null;
            // Needs a current page, since revisions are looked up per page; an id of zero or less
            // gives null.
            int pageRevisionId = _csContext.GetIntFromQueryString("Revision", -1);

            if (CurrentPage != null && pageRevisionId > 0)
            {
                //Get the page revision so that the access check is done properly
                // Responsibility for setting the PostState is passed to the PageRevision object
                pageRevision = CommunityServer.Wikis.Components.Wikis.GetPageRevision(CurrentPage.ID, pageRevisionId);
            }

            return pageRevision;
        }

        #endregion

        #region static

        /// <summary>
        /// Gets a <typeparamref name="T"/> object instance given the current state of the WikiContext.
        /// </summary>
        /// <typeparam name="T">The type of the object to attempt to retrieve</typeparam>
        /// <returns>Returns the and instance of <typeparamref name="T"/> if a <typeparamref name="T"/> can be retrieved from the current <see cref="WikisContext"/>; otherwise returns null</returns>
        public T GetCurrent<T>() where T : class
        {
            T returnValue = null;

            Type t = typeof(T);

            if (Globals.MayBeType(typeof(Wiki), t))
            {
                returnValue = CurrentWiki as T;
                if (returnValue != null)
                    return returnValue;
            }

            if (Globals.MayBeType(typeof(Hub), t))
            {
                returnValue = CurrentHub as T;
                if (returnValue != null)
                    return returnValue;
            }

            if (Globals.MayBeType(typeof(Section), t))
            {
                if (CurrentHub != null && CurrentHub.GetCurrentRelated<T>(out returnValue))
                    return returnValue;
            }

            if (Globals.MayBeType(typeof(Page), t))
            {
                returnValue = CurrentPage as T;
                if (returnValue != null)
                    return returnValue;
            }

            if (Globals.MayBeType(typeof(PageRevision), t))
            {
                returnValue = CurrentPageRevision as T;
                if (returnValue != null)
                    return returnValue;
            }

            if (Globals.MayBeType(typeof(PageComment), t))
            {
                returnValue = CurrentPageComment as T;
                if (returnValue != null)
                    return returnValue;
            }

            if (Globals.MayBeType(typeof(User), t))
            {
                returnValue = CurrentUser as T;
                if (returnValue != null)
                    return returnValue;
            }

            return returnValue;
        }
        #endregion

        #region Instance Fields

        private CSContext _csContext;
        private Hub _hub;
        private Wiki _wiki;
        private Page _page;
        private Page _parentPage;
        private PageComment _pageComment;
        private PageRevision _pageRevision;
        private User _user;

        #endregion
    }
}
