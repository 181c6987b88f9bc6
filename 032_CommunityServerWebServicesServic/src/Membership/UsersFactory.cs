/*
 * Translates between the platform's membership objects (site settings, users and their profiles,
 * roles, API keys) and the web-service serialized forms, in both directions. The Get methods read
 * a live SiteSettings, User, Role or key list and build a serialized object. Endpoint URLs come
 * from a ServiceUrls built on CSContext.Current.FullSiteUrl, so those methods need a current
 * request context. The Populate methods work as partial updates: a field is copied only when the
 * incoming value is non-null, or for a few strings non-empty, so absent fields keep their stored
 * values. The query and user-detail methods check the current user's IsMembershipAdministrator
 * flag to decide what may be searched or shown, and the Populate methods change and return the
 * passed objects without saving them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using CommunityServer.Components;
using CommunityServer.WebServices.Common;
using CSWS = CommunityServer.WebServices.Serialization;
using CSWSC = CommunityServer.WebServices.Serialization.Common;
using CSWSM = CommunityServer.WebServices.Serialization.Membership;

namespace CommunityServer.WebServices.Services.Membership
{
	public class UsersFactory
	{
		/// <summary>
		/// Private so the class is never instantiated; every member is static.
		/// </summary>
		private UsersFactory()
		{
		}

		/// <summary>
		/// Builds a snapshot of the site's membership settings. Most fields are copied as they are,
		/// but the moderation level is flattened to a bool and the avatar width and height are
		/// paired into one Dimensions object.
		/// </summary>
		public static CSWSM.MembershipSettingsSerialized GetMembershipSettings(SiteSettings csSettings)
		{
			CSWSM.MembershipSettingsSerialized settingsSerialized = new CSWSM.MembershipSettingsSerialized();
			settingsSerialized.Name = csSettings.ApplicationName;

			// Needs CSContext.Current; the endpoint points back at this settings resource on the
			// current site.
			CSWSC.ServiceUrls su = new CSWSC.ServiceUrls(CSContext.Current.FullSiteUrl);
			settingsSerialized.Endpoint = su.MembershipSettingsUrl();

			settingsSerialized.AllowLogin = csSettings.AllowLogin;
			settingsSerialized.AllowBannedUsersToLogin = csSettings.EnableBannedUsersToLogin;
			settingsSerialized.AllowNewUserRegistration = csSettings.AllowNewUserRegistration;
			settingsSerialized.ShowContactCheckboxes = csSettings.ShowContactCheckboxes;

			// Only PostModeration reads as true; every other moderation level reads as false.
			settingsSerialized.IsNewUserModerated = (csSettings.NewUserModerationLevel == ModerationLevel.PostModeration ? true : false);
			settingsSerialized.UsernameRegularExpression = csSettings.UsernameRegex;
			settingsSerialized.MinimumUsernameLength = csSettings.UsernameMinLength;
			settingsSerialized.MaximumUsernameLength = csSettings.UsernameMaxLength;
			settingsSerialized.AccountActivation = csSettings.AccountActivation;

			settingsSerialized.PasswordRecovery = csSettings.PasswordRecovery;
			settingsSerialized.PasswordRegularExpression = csSettings.PasswordRegex;

			settingsSerialized.AllowSignatures = csSettings.AllowUserSignatures;
			settingsSerialized.EnableSignatures = csSettings.EnableUserSignatures;
			settingsSerialized.MaximumSignatureLength = csSettings.UserSignatureMaxLength;

			settingsSerialized.AllowGender = csSettings.AllowGender;
			settingsSerialized.RequireAuthenticationToViewProfiles = csSettings.RequireAuthenticationForProfiles;
			settingsSerialized.EnableDisplayName = csSettings.EnableDisplayNames;

			settingsSerialized.EnableAvatars = csSettings.EnableAvatars;
			settingsSerialized.EnableRemoteAvatars = csSettings.EnableRemoteAvatars;
			// PopulateSiteSettingsFromMembershipSettings unpacks both sides from this single
			// Dimensions pair.
			settingsSerialized.AvatarDimensions = new CSWSC.Dimensions(csSettings.AvatarWidth, csSettings.AvatarHeight);

			settingsSerialized.EnableMemberList = csSettings.EnablePublicMemberList;
			settingsSerialized.EnableAdvancedUserSearching = csSettings.EnablePublicAdvancedMemberSearch;
			settingsSerialized.EnableUserAuditCounters = csSettings.EnableUserModerationCounters;
			settingsSerialized.MembersPerPageInDisplayList = csSettings.MembersPerPage;

			return settingsSerialized;
		}

		/// <summary>
		/// Applies a partial update onto csSettings in place and returns the same instance.
		/// Nullable fields left null keep their current values, as do the two regular expressions
		/// when null or empty. A client can therefore send just the fields it changes.
		/// </summary>
		public static SiteSettings PopulateSiteSettingsFromMembershipSettings(SiteSettings csSettings, CSWSM.MembershipSettingsSerialized settingsSerialized)
		{
			// Each .Value is read only after its null check, so an absent field can never make
			// this method throw.
			if (settingsSerialized.AllowLogin != null)
				csSettings.AllowLogin = settingsSerialized.AllowLogin.Value;

			if (settingsSerialized.AllowBannedUsersToLogin != null)
				csSettings.EnableBannedUsersToLogin = settingsSerialized.AllowBannedUsersToLogin.Value;

			if (settingsSerialized.AllowNewUserRegistration != null)
				csSettings.AllowNewUserRegistration = settingsSerialized.AllowNewUserRegistration.Value;

			if (settingsSerialized.ShowContactCheckboxes != null)
				csSettings.ShowContactCheckboxes = settingsSerialized.ShowContactCheckboxes.Value;

			// true maps to PostModeration and false to Anonymous. A site at some other level reads
			// as false in GetMembershipSettings, and becomes Anonymous if that false is sent back
			// here.
			if (settingsSerialized.IsNewUserModerated != null)
				csSettings.NewUserModerationLevel = (settingsSerialized.IsNewUserModerated.Value ? ModerationLevel.PostModeration : ModerationLevel.Anonymous);

			// The check is for null or empty, so an empty regular expression is never written and
			// the stored pattern cannot be cleared through this path.
			if (!Globals.IsNullorEmpty(settingsSerialized.UsernameRegularExpression))
				csSettings.UsernameRegex = settingsSerialized.UsernameRegularExpression;

			if (settingsSerialized.MinimumUsernameLength != null)
				csSettings.UsernameMinLength = settingsSerialized.MinimumUsernameLength.Value;

			if (settingsSerialized.MaximumUsernameLength != null)
				csSettings.UsernameMaxLength = settingsSerialized.MaximumUsernameLength.Value;

			if (settingsSerialized.AccountActivation != null)
				csSettings.AccountActivation = settingsSerialized.AccountActivation.Value;

			if (settingsSerialized.PasswordRecovery != null)
				csSettings.PasswordRecovery = settingsSerialized.PasswordRecovery.Value;

			if (!Globals.IsNullorEmpty(settingsSerialized.PasswordRegularExpression))
				csSettings.PasswordRegex = settingsSerialized.PasswordRegularExpression;

			if (settingsSerialized.AllowSignatures != null)
				csSettings.AllowUserSignatures = settingsSerialized.AllowSignatures.Value;

			if (settingsSerialized.EnableSignatures != null)
				csSettings.EnableUserSignatures = settingsSerialized.EnableSignatures.Value;

			if (settingsSerialized.MaximumSignatureLength != null)
				csSettings.UserSignatureMaxLength = settingsSerialized.MaximumSignatureLength.Value;

			if (settingsSerialized.AllowGender != null)
				csSettings.AllowGender = settingsSerialized.AllowGender.Value;

			if (settingsSerialized.RequireAuthenticationToViewProfiles != null)
				csSettings.RequireAuthenticationForProfiles = settingsSerialized.RequireAuthenticationToViewProfiles.Value;

			if (settingsSerialized.EnableDisplayName != null)
				csSettings.EnableDisplayNames = settingsSerialized.EnableDisplayName.Value;

			if (settingsSerialized.EnableAvatars != null)
				csSettings.EnableAvatars = settingsSerialized.EnableAvatars.Value;

			if (settingsSerialized.EnableRemoteAvatars != null)
				csSettings.EnableRemoteAvatars = settingsSerialized.EnableRemoteAvatars.Value;

			// Width and height are written together whenever the Dimensions object is present.
			// There is no check on each side, so both stored values are replaced by whatever the
			// object holds.
			if (settingsSerialized.AvatarDimensions != null)
			{
				csSettings.AvatarWidth = settingsSerialized.AvatarDimensions.Width;
				csSettings.AvatarHeight = settingsSerialized.AvatarDimensions.Height;
			}

			if (settingsSerialized.EnableMemberList != null)
				csSettings.EnablePublicMemberList = settingsSerialized.EnableMemberList.Value;

			if (settingsSerialized.EnableAdvancedUserSearching != null)
				csSettings.EnablePublicAdvancedMemberSearch = settingsSerialized.EnableAdvancedUserSearching.Value;

			if (settingsSerialized.EnableUserAuditCounters != null)
				csSettings.EnableUserModerationCounters = settingsSerialized.EnableUserAuditCounters.Value;

			if (settingsSerialized.MembersPerPageInDisplayList != null)
				csSettings.MembersPerPage = settingsSerialized.MembersPerPageInDisplayList.Value;

			return csSettings;
		}

		/// <summary>
		/// Fills a fresh UserInfoSerialized. For a null user the result has Id 0 and its other
		/// fields stay as constructed.
		/// </summary>
		public static CSWSM.UserInfoSerialized GetUserInfo(User csUser)
		{
			CSWSM.UserInfoSerialized userInfoSerialized = new CSWSM.UserInfoSerialized();
			userInfoSerialized = GetUserInfo(csUser, userInfoSerialized);

			return userInfoSerialized;
		}

		/// <summary>
		/// Fills the short user summary (id, names, service endpoint, profile page URL) into the
		/// caller's object and returns it. A null user sets Id to 0 and leaves every other field
		/// untouched, so callers that reuse an object should test Id rather than the names.
		/// </summary>
		public static CSWSM.UserInfoSerialized GetUserInfo(User csUser, CSWSM.UserInfoSerialized userInfoSerialized)
		{
			if (csUser == null)
			{
				userInfoSerialized.Id = 0;
			}
			else
			{
				// Built only in the non-null branch, where CSContext.Current is needed. The
				// endpoint is keyed by numeric id, while the profile URL is built from the
				// username and made absolute with Globals.FullPath.
				CSWSC.ServiceUrls su = new CSWSC.ServiceUrls(CSContext.Current.FullSiteUrl);

				userInfoSerialized.Id = csUser.UserID;
				userInfoSerialized.Username = csUser.Username;
				userInfoSerialized.DisplayName = csUser.DisplayName;
				userInfoSerialized.Endpoint = su.UserUrl(csUser.UserID);
				userInfoSerialized.ProfileUrl = Globals.FullPath(SiteUrls.Instance().UserProfile(csUser.Username));
			}

			return userInfoSerialized;
		}

		/// <summary>
		/// Same mapping as the UserInfoSerialized overload, written against UserSerialized. GetUser
		/// calls it to fill the shared summary fields before adding the full profile.
		/// </summary>
		public static CSWSM.UserSerialized GetUserInfo(User csUser, CSWSM.UserSerialized userSerialized)
		{
			if (csUser == null)
			{
				userSerialized.Id = 0;
			}
			else
			{
				CSWSC.ServiceUrls su = new CSWSC.ServiceUrls(CSContext.Current.FullSiteUrl);

				userSerialized.Id = csUser.UserID;
				userSerialized.Username = csUser.Username;
				userSerialized.DisplayName = csUser.DisplayName;
				userSerialized.Endpoint = su.UserUrl(csUser.UserID);
				userSerialized.ProfileUrl = Globals.FullPath(SiteUrls.Instance().UserProfile(csUser.Username));
			}

			return userSerialized;
		}

		/// <summary>
		/// Looks the user up by id and summarises it; if the lookup yields null, the result carries
		/// Id 0.
		/// </summary>
		public static CSWSM.UserInfoSerialized GetUserInfo(int userID)
		{
			User csUser = Users.GetUser(userID, false);
			return GetUserInfo(csUser);
		}

		/// <summary>
		/// Same as the id overload, but the user is looked up by username.
		/// </summary>
		public static CSWSM.UserInfoSerialized GetUserInfo(string username)
		{
			User csUser = Users.GetUser(username);
			return GetUserInfo(csUser);
		}

		/// <summary>
		/// Runs a paged user search from raw query options and returns summaries only. Hidden users
		/// are always included. Paging, the id and username filters and the join date are open to
		/// every caller. The email, role and account-status filters apply only for membership
		/// administrators and are otherwise dropped without error.
		/// </summary>
		public static CSWSM.UserInfoListSerialized GetUserInfoList(List<string> queryOptions)
		{
			// Setup the user query
			CSWSM.UserQuerySerialized userQuery = new CSWSM.UserQuerySerialized(queryOptions);
			UserQuery csUserQuery = new UserQuery();

			csUserQuery.IncludeHiddenUsers = true;
			csUserQuery.PageIndex = userQuery.PageIndex;
			csUserQuery.PageSize = userQuery.PageSize;

			// Null filters are not assigned, so UserQuery keeps its own values for them.
			if (userQuery.Id != null)
				csUserQuery.UserIDs = userQuery.Id;

			if (userQuery.Usernames != null)
				csUserQuery.Usernames = userQuery.Usernames;

			if (userQuery.HasJoinDate)
			{
				// The query is given the join date with its time of day removed, compared with
				// EqualTo.
				csUserQuery.JoinedDate = userQuery.JoinDate.Date;
				csUserQuery.JoinedDateComparer = QueryDateComparison.EqualTo;
			}

			// Only allow membership administrators (which means everyone if
			// membership administration is disabled) to search for contact
			// information or by user role or account status
			if (CSContext.Current.User.IsMembershipAdministrator)
			{
				if (!string.IsNullOrEmpty(userQuery.EmailAddress))
				{
					csUserQuery.SearchText = userQuery.EmailAddress;
					csUserQuery.SearchEmail = true;
				}

				if (!string.IsNullOrEmpty(userQuery.Role))
				{
					// Any exception from the lookup is swallowed and RoleID keeps its prior value,
					// including the case of reading RoleID on a null result. An unknown role name
					// therefore does not fail the request.
					try
					{
						csUserQuery.RoleID = Roles.GetRole(userQuery.Role).RoleID;
					}
					catch
					{
						// Ignore invalid role names
					}
				}

				if (!string.IsNullOrEmpty(userQuery.AccountStatus))
				{
					try
					{
						// Parsing ignores case. A name that is not a UserAccountStatus member
						// throws, the exception is swallowed and Status stays unchanged.
						// Enum.Parse also accepts numeric strings and casts them even when no
						// member has that value.
						csUserQuery.Status = (UserAccountStatus)Enum.Parse(typeof(UserAccountStatus), userQuery.AccountStatus, true);
					}
					catch
					{
						// Ignore invalid status names
					}
				}
			}

			// The PageSize and PageIndex echoed back are the values sent to the search. TotalCount
			// is the record total reported by the UserSet, not the number of items in this page.
			UserSet users = Users.GetUsers(csUserQuery, true);
			CSWSM.UserInfoListSerialized userList = new CSWSM.UserInfoListSerialized();
			userList.TotalCount = users.TotalRecords;
			userList.PageSize = csUserQuery.PageSize;
			userList.PageIndex = csUserQuery.PageIndex;

			List<CSWSM.UserInfoSerialized> userItems = new List<CSWSM.UserInfoSerialized>();
			// Each result is summarised with GetUserInfo, so no profile, settings or admin-only
			// data goes out through this list.
			foreach (User csUser in users.Users)
				userItems.Add(GetUserInfo(csUser));

			userList.Items = userItems.ToArray();

			return userList;
		}

		/// <summary>
		/// Builds the full user record: summary fields, profile, contact data, statistics,
		/// recommended feeds and endpoint links, plus roles, status and settings when the viewer
		/// may see them. Returns null for a null user, whereas GetUserInfo returns an object with
		/// Id 0.
		/// </summary>
		public static CSWSM.UserSerialized GetUser(User csUser)
		{
			if (csUser == null)
				return null;
			
			// Created up front because the endpoint links and the admin-only roles link below both
			// need it.
			CSWSC.ServiceUrls su = new CSWSC.ServiceUrls(CSContext.Current.FullSiteUrl);
			
			CSWSM.UserSerialized userSerialized = new CSWSM.UserSerialized();
			// Reusing the summary mapping keeps Id, Endpoint and ProfileUrl identical to what
			// GetUserInfo gives for the same user.
			userSerialized = GetUserInfo(csUser, userSerialized);

			userSerialized.Username = csUser.Username;
			// Replaces the DisplayName set by GetUserInfo with the profile's CommonName, the same
			// field PopulateCSUserFromUser writes back.
			userSerialized.DisplayName = csUser.Profile.CommonName;
			userSerialized.Signature = csUser.Profile.Signature;
			userSerialized.Biography = csUser.Profile.Bio;
			userSerialized.Location = csUser.Profile.Location;
			userSerialized.Occupation = csUser.Profile.Occupation;
			userSerialized.Interests = csUser.Profile.Interests;

			// Contact
			if (csUser.Profile.BirthDate > DateTime.MinValue)
				userSerialized.Birthday = csUser.Profile.BirthDate;

			// An Unspecified gender is not sent, like a MinValue birth date above, so clients see
			// the field absent rather than a placeholder.
			if (csUser.Profile.Gender != Gender.Unspecified)
				userSerialized.Gender = csUser.Profile.Gender;

			userSerialized.WebAddress = csUser.Profile.WebAddress;
			userSerialized.BlogAddress = csUser.Profile.WebLog;
			userSerialized.GalleryAddress = csUser.Profile.WebGallery;
			userSerialized.PublicEmail = csUser.Profile.PublicEmail;
			userSerialized.MsnIM = csUser.Profile.MsnIM;
			userSerialized.AolIM = csUser.Profile.AolIM;
			userSerialized.YahooIM = csUser.Profile.YahooIM;
			userSerialized.IcqIM = csUser.Profile.IcqIM;

			// The avatar URL comes from the membership service's full-URL helper, not from the
			// stored AvatarUrl that PopulateCSUserFromUser writes.
			CSMembershipService ms = new CSMembershipService();
			userSerialized.AvatarUrl = ms.GetFullAvatarUrl(csUser);
			userSerialized.Points = csUser.Points;
			userSerialized.JoinDate = csUser.DateCreated;
			userSerialized.TotalPosts = csUser.TotalPosts;
			userSerialized.UserRank = csUser.UserRank;

			// Recommended Reading
			StringCollection csRecommendedFeeds = csUser.GetRSSFeedUrls();
			
			// The StringCollection is copied into a new list, so a user with no feeds gets an
			// empty list rather than null.
			userSerialized.RecommendedReading = new List<String>();
			foreach (string csRecommendedFeed in csRecommendedFeeds)
				userSerialized.RecommendedReading.Add(csRecommendedFeed);

			//Endpoints
			CSContext context = CSContext.Current;
			// Related resources are exposed as endpoint links keyed by user id rather than
			// inlined.
			userSerialized.Friends = new CSWSC.EndpointSerialized(su.UserFriendsUrl(csUser.UserID));
			userSerialized.Announcements = new CSWSC.EndpointSerialized(su.UserAnnouncementsUrl(csUser.UserID));
			userSerialized.Comments = new CSWSC.EndpointSerialized(su.UserCommentsUrl(csUser.UserID));
      userSerialized.Conversations = new CSWSC.EndpointSerialized(su.UserConversationsUrl(csUser.UserID));
      userSerialized.ActivityMessages = new CSWSC.EndpointSerialized(su.UserActivityMessagesUrl(csUser.UserID));

			// If not admin, don't show roles or account status
			if (!context.User.IsMembershipAdministrator)
			{
				// Non-administrators get neither the roles link nor the status block. For
				// administrators Roles is a URL to the user's roles resource, not a list of role
				// names.
				userSerialized.Roles = null;
				userSerialized.Status = null;
			}
			else
			{
				userSerialized.Roles = su.UserRolesUrl(userSerialized.Id);
				userSerialized.Status = GetUserStatus(csUser);
			}

			// Only admins can see settings for other users
			if ((userSerialized.Id != context.User.UserID && !context.User.IsMembershipAdministrator) || context.User.IsAnonymous)
				userSerialized.Settings = null;
			else
				userSerialized.Settings = GetUserSettings(csUser);

			// Settings were filled only for a signed-in viewer reading their own record, or for an
			// administrator. A non-admin with UserID 5 gets settings for user 5 but null for user
			// 7, and an anonymous viewer gets null even if flagged as an administrator.
			return userSerialized;
		}

		/// <summary>
		/// Looks the user up by id; a null lookup result gives a null record.
		/// </summary>
		public static CSWSM.UserSerialized GetUser(int userID)
		{
			User csUser = Users.GetUser(userID, false);
			return GetUser(csUser);
		}

		/// <summary>
		/// Looks the user up by username; a null lookup result gives a null record.
		/// </summary>
		public static CSWSM.UserSerialized GetUser(string username)
		{
			User csUser = Users.GetUser(username);
			return GetUser(csUser);
		}

		/// <summary>
		/// Like GetUserInfoList, but it returns full records built by GetUser and applies the same
		/// administrator-only filters. With no query options at all, it skips the filter setup and
		/// asks for every user, hidden ones included.
		/// </summary>
		public static CSWSM.UserListSerialized GetUsers(List<string> queryOptions)
		{
			UserSet csUsers;

			// Setup the user query
			CSWSM.UserQuerySerialized userQuery = new CSWSM.UserQuerySerialized(queryOptions);
			UserQuery csUserQuery = new UserQuery();

			// An empty options list means everything. The else branch sets no filters and no page
			// index, leaving PageIndex at UserQuery's own value.
			if (queryOptions.Count > 0)
			{
				csUserQuery.IncludeHiddenUsers = true;
				csUserQuery.PageIndex = userQuery.PageIndex;
				csUserQuery.PageSize = userQuery.PageSize;

				if (userQuery.Id != null)
					csUserQuery.UserIDs = userQuery.Id;

				if (userQuery.Usernames != null)
					csUserQuery.Usernames = userQuery.Usernames;

				if (userQuery.HasJoinDate)
				{
					csUserQuery.JoinedDate = userQuery.JoinDate.Date;
					csUserQuery.JoinedDateComparer = QueryDateComparison.EqualTo;
				}

				// Only allow membership administrators (which means everyone if
				// membership administration is disabled) to search for contact
				// information or by user role or account status
				if (CSContext.Current.User.IsMembershipAdministrator)
				{
					if (!string.IsNullOrEmpty(userQuery.EmailAddress))
					{
						csUserQuery.SearchText = userQuery.EmailAddress;
						csUserQuery.SearchEmail = true;
					}

					if (!string.IsNullOrEmpty(userQuery.Role))
					{
						try
						{
							csUserQuery.RoleID = Roles.GetRole(userQuery.Role).RoleID;
						}
						catch
						{
							// Ignore invalid role names
						}
					}

					if (!string.IsNullOrEmpty(userQuery.AccountStatus))
					{
						try
						{
							csUserQuery.Status = (UserAccountStatus)Enum.Parse(typeof(UserAccountStatus), userQuery.AccountStatus, true);
						}
						catch
						{
							// Ignore invalid status names
						}
					}
				}

				csUsers = Users.GetUsers(csUserQuery, true);
			}
			else
			{
				csUserQuery.IncludeHiddenUsers = true;
				// A page size of int.MaxValue puts all matching users in one page, and that same
				// value is echoed back as PageSize.
				csUserQuery.PageSize = int.MaxValue;
				csUsers = Users.GetUsers(csUserQuery, true);
			}

			CSWSM.UserListSerialized userList = new CSWSM.UserListSerialized();
			userList.TotalCount = csUsers.TotalRecords;
			userList.PageSize = csUserQuery.PageSize;
			userList.PageIndex = csUserQuery.PageIndex;

			List<CSWSM.UserSerialized> userSerializedList = new List<CSWSM.UserSerialized>();
			// Each user is fetched again by username before GetUser maps it, so the full record
			// comes from that lookup rather than from the search result. This costs one extra
			// lookup per user in the page.
			foreach (User csUser in csUsers.Users)
				userSerializedList.Add(GetUser(Users.GetUser(csUser.Username)));

			userList.Items = userSerializedList.ToArray();

			return userList;
		}

		/// <summary>
		/// Copies a client-sent user record onto an existing User as a partial update, then applies
		/// the nested settings and status blocks through their own Populate methods. Reference
		/// fields left null are skipped, but an empty string is written, so sending an empty value
		/// clears that profile field. Only the username needs a non-empty value.
		/// </summary>
		public static User PopulateCSUserFromUser(User csUser, CSWSM.UserSerialized userSerialized)
		{
			if (!Globals.IsNullorEmpty(userSerialized.Username))
			{
				// The username is assigned when the user has no Member or when it differs from the
				// sent name; an unchanged name on a user with a Member is left alone.
				if (csUser.Member == null || csUser.Username != userSerialized.Username)
				{
					csUser.Username = userSerialized.Username;
				}
			}

			if (userSerialized.DisplayName != null)
				csUser.Profile.CommonName = userSerialized.DisplayName;

			if (userSerialized.Signature != null)
				csUser.Profile.Signature = userSerialized.Signature;

			if (userSerialized.Biography != null)
				csUser.Profile.Bio = userSerialized.Biography;

			// The client's avatar URL is taken only when the current site allows remote avatars;
			// otherwise it is dropped without error.
			if (userSerialized.AvatarUrl != null && CSContext.Current.SiteSettings.EnableRemoteAvatars)
				csUser.AvatarUrl = userSerialized.AvatarUrl;

			if (userSerialized.Location != null)
				csUser.Profile.Location = userSerialized.Location;

			if (userSerialized.Occupation != null)
				csUser.Profile.Occupation = userSerialized.Occupation;

			if (userSerialized.Interests != null)
				csUser.Profile.Interests = userSerialized.Interests;

			// Contact
			if (userSerialized.Birthday != null)
				csUser.Profile.BirthDate = userSerialized.Birthday.Value;

			if (userSerialized.Gender != null)
				csUser.Profile.Gender = userSerialized.Gender.Value;

			if (userSerialized.WebAddress != null)
				csUser.Profile.WebAddress = userSerialized.WebAddress;

			if (userSerialized.BlogAddress != null)
				csUser.Profile.WebLog = userSerialized.BlogAddress;

			if (userSerialized.GalleryAddress != null)
				csUser.Profile.WebGallery = userSerialized.GalleryAddress;

			if (userSerialized.PublicEmail != null)
				csUser.Profile.PublicEmail = userSerialized.PublicEmail;

			if (userSerialized.MsnIM != null)
				csUser.Profile.MsnIM = userSerialized.MsnIM;

			if (userSerialized.AolIM != null)
				csUser.Profile.AolIM = userSerialized.AolIM;

			if (userSerialized.YahooIM != null)
				csUser.Profile.YahooIM = userSerialized.YahooIM;

			if (userSerialized.IcqIM != null)
				csUser.Profile.IcqIM = userSerialized.IcqIM;

			// TotalPosts, JoinDate, Points and UserRank are read only in the user feed

			if (userSerialized.Settings != null)
				csUser = PopulateUserFromUserSettings(csUser, userSerialized.Settings);

			// Settings and status are applied only when their blocks are present, and this method
			// itself makes no permission check before applying them.
			if (userSerialized.Status != null)
				csUser = PopulateUserFromUserStatus(csUser, userSerialized.Status);

			// Roles are not part of the user object and have to be handled separately
			return csUser;
		}

		/// <summary>
		/// Reads the per-user preferences into a serialized block. Anonymous users get only the
		/// common fields. The post-preview popup, emoticon and control-panel values are filled only
		/// for signed-in users, matching the guard in PopulateUserFromUserSettings.
		/// </summary>
		public static CSWSM.UserSettingsSerialized GetUserSettings(User csUser)
		{
			CSWSM.UserSettingsSerialized userSettings = new CSWSM.UserSettingsSerialized();

			userSettings.Email = csUser.Email;
			userSettings.EnableEmail = csUser.EnableEmail;
			userSettings.EnableNotifications = csUser.EnableThreadTracking;

			userSettings.EnableHtmlEmail = csUser.EnableHtmlEmail;
			userSettings.EnableAvatar = csUser.EnableAvatar;
			userSettings.EnableCollapsingPanels = csUser.EnableCollapsingPanels;
			userSettings.EnableDisplayInMemberList = csUser.EnableDisplayInMemberList;
			userSettings.EnableDisplayName = csUser.EnableDisplayName;
			userSettings.EnablePrivateMessages = csUser.EnablePrivateMessages;
			userSettings.EnableUserAvatars = csUser.EnableUserAvatars;
			userSettings.EnableUserSignatures = csUser.EnableUserSignatures;
			userSettings.PostSortOrder = csUser.PostSortOrder;

			userSettings.FontSize = csUser.Profile.FontSize;

			if (!csUser.IsAnonymous)
			{
				userSettings.EnablePostMouseOverPopup = csUser.Profile.EnablePostPreviewPopup;
				userSettings.EnableEmoticons = csUser.Profile.EnableEmoticons;

				// Control-panel preferences live in extended attributes under CPShowHelpIcons and
				// CPPageSize, the same keys PopulateUserFromUserSettings writes. true and 10 are
				// passed as the second argument to each call.
				userSettings.EnableHelpTipsInControlPanel = csUser.GetBool("CPShowHelpIcons", true);
				userSettings.ItemsPerPageInControlPanel = csUser.GetInt("CPPageSize", 10);
			}

			userSettings.TimeZone = csUser.Profile.Timezone;
			userSettings.DateFormat = csUser.Profile.DateFormat;
			
			return userSettings;
		}

		/// <summary>
		/// Applies a partial settings update onto the user and returns it. Null fields keep their
		/// current values, and the email is replaced only by a non-empty string. For anonymous
		/// users the popup, emoticon and control-panel fields are ignored even when sent.
		/// </summary>
		public static User PopulateUserFromUserSettings(User csUser, CSWSM.UserSettingsSerialized settingsSerialized)
		{
			if (!Globals.IsNullorEmpty(settingsSerialized.Email))
			{
				csUser.Email = settingsSerialized.Email;
			}

			if (settingsSerialized.EnableEmail != null)
				csUser.EnableEmail = settingsSerialized.EnableEmail.Value;

			if (settingsSerialized.EnableHtmlEmail != null)
				csUser.EnableHtmlEmail = settingsSerialized.EnableHtmlEmail.Value;

			// EnableNotifications maps onto the thread-tracking flag, the same pairing
			// GetUserSettings reads.
			if (settingsSerialized.EnableNotifications != null)
				csUser.EnableThreadTracking = settingsSerialized.EnableNotifications.Value;

			if (settingsSerialized.EnableAvatar != null)
				csUser.EnableAvatar = settingsSerialized.EnableAvatar.Value;

			if (settingsSerialized.EnableCollapsingPanels != null)
				csUser.EnableCollapsingPanels = settingsSerialized.EnableCollapsingPanels.Value;

			if (settingsSerialized.EnableDisplayInMemberList != null)
				csUser.EnableDisplayInMemberList = settingsSerialized.EnableDisplayInMemberList.Value;

			if (settingsSerialized.EnableDisplayName != null)
				csUser.EnableDisplayName = settingsSerialized.EnableDisplayName.Value;

			if (settingsSerialized.EnablePrivateMessages != null)
				csUser.EnablePrivateMessages = settingsSerialized.EnablePrivateMessages.Value;

			if (settingsSerialized.EnableUserAvatars != null)
				csUser.EnableUserAvatars = settingsSerialized.EnableUserAvatars.Value;

			if (settingsSerialized.EnableUserSignatures != null)
				csUser.EnableUserSignatures = settingsSerialized.EnableUserSignatures.Value;

			if (settingsSerialized.PostSortOrder != null)
				csUser.PostSortOrder = settingsSerialized.PostSortOrder.Value;

			if (settingsSerialized.FontSize != null)
				csUser.Profile.FontSize = settingsSerialized.FontSize.Value;

			if (!csUser.IsAnonymous)
			{
				if (settingsSerialized.EnablePostMouseOverPopup != null)
					csUser.Profile.EnablePostPreviewPopup = settingsSerialized.EnablePostMouseOverPopup.Value;

				if(settingsSerialized.EnableEmoticons != null)
					csUser.Profile.EnableEmoticons = settingsSerialized.EnableEmoticons.Value ;

				// Extended attributes are stored as strings. bool.ToString writes True or False,
				// and the page size is written as decimal text, so 25 becomes "25".
				if (settingsSerialized.EnableHelpTipsInControlPanel != null)
					csUser.SetExtendedAttribute("CPShowHelpIcons", settingsSerialized.EnableHelpTipsInControlPanel.Value.ToString());

				if (settingsSerialized.ItemsPerPageInControlPanel != null)
					csUser.SetExtendedAttribute("CPPageSize", settingsSerialized.ItemsPerPageInControlPanel.Value.ToString());
			}

			if (settingsSerialized.TimeZone != null)
				csUser.Profile.Timezone = settingsSerialized.TimeZone.Value;

			// DateFormat is a reference field checked only for null, so an empty string is written
			// through.
			if (settingsSerialized.DateFormat != null)
				csUser.Profile.DateFormat = settingsSerialized.DateFormat;

			return csUser;
		}

		/// <summary>
		/// Builds the account-status block that GetUser shows to administrators. IsModerated is
		/// true only for PostModeration, and MinimumTotalPosts carries the user's DummyTotalPosts
		/// value.
		/// </summary>
		public static CSWSM.UserStatusSerialized GetUserStatus(User csUser)
		{
			CSWSM.UserStatusSerialized userStatusSerialized = new CSWSM.UserStatusSerialized();

			userStatusSerialized.AccountStatus = csUser.AccountStatus;
			userStatusSerialized.BannedUntil = csUser.BannedUntil;
			userStatusSerialized.BanReason = csUser.BanReason;
			userStatusSerialized.IsBanned = csUser.IsBanned;

			userStatusSerialized.ForceLogin = csUser.ForceLogin;

			userStatusSerialized.IsAvatarApproved = csUser.IsAvatarApproved;
			userStatusSerialized.IsIgnored = csUser.IsIgnored;
			userStatusSerialized.IsModerated = (csUser.ModerationLevel == ModerationLevel.PostModeration);
			userStatusSerialized.LastAction = csUser.LastAction;
			userStatusSerialized.LastActivity = csUser.LastActivity;
			userStatusSerialized.LastLogin = csUser.LastLogin;

			userStatusSerialized.MinimumTotalPosts = csUser.DummyTotalPosts;

			return userStatusSerialized;
		}

		/// <summary>
		/// Applies a partial status update; only the nullable fields below are written, and
		/// IsBanned, though read by GetUserStatus, has no write-back here.
		/// </summary>
		public static User PopulateUserFromUserStatus(User csUser, CSWSM.UserStatusSerialized statusSerialized)
		{
			if (statusSerialized.AccountStatus != null)
				csUser.AccountStatus = statusSerialized.AccountStatus.Value;

			if (statusSerialized.BanReason != null)
				csUser.BanReason = statusSerialized.BanReason.Value;

			if (statusSerialized.BannedUntil != null)
				csUser.BannedUntil = statusSerialized.BannedUntil.Value;

			if (statusSerialized.ForceLogin != null)
				csUser.ForceLogin = statusSerialized.ForceLogin.Value;

			if (statusSerialized.IsAvatarApproved != null)
				csUser.IsAvatarApproved = statusSerialized.IsAvatarApproved.Value;

			if (statusSerialized.IsIgnored != null)
				csUser.IsIgnored = statusSerialized.IsIgnored.Value;

			// true maps to PostModeration and false to Anonymous, the same pairing used for the
			// site-wide new-user level.
			if (statusSerialized.IsModerated != null)
				csUser.ModerationLevel = (statusSerialized.IsModerated.Value ? ModerationLevel.PostModeration : ModerationLevel.Anonymous);

			if (statusSerialized.MinimumTotalPosts != null)
				csUser.DummyTotalPosts = statusSerialized.MinimumTotalPosts.Value;

			// We don't update LastAction, LastActivity or LastLogin, since they are only read from the status block
			return csUser;
		}

		#region Roles

		/// <summary>
		/// Lists the roles the user holds, looked up by username, each converted with
		/// GetRole(Role).
		/// </summary>
		public static CSWSM.RoleListSerialized GetUserRoles(User csUser)
		{
			CSWSM.RoleListSerialized roleListSerialized = new CSWSM.RoleListSerialized();

			ArrayList csRoles = Roles.GetRoles(csUser.Username);
			foreach (Role csRole in csRoles)
				roleListSerialized.Add(GetRole(csRole));

			return roleListSerialized;
		}

		/// <summary>
		/// Returns the first of the user's roles whose name matches roleName after both are lowered
		/// with ToLower, or null when none does. Each call rebuilds the whole role list.
		/// </summary>
		public static CSWSM.RoleSerialized GetUserRole(User csUser, string roleName)
		{
			foreach (CSWSM.RoleSerialized roleItem in GetUserRoles(csUser))
				if (roleItem.Name.ToLower() == roleName.ToLower())
					return roleItem;

			return null;
		}

		public static CSWSM.RoleListSerialized GetRoles()
		{
			CSWSM.RoleListSerialized roleListSerialized = new CSWSM.RoleListSerialized();

			ArrayList csRoles = Roles.GetRoles();
			foreach (Role csRole in csRoles)
				roleListSerialized.Add(GetRole(csRole));

			return roleListSerialized;
		}

		/// <summary>
		/// Only the id, name and description are carried into the serialized role.
		/// </summary>
		public static CSWSM.RoleSerialized GetRole(Role role)
		{
			CSWSM.RoleSerialized roleSerialized = new CSWSM.RoleSerialized
			(
				role.RoleID, 
				role.Name, 
				role.Description
			);

			return roleSerialized;
		}

		/// <summary>
		/// Same case-insensitive first-match search as GetUserRole, but over every role on the
		/// site; null when no role matches.
		/// </summary>
		public static CSWSM.RoleSerialized GetRole(string roleName)
		{
			foreach (CSWSM.RoleSerialized roleItem in GetRoles())
				if (roleItem.Name.ToLower() == roleName.ToLower())
					return roleItem;

			return null;
		}

		#endregion
		#region Api Keys

		/// <summary>
		/// Maps each stored key for the user to a serialized item, copying six fields one to one.
		/// An empty key list gives an empty result.
		/// </summary>
		public static CSWSM.ApiKeyListSerialized GetUserApiKeys(int userId)
		{
			var apiKeys = new CSWSM.ApiKeyListSerialized();

			var apiKeyList = Users.GetUserApiKeys(userId);

			foreach (var apiKey in apiKeyList)
			{
				var apiKeySerialized = new CSWSM.ApiKeySerialized
					                       {
						                       DateCreated = apiKey.DateCreated,
						                       Enabled = apiKey.Enabled,
						                       Id = apiKey.Id,
						                       Name = apiKey.Name,
						                       UserId = apiKey.UserId,
						                       Value = apiKey.Value
					                       };

				apiKeys.Add(apiKeySerialized);
			}

			return apiKeys;
		}

		#endregion
	}
}
