namespace CommunityServer.MediaGalleries.Components
{
    using System;
    using System.Text;
    using System.Web;
    using CommunityServer.Components;
    using CommunityServer.Configuration;
    using Valbeto.Common.Components;

    /// <summary>
    /// URL builder for every media gallery page; each member passes a named URL entry and its
    /// values to FormatUrl, so the names here must match the configured URL entries exactly.
    /// </summary>
    public class MediaGalleryUrls : ApplicationUrls
    {
        /// <summary>
        /// Begins a new instance of the MediaGalleryUrls class.
        /// </summary>
        public MediaGalleryUrls()
        {
        }

        public static readonly string MediaGalleryUrlsProviderName = "MediaGalleryUrlsProvider";

        /// <summary>
        /// Returns the instance built once by the static constructor, either from the configured
        /// provider or a plain MediaGalleryUrls when none is configured.
        /// </summary>
        public static MediaGalleryUrls Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// Caches one instance per provider name, so a second call with the same provider returns
        /// the cached object rather than invoking the provider again.
        /// </summary>
        public static MediaGalleryUrls Instance(Provider dataProvider)
        {
            MediaGalleryUrls instance = CSCache.Get(dataProvider.Name) as MediaGalleryUrls;
            if (instance == null)
            {
                // The result is cast with "as", so a provider of another type yields null, and
                // that null is cached and returned.
                instance = DataProviders.Invoke(dataProvider) as MediaGalleryUrls;
                CSCache.Max(dataProvider.Name, instance);
            }

            return instance;
        }

        /// <summary>
        /// Runs once before first use, so Instance() never sees an unset default unless provider
        /// creation itself fails.
        /// </summary>
        static MediaGalleryUrls()
        {
            CreateDefaultCommonProvider();
        }

        private static MediaGalleryUrls _defaultInstance = null;
        private static void CreateDefaultCommonProvider()
        {
            // A missing "MediaGalleryUrlsProvider" entry is not an error; the base class is used
            // instead.
            Provider defaultProvider = (Provider)CSConfiguration.GetConfig().Providers[MediaGalleryUrlsProviderName];
            if (defaultProvider != null)
            {
                _defaultInstance = CreateInstance(defaultProvider) as MediaGalleryUrls;
            }
            else
            {
                _defaultInstance = new MediaGalleryUrls();
            }
        }

        public virtual string Home
        {
            get { return FormatUrl("mediagallerieshome"); }
        }

        public virtual string UploadFile(int sectionID)
        {
            return FormatUrl("mediagalleries_UploadAttachment", sectionID);
        }

        public virtual string ViewMediaGalleryGroup(int groupID)
        {
            return FormatUrl("mediagalleries_ViewMediaGalleryGroup", groupID);
        }

        /// <summary>
        /// Passing -1 for the group asks for the aggregate feed across all groups;
        /// MediaGalleryGroupRss uses the same entry with a real group ID.
        /// </summary>
        public virtual string MediaGalleryRss()
        {
            return FormatUrl("mediagalleries_aggregate_Syndication", -1);
        }

        public virtual string MediaGalleryGroupRss(int groupID)
        {
            return FormatUrl("mediagalleries_aggregate_Syndication", groupID);
        }

        public virtual string ViewMediaGallery(string applicationKey)
        {
            return FormatUrl("mediagalleries_ViewMediaGallery", applicationKey);
        }

        public virtual string MediaGallerySlideshow(string applicationKey)
        {
            return FormatUrl("mediagalleries_MediaGallerySlideshow", applicationKey);
        }

        public virtual string ViewMediaGalleryPost(string applicationKey, int postID)
        {
            return FormatUrl("mediagalleries_ViewMediaGalleryPost", applicationKey, postID);
        }

        public virtual string Search(string query, string usersList)
        {
            return FormatUrl("mediagalleries_Search", query, usersList);
        }

        /// <summary>
        /// Only the post's ID is used, so a null post throws before any URL is built.
        /// </summary>
        public virtual string Download(MediaGalleryPost e)
        {
            return Download(e.PostID);
        }

        public virtual string Download(int postID)
        {
            return FormatUrl("mediagalleries_Download", postID);
        }

        public virtual string Embed(int postID)
        {
            return FormatUrl("mediagalleries_Embed", postID);
        }

        /// <summary>
        /// Next and Previous share one URL entry and differ only by the enum name passed as the
        /// last value, "Next" or "Previous".
        /// </summary>
        public virtual string NextMediaGalleryPost(int postID) 
        {
            return FormatUrl("mediagalleries_MediaGalleryPost_Navigation", postID, MediaGalleryPostNavigationType.Next.ToString());
        }

        public virtual string PreviousMediaGalleryPost(int postID)
        {
            return FormatUrl("mediagalleries_MediaGalleryPost_Navigation", postID, MediaGalleryPostNavigationType.Previous.ToString());
        }

        public virtual string TagsHome()
        {
            return FormatUrl("mediagalleries_Alltags");
        }

        /// <summary>
        /// Tags are URL-encoded one by one and joined with "/", so {"a b", "c"} becomes one path
        /// segment per tag; an empty array yields an empty tag path and a null array throws.
        /// </summary>
        public virtual string TagsBrowser(string[] tagNames)
        {

            StringBuilder sb = new StringBuilder();
            foreach(string one in tagNames)
            {
                if(sb.Length > 0)
                {
                    sb.Append("/");
                }
                sb.Append(Globals.UrlEncodePathComponent(one));
            }

            return FormatUrl("mediagalleries_Tags", sb.ToString());
        }

        public virtual string TagsHome(int groupID)
        {
            return FormatUrl("mediagalleries_Group_Alltags", groupID);
        }

        /// <summary>
        /// Same tag joining as the site-wide TagsBrowser, scoped to one group.
        /// </summary>
        public virtual string TagsBrowser(int groupID, string[] tagNames)
        {

            StringBuilder sb = new StringBuilder();
            foreach(string one in tagNames)
            {
                if(sb.Length > 0)
                {
                    sb.Append("/");
                }
                sb.Append(Globals.UrlEncodePathComponent(one));
            }


            return FormatUrl("mediagalleries_Group_Tags", groupID, sb.ToString());
        }

        public virtual string TagsHome(string applicationKey)
        {
            return FormatUrl("mediagalleries_ViewMediaGallery_AllTags", applicationKey);
        }

        /// <summary>
        /// Same tag joining as the site-wide TagsBrowser, scoped to one gallery.
        /// </summary>
        public virtual string TagsBrowser(string applicationKey, params string[] tagNames)
        {

            StringBuilder sb = new StringBuilder();
            foreach(string one in tagNames)
            {
                if(sb.Length > 0)
                {
                    sb.Append("/");
                }
                sb.Append(Globals.UrlEncodePathComponent(one));
            }

            return FormatUrl("mediagalleries_ViewMediaGallery_Tags", applicationKey, sb.ToString());
        }

        public virtual string Rss(string applicationKey)
        {
            return FormatUrl("mediagalleries_Rss", applicationKey);
        }

        /// <summary>
        /// Tag list is joined like TagsBrowser; see the overload with andTags for the match mode.
        /// </summary>
        public virtual string Rss(string applicationKey, params string[] tagNames)
        {
            StringBuilder sb = new StringBuilder();
            foreach(string one in tagNames)
            {
                if(sb.Length > 0)
                {
                    sb.Append("/");
                }
                sb.Append(Globals.UrlEncodePathComponent(one));
            }

            return FormatUrl("mediagalleries_Rss_Tags", applicationKey, sb.ToString());
        }

        public virtual string Rss(string applicationKey, string[] tagNames, bool andTags)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string one in tagNames)
            {
                if (sb.Length > 0)
                {
                    sb.Append("/");
                }
                sb.Append(Globals.UrlEncodePathComponent(one));
            }

            // andTags becomes 1 for true and 0 for false in the URL.
            return FormatUrl("mediagalleries_Rss_TagsAnd", applicationKey, sb.ToString(), Convert.ToInt32(andTags));
        }

        public virtual string MediaGalleryPostEdit(string applicationKey, int postID)
        {
            return FormatUrl("mediagalleries_MediaGalleryPost_Edit", applicationKey, postID);
        }

        public virtual string MediaGalleryPostUpload(string applicationKey)
        {
            return FormatUrl("mediagalleries_MediaGalleryPost_Upload", applicationKey);
        }

        public virtual string DeleteMediaGalleryPost(string applicationKey, int postID)
        {
            return FormatUrl("mediagalleries_DeleteMediaGalleryPost", applicationKey, postID);
        }

        public virtual string HubMediaGallery(string applicationKey)
        {
            return FormatUrl("hub_mediagalleries", applicationKey);
        }

        public virtual string HubMediaGallerySlideShow(string applicationKey)
        {
            return FormatUrl("hub_mediagalleries_slideshow", applicationKey);
        }

        /// <summary>
        /// returns the url for media gallery post
        /// </summary>
        public virtual string HubMediaGalleryPost(string applicationKey, int postID)
        {
            return FormatUrl("hub_mediagalleries_post", applicationKey, postID);
        }

        /// <summary>
        /// returns the url to download media gallery post
        /// </summary>
        public virtual string HubMediaGalleryPostDownload(string applicationKey, int postID)
        {
            return FormatUrl("hub_mediagalleries_post_download", applicationKey, postID);
        }

        /// <summary>
        /// returns the url to delete media gallery post
        /// </summary>
        public virtual string HubMediaGalleryPostDelete(string applicationKey, int postID)
        {
            return FormatUrl("hub_mediagalleries_post_delete", applicationKey, postID);
        }

        /// <summary>
        /// returns the url for creating media gallery post
        /// </summary>
        public virtual string HubMediaGalleryPostCreate(string applicationKey)
        {
            return FormatUrl("hub_mediagalleries_post_upload", applicationKey);
        }

        /// <summary>
        /// returns the url for editing media gallery post
        /// </summary>
        public virtual string HubMediaGalleryPostEdit(string applicationKey, int postID)
        {
            return FormatUrl("hub_mediagalleries_post_edit", applicationKey, postID);
        }

        /// <summary>
        /// returns the url for uploading file as attachment
        /// </summary>
        public virtual string HubMediaGalleryUploadFile(string applicationKey)
        {
            return FormatUrl("hub_mediagalleries_post_uploadfile", applicationKey);
        }

        /// <summary>
        /// returns the url for media gallery RSS
        /// </summary>
        public virtual string HubMediaGalleryRss(string applicationKey)
        {
            return FormatUrl("hub_mediagalleries_rss", applicationKey);
        }

        /// <summary>
        /// returns the url for Next media gallery post
        /// </summary>
        public virtual string HubNextMediaGalleryPost(string applicationKey, int postID)
        {
            return FormatUrl("hub_mediaGalleries_post_next", applicationKey, postID);
        }

        /// <summary>
        /// returns the url for Previous media gallery post
        /// </summary>
        public virtual string HubPreviousMediaGalleryPost(string applicationKey, int postID)
        {
            return FormatUrl("hub_mediaGalleries_post_previous", applicationKey, postID);
        }

	    /// <summary>
	    /// returns the url for mediagalleries adminining media galleries
	    /// </summary>
	    public virtual string Admin_AdminMediaGallery(string applicationKey)
	    {
	        return FormatUrl("mediagalleries_Admin_AdminMediaGallery", applicationKey);
	    }

	    /// <summary>
	    /// returns the url for mediagalleries adminining media galleries with a return url
	    /// </summary>
	    public virtual string Admin_AdminMediaGallery_ReturnUrl(string applicationKey, string url, string args)
	    {
	        // url and args are passed through unencoded here; any encoding is left to FormatUrl or
	        // the caller.
	        return FormatUrl("mediagalleries_Admin_AdminMediaGallery_ReturnUrl", applicationKey, url, args);
	    }

		/// <summary>
		/// returns the url for mediagalleries adminining media galleries
		/// </summary>
		public virtual string Admin_AdminMediaGallery(int sectionID)
		{
			// The section-ID overloads use the "2" URL entries, separate from the application-key
			// forms above.
			return FormatUrl("mediagalleries_Admin_AdminMediaGallery2", sectionID);
		}

		/// <summary>
		/// returns the url for mediagalleries adminining media galleries with a return url
		/// </summary>
		public virtual string Admin_AdminMediaGallery_ReturnUrl(int sectionID, string url, string args)
		{
			return FormatUrl("mediagalleries_Admin_AdminMediaGallery2_ReturnUrl", sectionID, url, args);
		}

	    /// <summary>
	    /// returns the url for mediagalleries admining a file gallery's categories
	    /// </summary>
	    public virtual string Admin_ManageCategories(string applicationKey)
	    {
	        return FormatUrl("mediagalleries_Admin_ManageCategories", applicationKey);
	    }

	    /// <summary>
	    /// returns the url for mediagalleries admining file gallery categories
	    /// </summary>
	    public virtual string Admin_AdminCategory(string applicationKey, int categoryID)
	    {
	        return FormatUrl("mediagalleries_Admin_AdminCategory", applicationKey, categoryID);
	    }


	    /// <summary>
	    /// returns the url for mediagalleries admining file gallery categories including a return url
	    /// </summary>
	    public virtual string Admin_AdminCategory_ReturnUrl(string applicationKey, int categoryID, string url, string args)
	    {
	        return FormatUrl("mediagalleries_Admin_AdminCategory_ReturnUrl", applicationKey, categoryID, url, args);
	    }

	    /// <summary>
	    /// returns the url for mediagalleries admining media gallery posts
	    /// </summary>
	    public virtual string Admin_ManageMediaGalleryPosts(string applicationKey)
	    {
	        return FormatUrl("mediagalleries_Admin_ManageMediaGalleryPosts", applicationKey);
	    }

	    /// <summary>
	    /// returns the url for mediagalleries admining media gallery posts
	    /// </summary>
	    public virtual string Admin_AdminMediaGalleryPost(string applicationKey, int categoryID, int postID)
	    {
	        return FormatUrl("mediagalleries_Admin_AdminMediaGalleryPost", applicationKey, categoryID, postID);
	    }


	    /// <summary>
	    /// returns the url for mediagalleries admining media gallery posts including a return url
	    /// </summary>
	    public virtual string Admin_AdminMediaGalleryPost_ReturnUrl(string applicationKey, int categoryID, int postID, string url, string args)
	    {
	        return FormatUrl("mediagalleries_Admin_AdminMediaGalleryPost_ReturnUrl", applicationKey, categoryID, postID, url, args);
	    }

	    /// <summary>
	    /// returns the url for mediagalleries media gallery administration
	    /// </summary>
	    public virtual string Admin_ManageMediaGalleries
	    {
	        get
	        {
	            return FormatUrl("mediagalleries_Admin_ManageMediaGalleries");
	        }
	    }

	    /// <summary>
	    /// returns the url for mediagalleries administering media gallery groups
	    /// </summary>
	    public virtual string Admin_GroupAdmin(int groupID)
	    {
	        return FormatUrl("mediagalleries_Admin_GroupAdmin", groupID);
	    }


	    /// <summary>
	    /// returns the url for mediagalleries administering media gallery groups
	    /// </summary>
	    public virtual string Admin_GroupAdminHome
	    {
	        get
	        {
	            return FormatUrl("mediagalleries_ControlPanel_AdminGroups");
	        }
	    }

	    /// <summary>
	    /// returns the url for mediagalleries managing permissions
	    /// </summary>
	    public virtual string Admin_ManagePermissions
	    {
	        get
	        {
	            return FormatUrl("mediagalleries_Admin_ManagePermissions");
	        }
	    }

	    /// <summary>
	    /// returns the url for mediagalleries administering permissions
	    /// </summary>
	    public virtual string Admin_AdminPermission(int sectionID, Guid roleID)
	    {
	        // The role Guid is formatted by FormatUrl with its default string form.
	        return FormatUrl("mediagalleries_Admin_AdminPermission", sectionID, roleID);
	    }


	    /// <summary>
	    /// returns the url for mediagalleries administering permissions including a return url
	    /// </summary>
	    public virtual string Admin_AdminPermission_ReturnUrl(int sectionID, Guid roleID, string url, string args)
	    {
	        return FormatUrl("mediagalleries_Admin_AdminPermission_ReturnUrl", sectionID, roleID, url, args);
	    }

	    /// <summary>
	    /// returns the url for mediagalleries managing default permissions
	    /// </summary>
	    public virtual string Admin_ManageDefaultPermissions
	    {
	        get
	        {
	            return FormatUrl("mediagalleries_Admin_ManageDefaultPermissions");
	        }
	    }

	    /// <summary>
	    /// returns the url for mediagalleries administering default permissions
	    /// </summary>
	    public virtual string Admin_AdminDefaultPermission(Guid roleID)
	    {
	        return FormatUrl("mediagalleries_Admin_AdminDefaultPermission", roleID);
	    }


	    /// <summary>
	    /// returns the url for mediagalleries administering default permissions including a return url
	    /// </summary>
	    public virtual string Admin_AdminDefaultPermission_ReturnUrl(Guid roleID, string url, string args)
	    {
	        return FormatUrl("mediagalleries_Admin_AdminDefaultPermission_ReturnUrl", roleID, url, args);
	    }

	    /// <summary>
	    /// returns the url for mediagalleries entry moderation
	    /// </summary>
	    public virtual string ModerationHome
	    {
	        get
	        {
	            return FormatUrl("mediagalleries_Moderation_Home");
	        }
	    }

	    /// <summary>
	    /// returns the url for moderating a mediagallery
	    /// </summary>
	    public virtual string ModerateMediaGallery(int sectionID)
	    {
	        return FormatUrl("mediagalleries_Moderation_MediaGallery", sectionID);
	    }

        public virtual string HubModerate(string applicationKey)
        {
            return FormatUrl("hub_mediagalleries_moderate", applicationKey);
        }
	
    }
}
