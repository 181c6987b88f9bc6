/*
 * Holds the site-wide settings as one serializable object. Most members are plain get/set pairs
 * over private fields, and the field initializers give the values a freshly constructed instance
 * starts with. A few getters do more. SiteUrl, DefaultTheme and CreateHubsRoles fill themselves in
 * lazily, and SiteUrl also persists what it derives through SiteSettingsManager.Save. The username
 * and regex members clamp or normalize what they hold. SiteDomain, SiteDomainUrl and
 * SiteDomainHostUrl form a chain in which each value is derived from the one before, and the last
 * two are cached on first read. Mail gateway accounts live in a list that is carried in and out
 * through the HTML-encoded AccountsXml string, because the list property itself is XmlIgnore.
 */
using System;
using System.Xml;
using System.Security;
using System.Web;
using System.Web.Mail;
using System.Resources;
using System.Configuration;
using System.Collections.Generic;
using Valbeto.Common.Components;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.Configuration;
using Valbeto.DynamicConfiguration.Components;
using Configuration = CommunityServer.Configuration;
using XmlConfiguration = CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// Serializable allows runtime serialization of the whole object graph. The XmlIgnore
	/// attributes further down only matter to XmlSerializer, which reads and writes public
	/// read/write properties only. So get-only members such as SiteDomainUrl, SiteDomainHostUrl and
	/// AuthenticationType never reach the XML, and the XML element names follow the property names,
	/// not the field names.
	/// </summary>
	[Serializable]
	public class SiteSettings
	{
		#region Private Member Variables
		/// <summary>
		/// Starts at 1. Because SettingsID is XmlIgnore, an instance rebuilt from XML keeps this 1
		/// until the caller assigns the real ID.
		/// </summary>
		private int		settingsID					= 1;
		/// <summary>
		/// These are custom .NET format strings. "h:mm tt" renders 14:05 as 2:05 PM. "d MMM yyyy"
		/// renders day 5 of March as "5 Mar" followed by the four-digit year.
		/// </summary>
		private string	defaultTimeFormat			= "h:mm tt";
		private bool	defaultEnableEmail			= true;
		private bool	defaultEnableAnonymousUserTracking = true;
		private bool	defaultEnableAnonymousUserPosting = true;
		private string	defaultDateFormat			= "d MMM yyyy";
		private string	defaultSiteDescription      = "The platform that enables you to build rich, interactive communities";
		private bool	_enableSiteDescription      = true;
		/// <summary>
		/// Empty on purpose. The DefaultTheme getter treats null or empty as "not chosen" and then
		/// copies the theme from CSConfiguration.
		/// </summary>
		private string  defaultTheme				= string.Empty;
		private string	defaultSiteName				= "Community Server";
		private string	defaultSmtpServer			= "localhost";
		private int		defaultTimezoneOffset		=-8;
		private int		defaultAnonymousCookieExpiration = 20;
		private string	defaultAnonymousCookieName	= "CSAnonymous";
		private string	defaultCookieDomain			= "localhost";
		private int		defaultAnonymousUserOnlineTimeWindow = 30;
		private int		defaultAvatarHeight			= 80;
		private int		defaultAvatarWidth			= 80;
		private int		defaultRoleCookieExpiration = 20;
		private string	defaultRoleCookieName		= "CSRoles";
		private bool	defaultEnableAvatars        = true;
		private string	defaultUserAvatarUrl		= "~/utility/anonymous.gif";
		private bool	defaultEnableUploadedAvatars = true;
		private bool	defaultEnableSelectableAvatars = true;
		private bool	defaultEnableRoleCookie		= true;
		private bool	defaultEnableVersionCheck		= true;
		private ThreadDateFilterMode threadDateFilter = ThreadDateFilterMode.TwoMonths;
		private string	defaultSmtpServerUserName	= "";
		private string	defaultSmtpServerPassword	= "";
		private string	defaultSmtpPortNumber		= "";
		/// <summary>
		/// There is no initializer, so this starts at the enum's zero value. The same holds for the
		/// two DisplayLevel fields, fromAdressType and postingActivityDisplay.
		/// </summary>
		private SearchMode defaultSearchMode;
		private bool	defaultEnableAutoPostDelete	= false;
		private bool	defaultEnableAutoUserDelete = false;
		private bool	defaultEnableDebugMode		= false;
		private bool	defaultEnableEmoticons		= false;
		private bool	defaultEnableRemoteAvatars	= false;
		private bool	smtpServerUsingNtlm			= false;
		private bool	smtpServerUsingSsl			= false;
		private bool	defaultSmtpServerRequiredLogin = false;
		private string	defaultNewUserFriends		= "";
		private bool	enableDefaultRole			= true;
		/// <summary>
		/// There is no initializer, so a new instance starts with an empty Guid until PublicSiteKey
		/// is set. That property is XmlIgnore, so it is never restored from XML.
		/// </summary>
		private Guid	siteKey;
		/// <summary>
		/// Each construction draws a new random Guid. When XmlSerializer rebuilds an instance, it
		/// first gets a fresh key and then overwrites it if the XML carries a SecureKey element.
		/// </summary>
		private Guid	secureKey					= Guid.NewGuid();
		/// <summary>
		/// Despite the "default" prefix, this field and the others named like it hold the live
		/// value behind a public property. For example, EnablePointSystem reads and writes this
		/// field directly, and PointsPostFactor uses defaultPointsPostFactor.
		/// </summary>
		private bool	defaultEnablePointSystem	= false;
		private DisplayLevel	defaultPointsPostDisplayLevel;
		private DisplayLevel	defaultPointsUserDisplayLevel;
		private int		defaultWikiCommentsFactor	= 5;
		private int		defaultWikiEditsFactor		= 20;
		private int		defaultWikiNewPageFactor	= 40;
		private int		defaultPointsPostFactor		= 5;
		private int		defaultPointsReplyFactor	= 15;
		private int		defaultPointsReplierFactor	= 0;
		private int		defaultPointsVerifiedAnswerFactor	= 20;
		private int		defaultPointsRatingFactor	= 6;
		private int		defaultPointsDownloadFactor = 0;
		private int		defaultPointsDownloaderFactor	= 5;
		private int		defaultPointsFavoritePostFactor	= 0;
		private int		defaultPointsFavoriteUserFactor	= 100;
		private int		defaultPointsRaterFactor	= 1;
		private bool	enableSecureSyndication		= false;
		private bool	enableRssSearch				= false;
		private bool	requireAuthenticationForProfiles = false;
		private bool	enableDisplayNames			= true;
		private bool	enableEula					= true;
		private bool    enableSectionLocalization	= false;
		private string	termsOfServiceUrl;
		private bool	enableUserToUserEmail		= false;
		private bool    enableSilverlightForWmv     = false;
		private bool    enableFlashForMp3           = true;
		private bool    enableSilverlightForWma     = true;
		private FromAddressType fromAdressType;
		private bool	requireFriendRequestMessage	= true;
		private string	defaultFriendRequestMessage = string.Empty;
		private bool	enableWelcomeMessage		= true;
		private string  welcomeMessageSubject		= "Welcome to the community";
		private string  welcomeMessageAuthorUsername= "";
		/// <summary>
		/// The body carries three numbered composite-format placeholders, {0} through {2}. Whatever
		/// formats it must supply three arguments, and literal braces added to the text would need
		/// doubling.
		/// </summary>
		private string  welcomeMessageBody			= "{0}, while browsing the community, don’t forget to visit your {2}, where you can {1} to add a bio and signature and configure your site options. <br/><br/>Happy connecting!";
		private bool	enableActivityLogging		= true;
		/// <summary>
		/// These two flags default to false, unlike the other activity-message flags. So activity
		/// ids 17 and 18 report disabled on a fresh instance.
		/// </summary>
		private bool	enableActivityMessageNewUserFile	= false;
		private bool	enableActivityMessageNewUserFolder	= false;
		private bool    enableConversations         = true;
		private string	nntpServerLocation			="";
		private bool	enableActivityMessageNewProfileAnnouncement = true;
		private bool	enableActivityMessageNewProfileComment	= true;
		private bool	enableActivityMessageNewUser	= true;
		private bool	enableActivityMessageNewBlog	= true;
		private bool	enableActivityMessageNewBlogPost= true;
		private bool	enableActivityMessageNewBlogComment	= true;
		private bool	enableActivityMessageNewForum	= true;
		private bool	enableActivityMessageNewForumThread = true;
		private bool	enableActivityMessageNewForumPost	= true;
		private bool	enableActivityMessageNewMediaGallery	= true;
		private bool	enableActivityMessageNewMediaGalleryPost	= true;
		private bool	enableActivityMessageNewMediaGalleryComment	= true;
		private bool	enableActivityMessageNewGroup	= true;
		private bool	enableActivityMessageNewGroupMember	= true;
		private bool	enableActivityMessageNewFriendship	= true;
		private bool	enableActivityMessageNewGroupPage	= true;
		private bool	enableActivityMessageNewUserAvatar	= true;
		private bool	enableActivityMessageNewWikiPage	= true;
		private bool	enableActivityMessageUpdatedWikiPage	= true;
		private bool	enableActivityMessageNewWikiPageComment	= true;
		private bool	enableActivityMessageThirdPartyMessageType	= true;
		private bool	enableActivityMessageStatus	= true;
		private int		_SiteSettingsCacheWindowInMinutes = 15;
		private string	_SearchMetaDescription = string.Empty;
		private string	_SearchMetaKeywords = string.Empty;
		private bool	_EnableBirthdays = false;
		private string  _Copyright = string.Empty;
		private string	_SiteUrl = string.Empty;
		private string	_AdminEmailAddress = string.Empty;
		private string  _CompanyName = string.Empty;
		private string  _CompanyContactUs = string.Empty;
		private string  _CompanyFaxNumber = string.Empty;
		private string  _CompanyAddress = string.Empty;
		private int		_RssCacheWindowInSeconds	= 90;
		private bool	_EnablePublicMemberList	= true;
		private bool	_EnableCurrentTime	= true;
		private bool	_EnableSiteStatistics	= true;
		private bool	_EnableWhoIsOnline	= true;
		/// <summary>
		/// Null means "use the built-in list". The CreateHubsRoles getter replaces null with its
		/// two default roles on first read.
		/// </summary>
		private string[] _createHubsRoles = null;
		#endregion

		/// <summary>
		/// Maps a numeric activity message type id onto the matching enable flag. Ids 1 through 24
		/// each select one flag. For example, 9 returns enableActivityMessageNewForumPost, which is
		/// true by default, while 17 returns enableActivityMessageNewUserFile, which is false by
		/// default. Adding a new type needs a new field, a new property and a new case here.
		/// Otherwise the new id falls through to false.
		/// </summary>
		public bool IsActivityMessageTypeEnabled(int activityMessageTypeId)
		{
			switch(activityMessageTypeId)
			{
				case 1:
					return this.enableActivityMessageNewProfileAnnouncement;
				case 2:
					return this.enableActivityMessageNewProfileComment;

				case 3:
					return this.enableActivityMessageNewUser;

				case 4:
					return this.enableActivityMessageNewBlog;
				case 5:
					return this.enableActivityMessageNewBlogPost;
				case 6:
					return this.enableActivityMessageNewBlogComment;

				case 7:
					return this.enableActivityMessageNewForum;
				case 8:
					return this.enableActivityMessageNewForumThread;
				case 9:
					return this.enableActivityMessageNewForumPost;

				case 10:
					return this.enableActivityMessageNewMediaGallery;
				case 11:
					return this.enableActivityMessageNewMediaGalleryPost;
				case 12:
					return this.enableActivityMessageNewMediaGalleryComment;

				case 13:
					return this.enableActivityMessageNewGroup;
				case 14:
					return this.enableActivityMessageNewGroupMember;

				case 15:
					return this.enableActivityMessageNewFriendship;
				case 16:
					return this.enableActivityMessageNewGroupPage;
				case 17:
					return this.enableActivityMessageNewUserFile;
				case 18:
					return this.enableActivityMessageNewUserFolder;


				case 19 :
					return this.enableActivityMessageNewUserAvatar;

				case 20 :
					return this.enableActivityMessageNewWikiPage;
				case 21 :
					return this.enableActivityMessageUpdatedWikiPage;
				case 22 :
					return this.enableActivityMessageNewWikiPageComment;

				case 23:
					return this.enableActivityMessageThirdPartyMessageType;
				case 24:
					return this.enableActivityMessageStatus;

				// Any id outside 1 to 24, including 0 and negative values, is treated as disabled
				// rather than raising an error.
				default:
					return false;
			}
		}

		/// <summary>
		/// Each property in this run exposes one of the flags that IsActivityMessageTypeEnabled
		/// reads. Setting EnableActivityMessageNewProfileAnnouncement to false therefore makes the
		/// switch return false for id 1.
		/// </summary>
		public bool EnableActivityMessageNewProfileAnnouncement
		{
			get{ return enableActivityMessageNewProfileAnnouncement;}
			set{ enableActivityMessageNewProfileAnnouncement = value;}
		}

		public bool EnableActivityMessageNewProfileComment
		{
			get{ return enableActivityMessageNewProfileComment;}
			set{ enableActivityMessageNewProfileComment = value;}
		}

		public bool EnableActivityMessageNewUser
		{
			get{ return enableActivityMessageNewUser;}
			set{ enableActivityMessageNewUser = value;}
		}

		public bool EnableActivityMessageNewBlog
		{
			get{ return enableActivityMessageNewBlog;}
			set{ enableActivityMessageNewBlog = value;}
		}

		public bool EnableActivityMessageNewBlogPost
		{
			get{ return enableActivityMessageNewBlogPost;}
			set{ enableActivityMessageNewBlogPost = value;}
		}

		public bool EnableActivityMessageNewBlogComment
		{
			get{ return enableActivityMessageNewBlogComment;}
			set{ enableActivityMessageNewBlogComment = value;}
		}


		public bool EnableActivityMessageNewForum
		{
			get{ return enableActivityMessageNewForum;}
			set{ enableActivityMessageNewForum = value;}
		}

		public bool EnableActivityMessageNewForumThread
		{
			get{ return enableActivityMessageNewForumThread;}
			set{ enableActivityMessageNewForumThread = value;}
		}

		public bool EnableActivityMessageNewForumPost
		{
			get{ return enableActivityMessageNewForumPost;}
			set{ enableActivityMessageNewForumPost = value;}
		}

		
		public bool EnableActivityMessageNewMediaGallery
		{
			get{ return enableActivityMessageNewMediaGallery;}
			set{ enableActivityMessageNewMediaGallery = value;}
		}

		public bool EnableActivityMessageNewMediaGalleryPost
		{
			get{ return enableActivityMessageNewMediaGalleryPost;}
			set{ enableActivityMessageNewMediaGalleryPost = value;}
		}

		public bool EnableActivityMessageNewMediaGalleryComment
		{
			get{ return enableActivityMessageNewMediaGalleryComment;}
			set{ enableActivityMessageNewMediaGalleryComment = value;}
		}


		public bool EnableActivityMessageNewGroup
		{
			get{ return enableActivityMessageNewGroup;}
			set{ enableActivityMessageNewGroup = value;}
		}

		public bool EnableActivityMessageNewGroupMember
		{
			get{ return enableActivityMessageNewGroupMember;}
			set{ enableActivityMessageNewGroupMember = value;}
		}

		public bool EnableActivityMessageNewFriendship
		{
			get{ return enableActivityMessageNewFriendship;}
			set{ enableActivityMessageNewFriendship = value;}
		}
		

		public bool EnableActivityMessageNewGroupPage
		{
			get{ return enableActivityMessageNewGroupPage;}
			set{ enableActivityMessageNewGroupPage = value;}
		}

		public bool EnableActivityMessageNewUserFile
		{
			get{ return enableActivityMessageNewUserFile;}
			set{ enableActivityMessageNewUserFile = value;}
		}
		public bool EnableActivityMessageNewUserFolder
		{
			get{ return enableActivityMessageNewUserFolder;}
			set{ enableActivityMessageNewUserFolder = value;}
		}
		

		public bool EnableActivityMessageNewUserAvatar
		{
			get{ return enableActivityMessageNewUserAvatar;}
			set{ enableActivityMessageNewUserAvatar = value;}
		}

		public bool EnableActivityMessageNewWikiPage
		{
			get{ return enableActivityMessageNewWikiPage;}
			set{ enableActivityMessageNewWikiPage = value;}
		}

		public bool EnableActivityMessageUpdatedWikiPage
		{
			get{ return enableActivityMessageUpdatedWikiPage;}
			set{ enableActivityMessageUpdatedWikiPage = value;}
		}

		public bool EnableActivityMessageNewWikiPageComment
		{
			get{ return enableActivityMessageNewWikiPageComment;}
			set{ enableActivityMessageNewWikiPageComment = value;}
		}

		public bool EnableActivityMessageThirdPartyMessageType
		{
			get{ return enableActivityMessageThirdPartyMessageType;}
			set{ enableActivityMessageThirdPartyMessageType = value;}
		}

		public bool EnableActivityMessageStatus
		{
			get{ return enableActivityMessageStatus;}
			set{ enableActivityMessageStatus = value;}
		}
		
		/// <summary>
		/// Allow Silverlight to be used for listening to WMV files
		/// </summary>
		public bool EnableSilverlightForWmv
		{
			get{ return enableSilverlightForWmv;}
			set{ enableSilverlightForWmv = value;}
		}

		/// <summary>
		/// Allow Flash to be used for MP3s
		/// </summary>
		public bool EnableFlashForMp3
		{
			get
			{
				return enableFlashForMp3;
			}
			set
			{
				enableFlashForMp3 = value;
			}
		}

		/// <summary>
		/// Allow Silverlight to be used for listening to WMA files
		/// </summary>
		public bool EnableSilverlightForWma
		{
			get
			{
				return enableSilverlightForWma;
			}
			set
			{
				enableSilverlightForWma = value;
			}
		}

		public bool EnableWelcomeMessage
		{
			get{ return enableWelcomeMessage;}
			set{ enableWelcomeMessage = value;}
		}

		public string WelcomeMessageSubject
		{
			get{ return welcomeMessageSubject;}
			set{ welcomeMessageSubject = value;}
		}

		public string WelcomeMessageAuthorUsername
		{
			get{ return welcomeMessageAuthorUsername;}
			set{ welcomeMessageAuthorUsername = value;}
		}

		public string WelcomeMessageBody
		{
			get{ return welcomeMessageBody;}
			set{ welcomeMessageBody = value;}
		}

		

		public	bool	EnableActivityLogging
		{
			get{ return enableActivityLogging;}
			set{ enableActivityLogging = value;}
		}
		public bool EnableConversations
		{
			get{ return enableConversations;}
			set{ enableConversations = value;}
		}
		public	bool	EnableUserToUserEmail
		{
			get{ return enableUserToUserEmail;}
			set{ enableUserToUserEmail = value;}
		}

		public	string	TermsOfServiceUrl
		{
			get{ return termsOfServiceUrl;}
			set{ termsOfServiceUrl = value;}
		}
		public	bool	EnableEula
		{
			get{ return enableEula;}
			set{ enableEula = value;}
		}

		public	bool	EnableSectionLocalization
		{
			get {return enableSectionLocalization;}
			set{ enableSectionLocalization = value;}
		}

		public	bool  	EnableDisplayNames
		{
			get{ return enableDisplayNames;}
			set{ enableDisplayNames = value;}
		}

		public	bool	RequireAuthenticationForProfiles
		{
			get{ return requireAuthenticationForProfiles;}
			set{ requireAuthenticationForProfiles = value;}
		}

		public	string	NntpServerLocation
		{
			get{ return nntpServerLocation;}
			set{ nntpServerLocation = value;}
		}

		public	FromAddressType FromAdressType
		{
			get{ return fromAdressType;}
			set{ fromAdressType = value;}
		}

		/// <summary>
		/// The public name differs from the backing field's name. XmlSerializer writes the property
		/// name, so the field can be renamed freely but the property cannot without changing stored
		/// XML.
		/// </summary>
		public bool EnablePointSystem
		{
			get{ return defaultEnablePointSystem;}
			set{ defaultEnablePointSystem = value;}
		}
		public DisplayLevel PointsPostDisplayLevel
		{
			get{ return defaultPointsPostDisplayLevel;}
			set{ defaultPointsPostDisplayLevel = value;}
		}
		public DisplayLevel PointsUserDisplayLevel
		{
			get{ return defaultPointsUserDisplayLevel;}
			set{ defaultPointsUserDisplayLevel = value;}
		}
		/// <summary>
		/// Point factor for contributing a wiki comment
		/// </summary>
		public int WikiCommentsFactor
		{
			get{ return defaultWikiCommentsFactor;}
			set{ defaultWikiCommentsFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a wiki edit
		/// </summary>
		public int WikiEditsFactor
		{
			get{ return defaultWikiEditsFactor;}
			set{ defaultWikiEditsFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a new wiki page
		/// </summary>
		public int WikiNewPageFactor
		{
			get{ return defaultWikiNewPageFactor;}
			set{ defaultWikiNewPageFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a forum thread/post/reply
		/// </summary>
		public int PointsPostFactor
		{
			get{ return defaultPointsPostFactor;}
			set{ defaultPointsPostFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a forum reply
		/// </summary>
		public int PointsReplyFactor
		{
			get{ return defaultPointsReplyFactor;}
			set{ defaultPointsReplyFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a forum answer/reply
		/// </summary>
		public int PointsReplierFactor
		{
			get{ return defaultPointsReplierFactor;}
			set{ defaultPointsReplierFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a verified answer
		/// </summary>
		public int PointsVerifiedAnswerFactor
		{
			get{ return defaultPointsVerifiedAnswerFactor;}
			set{ defaultPointsVerifiedAnswerFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a rating
		/// </summary>
		public int PointsRatingFactor
		{
			get{ return defaultPointsRatingFactor;}
			set{ defaultPointsRatingFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a file download
		/// </summary>
		public int PointsDownloadFactor
		{
			get{ return defaultPointsDownloadFactor;}
			set{ defaultPointsDownloadFactor = value;}
		}
		/// <summary>
		/// Point factor for downloading/rating a file
		/// </summary>
		public int PointsDownloaderFactor
		{
			get{ return defaultPointsDownloaderFactor;}
			set{ defaultPointsDownloaderFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a favorite 
		/// </summary>
		public int PointsFavoritePostFactor
		{
			get{ return defaultPointsFavoritePostFactor;}
			set{ defaultPointsFavoritePostFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a favorite user
		/// </summary>
		public int PointsFavoriteUserFactor
		{
			get{ return defaultPointsFavoriteUserFactor;}
			set{ defaultPointsFavoriteUserFactor = value;}
		}
		/// <summary>
		/// Point factor for contributing a rating
		/// </summary>
		public int PointsRaterFactor
		{
			get{ return defaultPointsRaterFactor;}
			set{ defaultPointsRaterFactor = value;}
		}

		public bool EnableDefaultRole
		{
			get{ return enableDefaultRole;}
			set{ enableDefaultRole = value;}
		}
		public int SiteSettingsCacheWindowInMinutes
		{
			get{ return _SiteSettingsCacheWindowInMinutes;}
			set{ _SiteSettingsCacheWindowInMinutes = value;}
		}

		public string SearchMetaDescription
		{
			get{ return _SearchMetaDescription;}
			set{ _SearchMetaDescription = value;}
		}

		public string SearchMetaKeywords
		{
			get{ return _SearchMetaKeywords;}
			set{ _SearchMetaKeywords = value;}
		}

		public string Copyright
		{
			get{ return _Copyright;}
			set{ _Copyright = value;}
		}

		/// <summary>
		/// Derives the site URL on demand when nothing has been stored. A read can therefore have
		/// the side effect of saving the whole settings object.
		/// </summary>
		public string SiteUrl
		{
			get
			{
				// Derivation runs only when the field is exactly the empty string and a request is
				// in progress. Outside a request, HttpContext.Current is null and the empty string
				// comes back unchanged. A null value fails the empty-string test and is returned
				// as null.
				if (_SiteUrl == string.Empty && HttpContext.Current != null)
				{
					// Built from the current request's URL plus the application path. The stored
					// value therefore reflects whatever host name the first request after an empty
					// value used.
					_SiteUrl = Globals.HostPath(HttpContext.Current.Request.Url) + Globals.ApplicationPath;
					// Persisting here makes the derived URL stick. Later reads, including from
					// code running without an HttpContext, then see a value instead of an empty
					// string.
					SiteSettingsManager.Save(this);
				}

				return _SiteUrl;
			}
			// Assigning string.Empty re-arms the derivation on the next read made during a
			// request.
			set{ _SiteUrl = value;}
		}

		public string DefaultNewUserFriends
		{
			get{ return defaultNewUserFriends;}
			set{ defaultNewUserFriends = value;}
		}
		public string AdminEmailAddress
		{
			get{ return _AdminEmailAddress;}
			set{ _AdminEmailAddress = value;}
		}
		[Obsolete]
		public string CompanyName
		{
			get{ return _CompanyName;}
			set{ _CompanyName = value;}
		}

		[Obsolete]
		public string CompanyContactUs
		{
			get{ return _CompanyContactUs;}
			set{ _CompanyContactUs = value;}
		}

		[Obsolete]
		public string CompanyFaxNumber
		{
			get{ return _CompanyFaxNumber;}
			set{ _CompanyFaxNumber = value;}
		}

		[Obsolete]
		public string CompanyAddress
		{
			get{ return _CompanyAddress;}
			set{ _CompanyAddress = value;}
		}

		public int RssCacheWindowInSeconds
		{
			get{ return _RssCacheWindowInSeconds;}
			set{ _RssCacheWindowInSeconds = value;}
		}

		public bool EnableSecureSyndication
		{
			get{ return enableSecureSyndication;}
			set{ enableSecureSyndication = value;}
		}
		
		public bool	EnableRssSearch
		{
			get{ return enableRssSearch;}
			set{ enableRssSearch = value;}
		}	

		public bool EnablePublicMemberList
		{
			get{ return _EnablePublicMemberList;}
			set{ _EnablePublicMemberList = value;}
		}
		[Obsolete("EnableBirthdays is no longer exposed or used in Community Server.  Use a theme-specific Dynamic Configuration property instead.")]
		public bool EnableBirthdays
		{
			get{ return _EnableBirthdays;}
			set{ _EnableBirthdays = value;}
		}

		[Obsolete("EnableCurrentTime is no longer exposed or used in Community Server.  Use a theme-specific Dynamic Configuration property instead.")]
		public bool EnableCurrentTime
		{
			get{ return _EnableCurrentTime;}
			set{ _EnableCurrentTime = value;}
		}
		[Obsolete("EnableSiteStatistics is no longer exposed or used in Community Server.  Use a theme-specific Dynamic Configuration property instead.")]
		public bool EnableSiteStatistics
		{
			get{ return _EnableSiteStatistics;}
			set{ _EnableSiteStatistics = value;}
		}

		public bool EnableWhoIsOnline
		{
			get{ return _EnableWhoIsOnline;}
			set{ _EnableWhoIsOnline = value;}
		}


		/// <summary>
		/// Lazily defaults to two role names when nothing has been assigned. Assigning null
		/// restores that default on the next read.
		/// </summary>
		public string[] CreateHubsRoles
		{
			get 
			{ 
				if(_createHubsRoles == null)
				{
					// The new array is kept in the field. Later reads return this same array, so a
					// caller that edits its elements changes the setting for this instance.
					_createHubsRoles = new string[] { "SystemAdministrator", "GroupAdministrator" };
				}

				return _createHubsRoles;
			}
			set { _createHubsRoles = value;}
		}

		/// <summary>
		/// Determines whether the user is in one of the roles allowed to create hubs.
		/// </summary>
		public bool CanCreateHubs(User user)
		{

			return user.IsInRoles(CreateHubsRoles);

		}
		
        /// <summary>
        /// Reads false in every case, and the setter discards its value. Stored XML can still carry
        /// the element without changing anything.
        /// </summary>
        public bool EnableUsernameChange
		{
			get { return false; }
			set {}
		}

		public string AuthenticationType
		{
			// Read from the current CSContext on every call and never stored. Being get-only, it
			// is also skipped by XmlSerializer.
			get {return CSContext.Current.AuthenticationType;}
		}
		private AccountActivation	_AccountActivation = AccountActivation.Automatic;
		private PasswordRecovery	_PasswordRecovery = PasswordRecovery.SecureLink;
		private bool				_AllowUserSignatures = true;
		private bool				_AllowNewUserRegistration = true;
		private ModerationLevel 	_ModerationLevel = ModerationLevel.Moderated;

		private bool	_AllowLogin = true;
		private bool	_EnableUserSignatures = true;
		private int	_UserSignatureMaxLength = 256;
		private int	_UsernameMaxLength = 64;
		private int	_UsernameMinLength = 3;
		/// <summary>
		/// The default pattern accepts only letters, digits, underscore, hyphen, space, at sign and
		/// dot, at least one character long. For example, "jane.doe_1" matches and "jane!" does
		/// not.
		/// </summary>
		private string	_UsernameRegex = @"^[a-zA-Z0-9_\- @\.]+$";
		/// <summary>
		/// This default accepts any string that contains no line break. The getter below keeps the
		/// ^ and $ anchors present.
		/// </summary>
		private string	_PasswordRegex = @"^.*$";
		private bool	_AllowGender = true;
		public AccountActivation AccountActivation
		{
			get{return _AccountActivation;}
			set{_AccountActivation = value;}
		}
		public PasswordRecovery PasswordRecovery
		{
			get{return _PasswordRecovery;}
			set{_PasswordRecovery = value;}
		}
		public bool AllowUserSignatures
		{
			get{return _AllowUserSignatures;}
			set{_AllowUserSignatures = value;}
		}
		public bool AllowNewUserRegistration
		{
			get{return _AllowNewUserRegistration;}
			set{_AllowNewUserRegistration = value;}
		}
		public ModerationLevel NewUserModerationLevel
		{
			get{return _ModerationLevel;}
			set{_ModerationLevel = value;}
		}
		public bool AllowLogin
		{
			get{return _AllowLogin;}
			set{_AllowLogin = value;}
		}
		public bool EnableUserSignatures
		{
			get{return _EnableUserSignatures;}
			set{_EnableUserSignatures = value;}
		}
		public int UserSignatureMaxLength
		{
			get{return _UserSignatureMaxLength;}
			set{_UserSignatureMaxLength = value;}
		}
		/// <summary>
		/// Accepts a value only if it is at most 256 and not below the current UsernameMinLength.
		/// Otherwise it stores 64. With the minimum at 3, setting 300 stores 64, setting 2 stores
		/// 64, and setting 40 stores 40.
		/// </summary>
		public int UsernameMaxLength
		{
			get{return _UsernameMaxLength;}
			// The check uses whatever minimum is current at the time of assignment. So the order
			// in which max and min are set decides what survives.
			set{if (value > 256 || value < UsernameMinLength) _UsernameMaxLength = 64; else _UsernameMaxLength = value;}
		}
		/// <summary>
		/// Accepts a value only if it is at least 3 and not above the current UsernameMaxLength.
		/// Otherwise it stores 3. With the maximum still 64, setting min to 70 stores 3. Setting
		/// max to 100 first and then min to 70 keeps 70.
		/// </summary>
		public int UsernameMinLength
		{
			get{return _UsernameMinLength;}
			set{if (value < 3 || value > UsernameMaxLength) _UsernameMinLength = 3; else _UsernameMinLength = value;}
		}
		/// <summary>
		/// Anchors the stored pattern on read so it must match the whole username. "[a-z]+" becomes
		/// "^[a-z]+$". The anchored form is written back into the field, so later reads and
		/// serialization see it too.
		/// </summary>
		public string UsernameRegex
		{
			get 
			{ 
				// Null or empty patterns are returned untouched rather than turned into "^$". An
				// empty pattern would match only the empty string.
				if (!string.IsNullOrEmpty(_UsernameRegex))
				{
					if (!_UsernameRegex.StartsWith(@"^"))
						_UsernameRegex = @"^" + _UsernameRegex;
					if (!_UsernameRegex.EndsWith(@"$"))
						_UsernameRegex = _UsernameRegex + @"$";
				}
				
				return _UsernameRegex;
			}
			set{_UsernameRegex = value;}
		}
		/// <summary>
		/// Normalizes the same way as UsernameRegex. A pattern already carrying both anchors, such
		/// as the default "^.*$", is returned unchanged.
		/// </summary>
		public string PasswordRegex
		{
			get
			{
				if (!string.IsNullOrEmpty(_PasswordRegex))
				{
					if (!_PasswordRegex.StartsWith(@"^"))
						_PasswordRegex = @"^" + _PasswordRegex;
					if (!_PasswordRegex.EndsWith(@"$"))
						_PasswordRegex = _PasswordRegex + @"$";
				}
				
				return _PasswordRegex;
			}
			set{_PasswordRegex = value;}
		}
		public bool AllowGender
		{
			get{return _AllowGender;}
			set{_AllowGender = value;}
		}
		private bool	_ShowContactCheckboxes = false;
		/// <summary>
		/// Determines whether Whitelist/blocklist checkboxes display in the profile form.
		/// </summary>
		public bool ShowContactCheckboxes
		{
			get{return _ShowContactCheckboxes;}
			set{_ShowContactCheckboxes = value;}
		}

		private int _maxRssFeedsPerUser =5;
		public int MaxRssFeedsPerUser
		{
			get{return _maxRssFeedsPerUser;}
			set{_maxRssFeedsPerUser = value;}
		}


		private int _MaxTopPostersToDisplay = 10;
		/// <summary>
		/// Max number of users to display in Top Posters lists
		/// </summary>
		public int MaxTopPostersToDisplay
		{
			get{return _MaxTopPostersToDisplay;}
			// Values below 0 or above 100 are replaced by 10 rather than rejected. Setting 150 or
			// -1 stores 10, while 0 and 100 are kept as given.
			set
			{
				if (value < 0 || value > 100)
					value = 10;
				_MaxTopPostersToDisplay = value;
			}
		}


		private int _MembersPerPage = 20;
		/// <summary>
		/// Number of members to display pagin on full member listing
		/// </summary>
		public int MembersPerPage
		{
			get{return _MembersPerPage;}
			// Same clamping rule with a fallback of 20. Setting 101 stores 20, while 0 is kept.
			set
			{
				if (value < 0 || value > 100)
					value = 20;
				_MembersPerPage = value;
			}
		}

		private bool _EnablePublicAdvancedMemberSearch = true;
		/// <summary>
		/// Enables anonymous users to use member search
		/// </summary>
		public bool EnablePublicAdvancedMemberSearch
		{
			get{return _EnablePublicAdvancedMemberSearch;}
			set{_EnablePublicAdvancedMemberSearch = value;}
		}

		private bool _EnableTrackPostsByIP = true;
		public bool EnableTrackPostsByIP
		{
			get{return _EnableTrackPostsByIP;}
			set{_EnableTrackPostsByIP = value;}
		}


		private bool _DisplayPostIP = false;
		public bool DisplayPostIP
		{
			get{return _DisplayPostIP;}
			set{_DisplayPostIP = value;}
		}

		private bool _DisplayPostIPAdminsModeratorsOnly = true;
		public bool DisplayPostIPAdminsModeratorsOnly
		{
			get{return _DisplayPostIPAdminsModeratorsOnly;}
			set{_DisplayPostIPAdminsModeratorsOnly = value;}
		}

		private int _SearchPostsPerPage = 10;
		/// <summary>
		/// Number of search results to display per page
		/// </summary>
		public int SearchPostsPerPage
		{
			get{return _SearchPostsPerPage;}
			set{ _SearchPostsPerPage = value;}
		}


        #region Members

        /// <summary>
        /// XmlIgnore keeps the ID out of the serialized settings, so it has to be assigned
        /// separately after loading.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int SettingsID
		{
			get { return settingsID; }
			set { settingsID = value; }
		}

		/// <summary>
		/// Null means "not overridden". The getter then falls through to SiteUrl, which may itself
		/// derive and save a value.
		/// </summary>
		private string siteDomain = null;
		[System.Xml.Serialization.XmlIgnore]
		public string SiteDomain
		{
			get
			{
				if(siteDomain != null)
					return siteDomain;
				else
					return this.SiteUrl;
			}
			set
			{
				siteDomain = value;
			}
		}

		private string siteDomainUrl = null;
		/// <summary>
		/// Get-only and cached on first read. Later changes to SiteDomain or SiteUrl do not reach
		/// this value for the rest of the instance's life.
		/// </summary>
		public string SiteDomainUrl
		{
			get
			{
				if(siteDomainUrl == null)
				{
					// Any value beginning with "http", compared in lower case, is kept as is,
					// which already covers https. Anything else, such as a bare host name, gets
					// the http scheme prefixed.
					if(!this.SiteDomain.ToLower().StartsWith("http") && !this.SiteDomain.ToLower().StartsWith("https"))
					{
						siteDomainUrl = "http://" + SiteDomain;
					}
					else
					{
						siteDomainUrl = SiteDomain;
					}
				}

				return siteDomainUrl;
			}
		}

		private string siteDomainHostUrl = null;
		/// <summary>
		/// Reduces SiteDomainUrl to scheme and host only, dropping any port, path and query. This
		/// value is also cached on first read.
		/// </summary>
		public string SiteDomainHostUrl
		{
			get
			{
				if(siteDomainHostUrl == null)
				{
					Uri url = new Uri(this.SiteDomainUrl);
					siteDomainHostUrl = url.Scheme + "://" + url.Host;
				}

				return siteDomainHostUrl;
			}
		}

		string applicationName;
		[System.Xml.Serialization.XmlIgnore]
		public string ApplicationName
		{
			get { return applicationName; }
			set { applicationName = value; }
		}

		/// <summary>
		/// XmlIgnore means this key is not restored from the serialized settings. It must be
		/// supplied separately, or it stays an empty Guid.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public Guid PublicSiteKey
		{
			get { return siteKey; }
			set { siteKey = value; }
		}

		/// <summary>
		/// Unlike PublicSiteKey, this key is serialized. A loaded instance keeps the stored key
		/// rather than the random one generated at construction.
		/// </summary>
		public Guid SecureKey
		{
			get { return secureKey; }
			set { secureKey = value; }
		}

		public bool EnableVersionCheck
		{
			get { return defaultEnableVersionCheck; }
			set { defaultEnableVersionCheck = value; }
		}



		public bool EnableEmail
		{
			get { return defaultEnableEmail; }
			set { defaultEnableEmail = value; }
		}
		bool enableMailGateway = false;
		public bool EnableMailGateway
		{
			get { return enableMailGateway; }
			set { enableMailGateway = value; }
		}


		string mailGatewayEmailDomain = "localhost";
		public string MailGatewayEmailDomain
		{
			get { return mailGatewayEmailDomain; }
			set { mailGatewayEmailDomain = value; }
		}
		string mailGatewaySecurityCode = string.Empty ;
	
		[System.Xml.Serialization.XmlIgnore]
		public List<MailAccount> Accounts
		{
			// Casts the stored IList to List<MailAccount>. Whatever was assigned to _accounts must
			// be that concrete type, or this read throws InvalidCastException.
			get { return (List<MailAccount>)_accounts; }
		}

		/// <summary>
		/// Carries the accounts in both directions as entity-encoded XML text, so the whole list
		/// fits in one string-valued setting.
		/// </summary>
		public string AccountsXml
		{
			get 
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// Starts from an empty Accounts root. XmlLoader.SetNode then adds one
					// MailAccount element per account under it.
					doc.LoadXml("<Accounts></Accounts>");

					XmlNode node = doc.SelectSingleNode("/*");

					XmlLoader.SetNode<MailAccount>(ref node, "//Accounts", "MailAccount", _accounts);
					// The outer XML is entity-encoded before returning. For example, "<Accounts>"
					// comes out as "&lt;Accounts&gt;".
					return XmlEncode(node.OuterXml);

				}
				catch
				{
					// Any failure while building the XML yields an empty string instead of an
					// exception. Saving in that state writes no accounts.
					return string.Empty;
				}
			}
			set
			{
				// The raw incoming text is kept before parsing is attempted, so it is stored even
				// when parsing fails.
				_accountsXml = value;
				try
				{
					IList<MailAccount> accounts;
					XmlDocument doc = new XmlDocument();
					// Decodes the entity-encoded text back into markup before parsing. This
					// mirrors the encoding done by the getter.
					doc.LoadXml(XmlDecode(value));

					// The parsed list replaces the current one only when GetCollectionValue
					// reports success. Otherwise the previous accounts stay in place.
					if (XmlLoader.GetCollectionValue<MailAccount>(doc, "//MailAccount", new MailAccount(), out accounts)
						)
					{
						_accounts = accounts;
					}
				}
				catch
				{
					// Malformed input, including an empty string, which LoadXml rejects, resets
					// the accounts to an empty list rather than keeping the old ones.
					_accounts = new List<MailAccount>();
				}
			}
		}

		/// <summary>
		/// Uses HTML entity encoding, which escapes &amp;, &lt;, &gt; and double quotes. That is
		/// enough for XmlDecode to restore the markup exactly.
		/// </summary>
		public string XmlEncode(string xml)
		{
			return HttpUtility.HtmlEncode(xml);
		}

		public string XmlDecode(string xml)
		{
			return HttpUtility.HtmlDecode(xml);
		}

		public string MailGatewaySecurityCode
		{
			get { return mailGatewaySecurityCode; }
			set { mailGatewaySecurityCode = value; }
		}
		/// <summary>
		/// Starts as an empty List. This satisfies the cast in Accounts until AccountsXml assigns a
		/// parsed collection.
		/// </summary>
		private IList<MailAccount> _accounts = new List<MailAccount>();
		private string _accountsXml = string.Empty;

		/// <summary>
		/// Throttle to limit the number of outbound emails sent per application domain per minute.
		/// -1 disables the throttle.
		/// </summary>
		private int _EmailThrottle = -1;
		public int EmailThrottle
		{
			get{ return _EmailThrottle;}
			set{ _EmailThrottle = value;}
		}

		private string defaultEmailEncoding = "utf-8";
		public string EmailEncoding
		{
			get { return defaultEmailEncoding; }
			set { defaultEmailEncoding = value; }
		}
		private string defaultEmailSubjectEncoding = "utf-8";
		public string EmailSubjectEncoding
		{
			get { return defaultEmailSubjectEncoding; }
			set { defaultEmailSubjectEncoding = value; }
		}
		private bool _EnableAntiSpamProtection = false;
		public bool EnableAntiSpamProtection
		{
			get { return _EnableAntiSpamProtection; }
			set { _EnableAntiSpamProtection = value; }
		}
		public ThreadDateFilterMode DefaultThreadDateFilter
		{
			get { return threadDateFilter; }
			set { threadDateFilter = value; }
		}
		public string DefaultTheme
		{
			get
			{
				// Lazily copies the configured default theme when none has been set. The copy is
				// kept, so later changes to the configuration file's default do not reach an
				// instance that has already read it.
				if (string.IsNullOrEmpty(defaultTheme))
				{
					defaultTheme = Configuration.CSConfiguration.GetConfig().DefaultTheme;
				}
				return defaultTheme;
			}
			set { defaultTheme = value; }
		}
		private string _DomainName;
		public string DomainName
		{
			get { return _DomainName; }
			set { _DomainName = value; }
		}

		public string SiteName
		{
			get { return defaultSiteName; }
			set { defaultSiteName = value; }
		}
		[Obsolete("EnableSiteDescription is no longer exposed or used in Community Server.  Use a theme-specific Dynamic Configuration property instead.")]
		public bool EnableSiteDescription
		{
			get { return _enableSiteDescription; }
			set { _enableSiteDescription = value; }
		}

		public string SiteDescription
		{
			get { return defaultSiteDescription; }
			set { defaultSiteDescription = value; }
		}
		private bool _enableRobotsMetaTags = true;
		public bool EnableRobotsMetaTags
		{
			get { return _enableRobotsMetaTags; }
			set { _enableRobotsMetaTags = value; }
		}
		private string _RawAdditionalHeader;
		public string RawAdditionalHeader
		{
			get { return _RawAdditionalHeader; }
			set { _RawAdditionalHeader = value; }
		}
		private string _GoogleAnalytics;
		public string GoogleAnalytics
		{
			get { return _GoogleAnalytics; }
			set { _GoogleAnalytics = value; }
		}


		public string DateFormat
		{
			get { return defaultDateFormat; }
			set { defaultDateFormat = value; }
		}

		public string TimeFormat
		{
			get { return defaultTimeFormat; }
			set { defaultTimeFormat = value; }
		}

		public string SmtpServer
		{
			get { return defaultSmtpServer; }
			set { defaultSmtpServer = value; }
		}

		public int TimezoneOffset
		{
			get { return defaultTimezoneOffset; }
			set { defaultTimezoneOffset = value; }
		}

		public SearchMode SearchMode
		{
			get { return defaultSearchMode; }
			set { defaultSearchMode = value; }
		}

		public bool EnableAutoPostDelete
		{
			get { return defaultEnableAutoPostDelete; }
			set { defaultEnableAutoPostDelete = value; }
		}

		public bool EnableAutoUserDelete
		{
			get { return defaultEnableAutoUserDelete; }
			set { defaultEnableAutoUserDelete = value; }
		}

		public bool EnableAnonymousUserTracking
		{
			get { return defaultEnableAnonymousUserTracking; }
			set { defaultEnableAnonymousUserTracking = value; }
		}

		public bool EnableAnonymousUserPosting
		{
			get { return defaultEnableAnonymousUserPosting; }
			set { defaultEnableAnonymousUserPosting = value; }
		}

		public int AvatarHeight
		{
			get { return defaultAvatarHeight; }
			set { defaultAvatarHeight = value; }
		}

		public int AvatarWidth
		{
			get { return defaultAvatarWidth; }
			set { defaultAvatarWidth = value; }
		}

		public string RoleCookieName
		{
			get { return defaultRoleCookieName; }
			set { defaultRoleCookieName = value; }
		}

		public int RoleCookieExpiration
		{
			get { return defaultRoleCookieExpiration; }
			set { defaultRoleCookieExpiration = value; }
		}

		public string AnonymousCookieName
		{
			get { return defaultAnonymousCookieName; }
			set { defaultAnonymousCookieName = value; }
		}

		public string CookieDomain
		{
			get { return defaultCookieDomain; }
			set { defaultCookieDomain = value; }
		}

		public int AnonymousCookieExpiration
		{
			get { return defaultAnonymousCookieExpiration; }
			set { defaultAnonymousCookieExpiration = value; }
		}

		public int AnonymousUserOnlineTimeWindow
		{
			get { return defaultAnonymousUserOnlineTimeWindow; }
			set { defaultAnonymousUserOnlineTimeWindow = value; }
		}
		private int _UserOnlineTimeWindow = 15;
		public int UserOnlineTimeWindow
		{
			get { return _UserOnlineTimeWindow; }
			set { _UserOnlineTimeWindow = value; }
		}

		public bool EnableEmoticons
		{
			get { return defaultEnableEmoticons; }
			set { defaultEnableEmoticons = value; }
		}

		private bool _EnableInk = false;
		/// <summary>
		/// Site-wide switch for ink drawings in posts (each user also has EnableInk).
		/// </summary>
		public bool EnableInk
		{
			get { return _EnableInk; }
			set { _EnableInk = value; }
		}

		public bool EnableAvatars
		{
			get { return defaultEnableAvatars; }
			set { defaultEnableAvatars = value; }
		}

		public string DefaultUserAvatarUrl
		{
			get { return defaultUserAvatarUrl; }
			set { defaultUserAvatarUrl = value; }
		}

		public bool EnableRemoteAvatars
		{
			get { return defaultEnableRemoteAvatars; }
			set { defaultEnableRemoteAvatars = value; }
		}
		public bool EnableUploadedAvatars
		{
			get { return defaultEnableUploadedAvatars; }
			set { defaultEnableUploadedAvatars = value; }
		}
		public bool EnableSelectableAvatars
		{
			get { return defaultEnableSelectableAvatars; }
			set { defaultEnableSelectableAvatars = value; }
		}

		public bool EnableRoleCookie
		{
			get { return defaultEnableRoleCookie; }
			set { defaultEnableRoleCookie = value; }
		}

		public bool EnableDebugMode
		{
			get { return defaultEnableDebugMode; }
			set { defaultEnableDebugMode = value; }
		}

		public bool SmtpServerUsingNtlm
		{
			get { return smtpServerUsingNtlm; }
			set { smtpServerUsingNtlm = value; }
		}

		/// <summary>
		/// The property name differs from its field name. As with every property here, the property
		/// name is what XmlSerializer writes, so renaming it would orphan stored values.
		/// </summary>
		public bool SmtpServerUserSsl
		{
			get { return smtpServerUsingSsl; }
			set { smtpServerUsingSsl = value; }
		}

		public string SmtpServerUserName
		{
			get { return defaultSmtpServerUserName; }
			set { defaultSmtpServerUserName = value; }
		}

		public string SmtpServerPassword
		{
			get { return defaultSmtpServerPassword; }
			set { defaultSmtpServerPassword = value; }
		}

		public bool SmtpServerRequiredLogin
		{
			get { return defaultSmtpServerRequiredLogin; }
			set { defaultSmtpServerRequiredLogin = value; }
		}

		public string SmtpPortNumber
		{
			get { return defaultSmtpPortNumber; }
			set { defaultSmtpPortNumber = value; }
		}
		private bool _EnableCensorship = true;
		public bool EnableCensorship
		{
			get { return _EnableCensorship; }
			set { _EnableCensorship = value; }
		}
		private SectionRatingType defaultSectionRatingType = SectionRatingType.PostRating;

		public SectionRatingType SectionRatingType { 
			get { return defaultSectionRatingType; }
			set { defaultSectionRatingType = value; }
		}
		/// <summary>
		/// There is no initializer, so this starts at the zero value of UserActivityDisplayMode.
		/// </summary>
		private UserActivityDisplayMode postingActivityDisplay;
		public UserActivityDisplayMode PostingActivityDisplay
		{
			get { return postingActivityDisplay; }
			set { postingActivityDisplay = value; }
		}
		private bool _DisplayUserRankAsPicture = false;
		public bool DisplayUserRankAsPicture
		{
			get { return _DisplayUserRankAsPicture; }
			set { _DisplayUserRankAsPicture = value; }
		}
		private bool _EnableBannedUsersToLogin= false;
		public bool EnableBannedUsersToLogin
		{
			get { return _EnableBannedUsersToLogin; }
			set { _EnableBannedUsersToLogin = value; }
		}
		private bool _EnableUserModerationCounters = false;
		public bool EnableUserModerationCounters
		{
			get { return _EnableUserModerationCounters; }
			set { _EnableUserModerationCounters = value; }
		}

		public bool RequireFriendRequestMessage
		{
			get { return requireFriendRequestMessage; }
			set { requireFriendRequestMessage = value; }
		}

		public string DefaultFriendRequestMessage
		{
			get { return defaultFriendRequestMessage; }
			set { defaultFriendRequestMessage = value; }
		}

		/// <summary>
		/// Gets or sets the user files quota, which is the amount of storage a user has to use for that user's sitefiles.
		/// </summary>
		/// <value>The user files quota.</value>
		private long userFilesQuota = 0;
		public long UserFilesQuota
		{
			get { return userFilesQuota; }
			set { userFilesQuota = value; }
		}

		/// <summary>
		/// Gets or sets the size of the user files max.
		/// </summary>
		/// <value>The size of the user files max.</value>
		private int userFilesMaxSize = 4096; //Holds the User Files Max Size.
		public int UserFilesMaxSize
		{
			get 
			{ 
				return userFilesMaxSize; 
			}
			set 
			{ 
				userFilesMaxSize = value; 
			}
		}

		/// <summary>
		/// Gets or sets the user file storage extensions.
		/// </summary>
		/// <value>The user file storage extensions.</value>
		private string userFileStorageExtensions = "123,aac,ai,aiff,art,asf,asx,avi,bmp,config,csd,css,db,db,dmg,doc,docx,drw,eml,flac,flv,gif,gz,htm,html,ics,jpeg,jpg,log,m4a,m4p,m4v,mdb,mdbx,mid,midi,mmv,mov,mp3,mp4,mpg,msg,ogg,pdf,png,pps,ppt,pptx,ps,psd,qt,ram,rar,rm,rtf,sit,sitx,sql,swf,tif,tiff,txt,vcf,vcs,wav,wma,wmv,wpd,wps,xls,xlsx,xml,zip";
		/// <summary>
		/// A comma-separated list of extensions without leading dots. Anything that consumes it
		/// splits on commas, so a space after a comma would become part of the next entry.
		/// </summary>
		public string UserFileStorageExtensions
		{
			get { return userFileStorageExtensions; }
			set { userFileStorageExtensions = value; }
		}

		/// <summary>
		/// Gets or sets the enable user file storage.
		/// </summary>
		/// <value>The enable user file storage.</value>
		private bool enableUserFileStorage = true; //User Files Enabled / Disabled
		public bool EnableUserFileStorage
		{
			get 
			{ 
				return enableUserFileStorage; 
			}
			set 
			{ 
				enableUserFileStorage = value; 
			}
		}
	}
	#endregion
}
