using System;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Serves as the primary Post class
	/// </summary>
	public class ForumPost : Post, IFavorableContent, IRateableContent, ITaggableContent, IViewableContent
	{
        /// <summary>The post's place in its thread (its sort order), as the web services (032) name it.</summary>
        public int IndexInThread
        {
            get { return SortOrder; }
            set { SortOrder = value; }
        }

        #region Fields
        private Section section = null;
        private string threadStarterUsername = "";
        private DateTime threadStartDate = DateTime.MinValue;
        #endregion
        #region Constructors
		/// <summary>
		/// Serves as the primary Post class
		/// </summary>
		public ForumPost() : base()
		{
		}
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the section.
        /// </summary>
        public override Section Section
		{
			get 
			{ 
				// The section is loaded on first read and kept for this instance. A negative
				// SectionID leaves it null. A section assigned through the setter is never
				// reloaded.
				if ( section == null && this.SectionID >= 0 )
				{
					section = Forums.GetForum( this.SectionID );
				}
				return section;			
			}
			set
			{
				section = value;
			}
		}

        /// <summary>
        /// Gets or sets the forum.
        /// </summary>
        /// <value>The forum.</value>
        public Forum Forum
        {
            get
            {
                // This cast assumes the section is a Forum. Any other Section subtype throws
                // InvalidCastException here.
                return ( Forum ) Section;
            }
            set
            {
                Section = value;
            }
        }

        /// <summary>
        /// Gets the type of the application.
        /// </summary>
        public override ApplicationType ApplicationType
        {
            get { return ApplicationType.Forum; }
        }

		/// <summary>
		/// gets or sets the username
		/// </summary>
		public override string Username
		{
			get
			{
				// Scrubbing depends on the user in CSContext.Current at read time. The same
				// instance can therefore return different values for different viewers.
				if (PostNeedsIgnoredScrubbing())
				{
					return ResourceManager.GetString("IgnoredPost_Username");
				}
				return base.Username;
			}
			set { base.Username = value; }
		}

		/// <summary>
		/// gets or sets the body
		/// </summary>
		public override string Body
		{
			get {
				if (PostNeedsIgnoredScrubbing())
				{
					return ResourceManager.GetString("IgnoredPost_Body");
				}
				return base.Body;
			}
			set { base.Body = value; }
		}

		/// <summary>
		/// gets or sets the edit notes
		/// </summary>
		public override string EditNotes
		{
			get
			{
				// Edit notes come back empty rather than as a placeholder, so none of the ignored
				// author's text reaches the page.
				if (PostNeedsIgnoredScrubbing())
				{
					return String.Empty;
				}
				return base.EditNotes;
			}
			set { base.EditNotes = value; }
		}

		/// <summary>
		/// gets or sets the formatted body
		/// </summary>
		public override string FormattedBody
		{
			get
			{
				if (PostNeedsIgnoredScrubbing())
				{
					return ResourceManager.GetString("IgnoredPost_Body");
				}
				return base.FormattedBody;
			}
			set { base.FormattedBody = value; }
		}

		/// <summary>
		/// gets or sets the subject
		/// </summary>
		public override string Subject
		{
			get
			{
				if (PostNeedsIgnoredScrubbing())
				{
					return ResourceManager.GetString("IgnoredPost_Subject");
				}
				return base.Subject;
			}
			set { base.Subject = value; }
		}

		/// <summary>
		/// gets or sets whether or not the post is locked
		/// </summary>
		public override bool IsLocked
		{
			// A post that is really locked stays locked. An unlocked post also reads as locked
			// whenever it is scrubbed for the current viewer.
			get { return LockIgnoredPost(base.IsLocked); }
			set { base.IsLocked =value; }
		}

		/// <summary>
		/// Gets or sets the type of the forum post.
		/// </summary>
		/// <value>The type of the forum post.</value>
		public ForumPostType ForumPostType
		{
			// This is a typed view over the integer ApplicationPostTypeValue kept by the base
			// class. Reads and writes are plain casts.
			get { return (ForumPostType) ApplicationPostTypeValue; }
			set { ApplicationPostTypeValue = (int) value; }
		}

		/// <summary>
		/// Gets or sets the post configuration flags.
		/// </summary>
		public PostConfiguration PostConfiguration
		{
			get { return (PostConfiguration) PostConfigurationValue; }
			set { PostConfigurationValue = (int) value; }
		}

		/// <summary>
		/// gets or sets whether or not a post is anonymous
		/// </summary>
		public bool IsAnonymousPost
		{
			get { return IsPostConfigurationValueSet((int) CommunityServer.Components.PostConfiguration.AnonymousPost); }
			set
			{
				if (value)
				{ SetPostConfigurationValueValue((int) CommunityServer.Components.PostConfiguration.AnonymousPost, false); }
				else
				{ SetPostConfigurationValueValue((int) CommunityServer.Components.PostConfiguration.AnonymousPost, true); }
			}
		}

		/// <summary>
		/// gets or sets whether or not a post is ignored by the receiving user
		/// </summary>
		public bool IsIgnoredPost
		{
			get { return IsPostConfigurationValueSet((int) CommunityServer.Components.PostConfiguration.IgnoredPost); }
			set
			{
				if (value)
				{ SetPostConfigurationValueValue((int) CommunityServer.Components.PostConfiguration.IgnoredPost , false); }
				else
				{ SetPostConfigurationValueValue((int) CommunityServer.Components.PostConfiguration.IgnoredPost , true); }
			}
		}

        /// <summary>
        /// Used only for rendering, this hides the original post information from HTML in cases where the post should be ignored 
        /// </summary>
        public bool PostShouldBeIgnored
        {
            get { return PostNeedsIgnoredScrubbing(); }
        }

        public string ThreadStarterUsername
        {
            get { return threadStarterUsername; }
            set { threadStarterUsername = value; }
        }

        public DateTime ThreadStartDate
        {
            get { return threadStartDate; }
            set { threadStartDate = value;  }
        }

        /// <summary>
        /// Set by Threads.GetThreads for a signed-in user: no post of the thread is newer than the
        /// user last read.
        /// </summary>
        public bool HasRead { get; set; }

        /// <summary>
        /// The threads before and after this post's thread in its forum (0 when none), as the data
        /// provider reads them.
        /// </summary>
        public int ThreadIDNext { get; set; }

        public int ThreadIDPrev { get; set; }
        
        public int AnswerSuggestedByUserId
        {
            get
            {
                return GetInt("AnswerSuggestedByUserId", 0);
            }
            set
            {
                SetExtendedAttribute("AnswerSuggestedByUserId", value.ToString());
            }
        }

        public int AnswerVerifiedByUserId
        {
            get
            {
                return GetInt("AnswerVerifiedByUserId", 0);
            }
            set
            {
                SetExtendedAttribute("AnswerVerifiedByUserId", value.ToString());
            }
        }

       

        /// <summary>
		/// This handles setting the values for the posts
		/// </summary>
		/// <param name="theValue">The post configuration that will be turned on or off</param>
		/// <param name="erase">giving erase the TRUEvalue will erase the setting</param>
		private void SetPostConfigurationValueValue(int theValue, bool erase)
		{
			// XOR only clears the bit because the check just above makes sure it is set. Without
			// that check, XOR would switch an unset bit on. For example, value 5 with bit 4
			// becomes 1.
			if (erase)
			{
				if (IsPostConfigurationValueSet(theValue))
				{ PostConfigurationValue = PostConfigurationValue ^ theValue; }
			}
			else
			{ PostConfigurationValue = PostConfigurationValue | theValue; }
		}

		/// <summary>
		/// Returns a boolean result to see if the PostConfigurationValue was set
		/// </summary>
		/// <param name="theValue">The value that will be checked</param>
		private bool IsPostConfigurationValueSet(int theValue)
		{
			// This is true only when every bit of theValue is present. For a multi-bit mask such
			// as 6, the value 4 returns false.
			return ((PostConfigurationValue&theValue) == theValue);
		}


		/// <summary>
		/// Set the posts value to locked if it is an ignored post and its the wrong user.
		/// </summary>
		/// <param name="isLocked">Post Locked Value</param>
		private bool LockIgnoredPost( bool isLocked)
		{
			bool returnValue = isLocked;
			if (!returnValue)
			{
				returnValue = PostNeedsIgnoredScrubbing();
			}
			return returnValue;
		}

        private bool PostNeedsIgnoredScrubbing()
        {
            bool needsChange = false;
            // The check compares against base.Username on purpose. The overridden Username
            // property calls this method, so using it here would recurse.
            User theUser = CSContext.Current.User;
            if (IsIgnoredPost && theUser.Username != base.Username && (!theUser.IsForumAdministrator || !theUser.IsModerator))
            {
                needsChange = true;
            }
            return needsChange;
        }

	    public override bool GetCurrentRelated< T >( out T relatedObject )
	    {
            Type relatedType = typeof( T );
            if ( Globals.MayBeType( typeof( Thread ), relatedType ) )
            {
                // The thread is looked up by ThreadID. If it is not found, or T is not compatible
                // with Thread, the base lookup decides the result.
                relatedObject = Threads.GetThread( this.ThreadID ) as T;
                if ( relatedObject != null )
                    return true;
            }
            return base.GetCurrentRelated< T >( out relatedObject );
        }
        #endregion
        #region Methods
        #region IRateableContent
        int IRateableContent.RatingCount
        {
            get { return this.TotalRatings; }
        }
        int IRateableContent.RatingSum
        {
            get { return this.RatingSum; }
        }

        /// <summary>
        /// Can the specified user rate this content?
        /// </summary>
        /// <param name="user">The user.</param>
        bool IRateableContent.CanRate(User user)
        {
            // Any signed-in user can rate. Anonymous users never can.
            return !user.IsAnonymous;
        }

        /// <summary>
        /// Should the display for rating be visible for the specified user?
        /// </summary>
        /// <param name="user">The user.</param>
        bool IRateableContent.EnableRating(User user)
        {
            return CSContext.Current.SiteSettings.SectionRatingType == SectionRatingType.Stars;
        }

        /// <summary>
        /// Rates the specified content with the specified value.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="rating">The raing value specified by the user.</param>
        void IRateableContent.Rate(User user, int rating)
        {
            int ratingCount = -1;
            int ratingSum = -1;
            Ratings.Rate(new CommunityServer.Components.Rating(RatingType.Post, this.PostID, user, rating), out ratingCount, out ratingSum);
            // -1 means Ratings.Rate returned no value. The cached totals are only overwritten by
            // values it actually supplied.
            if (ratingCount != -1)
            {
                this.TotalRatings = ratingCount;
            }

            if (ratingSum != -1)
            {
                this.RatingSum = ratingSum;
            }
        }
        #endregion
        #region IFavorableContent
        /// <summary>
        /// The favorite type to use for the current content
        /// </summary>
        string IFavorableContent.FavoriteType
        {
            get
            {
                return "ForumPost";
            }
        }

        /// <summary>
        /// Is the current content already favorited for the specified user?
        /// </summary>
        /// <param name="user"></param>
        public bool IsFavorite(User user)
        {
            return ( Favorites.GetFavorite( FavoriteType.ForumPost, user.UserID, this.PostID ) != null );
        }

        /// <summary>
        /// Adds the current content to favorites.
        /// </summary>
        /// <param name="user"></param>
        void IFavorableContent.AddToFavorites(User user)
        {
            Favorites.AddFavorite( new Favorite
            {
                ApplicationType = ApplicationType.Forum,
                FavoriteType = FavoriteType.ForumPost,
                ItemID = this.PostID,
                SettingsID = user.SettingsID,
                UserID = user.UserID
            } );
        }

        /// <summary>
        /// Removes the current content from favorites.
        /// </summary>
        /// <param name="user"></param>
        void IFavorableContent.RemoveFromFavorites(User user)
        {
            Favorites.DeleteFavorite(FavoriteType.ForumPost, user.UserID, PostID);
        }
        #endregion
        #region ITaggableContent
        /// <summary>
        /// Gets the current Tags for the content on the first request for the particular instance,
        /// and on subsequent requests returns a cached list of the tags.  This approach generates
        /// one extra database hit per post for any page where the tags are selected w/o a populated
        /// collection of categories in the query returning the posts.
        /// </summary>
        string[] ITaggableContent.Tags
        {
            get
            {
                // Categories already on this instance are used without a database read.
                if ( HasCategories )
                    return Categories;
                // When no categories are loaded, the post is read again from the database. The
                // result is not stored on this instance, so each call repeats the read.
                ForumPost post = Posts.GetPost( PostID, CSContext.Current.User.UserID, false, false, true );
                if ( post.Categories != null )
                    return post.Categories;
                // This never returns null. A post without categories yields an empty array.
                return new string[ 0 ];
            }
        }

        /// <summary>
        /// Sets the tags for the content and optionally persists the content with the new values.
        /// </summary>
        /// <param name="tags">The values to use for the tags.</param>
        /// <param name="saveImmediately">If set to <c>true</c>, immediately save the object to the database.</param>
        void ITaggableContent.SetTags(string[] tags, bool saveImmediately)
        {
            // If the user lacks permission, the call does nothing and raises no error.
            if (((ITaggableContent)this).CanSetTags(CSContext.Current.User))
            {
                Categories = tags;
                // Only posts that already have an ID are saved. For a post with PostID 0 or below,
                // the tags stay in memory until the post is saved some other way.
                if (saveImmediately && PostID > 0)
                {
                    Posts.UpdatePost(this, CSContext.Current.User.UserID);
                }
            }
        }

        /// <summary>
        /// Can the specified user set tags for the content?
        /// </summary>
        /// <param name="user"></param>
        bool ITaggableContent.CanSetTags(User user)
        {
            return Permissions.ValidatePermissions(this.Section, Permission.Edit_Any_Post_Tags, user, this);
        }

        /// <summary>
        /// Gets the TaggedContentLocation for the content.
        /// </summary>
        ITagsContainer ITaggableContent.TagsContainer
        {
            get
            {
                return this.Forum;
            }
        }
        #endregion
        #endregion
	}
}
