/*
 * Represents one media gallery section and keeps most of its settings as extended attributes on
 * the section, each with its own default when the attribute is empty. File quotas fall back to the
 * site-wide MediaGalleryConfiguration, and the view type combines that configuration with the
 * current theme's view types. DiskUsage pages through the gallery's posts to total their file
 * sizes. IsFilenameValid compiles the extension lists into regexes on first use and caches them on
 * the instance. Favorites, tags and tagged content are looked up through shared services, keyed by
 * SectionID.
 */
using CommunityServer.Components;
using System;
using System.Text.RegularExpressions;

namespace CommunityServer.MediaGalleries.Components
{
    public class MediaGallery : Section, IFavorableContent, IViewableContent, ITagsContainer, IContentContainer
    {
        /// <summary>
        /// Sort choices come in pairs: each even value sorts one field ascending, and the odd value
        /// after it sorts the same field descending, for example Views = 6 and ViewsDesc = 7.
        /// </summary>
        public enum MediaGalleriesSortBy { Subject = 0, SubjectDesc = 1, Author = 2, AuthorDesc = 3, Comments = 4, CommentsDesc = 5, Views = 6, ViewsDesc = 7, ThreadDate = 8, ThreadDateDesc = 9, Rating = 10, RatingDesc = 11 };

        /// <summary>
        /// Static, so this sort order is shared by every MediaGallery in the process; setting
        /// GSortBy changes it for all galleries, not just one.
        /// </summary>
        private static MediaGalleriesSortBy _sortBy = MediaGalleriesSortBy.ThreadDateDesc;

        public static MediaGalleriesSortBy GSortBy
        {
            get { return _sortBy; }
            set { _sortBy = value; }
        }

        /// <summary>
        /// Attribute text is parsed with Int32.Parse, which throws on non-numeric text, while a
        /// missing or empty attribute yields the site-wide quota. The setter stores a negative
        /// value as an empty string, so assigning -1 makes the getter return the configured quota,
        /// while assigning 20 stores "20" and returns 20.
        /// </summary>
        public int FileCountQuota
        {
            get
            {
                var value = GetExtendedAttribute("FileCountQuota");
                if (!String.IsNullOrEmpty(value))
                {
                    return value != string.Empty ? Int32.Parse(value) : -1;
                }

                return MediaGalleryConfiguration.Instance().FileCountQuota;
            }
            set
            {
                if (value < 0)
                    SetExtendedAttribute("FileCountQuota", string.Empty);
                else
                    SetExtendedAttribute("FileCountQuota", value.ToString());
            }
        }

        /// <summary>
        /// Unlike FileCountQuota, text that fails to parse is caught and reported as -1, so "abc"
        /// gives -1, while a missing or empty attribute still gives the site-wide quota. A negative
        /// assignment is stored as an empty string, which restores that site-wide value.
        /// </summary>
        public long TotalFileSizeQuota
        {
            get
            {
                var value = GetExtendedAttribute("TotalFileSizeQuota");
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        if (value != string.Empty)
                            return Int64.Parse(value);
                    }
                    catch {}
                    return -1;
                }
                return MediaGalleryConfiguration.Instance().TotalFileSizeQuota;
            }
            set
            {
                if (value < 0)
                    SetExtendedAttribute("TotalFileSizeQuota", string.Empty);
                else
                    SetExtendedAttribute("TotalFileSizeQuota", value.ToString());
            }
        }

        /// <summary>
        /// Bytes taken by the gallery's files: the sum of the sizes of its file posts, read page by
        /// page from the data provider (approved or not).
        /// </summary>
        public long DiskUsage
        {
            get
            {
                long usage = 0;
                MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
                query.SectionID = SectionID;
                query.IgnorePermissions = true;
                query.OnlyApproved = false;
                query.PageSize = 100;
                // Reads pages of 100 until a page comes back short. With 250 posts, pages 0 and 1
                // add 100 sizes each, and page 2 adds 50 and ends the loop. With exactly 200
                // posts, a third, empty page is fetched before returning.
                for (query.PageIndex = 0; ; query.PageIndex++)
                {
                    ThreadSet threads = MediaGalleryPosts.GetMediaGalleryPosts(query, false);
                    foreach (Post post in threads.Threads)
                        usage += ((MediaGalleryPost)post).FileSize;
                    if (threads.Threads.Count < query.PageSize)
                        return usage;
                }
            }
        }

        /// <summary>The permission to add posts to a gallery (the control panel's gallery pages require it).</summary>
        public const Permission Permission_CreatePosts = Permission.Post;

        public override PermissionBase DefaultRolePermission
        {
            get { return new MediaGalleryPermission(); }
        }

        public override AccessCheckDelegate AccessCheck
        {
            get { return MediaGalleryPermission.AccessCheck; }
        }

        public override ValidatePermissionsDelegate ValidatePermissions
        {
            get { return MediaGalleryPermission.Validate; }
        }

        /// <summary>
        /// This setting, EnableTagsRss, EnableComments, EnableRatings and EnableExternalLinks
        /// default to true when the attribute is empty. Any other stored text goes through
        /// bool.Parse, which accepts "True" or "False" in any case and throws on anything else.
        /// </summary>
        public bool EnableRssSyndication
        {
            get
            {
                string s = GetExtendedAttribute("EnableRssSyndication");
                return (s == string.Empty) || (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("EnableRssSyndication", value.ToString());
            }
        }

        public bool EnableTagsRss
        {
            get
            {
                string s = GetExtendedAttribute("EnableTagsRss");
                return (s == string.Empty) || (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("EnableTagsRss", value.ToString());
            }
        }

        public bool EnableComments
        {
            get
            {
                string s = GetExtendedAttribute("EnableComments");
                return (s == string.Empty) || (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("EnableComments", value.ToString());
            }
        }

        /// <summary>
        /// This setting, EnableCommentNotification, EnableMediaGalleryPostNotification and
        /// EnableDisclaimer default to false when the attribute is empty; the &amp;&amp; keeps that
        /// empty string away from bool.Parse.
        /// </summary>
        public bool ModerateComments
        {
            get
            {
                string s = GetExtendedAttribute("ModerateComments");
                return s != string.Empty && (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("ModerateComments", value.ToString());
            }
        }

        public bool EnableCommentNotification
        {
            get
            {
                string s = GetExtendedAttribute("EnableCommentNotification");
                return s != string.Empty && (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("EnableCommentNotification", value.ToString());
            }
        }

        public bool EnableMediaGalleryPostNotification
        {
            get
            {
                string s = GetExtendedAttribute("EnableMediaGalleryPostNotification");
                return s != string.Empty && (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("EnableMediaGalleryPostNotification", value.ToString());
            }
        }

        public bool EnableRatings
        {
            get
            {
                string s = GetExtendedAttribute("EnableRatings");
                return (s == string.Empty) || (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("EnableRatings", value.ToString());
            }
        }

        public bool EnableDisclaimer
        {
            get
            {
                string s = GetExtendedAttribute("EnableDisclaimer");
                return s != string.Empty && (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("EnableDisclaimer", value.ToString());
            }
        }

        /// <summary>
        /// The getter strips whatever CSRegex.BadExtensionCharactersRegex matches, while the setter
        /// stores the value unchanged. IsFilenameValid reads the cleaned list as comma-separated
        /// extensions, such as "exe,bat".
        /// </summary>
        public string RestrictedFileExtensions
        {
            get
            {
                string exts = GetExtendedAttribute("RestrictedFileExtensions");
                return CSRegex.BadExtensionCharactersRegex().Replace(exts, string.Empty);
            }
            set
            {
                SetExtendedAttribute("RestrictedFileExtensions", value);
            }
        }

        /// <summary>
        /// Gets the same cleanup as RestrictedFileExtensions; when non-empty, a file name must end
        /// in one of these extensions to be valid.
        /// </summary>
        public string AllowedFileExtensions
        {
            get
            {
                string exts = GetExtendedAttribute("AllowedFileExtensions");
                return CSRegex.BadExtensionCharactersRegex().Replace(exts, string.Empty);
            }
            set
            {
                SetExtendedAttribute("AllowedFileExtensions", value);
            }
        }

        public bool EnableExternalLinks
        {
            get
            {
                string s = GetExtendedAttribute("EnableExternalLinks");
                return (s == string.Empty) || (bool.Parse(s));
            }
            set
            {
                SetExtendedAttribute("EnableExternalLinks", value.ToString());
            }
        }

        /// <summary>
        /// Gets the Media Gallery view type. The view type is associated with a UI used to display the gallery. This
        /// can be a table type, like the popular existing simple table of thumbnails layout, or an innovative CoverFlow
        /// layout. Which UI the gallery uses is determined by whether a theme supports
        /// a view type and whether the blog admin has overridden the default view for the site. 
        /// </summary>
        public string ViewType
        {
            // There are three outcomes. With overriding disabled, the configured default is
            // returned. With a theme offering more than one view type, the stored ViewMode is
            // returned if the theme lists it, else the configured default. With a theme offering
            // one view type or none, the result is an empty string. For example, with theme types
            // grid and coverflow, a stored "slides" yields the configured default.
            get
            {
                MediaGalleryConfiguration configuration = MediaGalleryConfiguration.Instance();

                if (!configuration.EnableOverrideViewType)
                    return configuration.DefaultViewType;

                MediaGalleryThemeConfiguration themeConfig = MediaGalleryThemeConfiguration.Instance();

                if (themeConfig.SupportsViewTypes)
                {
                    string viewMode = GetExtendedAttribute("ViewMode");
                    return (String.IsNullOrEmpty(viewMode) || !themeConfig.IsValidMediaGalleryViewType(viewMode)) ? configuration.DefaultViewType : viewMode;
                }

                return string.Empty;
            }
            // The value is stored without checking; the getter validates it against the theme on
            // each read.
            set
            {
                SetExtendedAttribute("ViewMode", value);
            }
        }

        /// <summary>
        /// Returns True if the filename satisfies the allowed and restricted extensions, otherwise returns False
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool IsFilenameValid(string fileName)
        {
            // Restricted extensions are checked first, and a match rejects the name without
            // consulting the allowed list; an empty list imposes no rule. With restricted "exe"
            // and allowed "jpg,png", "photo.JPG" passes because matching ignores case, "setup.exe"
            // fails, and ".jpg" fails because the pattern needs at least one character before the
            // dot.
            bool result = true;

            if (!Globals.IsNullorEmpty(RestrictedFileExtensions))
            {
                // Built once per instance from the list as read at that moment; later changes to
                // the extension properties on the same object do not rebuild it.
                if (_restrictedFileExtensionPattern == null) //precompile with first use
                    _restrictedFileExtensionPattern = new Regex(String.Format(FileExtensionBasePattern, RestrictedFileExtensions.Replace(',', '|')), RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                if (_restrictedFileExtensionPattern.IsMatch(fileName))
                    result = false;
            }

            if (result && !Globals.IsNullorEmpty(AllowedFileExtensions))
            {
                if (_allowedFileExtensionPattern == null) //precompile with first use
                    _allowedFileExtensionPattern = new Regex(String.Format(FileExtensionBasePattern, AllowedFileExtensions.Replace(',', '|')), RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                if (!_allowedFileExtensionPattern.IsMatch(fileName))
                    result = false;
            }

            return result;
        }

        /// <summary>
        /// {0} receives the extensions joined with |, so "jpg,png" gives ^.+\.(?:jpg|png)$,
        /// anchored to the end of the name.
        /// </summary>
        private static readonly string FileExtensionBasePattern = @"^.+\.(?:{0})$";
        private Regex _restrictedFileExtensionPattern;
        private Regex _allowedFileExtensionPattern;

        /// <summary>
        /// Galleries without a hub link to their own page by ApplicationKey; hub galleries link
        /// through the hub's ApplicationKey instead.
        /// </summary>
        public override string Url
        {
            get
            {
                if (Hub == null)
                    return MediaGalleryUrls.Instance().ViewMediaGallery(ApplicationKey);

                return MediaGalleryUrls.Instance().HubMediaGallery(Hub.ApplicationKey);
            }
        }

        string IFavorableContent.FavoriteType
        {
            get { return "MediaGallery"; }
        }

        /// <summary>
        /// Favorites are keyed by the MediaGallery favorite type, the user's ID and this gallery's
        /// SectionID; adding and removing use the same key.
        /// </summary>
        bool IFavorableContent.IsFavorite(User user)
        {
            return Favorites.GetFavorite(FavoriteType.MediaGallery, user.UserID, SectionID) != null;
        }

        void IFavorableContent.AddToFavorites(User user)
        {
            Favorite favorite = new Favorite();
            favorite.ApplicationType = ApplicationType.MediaGallery;
            favorite.FavoriteType = FavoriteType.MediaGallery;
            favorite.ItemID = SectionID;
            favorite.SettingsID = user.SettingsID;
            favorite.UserID = user.UserID;

            Favorites.AddFavorite(favorite);
        }

        void IFavorableContent.RemoveFromFavorites(User user)
        {
            Favorites.DeleteFavorite(FavoriteType.MediaGallery, user.UserID, SectionID);
        }

        System.Collections.ObjectModel.Collection<ITag> ITagsContainer.GetTags()
        {
            return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(SectionID));
        }

        System.Collections.ObjectModel.Collection<ITag> ITagsContainer.GetTags(string[] filterTags)
        {
            return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(SectionID, filterTags));
        }

        /// <summary>
        /// Searches only this section and requires it to be active. The page values and
        /// logicallyOrTags pass to the query unchanged, and the result keeps the provider's
        /// TotalRecords for paging.
        /// </summary>
        PagedSet<ITaggableContent> ITagsContainer.GetTaggedContent(string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize)
        {
            MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
            query.Tags = filterTags;
            query.PageIndex = pageIndex;
            query.PageSize = pageSize;
            query.LogicallyOrTags = logicallyOrTags;
            query.RequireSectionIsActive = true;
            query.SectionID = SectionID;

            ThreadSet result = MediaGalleryPosts.GetMediaGalleryPosts(query);

            return new PagedSet<ITaggableContent>(pageIndex, pageSize, result.TotalRecords, result.Threads);
        }
    }
}
