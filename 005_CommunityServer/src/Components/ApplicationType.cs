namespace CommunityServer.Components
{
	/// <summary>
	/// Initial application types shipped with Community Server
	/// </summary>
	public enum ApplicationType : int
	{
        /// <summary>
        /// 0
        /// </summary>
        Forum = 0,

        /// <summary>
        /// 1
        /// </summary>
        Weblog = 1,

        /// <summary>
        /// 2
        /// </summary>
        Gallery = 2,

        /// <summary>
        /// 3
        /// </summary>
        GuestBook = 3,

        /// <summary>
        /// 4
        /// </summary>
        Calendar = 4,

        /// <summary>
        /// 5
        /// </summary>
        ContentManagement = 5,

        /// <summary>
        /// 6
        /// </summary>
        FileGallery = 6,

        /// <summary>
        /// 7
        /// </summary>
        FeedReader = 7,

        /// <summary>
        /// 8
        /// </summary>
        BlogRoller = 8,

        /// <summary>
        /// 9
        /// </summary>
        Ads = 9,

        /// <summary>
        /// 10
        /// </summary>
        Spam = 10,

        /// <summary>
        /// 11
        /// </summary>
        Hub = 11,

        /// <summary>
        /// 12
        /// </summary>
        Reporting = 12,

        /// <summary>
        /// 13
        /// </summary>
        MediaGallery = 13,

        /// <summary>
        /// 14
        /// </summary>
        Rest = 14,

        /// <summary>
        /// 15
        /// </summary>
        Messaging = 15,

        /// <summary>
        /// 52
        /// </summary>
        MyKB = 52,

        /// <summary>
        /// 53
        /// </summary>
        Wiki = 53,
        
        /// <summary>
        /// Newsletter, Games and Store have no summary; their numbers still must not change.
        /// </summary>
        Newsletter = 1000,

        Games = 1001,

        Store = 4120,

        /// <summary>
        /// 9997
        /// </summary>
        Installer = 9997,

        /// <summary>
        /// 9998
        /// </summary>
        Admin = 9998,

        /// <summary>
        /// 9999
        /// </summary>
        Unknown = 9999,

        /// <summary>
        /// All is 99999, a value apart from the single application types.
        /// </summary>
        All = 99999,
		// names the forums (009) use: same meanings as above; appended values are new
		ForumThread = Forum,
		Group = Hub,
		GroupSpace = Hub,
		None = Unknown,
		ForumHub = 16,
		ForumServer = 17,
		Roller = BlogRoller,
		// names the blogs (004) use: same meanings as above; appended values are new
		Blog = Weblog,
		// names the controls (007) use: same meanings as above; appended values are new
		GlobalKeyword = All,
		CommunityGlobal = All,
		GroupHub = Hub,
		HubGroup = Hub,
		HubCenter = Hub,
		HubTheme = Hub,
		XmlDefinedTheme = Hub,
		ControlPanel = 18,
		// names the wikis (033) use: same meanings as above
		ApplicationKeyWikis = Wiki,
		WikiPage = Wiki,
		WikiWiki = Wiki,
		CommunityWiki = Wiki,
		HubWikiApplication = Wiki,
		ApplicationKeyTags = Hub,
		CommunityUser = Unknown,
		// the photo galleries (013)
		PhotoGallery = Gallery,
		// names the SQL providers (008) use: UnsetOrAll is the unset value of a query, the tag scope
		// of every taggable application is All; Page (hub pages) is new
		UnsetOrAll = Unknown,
		AllTaggableApplications = All,
		Download = FileGallery,
		Page = 19,
		// names the web services (032) use: same meanings as above; appended values are new
		BlogGroup = Weblog,
		Discussion = Forum,
		DiscussionBoard = Forum,
		GroupCategory = Hub,
		MediaGalleryServer = MediaGallery,
		Post = Weblog,
		Weikipage = Wiki
	}

	/// <summary>
	/// Scopes that span applications (the SQL provider's tag lists).
	/// </summary>
	public enum ScopeAggregatorType
	{
		AllTaggableApplications = ApplicationType.AllTaggableApplications
	}
}
