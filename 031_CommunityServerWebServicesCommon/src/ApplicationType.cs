namespace CommunityServer.WebServices.Common
{
	/// <summary>
	/// Application of a search result as the REST services give it: the platform's application types
	/// by the same names (results are mapped by name), and values.
	/// </summary>
	public enum ApplicationType
	{
		Forum = 0,
		Weblog = 1,
		Gallery = 2,
		GuestBook = 3,
		Calendar = 4,
		ContentManagement = 5,
		FileGallery = 6,
		FeedReader = 7,
		BlogRoller = 8,
		Ads = 9,
		Spam = 10,
		Hub = 11,
		Reporting = 12,
		MediaGallery = 13,
		Rest = 14,
		Messaging = 15,
		MyKB = 52,
		Wiki = 53,
		Newsletter = 1000,
		Games = 1001,
		Store = 4120,
		Installer = 9997,
		Admin = 9998,
		Unknown = 9999,
		All = 99999,
		ForumThread = Forum,
		Group = Hub,
		None = Unknown,
		ForumHub = 16,
		ForumServer = 17,
		Roller = BlogRoller,
		Blog = Weblog,
		GlobalKeyword = All,
		CommunityGlobal = All,
		GroupHub = Hub,
		HubGroup = Hub,
		HubCenter = Hub,
		HubTheme = Hub,
		XmlDefinedTheme = Hub,
		ControlPanel = 18,
		ApplicationKeyWikis = Wiki,
		WikiPage = Wiki,
		WikiWiki = Wiki,
		CommunityWiki = Wiki,
		HubWikiApplication = Wiki,
		ApplicationKeyTags = Hub,
		CommunityUser = Unknown,
		PhotoGallery = Gallery
	}
}
