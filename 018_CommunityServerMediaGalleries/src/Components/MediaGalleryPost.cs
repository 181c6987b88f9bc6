/*
 * Represents one media gallery post: a file or another post type, plus its rating, favorites and
 * tagging behavior. Most per-post settings are stored as extended attributes. When a boolean
 * setting was never set on the post, the gallery loaded through SectionID supplies it. The owning
 * gallery is loaded lazily through Section and drives the URLs, embed code, ownership checks, tag
 * container and tag permissions. The explicit interface members forward to base Post fields or to
 * the shared Ratings, Favorites and MediaGalleryPosts services.
 */
using System;
using CommunityServer;
using CommunityServer.Components;
using System.Collections;
using System.Collections.Generic;

namespace CommunityServer.MediaGalleries.Components
{

    public class MediaGalleryPost : Post, IThread, IComparable, IRateableContent, IFavorableContent, ITaggableContent, IViewableContent
    {
        #region IThread Implementation

        /// <summary>
        /// The explicit IThread members read and write the same base Post fields as the public
        /// members, so both views stay in step.
        /// </summary>
        int IThread.ThreadID
        {
            get { return base.ThreadID; }
            set { base.ThreadID = value; }
        }

        int IThread.TotalRatings
        {
            get { return base.TotalRatings; }
            set { base.TotalRatings = value; }
        }

        int IThread.RatingSum
        {
            get { return base.RatingSum; }
            set { base.RatingSum = value; }
        }

        double IThread.RatingAverage
        {
            get { return RatingAverage; }
        }

        IList IThread.Ratings
        {
            // Fetched from the ratings store on every access, keyed by ThreadID under the
            // MediaGalleryFilePost rating type. The list is not cached.
            get { return CommunityServer.Components.Ratings.GetRatings(RatingType.MediaGalleryFilePost, ThreadID); }
        }

        #endregion

        #region Public Properties

        public string ContentType
        {
            get { return GetExtendedAttribute("ContentType"); }
            set { SetExtendedAttribute("ContentType", value); }
        }

        /// <summary>
        /// Kept in the "ImageSize" extended attribute as text. An empty attribute reads as 0, and a
        /// non-numeric one makes int.Parse throw.
        /// </summary>
        public int FileSize
        {
            get
            {
                string tmp = GetExtendedAttribute("ImageSize");

                if (tmp != string.Empty)
                    return int.Parse(tmp);
                else
                    return 0;
            }
            set { SetExtendedAttribute("ImageSize", value.ToString()); }
        }

        /// <summary>
        /// A value stored on the post overrides the gallery; for example, a stored "False" disables
        /// comments even when the gallery enables them. When nothing is stored, the setting is read
        /// from the gallery found by SectionID. bool.Parse reads back the "True"/"False" text that
        /// the setter writes.
        /// </summary>
        public bool EnableComments
        {
            get
            {
                string val = GetExtendedAttribute("EnableComments");
                if (val != string.Empty)
                    return bool.Parse(val);
                else
                    return MediaGalleries.GetMediaGallery(SectionID).EnableComments;
            }
            set
            {
                SetExtendedAttribute("EnableComments", value.ToString());
            }
        }

        /// <summary>
        /// Uses the same per-post override with gallery fallback as EnableComments, and is what
        /// IRateableContent.EnableRating reports.
        /// </summary>
        public bool EnableRatings
        {
            get
            {
                string val = GetExtendedAttribute("EnableRatings");
                if (val != string.Empty)
                    return bool.Parse(val);
                else
                    return MediaGalleries.GetMediaGallery(SectionID).EnableRatings;
            }
            set
            {
                SetExtendedAttribute("EnableRatings", value.ToString());
            }
        }

       

        /// <summary>
        /// Uses the same per-post override with gallery fallback, stored under its own attribute
        /// name.
        /// </summary>
        public bool EnableCommentNotification
        {
            get
            {
                string val = GetExtendedAttribute("EnableCommentNotification");
                if (val != string.Empty)
                    return bool.Parse(val);
                else
                    return MediaGalleries.GetMediaGallery(SectionID).EnableCommentNotification;
            }
            set
            {
                SetExtendedAttribute("EnableCommentNotification", value.ToString());
            }
        }

        /// <summary>
        /// Uses the same per-post override with gallery fallback, stored under its own attribute
        /// name.
        /// </summary>
        public bool EnableMediaGalleryPostNotification
        {
            get
            {
                string val = GetExtendedAttribute("EnableMediaGalleryPostNotification");
                if (val != string.Empty)
                    return bool.Parse(val);
                else
                    return MediaGalleries.GetMediaGallery(SectionID).EnableMediaGalleryPostNotification;
            }
            set
            {
                SetExtendedAttribute("EnableMediaGalleryPostNotification", value.ToString());
            }
        }
        #endregion


        /// <summary>
        /// Orders posts by SortOrder alone. Every post sorts after null, and comparing with an
        /// object that is not a MediaGalleryPost throws from the cast.
        /// </summary>
        public int CompareTo(object value)
        {
            if (value == null)
                return 1;

            return SortOrder.CompareTo(((MediaGalleryPost)value).SortOrder);
        }

        private MediaGallery _mediaGallery;
        /// <summary>
        /// Loaded once from SectionID and then cached. Assigning a Section that is not a
        /// MediaGallery stores null through the as cast, so the next read loads the gallery by
        /// SectionID again.
        /// </summary>
        public override Section Section
        {
            get
            {
                if (_mediaGallery == null)
                    _mediaGallery = MediaGalleries.GetMediaGallery(SectionID);
                return _mediaGallery;
            }
            set
            {
                _mediaGallery = value as MediaGallery;
            }
        }

        ThreadStatus status;
        public ThreadStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        int authorID;
        public int AuthorID
        {
            get { return authorID; }
            set { authorID = value; }
        }

       

        public bool IsPopular
        {
            get
            {
                // True when ThreadDate is earlier than now shifted by PopularPostLevelDays, and
                // either the reply count or the view count strictly exceeds its configured
                // threshold. Meeting only the date condition is not enough.
                if (ThreadDate < DateTime.Now.AddDays(MediaGalleryConfiguration.GetConfig().PopularPostLevelDays)
                    && (Replies > MediaGalleryConfiguration.GetConfig().PopularPostLevelPosts
                        || Views > MediaGalleryConfiguration.GetConfig().PopularPostLevelViews))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsAnnouncement
        {
            get
            {
                // Only a locked post whose StickyDate lies more than two years in the future
                // counts as an announcement. The default StickyDate, 25 years in the past, never
                // qualifies.
                if (StickyDate > DateTime.Now.AddYears(2) && IsLocked)
                    return true;
                else
                    return false;
            }
        }

        bool isSticky = false;
        public bool IsSticky
        {
            get { return isSticky; }
            set { isSticky = value; }
        }

        /// <summary>
        /// Starts 25 years before creation time, so an unset StickyDate compares as far in the
        /// past.
        /// </summary>
        DateTime stickyDate = DateTime.Now.AddYears(-25);
        public DateTime StickyDate
        {
            get { return stickyDate; }
            set { stickyDate = value; }
        }

        string mostRecentAuthor = "";
        public string MostRecentPostAuthor
        {
            get { return mostRecentAuthor; }
            set { mostRecentAuthor = value; }
        }

        int mostRecentAuthorID = 0;
        public int MostRecentPostAuthorID
        {
            get { return mostRecentAuthorID; }
            set { mostRecentAuthorID = value; }
        }

        int mostRecentPostID = 0;
        public int MostRecentPostID
        {
            get { return mostRecentPostID; }
            set { mostRecentPostID = value; }
        }

        public override ApplicationType ApplicationType
        {
            get { return ApplicationType.MediaGallery; }
        }

        public string AuthorURL
        {
            get
            {
                // A web site stored on the post takes precedence over the author's profile page.
                if (HasTitleUrl)
                    return TitleUrl;
                else
                    return SiteUrls.Instance().UserProfile(Username);
            }
        }

        public string ViewPostURL
        {
            get
            {
                // Hub-owned galleries use the hub's key and hub route, while standalone galleries
                // use the gallery's own key. File posts link to themselves; any other post type
                // links to its ParentID, for example a non-file post with ParentID 12 opens post
                // 12.
                if (Section.Hub == null)
                {
                    if (MediaGalleryPostType == MediaGalleryPostType.File)
                        return MediaGalleryUrls.Instance().ViewMediaGalleryPost(Section.ApplicationKey, PostID);
                    else
                        return MediaGalleryUrls.Instance().ViewMediaGalleryPost(Section.ApplicationKey, ParentID);
                }
                else
                {
                    if (MediaGalleryPostType == MediaGalleryPostType.File)
                        return MediaGalleryUrls.Instance().HubMediaGalleryPost(Section.Hub.ApplicationKey, PostID);
                    else
                        return MediaGalleryUrls.Instance().HubMediaGalleryPost(Section.Hub.ApplicationKey, ParentID);
                }
            }
        }

        public string EmbedCode
        {
            get
            {
                // Embed code is produced only for galleries outside a hub; for hub galleries this
                // returns an empty string. The script source is the post's embed URL,
                // HTML-encoded, with local URLs converted using the current host path.
                if (Section.Hub == null)
                {
                    string prefix = CSContext.Current.HostPath;
                    return Formatter.ConvertLocalUrls("<script type=\"text/javascript\" src=\"" + Globals.HtmlEncode(MediaGalleryUrls.Instance().Embed(PostID)) + "\"></script>", prefix);
                }
                else
                    return string.Empty;
            }
        }

        int settingsID = -1;
        public int SettingsID
        {
            get { return settingsID; }
            set { settingsID = value; }
        }

        int downloads;
        public int Downloads
        {
            get { return downloads; }
            set { downloads = value; }
        }

        public MediaGalleryPostType MediaGalleryPostType
        {
            // The post type is stored in the base integer ApplicationPostTypeValue and cast to and
            // from the enum here.
            get { return (MediaGalleryPostType)ApplicationPostTypeValue; }
            set { ApplicationPostTypeValue = (int)value; }
        }

        /// <param name="userID">The userId</param>
        /// <returns>Whether the given userId is tracking this post.</returns>
        public bool GetIsTracked(int userID)
        {
            // Tracking is recorded per thread, so this checks ThreadID rather than PostID.
            return ThreadTracking.IsTracked(ThreadID, userID);
        }

        #region Web Site
        /// <summary>
        /// Gets or sets the web site address of the author.
        /// </summary>
        public string TitleUrl
        {
            get { return GetExtendedAttribute("Website"); }
            set { SetExtendedAttribute("Website", value); }
        }

        public bool HasTitleUrl
        {
            // Reads TitleUrl twice; an empty string counts as no URL, just like null.
            get { return TitleUrl != null && TitleUrl.Length > 0; }
        }
        #endregion

        #region User Name
        /// <summary>
        /// Gets or sets the name that the user entered on the anonymous posting screen.
        /// Otherwise, this value is empty.
        /// </summary>
        public string SubmittedUserName
        {
            get { return GetString("Name", null); }
            set { SetExtendedAttribute("Name", value); }
        }

        /// <summary>
        /// Returns if the post has a submited name (set on the anonymous posting screen).
        /// </summary>
        public bool HasSubmittedUserName
        {
            get { return !Globals.IsNullorEmpty(SubmittedUserName); }
        }
        #endregion

        #region Display Name
        /// <summary>
        /// This is a generic member used to retrieve the poster name that
        /// should actually be displayed to the user. This member will check
        /// <see cref="Username" />.  If the value is empty, it will check
        /// the <see cref="SubmittedUserName" /> member.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // A registered author's display name wins. For anonymous or missing users,
                // Username is used unless a name was submitted on the anonymous form, in which
                // case that submitted name is shown.
                if (User != null && !User.IsAnonymous)
                {
                    return User.DisplayName;
                }
                else if (!HasSubmittedUserName)
                {
                    return Username;
                }
                else
                {
                    return SubmittedUserName;
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns true if the current user is an owner.
        /// </summary>
        public bool IsOwner
        {
            get
            {
                // Checks the post's own author, not whoever is viewing. The author's username is
                // compared case-insensitively against each entry of the gallery's OwnerArray, and
                // anonymous authors are never owners.
                if (User != null && !User.IsAnonymous)
                {
                    if (Section != null && Section.OwnerArray != null)
                    {
                        for (int i = 0; i < Section.OwnerArray.Length; i++)
                        {
                            if (string.Compare(Section.OwnerArray[i], User.Username, true) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        } 
       
        int IRateableContent.RatingCount
        {
            get { return TotalRatings; }
        }
       
        int IRateableContent.RatingSum
        {
            get { return RatingSum; }
        }

        bool IRateableContent.CanRate(User user)
        {
            // Any signed-in user may rate, while anonymous users may not. Whether ratings are
            // enabled at all is a separate check.
            return !user.IsAnonymous;
        }

        bool IRateableContent.EnableRating(User user)
        {
            return EnableRatings;
        }

        void IRateableContent.Rate(User user, int rating)
        {
            // The -1 values mark "not reported". The post's cached totals are overwritten only
            // with values the rating service actually returned through the out parameters.
            int totalRatings = -1;
            int ratingSum = -1;
            CommunityServer.Components.Ratings.Rate(new Rating(RatingType.MediaGalleryFilePost, ThreadID, user, rating), out totalRatings, out ratingSum);
            if (totalRatings != -1)
                TotalRatings = totalRatings;
            if (ratingSum != -1)
                RatingSum = ratingSum;
        }

        string IFavorableContent.FavoriteType
        {
            get { return "MediaGalleryPost"; }
        }

        bool IFavorableContent.IsFavorite(User user)
        {
            // Favorites are keyed by PostID with FavoriteType.Post, while ratings and tracking use
            // ThreadID.
            Favorite favorite = Favorites.GetFavorite(FavoriteType.Post, user.UserID, PostID);
            return favorite != null;
        }

        void IFavorableContent.AddToFavorites(User user)
        {
            // The favorite records the gallery application type and the user's SettingsID along
            // with the user and post IDs.
            Favorite favorite = new Favorite();
            favorite.ApplicationType = ApplicationType.MediaGallery;
            favorite.FavoriteType = FavoriteType.Post;
            favorite.ItemID = PostID;
            favorite.SettingsID = user.SettingsID;
            favorite.UserID = user.UserID;

            Favorites.AddFavorite(favorite);
        }

        void IFavorableContent.RemoveFromFavorites(User user)
        {
            Favorites.DeleteFavorite(FavoriteType.Post, user.UserID, PostID);
        }

       
        string[] ITaggableContent.Tags
        {
            get
            {
                // Categories already on the post are returned as they are. Otherwise the stored
                // categories are loaded and their names returned, so an unbound post still reports
                // its saved tags.
                if (HasCategories)
                    return Categories;

                List<PostCategory> cats = MediaGalleryPosts.GetMediaGalleryPostCategories((MediaGalleryPost)this, true);
                List<string> ret = new List<string>();
                foreach (PostCategory cat in cats)
                    ret.Add(cat.Name);
                return ret.ToArray();
            }
        }

        void ITaggableContent.SetTags(string[] tags, bool saveImmediately)
        {
            // Permission is checked against the context's current user. When it is denied, the
            // call changes nothing and reports nothing.
            if (((ITaggableContent)this).CanSetTags(CSContext.Current.User))
            {
                Categories = tags;
                // Saving needs a positive PostID, so tags set on a post that has not yet been
                // stored stay in memory only.
                if (saveImmediately && PostID > 0)
                    MediaGalleryPosts.Update(this);
            }
        }

        bool ITaggableContent.CanSetTags(User user)
        {
            // Tagging requires Edit permission on the owning gallery, evaluated for this
            // particular post.
            return CommunityServer.Components.Permissions.ValidatePermissions(Section, Permission.Edit, user, this);
        }

        ITagsContainer ITaggableContent.TagsContainer
        {
            // The owning gallery serves as the tag container; a section that is not a MediaGallery
            // yields null.
            get { return Section as MediaGallery; }
        }
    }
}
