/*
 * Represents one wiki page as a serializable record of its identifiers, title, raw and formatted
 * body, tags, ratings and counters, and presents it through the platform's content interfaces for
 * viewing, rating, tagging and related-data lookup. Related objects are not held directly. The
 * page keeps only the user, parent page and wiki IDs, with -1 meaning unset, and the User,
 * ParentPage and Wiki properties fetch the objects through Users and Wikis on every read. Their
 * setters check that IDs are valid and that a page and its parent stay in one wiki before storing
 * just the ID. Rendering and comment counts are delegated to WikiEvents and Wikis.
 */
using System;
using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
    /// <summary>
    /// The explicit interface members below mostly forward to the public properties, so changing a
    /// public property also changes what the interfaces report.
    /// </summary>
    [Serializable]
    public class Page : IContent,
                        ITaggableContent,
                        IRateableContent,
                        IViewableContent,
                        IRelatedDataContainer
    {
        /// <summary>
        /// -1 marks a page that has not been stored; SetTags saves only when this is above zero.
        /// </summary>
        private int _id;
        /// <summary>
        /// Holds only the parent's ID; -1 means no parent, and ParentPage resolves it on demand.
        /// </summary>
        private int _parentPageID;
        private string _title;
        private string _pageKey;
        private string _formattedBody;
        /// <summary>
        /// _body is kept as entered, while _formattedBody is what the render path hands to
        /// WikiEvents for output.
        /// </summary>
        private string _body;
        private bool _isPublished;
        private int _wikiID;
        private DateTime _lastModifiedDate;
        private int _ratingCount;
        private int _ratingSum;
        private int _userID;
        private string[] _tags;
        private int _revisionCount;
        private bool _isLocked;
        private int _commentCount;
		private bool _isIndexed;
        private int _viewCount;

        /// <summary>
        /// Rebuilds a page from stored values. The title goes in through SetTitleRaw, so it is kept
        /// exactly as passed, unlike the Title setter, which HTML-encodes.
        /// </summary>
        public Page(
            int id,
            int wikiID,
            int userID,
            int parentPageID,
            string title,
            string pageKey,
            string body,
            string formattedBody,
            bool isPublished,
            string[] tags,
            DateTime lastModifiedDate,
            int ratingSum,
            int ratingCount,
            int revisionCount,
            bool isLocked,
			bool isIndexed,
            int viewCount)
        {
            _id = id;
            _parentPageID = parentPageID;
            SetTitleRaw(title);
            _pageKey = pageKey;
            _formattedBody = formattedBody;
            _body = body;
            _isPublished = isPublished;
            _wikiID = wikiID;
            _lastModifiedDate = lastModifiedDate;
            _ratingCount = ratingCount;
            _ratingSum = ratingSum;
            _userID = userID;
            _tags = tags;
            _revisionCount = revisionCount;
            _isLocked = isLocked;
			_isIndexed = isIndexed;
            _viewCount = viewCount;
        }

        /// <summary>
        /// Creates an unsaved page. The -1 IDs mean no stored page, no parent, no wiki and no user,
        /// so the related-object getters return null until these are set. IsLocked and IsIndexed
        /// keep their default of false.
        /// </summary>
        public Page()
        {
            _id = -1;
            _parentPageID = -1;
            _title = string.Empty;
            _pageKey = string.Empty;
            _formattedBody = string.Empty;
            _body = string.Empty;
            // New pages start published and count their first version as revision 1.
            _isPublished = true;
            _wikiID = -1;
            _lastModifiedDate = DateTime.MinValue;
            _ratingCount = 0;
            _ratingSum = 0;
            _userID = -1;
            _tags = new string[] { };
            _revisionCount = 1;
            _commentCount = 0;
            _viewCount = 0;
        }

        public int ID
        {
            get { return _id; }
            internal set { _id = value; }
        }

        public string Title
        {
            get { return _title; }
            // Assigning through Title HTML-encodes the value, so the text read back may differ
            // from what was assigned. Use SetTitleRaw for text that must be stored unchanged.
            set { _title = Globals.HtmlEncode(value); }             
        }

        /// <summary>
        /// Stores the title without encoding; the full constructor uses this for loaded values.
        /// </summary>
        public void SetTitleRaw(string newTitle)
        {
            _title = newTitle;
        }

        public string PageKey
        {
            get { return _pageKey; }
            set {_pageKey = value; }
        }

        //Not Encoded
        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }

        public string FormattedBody
        {
            get { return _formattedBody; }
            set { _formattedBody = value; }
        }

        public string[] Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        public DateTime LastModifiedDate
        {
            get { return _lastModifiedDate; }
            set { _lastModifiedDate = value; }
        }

        public bool IsPublished
        {
            get { return _isPublished; }
            set { _isPublished = value; }
        }

        public int RevisionCount
        {
            get { return _revisionCount; }
            set { _revisionCount = value; }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }

		public bool IsIndexed
		{
			get { return _isIndexed; }
			set { _isIndexed = value; }
		}

        public int CommentCount
        {
            // Not cached: each read queries Wikis.GetPageComments for this page's ID and returns
            // its TotalItems, so repeated reads repeat the lookup.
            get { return Wikis.GetPageComments(ID, 0, 0).TotalItems; }
        }

        public int ViewCount
        {
            get { return _viewCount; }
            set { _viewCount = value; }
        }

        public int UserID
        {
            get { return _userID; }
        }

        public User User
        {
            get
            {
                // A negative ID means no user; otherwise the user is looked up by ID on every
                // read.
                if (UserID < 0)
                    return null;

                return Users.GetUser(UserID, false);
            }
            set
            {
                // Null clears the link back to -1 rather than throwing.
                if (value == null)
                {
                    _userID = -1;
                    return;
                }
                // A user without a valid ID cannot be linked, because only the ID is kept.
                if (value.UserID < 0)
                    throw new InvalidOperationException("User must be set to a User with a valid ID.");

                _userID = value.UserID;                
            }
        }

        public int ParentPageID
        {
            get { return _parentPageID; }
        }

        public Page ParentPage
        {
            get
            {
                // Each read fetches the parent by ID through Wikis.GetPage.
                if (ParentPageID < 0)
                    return null;

                return Wikis.GetPage(ParentPageID);
            }
            set
            {
                if (value == null)
                {
                    _parentPageID = -1;
                    return;
                }
                if (value.ID < 0)
                    throw new InvalidOperationException("ParentPage must be set to a Page with a valid ID.");
                if (value.WikiID < 0)
                    throw new InvalidOperationException("ParentPage must be set to a Page with a valid WikiID.");
                // The same-wiki check applies only once this page has a wiki. A page with WikiID
                // -1 accepts a parent from any wiki, and a later Wiki assignment is then checked
                // against that parent.
                if (WikiID >= 0 && WikiID != value.WikiID)
                    throw new InvalidOperationException("ParentPage must be set to a Page within the same Wiki.");

                _parentPageID = value.ID;                
            }
        }

        public int WikiID
        {
            get { return _wikiID; }
        }

        public Wiki Wiki
        {
            get
            {
                if (WikiID < 0)
                    return null;

                return Wikis.GetWiki(WikiID);
            }
            set
            {
                if (value == null)
                {
                    _wikiID = -1;
                    return;
                }

                if (value.ID < 0)
                    throw new InvalidOperationException("Wiki must be set to a Wiki with a valid ID.");
                // ParentPage is read twice here, so this check performs two parent lookups. It
                // keeps a page in its parent's wiki: for example, a parent in wiki 3 and a new
                // wiki 5 throws.
                if (ParentPage != null && ParentPage.WikiID != value.ID)
                    throw new InvalidOperationException("Wiki cannot be set to a Wiki other than the Wiki in which the ParentPage exists.");

                _wikiID = value.ID;
            }
        }

        public int RatingCount
        {
            get { return _ratingCount; }
            set { _ratingCount = value; }

        }

        public int RatingSum
        {
            get { return _ratingSum; }
            set { _ratingSum = value; }

        }

        public float AverageRating
        {
            get
            {
                // Example: RatingSum 9 and RatingCount 2 give 4.5. With no ratings the result is 0
                // instead of a division by zero.
                if (RatingCount > 0)
                    return ((float)RatingSum / (float)RatingCount);
                else
                    return 0.0f;
            }
        }

        public string RenderedBody(PostTarget target)
        {
            // The page does not build its own output; WikiEvents.OnRender receives this page and
            // the target and returns the rendered text.
            return WikiEvents.OnRender(this, target);
        }

        #region IContent Members
        ApplicationType IViewableContent.ApplicationType
        {
            get { return ApplicationType.Wiki; }
        }

        User IViewableContent.User
        {
            get { return this.User; }
        }

        DateTime IViewableContent.Date
        {
            get { return LastModifiedDate; }
        }

        Uri IViewableContent.Uri
        {
            get
            {
                // Wiki is dereferenced directly, so this needs a page whose WikiID resolves to a
                // wiki. When that wiki has a hub the hub view URL is built, otherwise the plain
                // view URL, and either is made absolute through Globals.FullPath.
                if(Wiki.Hub != null)
                    return new Uri(Globals.FullPath(WikiUrls.Instance().HubView(this)));
                else
                    return new Uri(Globals.FullPath(WikiUrls.Instance().View(this)));
            }
        }

        string IViewableContent.TitleHtml(PostTarget target)
        {
            // Returns Title as stored, which is already HTML-encoded when it was assigned through
            // the Title setter.
            return this.Title;
        }

        string IViewableContent.ContentHtml(PostTarget target)
        {
            return RenderedBody(target);
        }

        IContentContainer IViewableContent.Container
        {
            get { return this.Wiki; }
        }

        #endregion

        #region IRateable Members

        int IRateableContent.RatingCount
        {
            get { return this.RatingCount; }
        }

        int IRateableContent.RatingSum
        {
            get { return this.RatingSum; }
        }

        bool IRateableContent.CanRate(User user)
        {
            // Anonymous users may not rate, and any other user may. EnableRating below reports
            // rating as enabled for every user.
            return !user.IsAnonymous;
        }

        bool IRateableContent.EnableRating(User user)
        {
            return true;
        }

        void IRateableContent.Rate(User user, int rating)
        {
            // The rating itself is recorded by Wikis.Rate.
            Wikis.Rate(this, user, rating);
        }

        #endregion


        /// <summary>
        /// Answers requests for the page's related user or wiki, with one lookup for each candidate
        /// tried. User is tried first, so when a type could match both, a non-null user wins.
        /// Returns false, with relatedObject null, when neither type applies or the applicable
        /// lookups come back null.
        /// </summary>
        public virtual bool GetCurrentRelated<T>(out T relatedObject) where T : class
        {
            Type requestedType = typeof(T);
            relatedObject = null;

            if (Globals.MayBeType(typeof(User), requestedType))
            {
                relatedObject = User as T;

                if (relatedObject != null) return true;
            }

            if (Globals.MayBeType(typeof(Wiki), requestedType))
            {
                relatedObject = Wiki as T;

                if (relatedObject != null) return true;
            }

            return false;
        }

        #region ITaggableContent Members

        string[] ITaggableContent.Tags
        {
            get => Tags;
        }

        void ITaggableContent.SetTags(string[] tags, bool saveImmediately)
        {
            // The permission check uses the current request's user from CSContext; CanSetTags
            // below returns true for every user.
            if (((ITaggableContent)this).CanSetTags(CSContext.Current.User))
            {
                this.Tags = tags;

                // Saving is skipped for a page whose ID is not above zero, such as a new page with
                // ID -1.
                if (saveImmediately && ID > 0)
                {
                    Wikis.UpdatePage(this);
                }
            }
        }

        bool ITaggableContent.CanSetTags(User user)
        {
            return true;
        }

        ITagsContainer ITaggableContent.TagsContainer
        {
            // Tags are grouped under the page's wiki, which is null when WikiID is below zero.
            get { return this.Wiki; }
        }

        #endregion
    }
}
