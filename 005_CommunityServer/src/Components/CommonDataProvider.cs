/*
 * Defines the data-access contract of the core: each persistence operation for categories, links,
 * tags, users, sections, permissions, attachments, subscriptions, site settings and more is an
 * abstract method that a concrete subclass supplies. Callers reach an implementation through one
 * of two static factories. The parameterless Instance() lazily builds one process-wide provider
 * from the configuration entry keyed by CommonDataProviderName and keeps it in a static field.
 * Instance(Provider) builds providers for an explicit entry and keeps them in CSCache under that
 * entry's name. The parameterless path never reads the cache and the other never writes the static
 * field, so the two can hold separate objects even for the same entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Web.Security;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// The data access contract of the platform core. The concrete provider is the one configured
	/// under the name "CommonDataProvider" in communityserver.config; it is created once, and
	/// Instance() returns it.
	/// </summary>
	public abstract partial class CommonDataProvider
	{
		/// <summary>
		/// Key looked up in the configured Providers collection by the parameterless Instance(), so
		/// the configuration entry must carry exactly this name.
		/// </summary>
		public static readonly string CommonDataProviderName = "CommonDataProvider";

		/// <summary>
		/// Holds the provider built by the parameterless Instance(); it stays null until a creation
		/// passes the type check, because a rejected object throws before the assignment.
		/// </summary>
		private static CommonDataProvider _defaultInstance = null;
		/// <summary>
		/// Private lock object, so no outside code can lock on it and hold up provider creation.
		/// </summary>
		private static readonly object instanceLock = new object();

		/// <summary>
		/// The configured provider. A missing entry or a type that cannot be created throws a
		/// CSException, which the error page reports.
		/// </summary>
		public static CommonDataProvider Instance()
		{
			// Fast path: once the provider exists, callers get it without taking the lock.
			if (_defaultInstance == null)
			{
				lock (instanceLock)
				{
					// Checked again inside the lock because another thread may have finished
					// creating the provider while this one waited; without this second check two
					// instances could be built.
					if (_defaultInstance == null)
					{
						// The as cast turns an entry of another type into null rather than an
						// InvalidCastException.
						Provider provider = CSConfiguration.GetConfig().Providers[CommonDataProviderName] as Provider;
						// The created object is likewise cast with as, so a configured type that
						// does not derive from CommonDataProvider gives null here and is rejected
						// on the next line, instead of failing later at some call site.
						CommonDataProvider instance = DataProviders.CreateInstance(provider) as CommonDataProvider;
						if (instance == null)
							throw new CSException(CSExceptionType.UnKnownProvider, "The provider " + CommonDataProviderName + " is not a CommonDataProvider.");
						// Assigned only after the type check, so a rejected object is never
						// stored, and a throw above leaves the field null so the next call tries
						// creation again.
						_defaultInstance = instance;
					}
				}
			}
			return _defaultInstance;
		}

		/// <summary>
		/// Builds a provider for an explicit configuration entry instead of the default one; a null
		/// dataProvider throws NullReferenceException at the first line. Unlike the parameterless
		/// overload it takes no lock.
		/// </summary>
		public static CommonDataProvider Instance(Provider dataProvider)
		{
			// The cache key is only the entry's Name, so two Provider objects with the same Name
			// share whichever instance was cached; the as cast treats a cached object of another
			// type as a miss.
			CommonDataProvider provider = CSCache.Get(dataProvider.Name) as CommonDataProvider;
			if (provider == null)
			{
				// Uses DataProviders.Invoke rather than the CreateInstance call of the
				// parameterless overload; the as cast makes a result that is not a
				// CommonDataProvider come out as null.
				provider = DataProviders.Invoke(dataProvider) as CommonDataProvider;
				// Stored through CSCache.Max so later calls with the same Name reuse this object
				// instead of invoking the provider again.
				CSCache.Max(dataProvider.Name, provider);
			}
			return provider;
		}

		#region Members implemented by the SQL provider (008 SqlCommonDataProvider)

		public abstract Dictionary<int, PostCategory> GetCategories(int forumID);
		/// <summary>
		/// The four GetEmptyCategories overloads differ only in scope: all categories, those in the
		/// given section IDs, those in the given group IDs, or those of one application type; the
		/// GetCategories(name, ...) overloads that follow use the same four scopes.
		/// </summary>
		public abstract List<PostCategory> GetEmptyCategories();
		public abstract List<PostCategory> GetEmptyCategoriesInSections(int[] sectionIDs);
		public abstract List<PostCategory> GetEmptyCategoriesInGroups(int[] groupIDs);
		public abstract List<PostCategory> GetEmptyCategories(ApplicationType applicationType);
		public abstract List<PostCategory> GetCategories(string name);
		public abstract List<PostCategory> GetCategoriesInSections(string name, int[] sectionIDs);
		public abstract List<PostCategory> GetCategoriesInGroups(string name, int[] groupIDs);
		public abstract List<PostCategory> GetCategories(string name, ApplicationType applicationType);
		public abstract int CreateLink(Link link);
		public abstract bool UpdateLink(Link link);
		public abstract void DeleteLink(int linkId);
		public abstract Dictionary<int, Link> GetLinks(int linkCategoryId);
		public abstract void ChangeLinkSortOrder(int linkId, bool moveUp);
		public abstract int CreateLinkCategory(LinkCategory linkCategory);
		public abstract bool UpdateLinkCategory(LinkCategory linkCategory);
		public abstract void DeleteLinkCategory(int linkCategoryId, int forumId);
		public abstract Dictionary<int, LinkCategory> GetLinkCategories(int sectionId, bool preloadLinks);
		/// <summary>
		/// The settingsId overload adds a site selector to the two-argument form; preloadLinks
		/// chooses whether links come back together with the categories.
		/// </summary>
		public abstract Dictionary<int, LinkCategory> GetLinkCategories(int sectionId, bool preloadLinks, int settingsId);
		public abstract void ChangeLinkCategorySortOrder(int linkCategoryId, bool moveUp);
		public abstract ArrayList GetFeedback(int forumID);
		/// <summary>
		/// The paged overload returns one page and reports the full count through totalRecords; for
		/// example 45 records with pageSize 20 make three pages, the last holding 5.
		/// </summary>
		public abstract ArrayList GetFeedback(int forumID, int pageIndex, int pageSize, out int totalRecords);
		public abstract void Vote(int postID, int userID, string selection);
		public abstract PollSummary GetPoll(PollSummary summary);
		public abstract ArrayList GetTokens(int sectionid);
		public abstract ArrayList GetTokens(int sectionid, int settingsID);
		public abstract int AddToken(TextToken token);
		public abstract void UpdateToken(TextToken token);
		public abstract void DeleteToken(TextToken token);
		/// <summary>
		/// Twenty tag overloads cover five scopes (everything, one application type, given
		/// sections, given groups, one hub section), and each scope has four forms: plain, with a
		/// tag-name filter, with a settingsID, or with both.
		/// </summary>
		public abstract List<Tag> GetTags();
		public abstract List<Tag> GetTags(int settingsID);
		public abstract List<Tag> GetTags(string[] tags);
		public abstract List<Tag> GetTags(string[] tags, int settingsID);
		public abstract List<Tag> GetTags(ApplicationType applicationType);
		public abstract List<Tag> GetTags(ApplicationType applicationType, int settingsID);
		public abstract List<Tag> GetTags(ApplicationType applicationType, string[] tags);
		public abstract List<Tag> GetTags(ApplicationType applicationType, string[] tags, int settingsID);
		public abstract List<Tag> GetTagsBySections(int[] sectionIDs);
		public abstract List<Tag> GetTagsBySections(int[] sectionIDs, int settingsID);
		public abstract List<Tag> GetTagsBySections(int[] sectionIDs, string[] tags);
		public abstract List<Tag> GetTagsBySections(int[] sectionIDs, string[] tags, int settingsID);
		public abstract List<Tag> GetTagsByGroups(int[] groupIDs);
		public abstract List<Tag> GetTagsByGroups(int[] groupIDs, int settingsID);
		public abstract List<Tag> GetTagsByGroups(int[] groupIDs, string[] tags);
		public abstract List<Tag> GetTagsByGroups(int[] groupIDs, string[] tags, int settingsID);
		public abstract List<Tag> GetTagsByHub(int hubSectionID, string[] tags);
		public abstract List<Tag> GetTagsByHub(int hubSectionID, string[] tags, int settingsID);
		public abstract List<Tag> GetTagsByHub(int hubSectionID);
		public abstract List<Tag> GetTagsByHub(int hubSectionID, int settingsID);
		public abstract void UpdateThemeConfigurationData(ThemeConfigurationData themeConfigurationData);
		/// <summary>
		/// Returns void, so the data can only come back by filling the passed
		/// ThemeConfigurationData object; GetAddonConfigurationData below follows the same pattern.
		/// </summary>
		public abstract void GetThemeConfigurationData(ThemeConfigurationData themeConfigurationData);
		/// <summary>
		/// The four delete overloads narrow step by step: by theme name, by section, by theme and
		/// section, and by theme, section and preview ID.
		/// </summary>
		public abstract void DeleteThemeConfigurationData(string themeName);
		public abstract void DeleteThemeConfigurationData(int sectionID);
		public abstract void DeleteThemeConfigurationData(string themeName, int sectionID);
		public abstract void DeleteThemeConfigurationData(string themeName, int sectionID, Guid previewID);
		/// <summary>
		/// The age arrives as whole hours in an int, so a cutoff finer than an hour cannot be
		/// expressed.
		/// </summary>
		public abstract void ExpirePreviewThemeConfigurationData(int hoursOld);
		public abstract void UpdateAddonConfigurationData(ConfigurableAddon addonConfigurationData);
		public abstract void GetAddonConfigurationData(ConfigurableAddon configurableAddonData);
		public abstract ArrayList GetUserInvitationsBeforeDate(DateTime dateInvited);
		public abstract ArrayList GetUserInvitationsForUser(int userID);
		public abstract UserInvitation GetUserInvitation(Guid invitationKey);
		public abstract void CreateUserInvitation(UserInvitation invite);
		public abstract void DeleteUserInvitation(Guid invitationKey);
		public abstract void ExpireUserInvitations(DateTime expirationDate);
		/// <summary>
		/// One entry point for all three actions, chosen by DataProviderAction, returning the
		/// resulting InkData.
		/// </summary>
		public abstract InkData CreateUpdateDeleteInkData(InkData data, DataProviderAction action);
		public abstract InkData GetInkData(int inkID);
		public abstract Friendship GetFriendship(int friendshipID);
		public abstract Friendship GetFriendship(int userID, int friendID);
		public abstract FriendshipCollection GetFriendships(int userID);
		public abstract FriendshipCollection GetFriendships(FriendshipQuery query);
		public abstract FriendshipCollection GetFriendships(FriendshipQuery query, PendingRequestType pendingRequestType);
		public abstract void DeleteFriendship(int userID, int friendID);
		public abstract void DeleteFriendship(int friendshipID);
		public abstract int SaveFriendship(Friendship friendship);
		public abstract void ToggleOptions(string username, bool hideReadThreads, ViewOptions viewOptions);
		public abstract void ReOrderGroup(int GroupID, int Index);
		public abstract void CreateUpdateDeleteMessage(Message message, DataProviderAction action);
		public abstract ArrayList GetMessages(int messageID);
		public abstract int GetUserIDByEmail(string emailAddress);
		public abstract int GetUserIDByAppUserToken(string appUserToken);
		public abstract int GetUserIdFromOpenId(string openId);
		public abstract List<OpenId> GetUsersOpenIds(User user);
		public abstract bool OpenIdExists(string openId);
		public abstract List<Post> ThreadViewsByDay(int sectionId, int postId);
		public abstract List<Post> ThreadViewsByDay();
		public abstract List<Post> ThreadViewsByDay(ApplicationType applicationType);
		public abstract List<Post> ThreadViewsForSection(int sectionId);
		public abstract List<ApiKey> GetApiKeys(int userId);
		public abstract void CreateApiKey(ApiKey apiKey);
		public abstract void UpdateApiKey(ApiKey apiKey);
		public abstract void DeleteApiKey(ApiKey apiKey);
		public abstract Guid CreateTemporaryUserToken(int userID, DateTime expirationDate);
		public abstract void DeleteTemporaryUserToken(int userID, Guid token);
		/// <summary>
		/// Validate and delete both take the same userID together with the Guid that
		/// CreateTemporaryUserToken returned, so callers must keep both values.
		/// </summary>
		public abstract bool ValidateTemporaryUserToken(int userID, Guid token);
		public abstract void ExpireTemporaryUserTokens();
		public abstract bool IsThreadTracked(int threadId, int userId);
		public abstract int ThreadTrackedCount(int threadId);
		/// <summary>
		/// Totals come back through the out parameters; a caller wanting the mean divides them,
		/// e.g. sum 14 over count 4 gives 3.5, and must handle a count of zero.
		/// </summary>
		public abstract void Rate(Rating rating, out int ratingCount, out int ratingSum);
		public abstract int GetRating(RatingType ratingType, int itemID, int userID);
		/// <summary>
		/// As elsewhere, the settingsID overload targets a given site, while the shorter form
		/// leaves that choice to the implementation.
		/// </summary>
		public abstract int GetRating(RatingType ratingType, int itemID, int userID, int settingsID);
		public abstract List<Rating> GetRatings(RatingType ratingType, int itemID);
		public abstract int AddFavorite(Favorite favorite);
		public abstract void DeleteFavorite(Favorite favorite);
		public abstract Favorite GetFavorite(FavoriteType favoriteType, int favoriteID);
		public abstract Favorite GetFavorite(FavoriteType favoriteType, int userID, int itemID);
		public abstract List<Favorite> GetFavorites(FavoriteType favoriteType, int userID);
		public abstract List<Post> GetFavoritePosts(int userID, ApplicationType applicationType);
		public abstract List<Section> GetFavoriteSections(int userID, ApplicationType applicationType);
		public abstract EventLogEntry GetEventLogEntry(int entryID);
		public abstract ArrayList GetEventLogEntries();
		public abstract void WriteEventLogEntry(EventLogEntry entry);
		public abstract void ClearEventLog(DateTime date);
		public abstract void LogException(CSException exception, int settingsID);
		public abstract void DeleteExceptions(int settingsID, ArrayList deleteList);
		public abstract ArrayList GetExceptions(int exceptionType, int minFrequency, int sortOrder, bool includeUnknown);
		public abstract ArrayList GetDisallowedNames();
		/// <summary>
		/// Create, update and delete of a disallowed name share this method, with
		/// DataProviderAction choosing which.
		/// </summary>
		public abstract int CreateUpdateDeleteDisallowedName(string name, string replacement, DataProviderAction action);
		public abstract int CreateCategory(PostCategory category);
		public abstract bool UpdateCategory(PostCategory category);
		public abstract void DeleteCategory(int categoryID, int forumID);
		#endregion

		#region Members the platform calls that the SQL provider in 008 does not implement yet

		// Users
		public abstract User GetUser(int userID, string username, bool isOnline, bool isEditable, string lastAction);
		public abstract User CreateLocalUser(MembershipUser membershipUser);
		public abstract User CreateUpdateDeleteUser(User user, DataProviderAction action, out CreateUserStatus status);
		/// <summary>
		/// The longer overload adds createLocalUserOnly; both report the outcome through the out
		/// CreateUserStatus, so the returned User alone does not tell whether creation worked.
		/// </summary>
		public abstract User CreateUpdateDeleteUser(User user, DataProviderAction action, bool createLocalUserOnly, out CreateUserStatus status);
		public abstract DeleteUserStatus DeleteUser(int userID, string reassignUserName);
		/// <summary>
		/// The outcome comes back as a RenameUserStatus rather than an exception, so callers must
		/// inspect it.
		/// </summary>
		public abstract RenameUserStatus RenameUser(int userID, string desiredUserName, bool ignoreDisallowedNames);
		public abstract List<User> GetUserList(UserQuery query, bool includeModerationCounts);
		/// <summary>
		/// The totalUsers overload also returns how many users match the query, so a page and its
		/// total come from one call.
		/// </summary>
		public abstract List<User> GetUserList(UserQuery query, bool includeModerationCounts, out int totalUsers);
		public abstract int UserCount(UserQuery query, int settingsID);
		public abstract void ToggleUserForceLogin(User user);
		public abstract void UpdateUserSubscriptions(User user);
		public abstract bool AddOpenId(OpenId openId);
		public abstract bool DeleteOpenId(string openIdUrl, int userID);

		// Sections, groups and memberships
		public abstract SectionSet GetSections(SectionQuery query);
		public abstract int CreateUpdateDeleteSection(Section section, DataProviderAction action);
		/// <summary>
		/// Takes a group ID together with a target index, so one call both places a section in a
		/// group and sets its position there.
		/// </summary>
		public abstract void SectionMoveOrReOrder(int groupID, int sectionID, int index);
		public abstract Dictionary<int, Group> GetGroups(ApplicationType applicationType, bool requireModeration);
		public abstract HybridDictionary GetSectionsRead(int userID);
		public abstract void RemoveSectionTracking(int sectionID, int userID);
		public abstract void UpdateSectionSubscriptions(Section section);
		public abstract SectionMembership CreateSectionMembership(int sectionID, int userID, ApplicationType applicationType, SectionMembershipType membershipType);
		public abstract SectionMembership GetSectionMembership(int sectionID, int userID, SectionMembershipType membershipType);
		public abstract List<SectionMembership> GetSectionMembership(int userID);
		public abstract List<SectionMembership> GetSectionMembers(int sectionID);
		public abstract List<SectionMembership> GetSectionMembers(int sectionID, SectionMembershipType membershipType);
		public abstract void DeleteSectionMembership(int sectionID, int userID, SectionMembershipType membershipType);
		public abstract void DeleteSectionMembership(int userID);
		public abstract void DeleteSectionMembers(int sectionID);

		// Permissions
		public abstract void CreateUpdateDeletePermission(PermissionBase permission, DataProviderAction action);
		public abstract void DeletePermissionsByRole(Guid roleID);
		public abstract void SetSectionIsPublic(int sectionID, bool isPublic);
		/// <summary>
		/// The three SetSectionIsPublic overloads widen in scope: one section, a whole application
		/// type, or one group within an application type, the last two needing the role ID passed
		/// as everyoneRoleID.
		/// </summary>
		public abstract void SetSectionIsPublic(int applicationType, Guid everyoneRoleID, bool isPublic);
		public abstract void SetSectionIsPublic(int applicationType, int groupID, Guid everyoneRoleID, bool isPublic);

		// Attachments
		public abstract PostAttachment GetPostAttachment(int postID);
		/// <summary>
		/// includeContent lets a caller choose whether the attachment body is loaded; the
		/// one-argument overload leaves that choice to the implementation.
		/// </summary>
		public abstract PostAttachment GetPostAttachment(int postID, bool includeContent);
		public abstract void AddPostAttachment(Post post, PostAttachment attachment);
		public abstract void UpdatePostAttachment(PostAttachment attachment);
		public abstract void DeletePostAttachment(int postID);
		public abstract int[] DeletePostAttachmentsForSection(int sectionID);
		public abstract void AddTemporaryPostAttachment(Guid temporaryID, PostAttachment attachment);
		public abstract PostAttachment GetTemporaryPostAttachment(Guid temporaryID, int sectionID, int userID);
		public abstract PostAttachment ToggleTemporaryPostAttachment(Guid temporaryID, string name, int postID, int sectionID, int userID, int height, int width, bool deleteTempOnly);

		// Posts, search and statistics
		public abstract void AuditDeletedPostContent(Post post);
		public abstract void UpdatePostIndexStatus(int settingsID, int[] postIDs, PostSearchStatus status);
		public abstract Hashtable GetSearchIgnoreWords(int settingsID);
		public abstract void InsertIntoSearchBarrel(Hashtable words, Post post, int settingsID);
		public abstract void SaveViewList(Hashtable views);
		public abstract void SaveVisitorsList(Hashtable visitors);

		// Email tracking and subscriptions
		public abstract Hashtable GetEmailsTrackingThread(int postID);
		public abstract Hashtable GetEmailsTrackingSectionByPostID(int postID);
		public abstract Hashtable GetEmailsSectionSubscriptions(int postID);
		public abstract Hashtable GetSectionSubscription(string email, int sectionID);
		public abstract Guid SubscribeToSection(string email, int sectionID, EmailSubscriptionType subscriptionType, int userID);
		/// <summary>
		/// The affected section's ID comes back through an out parameter, since the caller holds
		/// only the subscription Guid that SubscribeToSection returned.
		/// </summary>
		public abstract void ConfirmSectionSubscription(Guid subscriptionID, out int sectionID);
		public abstract void UnsubscribeFromSection(Guid subscriptionID, out int sectionID);
		public abstract void UnsubscribeFromThread(int userID, int postID);

		// Ranks, redirects and short urls
		public abstract ArrayList GetRanks(int settingsID);
		public abstract int CreateUpdateDeleteRank(Rank rank, DataProviderAction action);
		public abstract ArrayList GetUrlRedirects();
		public abstract UrlRedirect GetUrlRedirect(int urlRedirectID);
		public abstract int CreateUpdateDeleteUrlRedirect(UrlRedirect urlRedirect, DataProviderAction action);
		public abstract string LookupURL(long urlID);

		// Application configuration saved per site (ApplicationConfiguration.Instance / Save);
		// null when nothing was saved.
		public abstract string GetApplicationConfigurationSettings(ApplicationType applicationType, int settingsID);
		/// <summary>
		/// Settings travel as one string per application type and site, the counterpart of the
		/// reader above.
		/// </summary>
		public abstract void UpdateApplicationConfigurationSettings(ApplicationType applicationType, string settings, int settingsID);

		// Site settings (SiteSettingsManager): null when the site is unknown.
		public abstract SiteSettings LoadSiteSettings(string applicationName);
		/// <summary>
		/// A site can be loaded either by application name or by settings ID.
		/// </summary>
		public abstract SiteSettings LoadSiteSettings(int settingsID);
		public abstract void SaveSiteSettings(SiteSettings settings);
		public abstract int[] GetSettingIDs();

		// Groups and subscriptions (Groups, ThreadTracking)
		public abstract int CreateUpdateDeleteGroup(Group group, DataProviderAction action);
		public abstract void ReverseThreadTracking(int userID, int postID);
		public abstract EmailSubscriptionType GetSectionSubscriptionType(int sectionID, int userID);
		public abstract void SetSectionSubscriptionType(int sectionID, int userID, EmailSubscriptionType subscriptionType);

		// Editable content parts of the site (Content; 007 content parts, 030 articles)
		public abstract Content GetContent(int contentID);
		public abstract Content GetContent(string name);
		public abstract List<Content> GetAllContent();
		public abstract int CreateContent(Content content);
		public abstract void UpdateContent(Content content);

		// Referrals: the queued ones (Hashtable of Referral) are added up; GetReferrals filters by the
		// set values of the filter.
		public abstract void SaveReferralList(Hashtable referrals);
		public abstract ReferralSet GetReferrals(Referral filter, int pageIndex, int pageSize);

		// Emoticons (Smilies): an ArrayList of Smiley
		public abstract ArrayList GetSmilies();
		public abstract int CreateUpdateDeleteSmiley(Smiley smiley, DataProviderAction action);

		// Site statistics (SiteStatistics)
		public abstract SiteStatistics LoadSiteStatistics(int settingsID);
		public abstract void CalculateSiteStatistics(int hoursInPreviousMonths);

		#endregion
	}
}
