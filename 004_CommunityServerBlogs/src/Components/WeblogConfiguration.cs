/*
 * Holds the Weblog application's settings as private fields with built-in defaults and exposes
 * each through a property. Instance asks the ApplicationConfiguration base for the object
 * registered under this type and passes the cache flag through. Initialize receives a
 * configuration node, lets the base handle it first, then copies each attribute it finds over the
 * matching field, so an absent attribute leaves the default in place. The list-valued settings are
 * stored as single delimited strings and are split into arrays on each read.
 */
using System;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// The Weblog application's settings: the attributes of the "CommunityServer/Weblog" section of
	/// communityserver.config (and its AttachmentSettings child), then the values saved for the site.
	/// A missing attribute keeps the default below; a malformed one fails the section.
	/// </summary>
	[Serializable]
	public class WeblogConfiguration : ApplicationConfiguration
	{
		/// <summary>
		/// The type handed to ApplicationConfiguration.Instance by both Instance overloads.
		/// </summary>
		private static readonly Type thisType = typeof(WeblogConfiguration);

		// the settings the web services (032) read and write (attributes of the configuration node)
		private bool _allowNew = true;
		private bool _authenticateOnSectionNotFound = false;
		private string _baseTheme = null;
		private int _blogEmailSubscriptionTimeFrequency = 60;
		private bool _disabled = false;
		private bool _disableSecurityFilter = false;
		private bool _enableAtom = true;
		private bool _enableRss = true;
		private bool _enableSkinCache = true;
		private bool _enableThemes = true;
		private bool _enableThemeConfiguration = true;
		private bool _fileOnly = false;
		private bool _isCached = true;
		private bool _isLocked = false;
		private bool _rollerEnabled = false;
		private int _servicePostCountLimit = 25;
		private int _aggregatePostCount = 25;
		private int _aggregatePostSize = 250;
		private bool _truncateAggregatePost = true;
		private int _individualPostCount = 15;
		private int _rssCacheWindowInSeconds = 90;
		private string _defaultAggregateTags = string.Empty;
		private int _defaultGroupID = -1;
		/// <summary>
		/// Stays null unless a defaultApplicationKey attribute is read; there is no fallback value.
		/// </summary>
		private string _defautApplicationKey = null;
		private string _defaultPingServices = string.Empty;
		private string _defaultTheme = "default";
		private string _themeLocation = "~/Themes/Blogs/";
		private bool _enableAutoCreate = false;
		private bool _createBlogDirectories = false;
		private string _createBlogsRoles = string.Empty;
		private bool _enableBlogEmailSubscriptions = true;
		private bool _enableCrossPosting = true;
		private bool _enableRawHeadEditing = false;
		private bool _noFollow = true;
		private bool _enableCommentRedirects = true;
		private int _contactAutoModerateScore = 20;
		private bool _enableBlogFileStorage = true;
		private string _blogFileStorageExtensions = "gif,jpg,jpeg,png,bmp,css,js,txt,pdf,zip,doc,docx,xls,xlsx,ppt,pptx,mp3,wma,wmv,mov,swf";
		private string _blogFileStorageHiddenFiles = string.Empty;
		private int _blogFilesMaxSize = 1024;
		private int _blogFilesQuota = 0;
		private bool _scorePosts = true;
		private int _postsToScore = 100;
		private double _dateScoreFactor = 1;
		private double _commentScoreFactor = 1;
		private double _ratingScoreFactor = 1;
		private double _viewScoreFactor = 1;
		/// <summary>
		/// Created up front, and the AttachmentSettings setter refuses null, so the property never
		/// returns null even when the file has no AttachmentSettings child.
		/// </summary>
		private WeblogAttachmentSettings _attachmentSettings = new WeblogAttachmentSettings();

		public WeblogConfiguration()
		{
		}

		public static WeblogConfiguration Instance()
		{
			// The usual entry point; it passes true for useCache.
			return Instance(true);
		}

		/// <summary>
		/// useCache is handed to the base unchanged; this class keeps no cache of its own.
		/// </summary>
		public static WeblogConfiguration Instance(bool useCache)
		{
			// The as cast gives null rather than throwing if the base returns some other type for
			// this key.
			return ApplicationConfiguration.Instance(thisType, useCache) as WeblogConfiguration;
		}

		protected override string ConfigSection
		{
			// Path of the configuration node: the Weblog element under CommunityServer.
			get { return "CommunityServer/Weblog"; }
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Weblog; }
		}

		protected override void Initialize(XmlNode node)
		{
			// The base runs first even for a null node. A null node then returns early, so every
			// field below keeps its default.
			base.Initialize(node);
			if (node == null)
				return;

			// SelectSingleNode gives null when there is no AttachmentSettings child. If the
			// conversion result is null or not a WeblogAttachmentSettings, the as cast yields null
			// and the setter keeps the current instance.
			XmlNode fileNode = node.SelectSingleNode("AttachmentSettings");
			AttachmentSettings = Serializer.ConvertToObject(fileNode, typeof(WeblogAttachmentSettings)) as WeblogAttachmentSettings;

			// Each line below reads one attribute by its exact, case-sensitive name and overwrites
			// the field only when the attribute is present. int.Parse and bool.Parse throw on
			// malformed text, so enableRss="1" or blogFilesMaxSize="1,024" fails the whole read
			// instead of falling back to the default.
			XmlAttributeCollection col = node.Attributes;
			XmlAttribute xn;
			xn = col["aggregatePostCount"]; if (xn != null) _aggregatePostCount = int.Parse(xn.Value);
			xn = col["aggregatePostSize"]; if (xn != null) _aggregatePostSize = int.Parse(xn.Value);
			xn = col["truncateAggregatePost"]; if (xn != null) _truncateAggregatePost = bool.Parse(xn.Value);
			xn = col["individualPostCount"]; if (xn != null) _individualPostCount = int.Parse(xn.Value);
			xn = col["rssCacheWindowInSeconds"]; if (xn != null) _rssCacheWindowInSeconds = int.Parse(xn.Value);
			xn = col["defaultAggregateTags"]; if (xn != null) _defaultAggregateTags = xn.Value;
			xn = col["defaultGroupID"]; if (xn != null) _defaultGroupID = int.Parse(xn.Value);
			xn = col["defaultApplicationKey"]; if (xn != null) _defautApplicationKey = xn.Value;
			xn = col["defaultPingServices"]; if (xn != null) _defaultPingServices = xn.Value;
			xn = col["defaultTheme"]; if (xn != null) _defaultTheme = xn.Value;
			xn = col["themeLocation"]; if (xn != null) _themeLocation = xn.Value;
			xn = col["enableAutoCreate"]; if (xn != null) _enableAutoCreate = bool.Parse(xn.Value);
			xn = col["createBlogDirectories"]; if (xn != null) _createBlogDirectories = bool.Parse(xn.Value);
			// Kept raw; CanCreateBlogs splits it on each call.
			xn = col["createBlogsRoles"]; if (xn != null) _createBlogsRoles = xn.Value;
			xn = col["enableBlogEmailSubscriptions"]; if (xn != null) _enableBlogEmailSubscriptions = bool.Parse(xn.Value);
			xn = col["enableCrossPosting"]; if (xn != null) _enableCrossPosting = bool.Parse(xn.Value);
			xn = col["enableRawHeadEditing"]; if (xn != null) _enableRawHeadEditing = bool.Parse(xn.Value);
			xn = col["noFollow"]; if (xn != null) _noFollow = bool.Parse(xn.Value);
			xn = col["enableCommentRedirects"]; if (xn != null) _enableCommentRedirects = bool.Parse(xn.Value);
			xn = col["contactAutoModerateScore"]; if (xn != null) _contactAutoModerateScore = int.Parse(xn.Value);
			xn = col["enableBlogFileStorage"]; if (xn != null) _enableBlogFileStorage = bool.Parse(xn.Value);
			xn = col["blogFileStorageExtensions"]; if (xn != null) _blogFileStorageExtensions = xn.Value;
			xn = col["blogFileStorageHiddenFiles"]; if (xn != null) _blogFileStorageHiddenFiles = xn.Value;
			xn = col["blogFilesMaxSize"]; if (xn != null) _blogFilesMaxSize = int.Parse(xn.Value);
			xn = col["blogFilesQuota"]; if (xn != null) _blogFilesQuota = int.Parse(xn.Value);
			xn = col["scorePosts"]; if (xn != null) _scorePosts = bool.Parse(xn.Value);
			xn = col["postsToScore"]; if (xn != null) _postsToScore = int.Parse(xn.Value);
			// The four factors are parsed with the invariant culture, so "0.5" means one half on
			// every server. A comma counts as a thousands separator there, so "0,5" parses as 5.
			xn = col["dateScoreFactor"]; if (xn != null) _dateScoreFactor = double.Parse(xn.Value, System.Globalization.CultureInfo.InvariantCulture);
			xn = col["commentScoreFactor"]; if (xn != null) _commentScoreFactor = double.Parse(xn.Value, System.Globalization.CultureInfo.InvariantCulture);
			xn = col["ratingScoreFactor"]; if (xn != null) _ratingScoreFactor = double.Parse(xn.Value, System.Globalization.CultureInfo.InvariantCulture);
			xn = col["viewScoreFactor"]; if (xn != null) _viewScoreFactor = double.Parse(xn.Value, System.Globalization.CultureInfo.InvariantCulture);
			// These attributes back the properties the web services use. Their place after the
			// others does not matter, since each line writes only its own field.
			xn = col["allowNew"]; if (xn != null) _allowNew = bool.Parse(xn.Value);
			xn = col["authenticateOnSectionNotFound"]; if (xn != null) _authenticateOnSectionNotFound = bool.Parse(xn.Value);
			xn = col["baseTheme"]; if (xn != null) _baseTheme = xn.Value;
			xn = col["blogEmailSubscriptionTimeFrequency"]; if (xn != null) _blogEmailSubscriptionTimeFrequency = int.Parse(xn.Value);
			xn = col["disabled"]; if (xn != null) _disabled = bool.Parse(xn.Value);
			xn = col["disableSecurityFilter"]; if (xn != null) _disableSecurityFilter = bool.Parse(xn.Value);
			xn = col["enableAtom"]; if (xn != null) _enableAtom = bool.Parse(xn.Value);
			xn = col["enableRss"]; if (xn != null) _enableRss = bool.Parse(xn.Value);
			xn = col["enableSkinCache"]; if (xn != null) _enableSkinCache = bool.Parse(xn.Value);
			xn = col["enableThemes"]; if (xn != null) _enableThemes = bool.Parse(xn.Value);
			xn = col["enableThemeConfiguration"]; if (xn != null) _enableThemeConfiguration = bool.Parse(xn.Value);
			xn = col["fileOnly"]; if (xn != null) _fileOnly = bool.Parse(xn.Value);
			xn = col["isCached"]; if (xn != null) _isCached = bool.Parse(xn.Value);
			xn = col["isLocked"]; if (xn != null) _isLocked = bool.Parse(xn.Value);
			xn = col["rollerEnabled"]; if (xn != null) _rollerEnabled = bool.Parse(xn.Value);
			xn = col["servicePostCountLimit"]; if (xn != null) _servicePostCountLimit = int.Parse(xn.Value);
		}

		/// <summary>Blog administrators may always create blogs; others when in one of the createBlogsRoles (';' separated).</summary>
		public bool CanCreateBlogs(User user)
		{
			// Null or anonymous users are refused before any role check.
			if (user == null || user.IsAnonymous)
				return false;
			// Blog administrators pass regardless of createBlogsRoles.
			if (user.IsBlogAdministrator)
				return true;
			// An empty role list grants nobody else. The split accepts ',' as well as ';' but does
			// not trim, so "Editors; Staff" yields "Editors" and " Staff" with its leading space;
			// the empty entry in "a;;b" is dropped.
			return !Globals.IsNullorEmpty(_createBlogsRoles) && user.IsInRoles(_createBlogsRoles.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries));
		}

		[ReadFromConfigurationFileOnly]
		public WeblogAttachmentSettings AttachmentSettings
		{
			get { return _attachmentSettings; }
			set { if (value != null) _attachmentSettings = value; }
		}

		/// <summary>
		/// The plain properties below read and write their fields directly. Setting one changes
		/// only this object; nothing in this class writes it back to the file.
		/// </summary>
		public bool AllowNew { get { return _allowNew; } set { _allowNew = value; } }
		public bool AuthenticateOnSectionNotFound { get { return _authenticateOnSectionNotFound; } set { _authenticateOnSectionNotFound = value; } }
		public string BaseTheme { get { return _baseTheme; } set { _baseTheme = value; } }
		public int BlogEmailSubscriptionTimeFrequency { get { return _blogEmailSubscriptionTimeFrequency; } set { _blogEmailSubscriptionTimeFrequency = value; } }
		public bool Disabled { get { return _disabled; } set { _disabled = value; } }
		public bool DisableSecurityFilter { get { return _disableSecurityFilter; } set { _disableSecurityFilter = value; } }
		public bool EnableAtom { get { return _enableAtom; } set { _enableAtom = value; } }
		public bool EnableRss { get { return _enableRss; } set { _enableRss = value; } }
		public bool EnableSkinCache { get { return _enableSkinCache; } set { _enableSkinCache = value; } }
		public bool EnableThemes { get { return _enableThemes; } set { _enableThemes = value; } }
		/// <summary>Whether blog owners may change their theme's configurable options.</summary>
		public bool EnableThemeConfiguration { get { return _enableThemeConfiguration; } set { _enableThemeConfiguration = value; } }
		public bool FileOnly { get { return _fileOnly; } set { _fileOnly = value; } }
		public bool IsCached { get { return _isCached; } set { _isCached = value; } }
		public bool IsLocked { get { return _isLocked; } set { _isLocked = value; } }
		public bool RollerEnabled { get { return _rollerEnabled; } set { _rollerEnabled = value; } }
		public int ServicePostCountLimit { get { return _servicePostCountLimit; } set { _servicePostCountLimit = value; } }
		public int AggregatePostCount { get { return _aggregatePostCount; } set { _aggregatePostCount = value; } }
		public int AggregatePostSize { get { return _aggregatePostSize; } set { _aggregatePostSize = value; } }
		public bool TruncateAggregatePost { get { return _truncateAggregatePost; } set { _truncateAggregatePost = value; } }
		public int IndividualPostCount { get { return _individualPostCount; } set { _individualPostCount = value; } }
		public int RssCacheWindowInSeconds { get { return _rssCacheWindowInSeconds; } set { _rssCacheWindowInSeconds = value; } }

		/// <summary>Tags the aggregate feeds/lists are limited to (comma separated in the file).</summary>
		public string[] DefaultAggregateTags
		{
			// Split anew on every read, on ',' or ';' with empty entries dropped: "news;;tech,"
			// gives news and tech. The setter rejoins with ',' and maps null to the empty string,
			// so assigning null reads back as an empty array.
			get { return _defaultAggregateTags.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries); }
			set { _defaultAggregateTags = value == null ? string.Empty : string.Join(",", value); }
		}

		public bool HasAggregateTags
		{
			// True only when at least one non-empty entry remains, so an attribute of just ",;"
			// counts as no tags.
			get { return DefaultAggregateTags.Length > 0; }
		}

		public int DefaultGroupID { get { return _defaultGroupID; } set { _defaultGroupID = value; } }
		/// <summary>The blog shown where a page names none.</summary>
		public string DefautApplicationKey { get { return _defautApplicationKey; } set { _defautApplicationKey = value; } }

		/// <summary>Ping services for blogs that keep none of their own (comma separated in the file).</summary>
		public string[] DefaultPingServices
		{
			// Splits on commas, semicolons, line breaks and spaces, so "p1 p2,p3" gives three
			// entries. The setter rejoins with ',' only.
			get { return _defaultPingServices.Split(new char[] { ',', ';', '\n', '\r', ' ' }, StringSplitOptions.RemoveEmptyEntries); }
			set { _defaultPingServices = value == null ? string.Empty : string.Join(",", value); }
		}

		public string DefaultTheme { get { return _defaultTheme; } set { _defaultTheme = value; } }
		public string ThemeLocation { get { return _themeLocation; } set { _themeLocation = value; } }
		public bool EnableAutoCreate { get { return _enableAutoCreate; } set { _enableAutoCreate = value; } }
		public bool CreateBlogDirectories { get { return _createBlogDirectories; } set { _createBlogDirectories = value; } }
		public bool EnableBlogEmailSubscriptions { get { return _enableBlogEmailSubscriptions; } set { _enableBlogEmailSubscriptions = value; } }
		public bool EnableCrossPosting { get { return _enableCrossPosting; } set { _enableCrossPosting = value; } }
		public bool EnableRawHeadEditing { get { return _enableRawHeadEditing; } set { _enableRawHeadEditing = value; } }
		public bool NoFollow { get { return _noFollow; } set { _noFollow = value; } }
		/// <summary>Commenters' links go through the site's redirect page instead of straight out.</summary>
		public bool EnableCommentRedirects { get { return _enableCommentRedirects; } set { _enableCommentRedirects = value; } }
		public int ContactAutoModerateScore { get { return _contactAutoModerateScore; } set { _contactAutoModerateScore = value; } }
		public bool EnableBlogFileStorage { get { return _enableBlogFileStorage; } set { _enableBlogFileStorage = value; } }
		/// <summary>
		/// Kept as the single comma-separated string from the file; this class never splits it.
		/// </summary>
		public string BlogFileStorageExtensions { get { return _blogFileStorageExtensions; } set { _blogFileStorageExtensions = value; } }
		public string BlogFileStorageHiddenFiles { get { return _blogFileStorageHiddenFiles; } set { _blogFileStorageHiddenFiles = value; } }
		/// <summary>Largest upload to a blog's file store, in KB.</summary>
		public int BlogFilesMaxSize { get { return _blogFilesMaxSize; } set { _blogFilesMaxSize = value; } }
		/// <summary>Total size of a blog's file store, in KB; 0 = no limit.</summary>
		public int BlogFilesQuota { get { return _blogFilesQuota; } set { _blogFilesQuota = value; } }
		/// <summary>
		/// The scoring switch and its inputs. The four factors below are the only settings read
		/// with an explicit culture.
		/// </summary>
		public bool ScorePosts { get { return _scorePosts; } set { _scorePosts = value; } }
		public int PostsToScore { get { return _postsToScore; } set { _postsToScore = value; } }
		public double DateScoreFactor { get { return _dateScoreFactor; } set { _dateScoreFactor = value; } }
		public double CommentScoreFactor { get { return _commentScoreFactor; } set { _commentScoreFactor = value; } }
		public double RatingScoreFactor { get { return _ratingScoreFactor; } set { _ratingScoreFactor = value; } }
		public double ViewScoreFactor { get { return _viewScoreFactor; } set { _viewScoreFactor = value; } }
	}
}
