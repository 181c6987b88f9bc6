/*
 * Holds one search hit, with its text, location ids, author and owning application, and adapts it
 * to the viewable, taggable and related-data interfaces. Copy duplicates the fields so that
 * RenderedBody can run the pre-render event on a copy and leave the stored Body untouched. Lookups
 * of users, posts, sections and application URLs go through the application set keyed by
 * ApplicationType, so that property must be set before they can return anything.
 */
#region Using directives

using System;

#endregion

namespace CommunityServer.Components
{
    /// <summary>
    /// Summary description for IndexPost.
    /// </summary>
    [Serializable]
    public class IndexPost : CSCopy, IContent, ITaggableContent, IViewableContent, IRelatedDataContainer
    {
        private string _body;
        private string _url;
        private string _title;
        private string _username;
        private string _name;
        private string _applicationkey;
        /// <summary>
        /// Starts empty rather than null, so BestMatch reads "" until a search sets an excerpt.
        /// </summary>
        private string _bestmatch = "";
        private string _appUrl;
        /// <summary>
        /// While this is Unknown, ApplicationUrl does not look up a home URI.
        /// </summary>
        private ApplicationType _appType = ApplicationType.Unknown;
        private string _sectionName;
        private string[] _postCategories;
        private int _postid;
        private int _sectionid;
        private int _groupid;
        private int _settingsID;
        private int _threadID;
        private int _hubSectionID;
        private DateTime _postDate;
        private PostContentType _postType;

        public override object Copy()
        {
            // Relies on the base Copy returning an IndexPost, then assigns each property in turn.
            // PostCategories is an array, so the copy and the original share the same instance.
            IndexPost output = base.Copy() as IndexPost;
            output.BestMatch = this.BestMatch;
            output.Body = this.Body;
            output.Title = this.Title;
            output.Name = this.Name;
            output.ApplicationKey = this.ApplicationKey;
            // Reading ApplicationUrl here can run the lazy lookup on this object and cache its
            // result before the value is copied.
            output.ApplicationUrl = this.ApplicationUrl;
            output.SectionName = this.SectionName;
            output.PostID = this.PostID;
            output.SectionID = this.SectionID;
            output.HubSectionID = this.HubSectionID;
            output.GroupID = this.GroupID;
            output.SettingsID = this.SettingsID;
            output.ThreadID = this.ThreadID;
            output.PostDate = this.PostDate;
            output.ApplicationType = this.ApplicationType;
            output.PostCategories = this.PostCategories;
            output.PostType = this.PostType;
            output.PostType = this.PostType;
            return output;
        }

        /// <summary>
        /// Body
        /// </summary>
        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }
        /// <summary>
        /// Used to Format a string of this Posts body contents
        /// </summary>
        public string FormattedBody
        {
            // Alias for Body, so whatever the pre-render event writes here replaces Body on that
            // object. This is why RenderedBody works on a copy.
            get { return this.Body; }
            set { this.Body = value; }
        }

        public string SectionName
        {
            get { return _sectionName; }
            set { _sectionName = value; }
        }

        /// <summary>
        /// Url
        /// </summary>
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string ApplicationUrl
        {
            get
            {
                // Looks up the home URI once and caches it. If the application or its HomeUri is
                // missing, the field stays null and the lookup runs again on the next read. Any
                // set value, including one from Copy, skips the lookup, and setting null allows it
                // again.
                if (_appUrl == null && this.ApplicationType != ApplicationType.Unknown)
                {
                    CSApplicationData app = CommunityServer.Components.ApplicationSet.Applications[this.ApplicationType];
                    if (app != null && app.HomeUri != null)
                    {
                        _appUrl = app.HomeUri.ToString();
                    }
                }
                return _appUrl;
            }
            set 
            {
                _appUrl = value;
            }
        }

        /// <summary>
        /// Title of the Post
        /// </summary>
        public string Title
        {
            get {return _title;}
            set {_title = value;}
        }

        /// <summary>
        /// Best matching excerpt for output filtering
        /// </summary>
        public string BestMatch
        {
            get {return _bestmatch;}
            set {_bestmatch = value;}
        }
        /// <summary>
        /// UserName of User who made the post.
        /// </summary>
        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }
        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string ApplicationKey
        {
            get { return _applicationkey; }
            set { _applicationkey = value; }
        }
        public int PostID
        {
            get { return _postid; }
            set { _postid = value; }
        }
        public int ThreadID
        {
            get { return _threadID; }
            set { _threadID = value; }
        }
        public int SectionID
        {
            get { return _sectionid; }
            set { _sectionid = value; }
        }
        public int GroupID
        {
            get { return _groupid; }
            set { _groupid = value; }
        }
        public int SettingsID
        {
            get { return _settingsID; }
            set { _settingsID = value; }
        }
        public int HubSectionID
        {
            get { return _hubSectionID; }
            set { _hubSectionID = value; }
        }
        public DateTime PostDate
        {
            get { return _postDate; }
            set { _postDate = value; }
        }
        public ApplicationType ApplicationType
        {
            get { return _appType; }
            set { _appType = value; }
        }
        public PostContentType PostType
        {
            get { return _postType; }
            set { _postType = value; }
        }

		public string[] PostCategories
		{
			get { return _postCategories; }
			set { _postCategories = value; }
		}

        /// <summary>
        /// Calling this twice gives the same output, because each call starts from a fresh copy of
        /// the stored Body.
        /// </summary>
        public string RenderedBody(PostTarget target)
        {
            IndexPost copy = this.Copy() as IndexPost;

            CSEvents.PreRenderPost(copy, copy.ApplicationType, target);
            return copy.FormattedBody;
        }

        public bool HasHubSection
        {
            // A zero or negative id counts as no hub section.
            get { return _hubSectionID > 0; }
        }

		public bool HasPostCategories
		{
			// Needs a non-empty array whose first entry is not an empty string. For example, {"",
			// "tag"} gives false and {"tag"} gives true.
			get { return (PostCategories != null && PostCategories.Length > 0 && PostCategories[0].ToString() != ""); }
		}

        #region IViewableContent Members

        ApplicationType IViewableContent.ApplicationType
        {
            get { return this.ApplicationType; }
        }

        CommunityServer.Components.User IViewableContent.User
        {
            // The user is resolved by user name on every read, and nothing is cached.
            get { return Users.GetUser(this.UserName); }
        }

        System.DateTime IViewableContent.Date
        {
            get { return this.PostDate; }
        }

        System.Uri IViewableContent.Uri
        {
            // FullPath must return an absolute address, because the Uri constructor throws on a
            // relative one.
            get { return new Uri(Globals.FullPath(this.Url)); }
        }

        string IViewableContent.TitleHtml(PostTarget target)
        {
            // Title is returned as stored, whatever the target.
            return this.Title;
        }

        string IViewableContent.ContentHtml(PostTarget target)
        {
            return this.RenderedBody(target);
        }

        IContentContainer IViewableContent.Container
        {
            // Search hits expose no container.
            get { return null; }
        }

        #endregion

        #region ITaggableContent Members

        string[] ITaggableContent.Tags
        {
            get
            {
                // Returns the stored array itself, not a copy, or a new empty array when
                // HasPostCategories is false.
                if (this.HasPostCategories)
                    return this.PostCategories;
                else
                    return new string[0];
            }
        }

        /// <summary>
        /// Tags cannot be changed through this type: SetTags ignores its input, and CanSetTags
        /// refuses every user.
        /// </summary>
        void ITaggableContent.SetTags(string[] tags, bool saveImmediately)
        {
        }

        bool ITaggableContent.CanSetTags(CommunityServer.Components.User user)
        {
            return false;
        }

        ITagsContainer ITaggableContent.TagsContainer
        {
            get
            {
                // Null when the application is not a legacy one, or when its section for SectionID
                // is not a tags container.
                ILegacyApplication app = ApplicationSet.Applications[this.ApplicationType] as ILegacyApplication;

                if (app != null)
                    return app.GetSection(this.SectionID) as ITagsContainer;

                return null;
            }
        }

        #endregion

        #region IRelatedDataContainer Members

        public virtual bool GetCurrentRelated<T>(out T relatedObject)
                where T : class
        {
            // Tries User, then Post, then Section, testing each with MayBeType against T. The User
            // branch returns from inside its own block, so it never reaches the Section check.
            Type searchType = typeof(T);
            relatedObject = null;

            if (Globals.MayBeType(typeof(CommunityServer.Components.User), searchType))
            {
                ILegacyApplication app = ApplicationSet.Applications[this.ApplicationType] as ILegacyApplication;

                if (app != null)
                {
                    // The author is found through the stored post. A missing post, or a UserID of
                    // 0 or less, leaves relatedObject null.
                    Post post = app.GetPost(this.PostID);

                    if (post != null && post.UserID > 0)
                    {
                        relatedObject = Users.GetUser(post.UserID, false) as T;

                        if (relatedObject != null)
                            return true;
                    }
                }
                return true;
            }
            else if (Globals.MayBeType(typeof(Post), searchType))
            {
                ILegacyApplication app = ApplicationSet.Applications[this.ApplicationType] as ILegacyApplication;

                if (app != null)
                {
                    // A missing post falls through to the Section check below instead of
                    // returning.
                    relatedObject = app.GetPost(this.PostID) as T;

                    if (relatedObject != null)
                        return true;
                }
            }

            if (Globals.MayBeType(typeof(Section), searchType))
            {
                ILegacyApplication app = ApplicationSet.Applications[this.ApplicationType] as ILegacyApplication;

                if (app != null)
                {
                    relatedObject = app.GetSection(this.SectionID) as T;

                    if (relatedObject != null)
                        return true;
                }
            }

            // Reached when T matches none of the types, or when nothing was found for Post or
            // Section.
            return false;
        }

        #endregion
    }
}
