/*
 * Builds the site's named urls from SiteUrls.config and keeps one shared instance in the cache.
 * Instance() looks the instance up in the cache and, on a miss, builds it under a lock. It builds
 * the url data from a provider type named in the configuration, or from SiteUrlsData, then loads
 * the file again to read the locations and the navigation links. The cache entry depends on the
 * file and on the configuration cache key, so either change drops it and the next call rebuilds
 * it. Each url member hands an entry name and its arguments to FormatUrl, which passes them to the
 * url data.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Xml;
using CommunityServer.Configuration;
using CommunityServer.Urls;

namespace CommunityServer.Components
{
	/// <summary>
	/// The urls of the site. Each url is a named entry of SiteUrls.config in the site root; a
	/// provider entry "SiteUrlsDataProvider" in communityserver.config can name a SiteUrlsData class
	/// that reads the file instead. The instance is rebuilt when either file changes.
	/// </summary>
	public class SiteUrls
	{
		/// <summary>
		/// Key looked up in the configured providers; when an entry of this name exists, its type
		/// replaces SiteUrlsData as the source of the url data.
		/// </summary>
		public static readonly string SiteUrlsDataProviderName = "SiteUrlsDataProvider";
		/// <summary>
		/// Instance() stores the built object under this key and ForceRefresh() removes it, so the
		/// two must agree.
		/// </summary>
		private static readonly string cacheKey = "SiteUrls";
		/// <summary>
		/// Makes concurrent requests that miss the cache wait for each other, so only one of them
		/// builds the instance.
		/// </summary>
		private static readonly object lockObject = new object();

		/// <summary>
		/// Every url member ends in urlData.FormatUrl, so this object decides what each entry name
		/// turns into.
		/// </summary>
		private readonly UrlsData urlData;
		/// <summary>
		/// Holds only the names that appear both in the file's location elements and in
		/// urlData.LocationSet, mapped to the LocationSet path.
		/// </summary>
		private readonly NameValueCollection locations = new NameValueCollection();
		private readonly ArrayList mainNavigationLinks;

		/// <summary>
		/// Instance() passes in a document loaded from the same file the url data was read from, so
		/// the locations and navigation match the url entries.
		/// </summary>
		protected SiteUrls(UrlsData urlData, XmlDocument doc)
		{
			this.urlData = urlData;
			foreach (XmlNode node in doc.SelectNodes("SiteUrls/locations/location"))
			{
				XmlAttribute name = node.Attributes["name"];
				// A location element without a name attribute, or one the url data doesn't know,
				// is skipped. A repeated name is written again through the indexer, which replaces
				// the earlier value rather than adding a second one.
				if (name != null && urlData.LocationSet[name.Value] != null)
					locations[name.Value] = urlData.LocationSet[name.Value].Path;
			}
			mainNavigationLinks = NavigationUrls.GetUrls(doc.SelectSingleNode("SiteUrls/navigation"), urlData);
		}

		public static SiteUrls Instance()
		{
			// Fast path with no lock: once the instance is cached, most calls return here.
			SiteUrls urls = CSCache.Get(cacheKey) as SiteUrls;
			if (urls != null)
				return urls;

			lock (lockObject)
			{
				// Checked again inside the lock, because another thread may have built and cached
				// the instance while this one was waiting.
				urls = CSCache.Get(cacheKey) as SiteUrls;
				if (urls == null)
				{
					string file = SiteUrlsFile;
					UrlsData data;
					// The "as" cast yields null when no provider of this name is configured, which
					// selects SiteUrlsData below.
					Provider provider = CSConfiguration.GetConfig().Providers[SiteUrlsDataProviderName] as Provider;
					if (provider != null)
						data = Activator.CreateInstance(Type.GetType(provider.Type, true), new object[] { file }) as UrlsData;
					else
						data = new SiteUrlsData(file);

					// A separate load of the file, used only for the location and navigation
					// sections that the constructor reads.
					XmlDocument doc = new XmlDocument();
					doc.Load(file);
					urls = new SiteUrls(data, doc);
					// The dependency removes the entry when SiteUrls.config changes on disk or
					// when the cache entry under CSConfiguration.CacheKey changes, so an edit to
					// either file takes effect on the next call.
					CSCache.Max(cacheKey, urls, new CacheDependency(new string[] { file }, new string[] { CSConfiguration.CacheKey }));
				}
			}
			return urls;
		}

		private static string SiteUrlsFile
		{
			get
			{
				// Inside a request the path is mapped from the application root "~". Without an
				// HttpContext, such as on a background thread, it is combined with the AppDomain
				// base directory instead.
				if (HttpContext.Current != null)
					return HttpContext.Current.Server.MapPath("~/SiteUrls.config");
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SiteUrls.config");
			}
		}

		public UrlsData UrlData
		{
			get { return urlData; }
		}

		/// <summary>
		/// Location paths by location name (for example "themes").
		/// </summary>
		public NameValueCollection Locations
		{
			get { return locations; }
		}

		/// <summary>
		/// The CSLinks of the navigation section of the url file.
		/// </summary>
		public ArrayList MainNavigationLinks
		{
			get { return mainNavigationLinks; }
		}

		/// <summary>
		/// The one route every url member takes: the name selects an entry of the url file and the
		/// parameters fill that entry's placeholders, in the order given.
		/// </summary>
		protected string FormatUrl(string name, params object[] parameters)
		{
			return urlData.FormatUrl(name, parameters);
		}

		/// <summary>
		/// Adds the user's name and public token to the url, so a feed reader or download without
		/// a login cookie is served as that user (see CSContext token requests). Anonymous users
		/// get the url unchanged.
		/// </summary>
		public static string FormatUrlWithUserNameToken(string url, User user)
		{
			// A null url, a null user or an anonymous user returns the url as it came. Otherwise
			// the user name, url-encoded, and the public token are appended as UserName and Token.
			if (url == null || user == null || user.IsAnonymous)
				return url;
			return Globals.AppendQuerystring(url, "UserName=" + Globals.UrlEncode(user.Username) + "&Token=" + user.PublicToken.ToString());
		}

		/// <summary>
		/// As above; with usePrivateToken the url carries a temporary token that expires at the given time
		/// (checked by CSContext.AllowTokenRequests(true)) instead of the public token.
		/// </summary>
		public static string FormatUrlWithUserNameToken(string url, User user, bool usePrivateToken, DateTime expires)
		{
			// Falls back to the public-token form when no private token is asked for, or when the
			// url or user rules that out; the expiry is then not used.
			if (!usePrivateToken || url == null || user == null || user.IsAnonymous)
				return FormatUrlWithUserNameToken(url, user);
			// A fresh temporary token is created for the user id with the given expiry, and that
			// token, not the public one, goes out as PrivateToken.
			return Globals.AppendQuerystring(url, "UserName=" + Globals.UrlEncode(user.Username) + "&PrivateToken=" + TemporaryUserTokens.Create(user.UserID, expires).ToString());
		}

		/// <summary>
		/// Drops the cached urls, so the next request reads SiteUrls.config (and the navigation) again.
		/// </summary>
		public static void ForceRefresh()
		{
			// Only the cache entry is removed; the next Instance() call rebuilds from the file,
			// reading the url data, locations and navigation again.
			CSCache.Remove(cacheKey);
		}

		#region Site urls

		public virtual string Home
		{
			get { return FormatUrl("home"); }
		}

		public virtual string Login
		{
			get { return FormatUrl("login"); }
		}

		public virtual string Logout
		{
			get { return FormatUrl("logout"); }
		}

		public virtual string UserBanned
		{
			get { return FormatUrl("userbanned"); }
		}

		/// <summary>
		/// The message page for an exception type.
		/// </summary>
		public virtual string Message(CSExceptionType exceptionType)
		{
			// The enum is cast to int, so the url carries the numeric value of the exception type.
			return FormatUrl("message", (int)exceptionType);
		}

		public virtual string ModalMessage(CSExceptionType exceptionType)
		{
			return FormatUrl("message_modal", (int)exceptionType);
		}

		public virtual string UserProfile(string username)
		{
			// The name is url-encoded because user names can hold characters that are not valid in
			// a url as typed.
			return FormatUrl("user", Globals.UrlEncode(username));
		}

		/// <summary>
		/// The profile of the user with the id (for links where only the id is at hand).
		/// </summary>
		public virtual string UserProfile(int userID)
		{
			return FormatUrl("user_byid", userID);
		}

		public virtual string Post(int postID)
		{
			return FormatUrl("post", postID);
		}

		/// <summary>
		/// The post's page in the given view (flat/threaded): the View query value the forums read.
		/// </summary>
		public virtual string Post(int postID, PostViewType viewType)
		{
			string url = Post(postID);
			// Picks the separator from what the post url already holds. With "/p/5.aspx" and Flat
			// this gives "/p/5.aspx?View=Flat", and with "/post.aspx?PostID=5" it gives
			// "/post.aspx?PostID=5&View=Flat"; the value is the enum member's name.
			return url + (url.IndexOf('?') >= 0 ? "&" : "?") + "View=" + viewType.ToString();
		}

		public virtual string SearchRss(string queryString)
		{
			return FormatUrl("search_rss", queryString);
		}

		public virtual string EmptySearchAdvanced
		{
			get { return FormatUrl("search_advanced_empty"); }
		}

		public virtual string SiteMapIndex
		{
			get { return FormatUrl("siteMapIndex"); }
		}

		public virtual string SiteMap(string applicationType, string key, string value)
		{
			// Each of the three parts is encoded on its own, so a key or value holding '&' or '/'
			// stays a single argument.
			return FormatUrl("siteMap", Globals.UrlEncode(applicationType), Globals.UrlEncode(key), Globals.UrlEncode(value));
		}

		public virtual string Ink(InkData ink)
		{
			return FormatUrl("ink", ink.InkID);
		}

		/// <summary>
		/// The generic download url: cfs_file followed by {key}/{path}/{file name}, the path left out
		/// when empty (see CentralizedFileStorageProvider.GetCentralizedFileByUrl).
		/// </summary>
		public virtual string DownloadCentralizedFile(ICentralizedFile file)
		{
			// The key always comes first, followed by a slash. With key "k" and an empty path, the
			// argument is "k/" plus the encoded file name; with path "a/b" it is "k/", then the
			// encoded path, "/", and the encoded file name.
			string location = Globals.UrlEncodePathComponent(file.FileStoreKey) + "/";
			if (!Globals.IsNullorEmpty(file.Path))
				location += Globals.UrlEncodePathComponent(file.Path) + "/";
			return FormatUrl("cfs_file", location + Globals.UrlEncodeFileComponent(file.FileName));
		}

		/// <summary>
		/// The site files page of the control panel, opened at the folder.
		/// </summary>
		public virtual string AdminFiles(string folder)
		{
			return FormatUrl("adminfiles", Globals.UrlEncode(folder));
		}

		/// <summary>
		/// The file of a file store scaled down to fit width x height.
		/// </summary>
		public virtual string ResizedImage(ICentralizedFile file, int width, int height)
		{
			// Unlike the download url, the path is passed even when empty, as its own argument
			// next to the width and height.
			return FormatUrl("resizedimage", Globals.UrlEncode(file.FileStoreKey), Globals.UrlEncode(file.Path), Globals.UrlEncode(file.FileName), width, height);
		}

		public virtual string RssStyleSheet()
		{
			return FormatUrl("rss_stylesheet");
		}

		public virtual string PollVoteReport(int postID, ApplicationType applicationType)
		{
			// The application type is passed as its int value, like the exception type in Message.
			return FormatUrl("pollvotereport", postID, (int)applicationType);
		}

		#endregion

		#region Urls of the applications and the control panel

		public virtual string AcceptFriendship(string requesteeUsername, string requestorUsername)
		{
			return FormatUrl("friendship_accept", Globals.UrlEncode(requesteeUsername), Globals.UrlEncode(requestorUsername));
		}

		public virtual string RejectFriendship(string requesteeUsername, string requestorUsername)
		{
			return FormatUrl("friendship_reject", Globals.UrlEncode(requesteeUsername), Globals.UrlEncode(requestorUsername));
		}

		public virtual string AcceptUserInvitation(Guid invitationKey)
		{
			return FormatUrl("invitation_accept", invitationKey);
		}

		public virtual string AggView(int postID)
		{
			return FormatUrl("aggview", postID);
		}

		public virtual string CleanUserEditProfile
		{
			get { return FormatUrl("user_editprofile_clean"); }
		}

		public virtual string ContentSelectorModal
		{
			get { return FormatUrl("contentselector_modal"); }
		}

		public virtual string ControlPanelMembershipHome
		{
			get { return FormatUrl("cp_membership"); }
		}

		public virtual string ControlPanelRoleAdd
		{
			get { return FormatUrl("cp_role_add"); }
		}

		public virtual string ControlPanelUserEdit(int userID)
		{
			return FormatUrl("cp_user_edit", userID);
		}

		public virtual string ControlPanel_Settings_ConfigureContentFragment
		{
			get { return FormatUrl("cp_settings_contentfragment"); }
		}

		public virtual string ControlPanel_Settings_ConfigureDynamicNavigationItem
		{
			get { return FormatUrl("cp_settings_navigationitem"); }
		}

		public virtual string ControlPanel_Settings_Posts
		{
			get { return FormatUrl("cp_settings_posts"); }
		}

		public virtual string ControlPanel_Tools_ManageLicenses
		{
			get { return FormatUrl("cp_tools_licenses"); }
		}

		public virtual string CreateConversationAboutPost(int postID)
		{
			return FormatUrl("conversation_about_post", postID);
		}

		public virtual string CreateEditConversation(int userID)
		{
			return FormatUrl("conversation_create", userID);
		}

		public virtual string CreateEditConversation(int userID, Guid conversationID)
		{
			return FormatUrl("conversation_reply", userID, conversationID);
		}

		public virtual string EditApiKey(string apiKey)
		{
			return FormatUrl("user_apikey_edit", Globals.UrlEncode(apiKey));
		}

		public virtual string EmailToUser(int userID)
		{
			return FormatUrl("user_email", userID);
		}

		public virtual string Emoticon
		{
			get { return FormatUrl("emoticons"); }
		}

		public virtual string FAQ
		{
			get { return FormatUrl("faq"); }
		}

		public virtual string Favicon
		{
			get { return FormatUrl("favicon"); }
		}

		public virtual string ForumGroup(int groupID)
		{
			return FormatUrl("forumgroup", groupID);
		}

		public virtual string ForumsHome
		{
			get { return FormatUrl("forumshome"); }
		}

		public virtual string FriendRequest(int userID)
		{
			return FormatUrl("friend_request", userID);
		}

		public virtual string InkDll
		{
			get { return FormatUrl("ink_dll"); }
		}

		public virtual string InsertMediaModal(string applicationType)
		{
			return FormatUrl("insertmedia_modal", Globals.UrlEncode(applicationType));
		}

		public virtual string LoadingImageUrl
		{
			get { return FormatUrl("loading_image"); }
		}

		public virtual string Moderate
		{
			get { return FormatUrl("moderate"); }
		}

		public virtual string ModerateForum(int sectionID)
		{
			return FormatUrl("moderate_forum", sectionID);
		}

		public virtual string ModeratePostDelete(int postID, string returnUrl)
		{
			return FormatUrl("moderate_post_delete", postID, returnUrl);
		}

		public virtual string ModeratePostEdit(int postID, string returnUrl)
		{
			return FormatUrl("moderate_post_edit", postID, returnUrl);
		}

		public virtual string ModeratePostMove(int postID, string returnUrl)
		{
			return FormatUrl("moderate_post_move", postID, returnUrl);
		}

		public virtual string ModerateThreadJoin(int postID, string returnUrl)
		{
			return FormatUrl("moderate_thread_join", postID, returnUrl);
		}

		public virtual string ModerateThreadSplit(int postID, string returnUrl)
		{
			return FormatUrl("moderate_thread_split", postID, returnUrl);
		}

		public virtual string ModerateThreadsMove(string threadIDs, string returnUrl)
		{
			// threadIDs is url-encoded here, while returnUrl goes to FormatUrl as given; the other
			// moderation members also pass returnUrl unchanged.
			return FormatUrl("moderate_threads_move", Globals.UrlEncode(threadIDs), returnUrl);
		}

		public virtual string ModerationHistory(int postID, string returnUrl)
		{
			return FormatUrl("moderation_history", postID, returnUrl);
		}

		public virtual string PostRating(int postID)
		{
			return FormatUrl("post_rating", postID);
		}

		public virtual string Redirect(string url)
		{
			return FormatUrl("redirect", Globals.UrlEncode(url));
		}

		/// <summary>
		/// The feed icon (small or large).
		/// </summary>
		public virtual string RssImage(bool small)
		{
			// Chooses between two entry names, so the two icon sizes are configured separately in
			// the url file.
			return FormatUrl(small ? "rss_image_small" : "rss_image");
		}

		public virtual string Search
		{
			get { return FormatUrl("search"); }
		}

		public virtual string SearchByUser(int userID)
		{
			return FormatUrl("search_byuser", userID);
		}

		public virtual string SearchForText(string queryString)
		{
			return FormatUrl("search_fortext", queryString);
		}

		public virtual string Tag
		{
			get { return FormatUrl("tag"); }
		}

		public virtual string TagSelectorModal(string clientID)
		{
			return FormatUrl("tagselector_modal", clientID);
		}

		public virtual string TagsBrowser(string tag)
		{
			// The tag is encoded as a path component because it becomes a path segment of the url
			// rather than a query value.
			return FormatUrl("tags_browser", Globals.UrlEncodePathComponent(tag));
		}

		/// <summary>
		/// The tag browser filtered by several tags (joined with '/').
		/// </summary>
		public virtual string TagsBrowser(string[] tags)
		{
			// Every tag is encoded on its own before joining, so a '/' inside a tag can't be read
			// as a separator. For example, {"a", "b"} gives "a/b", and an empty array passes an
			// empty string.
			string[] encoded = new string[tags.Length];
			for (int i = 0; i < tags.Length; i++)
				encoded[i] = Globals.UrlEncodePathComponent(tags[i]);
			return FormatUrl("tags_browser", string.Join("/", encoded));
		}

		public virtual string TagsHome
		{
			get { return FormatUrl("tags_home"); }
		}

		public virtual string UserActivities(string username)
		{
			return FormatUrl("user_activities", Globals.UrlEncode(username));
		}

		public virtual string UserActivitiesRss(string username)
		{
			return FormatUrl("user_activities_rss", Globals.UrlEncode(username));
		}

		public virtual string UserAnnouncements(string username)
		{
			return FormatUrl("user_announcements", Globals.UrlEncode(username));
		}

		public virtual string UserAnnouncements(string username, Guid messageID)
		{
			return FormatUrl("user_announcement", Globals.UrlEncode(username), messageID);
		}

		public virtual string UserAnnouncementsRss(string username)
		{
			return FormatUrl("user_announcements_rss", Globals.UrlEncode(username));
		}

		public virtual string UserChangeAvatar
		{
			get { return FormatUrl("user_changeavatar"); }
		}

		public virtual string UserChangePassword
		{
			get { return FormatUrl("user_changepassword"); }
		}

		public virtual string UserComment(string username, Guid messageID)
		{
			return FormatUrl("user_comment", Globals.UrlEncode(username), messageID);
		}

		public virtual string UserComments(string username)
		{
			return FormatUrl("user_comments", Globals.UrlEncode(username));
		}

		public virtual string UserCommentsRss(string username)
		{
			return FormatUrl("user_comments_rss", Globals.UrlEncode(username));
		}

		public virtual string UserConversations()
		{
			return FormatUrl("user_conversations");
		}

		public virtual string UserEditProfile
		{
			get { return FormatUrl("user_editprofile"); }
		}

		public virtual string UserEditProfileMessage(int userID, Guid messageID)
		{
			return FormatUrl("user_editprofile_message", userID, messageID);
		}

		public virtual string UserFavorites(string username)
		{
			return FormatUrl("user_favorites", Globals.UrlEncode(username));
		}

		public virtual string UserFriends(string username)
		{
			return FormatUrl("user_friends", Globals.UrlEncode(username));
		}

		public virtual string UserFriendsActivityRss(string username)
		{
			return FormatUrl("user_friends_activity_rss", Globals.UrlEncode(username));
		}

		public virtual string UserMyForums
		{
			get { return FormatUrl("user_myforums"); }
		}

		public virtual string UserPrivateMessages
		{
			get { return FormatUrl("user_privatemessages"); }
		}

		public virtual string UserProfileMessage(int userID)
		{
			return FormatUrl("user_profilemessage", userID);
		}

		public virtual string UserRoles(string roleID)
		{
			return FormatUrl("user_roles", Globals.UrlEncode(roleID));
		}

		public virtual string ViewConversation(Guid conversationID)
		{
			return FormatUrl("conversation_view", conversationID);
		}

		public virtual string ViewUserFile(int userID, string path, string fileName)
		{
			// The folder path is encoded as a path component and the file name as a file
			// component, matching the way DownloadCentralizedFile encodes the same two parts.
			return FormatUrl("user_file", userID, Globals.UrlEncodePathComponent(path), Globals.UrlEncodeFileComponent(fileName));
		}

		public virtual string ViewUserFolder(int userID, string path)
		{
			// Shares its encoding with ViewUserFile, so a folder and the files inside it build
			// matching paths.
			return FormatUrl("user_folder", userID, Globals.UrlEncodePathComponent(path));
		}

		public virtual string ViewUserFolder(string username)
		{
			return FormatUrl("user_folders", Globals.UrlEncode(username));
		}

		public virtual string ViewUserFolderSlideshow(int userID, string path)
		{
			return FormatUrl("user_folder_slideshow", userID, Globals.UrlEncodePathComponent(path));
		}

		public virtual string WhoIsOnline
		{
			get { return FormatUrl("whoisonline"); }
		}

		#endregion
	}
}
