using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.Security;

namespace CommunityServer.Components
{
	/// <summary>
	/// A member of the site (or the anonymous visitor): the platform's own user record joined with
	/// the membership record (Member) and the profile (Profile). Columns of the user table are
	/// plain properties; other per-user preferences live in the extended attributes.
	/// </summary>
	public class User : ExtendedAttributes
	{
		public const string AnonymousUsername = "Anonymous";

		private const string keyById = "User-ID:{0}";
		private const string keyByName = "User-Name:{0}";

		private MembershipUser member;
		private Profile profile;

		private string username = string.Empty;
		private string email = string.Empty;
		private string passwordQuestion = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastLogin = DateTime.MinValue;
		private DateTime lastActivity = DateTime.MinValue;
		private bool? isAnonymous;
		private byte[] postRank = new byte[] { 0 };

		/// <summary>
		/// A user known by name only (not stored yet), e.g. one picked from a directory.
		/// </summary>
		public User(string username) : this()
		{
			Username = username;
		}

		public User()
		{
			AccountStatus = UserAccountStatus.Approved;
			ModerationLevel = ModerationLevel.Unmoderated;
			PostSortOrder = SortOrder.Ascending;
			EnableEmail = true;
			EnableAvatar = true;
			EnableDisplayInMemberList = true;
			EnablePrivateMessages = true;
			EnableOnlineStatus = true;
			EnableHtmlEmail = true;
			IsAvatarApproved = true;
			BannedUntil = DateTime.Now;
			AvatarUrl = string.Empty;
			Password = string.Empty;
			LastAction = string.Empty;
		}

		#region Cache keys

		public static string GetCacheKey(int userID)
		{
			return string.Format(keyById, userID);
		}

		/// <summary>
		/// Names are keyed without case, as the membership store compares them.
		/// </summary>
		public static string GetCacheKey(string username)
		{
			return string.Format(keyByName, (username ?? string.Empty).ToLowerInvariant());
		}

		public string GetCacheKey(CacheKeyKind kind)
		{
			return kind == CacheKeyKind.Name ? GetCacheKey(Username) : GetCacheKey(UserID);
		}

		#endregion

		#region Identity

		public int UserID { get; set; }

		public int SettingsID { get; set; }

		public string Username
		{
			get { return member != null ? member.UserName : username; }
			set { username = value; }
		}

		/// <summary>
		/// Whether the user lets activities of this type be logged: the extended attribute
		/// "ActivityMessageSettings" holds one '0' (off) or '1' (on) per activity message type id;
		/// a type the string does not reach is on.
		/// </summary>
		public bool IsActivityMessageTypeEnabled(int activityMessageTypeId)
		{
			string settings = GetExtendedAttribute("ActivityMessageSettings");
			if (Globals.IsNullorEmpty(settings) || activityMessageTypeId < 0 || activityMessageTypeId >= settings.Length)
				return true;
			return settings[activityMessageTypeId] != '0';
		}

		/// <summary>
		/// The anonymous visitor is the user named "Anonymous" unless set otherwise.
		/// </summary>
		public bool IsAnonymous
		{
			get { return isAnonymous ?? string.Compare(Username, AnonymousUsername, StringComparison.OrdinalIgnoreCase) == 0; }
			set { isAnonymous = value; }
		}

		/// <summary>
		/// The name shown to others: the profile's common name when the user asked for it, else the username.
		/// </summary>
		public string DisplayName
		{
			get
			{
				if (EnableDisplayName && HasProfile && !string.IsNullOrEmpty(Profile.CommonName))
					return Profile.CommonName;
				return Username;
			}
		}

		/// <summary>The profile's common name when one is given, else the username.</summary>
		public string CommonNameOrUserName
		{
			get { return HasProfile && !string.IsNullOrEmpty(Profile.CommonName) ? Profile.CommonName : Username; }
		}

		public Guid PublicToken { get; set; }

		/// <summary>
		/// Token of an outside login service; used as the password of accounts created through it.
		/// </summary>
		public string AppUserToken { get; set; }

		#endregion

		#region Membership

		/// <summary>
		/// The membership record; null until Users.AddMembershipDataToUser (or the data provider) supplies it.
		/// </summary>
		public MembershipUser Member
		{
			get { return member; }
		}

		public void RefreshMembershipUser(MembershipUser membershipUser)
		{
			member = membershipUser;
		}

		public string Email
		{
			get { return member != null ? member.Email : email; }
			set
			{
				email = value;
				if (member != null)
					member.Email = value;
			}
		}

		/// <summary>
		/// The clear password while an account is created or changed; never read back from the store.
		/// </summary>
		public string Password { get; set; }

		public string PasswordQuestion
		{
			get { return member != null ? member.PasswordQuestion : passwordQuestion; }
			set { passwordQuestion = value; }
		}

		public string PasswordAnswer { get; set; }

		public DateTime DateCreated
		{
			get { return member != null ? member.CreationDate : dateCreated; }
			set { dateCreated = value; }
		}

		public DateTime LastLogin
		{
			get { return member != null ? member.LastLoginDate : lastLogin; }
			set { lastLogin = value; }
		}

		public DateTime LastActivity
		{
			get { return lastActivity; }
			set { lastActivity = value; }
		}

		public string LastAction { get; set; }

		/// <summary>
		/// Marks the user as active now (the data provider stores it with the next update).
		/// </summary>
		public void SetLastActivity(string lastAction)
		{
			lastActivity = DateTime.Now;
			LastAction = lastAction ?? string.Empty;
		}

		/// <summary>
		/// Resets the password in the membership store and mails the new one.
		/// </summary>
		public void ResetPassword()
		{
			string newPassword = member.ResetPassword();
			CommonEmailsProvider.Instance().UserPasswordForgotten(this, newPassword);
		}

		/// <summary>
		/// Resets the password when the answer to the password question is right, and mails the new one.
		/// </summary>
		public void ResetPassword(string answer)
		{
			string newPassword = member.ResetPassword(answer);
			CommonEmailsProvider.Instance().UserPasswordForgotten(this, newPassword);
		}

		/// <summary>
		/// Mails a link with a one-time token with which the user sets a new password.
		/// </summary>
		public void SendChangePasswordUID()
		{
			CommonEmailsProvider.Instance().UserPasswordForgottenUID(this);
		}

		/// <summary>
		/// Changes the password. On a private token request the token stands in for the current
		/// password, so the password is reset first to get one to change from.
		/// </summary>
		public bool ChangePassword(string currentPassword, string newPassword)
		{
			if (string.IsNullOrEmpty(currentPassword) && CSContext.Current.IsPrivateTokenRequest)
				currentPassword = member.ResetPassword();

			bool changed = member.ChangePassword(currentPassword, newPassword);
			if (changed)
			{
				Password = newPassword;
				CommonEmailsProvider.Instance().UserPasswordChanged(this, newPassword);
			}
			return changed;
		}

		public UserAccountStatus AccountStatus { get; set; }

		public bool IsBanned
		{
			get { return AccountStatus == UserAccountStatus.Banned; }
		}

		public DateTime BannedUntil { get; set; }

		public UserBanReason BanReason { get; set; }

		public bool ForceLogin { get; set; }

		public ModerationLevel ModerationLevel { get; set; }

		public bool IsIgnored { get; set; }

		#endregion

		#region Profile

		/// <summary>
		/// The profile; a default (read-only) profile stands in until one is supplied.
		/// </summary>
		public Profile Profile
		{
			get
			{
				if (profile == null)
					profile = new Profile();
				return profile;
			}
		}

		public bool HasProfile
		{
			get { return profile != null; }
		}

		public void RefreshUserProfile(Profile userProfile)
		{
			profile = userProfile;
		}

		/// <summary>
		/// The date in the user's time zone: the site's dates are kept in the server's zone
		/// (SiteSettings.TimezoneOffset hours from GMT), the profile holds the user's.
		/// </summary>
		public DateTime GetTimezone(DateTime date)
		{
			if (date == DateTime.MinValue || date == DateTime.MaxValue)
				return date;

			double serverOffset = CSContext.Current.SiteSettings.TimezoneOffset;
			return date.AddHours(Profile.Timezone - serverOffset);
		}

		#endregion

		#region Roles

		public string[] Roles
		{
			get
			{
				if (IsAnonymous)
					return new string[] { CommunityServer.Components.Roles.Everyone };
				return CommunityServer.Components.Roles.GetUserRoleNames(Username) ?? new string[0];
			}
		}

		/// <summary>
		/// True when the user is in any of the given roles.
		/// </summary>
		public bool IsInRoles(string[] roleNames)
		{
			if (roleNames == null || roleNames.Length == 0)
				return false;

			string[] userRoles = Roles;
			foreach (string roleName in roleNames)
			{
				if (string.IsNullOrEmpty(roleName))
					continue;
				foreach (string userRole in userRoles)
				{
					if (string.Compare(roleName, userRole, StringComparison.OrdinalIgnoreCase) == 0)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Names the user's set of roles, so that lists filtered by permissions can be cached per role set.
		/// </summary>
		public string RoleKey
		{
			get
			{
				List<string> roles = new List<string>(Roles);
				roles.Sort(StringComparer.OrdinalIgnoreCase);
				return string.Join(";", roles.ToArray());
			}
		}

		public bool IsAdministrator
		{
			get { return !IsAnonymous && IsInRoles(new string[] { CommunityServer.Components.Roles.SystemAdministrator }); }
		}

		public bool IsModerator
		{
			get { return IsAdministrator || IsInRoles(new string[] { CommunityServer.Components.Roles.Moderator }); }
		}

		public bool IsForumAdministrator
		{
			get { return IsAdministrator || IsInRoles(new string[] { CommunityServer.Components.Roles.ForumsAdministrator }); }
		}

		public bool IsBlogAdministrator
		{
			get { return IsAdministrator || IsInRoles(new string[] { CommunityServer.Components.Roles.BlogAdministrator }); }
		}

		public bool IsGroupAdministrator
		{
			get { return IsAdministrator || IsInRoles(new string[] { CommunityServer.Components.Roles.GroupAdministrator }); }
		}

		public bool IsWikiAdministrator
		{
			get { return IsAdministrator || IsInRoles(new string[] { CommunityServer.Components.Roles.WikiAdministrator }); }
		}

		// The built-in role names of the administrators below (see Permissions' hidden roles).
		public bool IsMembershipAdministrator
		{
			get { return IsAdministrator || IsInRoles(new string[] { "MembershipAdministrator" }); }
		}

		public bool IsMediaGalleryAdministrator
		{
			get { return IsAdministrator || IsInRoles(new string[] { "MediaGalleryAdministrator" }); }
		}

		/// <summary>
		/// Photo and file galleries went into the media galleries, whose administrators now administer them.
		/// </summary>
		public bool IsGalleryAdministrator
		{
			get { return IsMediaGalleryAdministrator; }
		}

		public bool IsFileAdministrator
		{
			get { return IsMediaGalleryAdministrator; }
		}

		#endregion

		#region Settings

		public string AvatarUrl { get; set; }

		public bool EnableAvatar { get; set; }

		public bool IsAvatarApproved { get; set; }

		public bool HasAvatar
		{
			get { return EnableAvatar && IsAvatarApproved && !string.IsNullOrEmpty(AvatarUrl); }
		}

		public bool EnableEmail { get; set; }

		public bool EnableHtmlEmail { get; set; }

		public bool EnableThreadTracking { get; set; }

		public bool EnableDisplayInMemberList { get; set; }

		public bool EnablePrivateMessages { get; set; }

		public bool EnableOnlineStatus { get; set; }

		public SortOrder PostSortOrder { get; set; }

		public int TotalPosts { get; set; }

		/// <summary>The name of the rank whose post count range holds the user's posts; empty when none fits.</summary>
		public string UserRank
		{
			get
			{
				foreach (Rank rank in Ranks.GetRanks())
					if (TotalPosts >= rank.PostingCountMinimum && TotalPosts <= rank.PostingCountMaximum)
						return rank.RankName;
				return string.Empty;
			}
		}

		/// <summary>
		/// The post count shown when the real count is hidden (a minimum set by an administrator).
		/// </summary>
		public int DummyTotalPosts { get; set; }

		public int Points { get; set; }

		/// <summary>
		/// Rank flags; only the first byte is read (1 = top 10, 2 = top 25 ... 128 = top 500).
		/// </summary>
		public byte[] PostRank
		{
			get { return postRank; }
			set { postRank = (value == null || value.Length == 0) ? new byte[] { 0 } : value; }
		}

		/// <summary>
		/// Only administrators see the points of others.
		/// </summary>
		public bool CanSeeUserPoints
		{
			get { return IsAdministrator; }
		}

		public bool EnableDisplayName
		{
			get { return GetBool("EnableDisplayName", true); }
			set { SetExtendedAttribute("EnableDisplayName", value.ToString()); }
		}

		public bool EnableCollapsingPanels
		{
			get { return GetBool("EnableCollapsingPanels", true); }
			set { SetExtendedAttribute("EnableCollapsingPanels", value.ToString()); }
		}

		public bool EnableUserAvatars
		{
			get { return GetBool("EnableUserAvatars", true); }
			set { SetExtendedAttribute("EnableUserAvatars", value.ToString()); }
		}

		public bool EnableUserSignatures
		{
			get { return GetBool("EnableUserSignatures", true); }
			set { SetExtendedAttribute("EnableUserSignatures", value.ToString()); }
		}

		public bool EnableInk
		{
			get { return GetBool("EnableInk", false); }
			set { SetExtendedAttribute("EnableInk", value.ToString()); }
		}

		public bool EnableCommentNotifications
		{
			get { return GetBool("EnableCommentNotifications", true); }
			set { SetExtendedAttribute("EnableCommentNotifications", value.ToString()); }
		}

		public bool EnableConversationNotifications
		{
			get { return GetBool("EnableConversationNotifications", true); }
			set { SetExtendedAttribute("EnableConversationNotifications", value.ToString()); }
		}

		public bool AllowSiteToContact
		{
			get { return GetBool("AllowSiteToContact", false); }
			set { SetExtendedAttribute("AllowSiteToContact", value.ToString()); }
		}

		public bool AllowSitePartnersToContact
		{
			get { return GetBool("AllowSitePartnersToContact", false); }
			set { SetExtendedAttribute("AllowSitePartnersToContact", value.ToString()); }
		}

		public bool EnableFavoriteSharing
		{
			get { return GetBool("EnableFavoriteSharing", false); }
			set { SetExtendedAttribute("EnableFavoriteSharing", value.ToString()); }
		}

		/// <summary>
		/// Flags of the favorite kinds the user shares with others.
		/// </summary>
		public int FavoritesShared
		{
			get { return EnableFavoriteSharing ? GetInt("FavoritesShared", 0) : 0; }
			set { SetExtendedAttribute("FavoritesShared", value.ToString(CultureInfo.InvariantCulture)); }
		}

		/// <summary>
		/// Who may start a conversation with this user.
		/// </summary>
		public UserContactType EnableStartConversations
		{
			get { return (UserContactType)GetInt("EnableStartConversations", (int)UserContactType.AllUsers); }
			set { SetExtendedAttribute("EnableStartConversations", ((int)value).ToString(CultureInfo.InvariantCulture)); }
		}

		/// <summary>
		/// Whether this user may start a conversation with the other: no one starts one with
		/// himself or as a guest; the other's setting decides, friends-only needing a friendship.
		/// </summary>
		public bool CanStartConversationWith(User other)
		{
			if (other == null || IsAnonymous || other.IsAnonymous || other.UserID == UserID)
				return false;

			switch (other.EnableStartConversations)
			{
				case UserContactType.AllUsers:
					return true;
				case UserContactType.FriendsOnly:
					return Friendships.IsFriend(other.UserID, UserID);
				default:
					return false;
			}
		}

		public string EditorType
		{
			get { return GetExtendedAttribute("EditorType"); }
			set { SetExtendedAttribute("EditorType", value); }
		}

		/// <summary>
		/// The configured editor the user chose (EditorType holds its name), or the configured
		/// default editor when his choice is unknown.
		/// </summary>
		public SelectableEditor Editor
		{
			get
			{
				CommunityServer.Configuration.CSConfiguration config = CSContext.Current.Config;
				foreach (SelectableEditor editor in config.Editors)
				{
					if (editor.Name == EditorType)
						return editor;
				}
				return config.DefaultEditor;
			}
		}

		public PostViewType PostViewType
		{
			get { return (PostViewType)GetInt("PostViewType", (int)PostViewType.Flat); }
			set { SetExtendedAttribute("PostViewType", ((int)value).ToString(CultureInfo.InvariantCulture)); }
		}

		public ControlPanelManageView ControlPanelManageView
		{
			get { return (ControlPanelManageView)GetInt("ControlPanelManageView", 0); }
			set { SetExtendedAttribute("ControlPanelManageView", ((int)value).ToString(CultureInfo.InvariantCulture)); }
		}

		#endregion

		#region Lists kept in the extended attributes

		private int[] GetIntList(string name)
		{
			List<int> ids = new List<int>();
			foreach (string part in (GetExtendedAttribute(name) ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int id;
				if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) && !ids.Contains(id))
					ids.Add(id);
			}
			return ids.ToArray();
		}

		private void SetIntList(string name, IList<int> ids)
		{
			string[] parts = new string[ids.Count];
			for (int i = 0; i < ids.Count; i++)
				parts[i] = ids[i].ToString(CultureInfo.InvariantCulture);
			SetExtendedAttribute(name, string.Join(",", parts));
		}

		private void AddToIntList(string name, int id)
		{
			List<int> ids = new List<int>(GetIntList(name));
			if (!ids.Contains(id))
			{
				ids.Add(id);
				SetIntList(name, ids);
			}
		}

		private void RemoveFromIntList(string name, int id)
		{
			List<int> ids = new List<int>(GetIntList(name));
			if (ids.Remove(id))
				SetIntList(name, ids);
		}

		/// <summary>
		/// Sections the user has hidden.
		/// </summary>
		public int[] SectionIgnoreFilter
		{
			get { return GetIntList("SectionIgnoreFilter"); }
		}

		public void AddSectionFilter(int sectionID)
		{
			AddToIntList("SectionIgnoreFilter", sectionID);
		}

		public void RemoveSectionFilter(int sectionID)
		{
			RemoveFromIntList("SectionIgnoreFilter", sectionID);
		}

		/// <summary>
		/// Groups the user has hidden.
		/// </summary>
		public int[] GroupIgnoreFilter
		{
			get { return GetIntList("GroupIgnoreFilter"); }
		}

		public void AddGroupFilter(int groupID)
		{
			AddToIntList("GroupIgnoreFilter", groupID);
		}

		public void RemoveGroupFilter(int groupID)
		{
			RemoveFromIntList("GroupIgnoreFilter", groupID);
		}

		/// <summary>
		/// Groups the user has collapsed.
		/// </summary>
		public int[] MinimizedGroups
		{
			get { return GetIntList("MinimizedGroups"); }
		}

		public void AddMinimizedGroup(int groupID)
		{
			AddToIntList("MinimizedGroups", groupID);
		}

		public void RemoveMinimizedGroup(int groupID)
		{
			RemoveFromIntList("MinimizedGroups", groupID);
		}

		/// <summary>
		/// Language keys of the sections the user does not want to see.
		/// </summary>
		public string[] FilterLanguageKeysToExclude
		{
			get { return (GetExtendedAttribute("FilterLanguagesToExclude") ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
		}

		public void AddFilterLanguageToExclude(string languageKey)
		{
			List<string> keys = new List<string>(FilterLanguageKeysToExclude);
			if (!string.IsNullOrEmpty(languageKey) && !keys.Contains(languageKey))
			{
				keys.Add(languageKey);
				SetExtendedAttribute("FilterLanguagesToExclude", string.Join(",", keys.ToArray()));
			}
		}

		public void ClearFilterLanguagesToExclude()
		{
			SetExtendedAttribute("FilterLanguagesToExclude", string.Empty);
		}

		/// <summary>
		/// Part of the cache keys of lists filtered by the user's language choice.
		/// </summary>
		public string FilterLanguagesCacheKey
		{
			get { return string.Join(",", FilterLanguageKeysToExclude); }
		}

		/// <summary>
		/// The feeds the user recommends on his profile, one URL each.
		/// </summary>
		public StringCollection GetRSSFeedUrls()
		{
			StringCollection urls = new StringCollection();
			foreach (string url in (GetExtendedAttribute("RssFeedUrls") ?? string.Empty).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
				urls.Add(url);
			return urls;
		}

		public void AddRssFeedUrl(string url)
		{
			StringCollection urls = GetRSSFeedUrls();
			if (string.IsNullOrEmpty(url) || urls.Contains(url))
				return;
			urls.Add(url);
			string[] all = new string[urls.Count];
			urls.CopyTo(all, 0);
			SetExtendedAttribute("RssFeedUrls", string.Join("\n", all));
		}

		public void ClearRssFeedUrls()
		{
			SetExtendedAttribute("RssFeedUrls", string.Empty);
		}

		#endregion

		/// <summary>
		/// The user's own cookie (last visit and the auth cookies written for him).
		/// </summary>
		public UserCookie GetUserCookie()
		{
			return new UserCookie(this);
		}
	}
}
