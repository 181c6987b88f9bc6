using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Common;
using System.Linq;

namespace CommunityServer.Components
{
    /// <summary>
    /// Utility class that contains methods for dealing with users.
    /// </summary>
	public class Users
	{
		public static void ValidateUserAccess(User userToCheck, User currentUser)
		{
			// Membership administrators skip the check entirely, including for a null user. Anyone
			// else gets UserAccountInvalid for a missing or banned user.
			if (!(currentUser.IsMembershipAdministrator))
			{
				if (userToCheck == null || userToCheck.IsBanned)
				{
					throw new CSException(CSExceptionType.UserAccountInvalid);
				}
			}
		}

        /// <summary>
        /// Validates that a user can access PM feature
        /// </summary>
        public static bool EnablePM(User user)
        {
            if (user.IsBanned)
            {
                return false;
            }

            CSApplicationData forums = ApplicationSet.Applications[ApplicationType.Forum];
            if (forums == null || !forums.Enabled)
            {
                return false;
            }

            return true;
        }

		#region Get Users functions

        /// <summary>
        /// Gets a User object for the logged on user.
        /// </summary>
		public static User GetUser()
		{
            return GetUser(0, GetLoggedOnUsername(), true, true);
		}

        /// <summary>
        /// Gets a User object for the logged on user.
        /// </summary>
        /// <param name="isOnline">Whether this request should count the user towards "online users."</param>
		public static User GetUser(bool isOnline)
		{
			return GetUser(0, GetLoggedOnUsername(), isOnline, true);
		}

        /// <summary>
        /// Gets a User object for the specified UserID.
        /// </summary>
		public static User GetUser(int userID, bool isOnline)
		{
			return GetUser(userID, null, isOnline, true);
		}

		public static User GetUser(int userID, bool isOnline, bool isCacheable)
		{
			return GetUser(userID, null, isOnline, isCacheable);
		}

        /// <summary>
        /// Gets a User object for the specified Username.
        /// </summary>
		public static User GetUser(string username)
		{
			return GetUser(0, username, false, true);
		}

        /// <param name="username">Username of the user to find</param>
        /// <param name="fromCache">Indicates whether or not the user should be checked for in the cache</param>
        public static User GetUser(string username, bool fromCache)
        {
            return GetUser(0, username, false, false, fromCache);
        }

		/// <summary>
		/// This internal method is used by all the other GetUser functions. Using it you can get a User object matching a
		/// certain UserID or Username. Additionally, the isOnline parameter determines if the last activity flag should be
		/// updated or not. This is done here because we need to be attempting an update no matter where the method is called from.
		/// Finally, the isCacheable parameter determines whether the user is stored in cache or not.
		/// </summary>
		public static User GetUser(int userID, string username, bool isOnline, bool isCacheable)
		{
            return GetUser(userID, username, isOnline, isCacheable, true);
		}

        /// <summary>
        /// Central lookup used by every GetUser overload. A positive userID selects the primary
        /// (ID) key; otherwise the username is used, and a null or empty name falls back to the
        /// logged-on name, which is "Anonymous" when no one is signed in. Returns null when neither
        /// the request items nor the user collection yields a user.
        /// </summary>
        public static User GetUser(int userID, string username, bool isOnline, bool isCacheable, bool fromCache)
        {
            User user = null;

            UserCollection.UserPrimaryKey primary = null;
            UserCollection.UserSecondaryKey secondary = null;
            string requestCacheKey = null;
            CSContext context = CSContext.Current;
            int cacheLockInterval = 30;

            if (userID > 0)
            {
                primary = new UserCollection.UserPrimaryKey(userID, isOnline, false, string.Empty, isCacheable);
                requestCacheKey = User.GetCacheKey(userID);
            }
            else
            {
                if (string.IsNullOrEmpty(username))
                {
                    username = GetLoggedOnUsername();
                }

                requestCacheKey = User.GetCacheKey(username);
                secondary = new UserCollection.UserSecondaryKey(username, isOnline, false, string.Empty, isCacheable);
            }

            //When fromCache is true, try to get directly from request memory instead of data provider
            if (fromCache)
            {
                user = context.Items[requestCacheKey] as User;

                if (user != null)
                {
                    return user;
                }
            }

            UserCollection collection = UserCollection.Cache;
            CachedItem<User> cached = userID > 0 ? collection.GetValueByPrimary(primary) : collection.GetValueBySecondary(secondary);

            if (cached != null)
            {
                // When the caller counts as online and the cached entry is more than
                // cacheLockInterval (30) seconds old, the entry is removed and read again through
                // the collection. An entry created 45 seconds ago is refreshed; one created 10
                // seconds ago is reused.
                if (isOnline)
                {
                    if (cached.Created < DateTime.Now.AddSeconds(-cacheLockInterval))
                    {
                        if (userID > 0)
                        {
                            collection.RemoveByPrimary(primary);
                            cached = collection.GetValueByPrimary(primary);
                        }
                        else
                        {
                            collection.RemoveBySecondary(secondary);
                            cached = collection.GetValueBySecondary(secondary);
                        }
                    }
                }
            }

            if (cached == null)
            {
                return null;
            }

            user = cached.Item;

            if (user == null)
            {
                return null;
            }

            if (isOnline)
            {
                user.SetLastActivity(string.Empty);
            }

            // Stored under both the ID key and the name key, so a later lookup in this request
            // hits the request items whichever key it uses.
            context.Items[user.GetCacheKey(CacheKeyKind.Id)] = user;
            context.Items[user.GetCacheKey(CacheKeyKind.Name)] = user;

            return user;
        }

        public static IList GetLoggedInModerators(){
            ArrayList arrUsers = new ArrayList();
            try
            {
                UserCollection.Cache.ForEach(user =>
                {
                    User cachedUser = user.Item;
                    if ((cachedUser.IsAdministrator || cachedUser.IsModerator) && !arrUsers.Contains(cachedUser))
                    {
                        arrUsers.Add(cachedUser);
                    }
                });
            }
            catch { }

            return arrUsers;
        }

        /// <summary>
		/// Gets the User object for the specified user from data provider, with a read-write profile if possible. Use this method *only* if you are going to switch to edit mode of profile. 
		/// Use the User.IsReadOnly() method to see if the profile is read-only in the data provider.
		/// </summary>
		public static User GetUserWithWriteableProfile()
		{
			// get forcing from datbase because the CommonDataProvider will re-get if it doesn't have a writeable profile.
				return UserCollection.GetUserFromDataProvider(0, GetLoggedOnUsername(), false, true, string.Empty);
		}

        /// <summary>
		/// Gets the User object for the specified user from data provider, with a read-write profile if possible. Use this method *only* if you are going to switch to edit mode of profile. 
		/// Use the User.IsReadOnly() method to see if the profile is read-only in the data provider.
		/// </summary>
		public static User GetUserWithWriteableProfile(int userID, string username, bool isOnline)
		{
				return UserCollection.GetUserFromDataProvider(userID,username,isOnline, true, string.Empty);
		}

		#endregion

		#region Username

		/// <summary>
		/// Returns the username for the logged on user. If the user is not logged in, will always return "Anonymous".
		/// </summary>
		public static string GetLoggedOnUsername()
		{
      CSContext csContext = CSContext.Current;
      
      IPrincipal principal = csContext.Context != null ? csContext.Context.User : null;

      // Outside a web request, or with no named identity, the name is always "Anonymous".
      if (!csContext.IsWebRequest || principal == null || string.IsNullOrEmpty(principal.Identity.Name))
      {
        return "Anonymous";
      }
      return principal.Identity.Name;
    }

		/// <summary>
		/// Searches membership store for the first user of the given email. There is no gauarntee that an email is unique in
    /// the membership store, so this return the first one found
		/// </summary>
		public static User FindUserByEmail(string emailAddress)
		{
			string username = Membership.GetUserNameByEmail(emailAddress);
			if (!string.IsNullOrEmpty(username))
				return Users.FindUserByUsername(username);

			return null;
		}

		/// <summary>
		/// Searches membership store for the given username
		/// </summary>
		public static User FindUserByUsername(string username)
		{
			return GetUser(0, username, false, true);
		}

		#endregion

		#region Get Users By

		/// <summary>
		/// returns the count of users based on the query parameters
		/// </summary>
		public static int UserCount(UserQuery query, bool cacheable)
		{
			int settingsID = CSContext.Current.SettingsID;

			string cacheKey = query.Key + "Count";

			if (!cacheable)
				return CommonDataProvider.Instance().UserCount(query, settingsID);

            // Counts are cached for ten minutes under the query key plus "Count".
            return (int)CSCache.Get(cacheKey, CSCache.MinuteFactor*10, CSCache.MinuteFactor*10, () => CommonDataProvider.Instance().UserCount(query, settingsID));
		}

		/// <summary>
		/// Gets a big list of users. This can return a lot of results so use it wisely.
		/// </summary>
		public static UserSet GetUsers()
		{
            return GetUsers(new UserQuery { PageSize = Int32.MaxValue }, true);
		}

		/// <summary>
		/// This will only get a list of all the usernames that match the query. All other user
		/// properties will not be filled. Use this method if you need to loop through a large user
		/// collection and you need to get the user name.
		/// </summary>
        public static UserSet GetUsers(UserQuery query, bool cacheable)
		{
			UserSet users = null;

            CSContext context = CSContext.Current;

            bool includeModerationCounts = context.SiteSettings.EnableUserModerationCounters;

            // The moderation-counter setting is part of the key, so sets built with and without
            // moderation counts never share an entry.
            string key = query.Key + includeModerationCounts;

            users = context[key] as UserSet;
            if (users != null)
                return users;

			// check cache
			if (cacheable)
				users = CSCache.Get(key) as UserSet;

			// get from database

            if (users == null)
            {
				// Double-checked lookup: request items and the cache are read again inside the
				// per-key lock. Concurrent callers that waited on the lock then reuse the set the
				// first caller built instead of querying the provider again.
				lock (CSCache.GetCacheEntryLock(key))
				{
                    users = context[key] as UserSet;
                    if (users != null)
                        return users;

					if (cacheable)
						users = CSCache.Get(key) as UserSet;
					if (users == null)
					{

                        int totalUsers;
                        List<User> userList = CommonDataProvider.Instance().GetUserList(query, includeModerationCounts, out totalUsers);
                        //add membership and give back updated list to loop over

                        userList = AddMembershipDataToUser(userList);

                        List<int> userIds = new List<int>(userList.Count);
                        foreach (User u in userList)
                        {
                            userIds.Add(u.UserID);
                        }

						// cache new users
						AddUsersToCache(userList);

                        // The set holds only IDs and the total count. The User objects live in the
                        // central user cache added just above.
                        users = new UserSet(userIds, totalUsers);

						// add user set to cache
						if (cacheable)
							CSCache.Insert(key, users, CSCache.MinuteFactor / 2);

                        context[key] = users;
					}
				}
            }

			return users;
		}

		/// <summary>
		/// Gets a list of User objects from an array of user IDs.
		/// </summary>
		public static IList<User> GetUsers(IList<int> userIds, bool isCacheable, bool fromCache)
		{
			IList<int> uncachedUserIds;

			IList<User> userList;
			if (fromCache)
			{
				userList = GetUsersFromCache(userIds, out uncachedUserIds);
			}
			else
			{
				uncachedUserIds = userIds;
				userList = new List<User>();
			}


			//Go to the data provider for the remnants that could not be found in the cache
			if (uncachedUserIds != null && uncachedUserIds.Count>0)
			{
				UserQuery query = new UserQuery();
				query.IncludeHiddenUsers = true;
                query.PageSize = Int32.MaxValue;
				// The cast requires a List<int>. GetUsersFromCache always supplies one, but with
				// fromCache false the caller's own list is cast, so it must be a List<int>.
				query.UserIDs = ((List<int>)uncachedUserIds).ToArray();
				List<User> users = CommonDataProvider.Instance().GetUserList(query, false);
				if (users.Count > 0)
				{
					// Throws if any returned user has no membership record.
					users = AddMembershipDataToUser(users);
				}
				if (isCacheable)
					AddUsersToCache(users);
				foreach (User u in users)
				{
					userList.Add(u);
				}

			}

			return userList;
		}

        /// <summary>
        /// Gets a list of User objects from an array of user IDs.
        /// </summary>
        public static IList<User> GetUsers(IList<int> userIds)
        {
            return GetUsers(userIds, true, true);
        }
        /// <summary>
		/// Pass a User object without membership data in, to get a User object with membership data.
		/// Currently, we have to hit the database for membership data even if it is cached, because the ASP.NET API
		/// Doesn't actually offer the user password in cache.
		/// </summary>
		public static User AddMembershipDataToUser(User u)
		{
			// Get Membership data, if it's not cached
			u.RefreshMembershipUser(
				MemberRoleProfileProvider.Instance().Members.GetUser(u.Username)
			);

			u.RefreshUserProfile(new Profile(MemberRoleProfileProvider.Instance().Profiles.Create(u.Username, true)));

			return u;
		}

		/// <summary>
		/// Membership and profile records are fetched in one batch per list, keyed by lower-cased
		/// username, and every lookup here lower-cases as well. A user with no membership record
		/// aborts the whole call with UserNotFound. A user with no profile gets an empty Profile.
		/// </summary>
		public static List<User> AddMembershipDataToUser(List<User> userList)
		{
			IList<string> usernameList = new List<string>();
			foreach (User u in userList)
			{
				usernameList.Add(u.Username.ToLower());
			}

			IDictionary<string, MembershipUser> membershipUsers = MemberRoleProfileProvider.Instance().Members.GetMembershipUser(usernameList);
			IDictionary<string, Profile> profileUsers = MemberRoleProfileProvider.Instance().Members.GetProfileUser(usernameList, false); //external profile

			List<User> newUserList = new List<User>();
			foreach (User u in userList)
			{
				if (membershipUsers.ContainsKey(u.Username.ToLower()))
				{
					u.RefreshMembershipUser(membershipUsers[u.Username.ToLower()]);
				}
				else
				{
					throw new CSException(CSExceptionType.UserNotFound, "Username not found in membership store");
				}

				if (profileUsers.ContainsKey(u.Username.ToLower()))
				{
					u.RefreshUserProfile(profileUsers[u.Username.ToLower()]);
				}
				else
				{
					u.RefreshUserProfile(new Profile());
				}

				newUserList.Add(u);
			}
			return newUserList;
		}

		[Obsolete("Use the AddMembershipDataToUser overload with the List<User> please.", true)]
		public static UserSet AddMembershipDataToUser(UserSet users)
		{
			IList<string> usernameList = new List<string>();
			List<User> userList = users.Users;
			foreach (User u in userList)
			{
				usernameList.Add(u.Username.ToLower());
			}

			IDictionary<string, MembershipUser> membershipUsers = MemberRoleProfileProvider.Instance().Members.GetMembershipUser(usernameList);
			IDictionary<string, Profile> profileUsers = MemberRoleProfileProvider.Instance().Members.GetProfileUser(usernameList, false); //external profile

			List<User> userListNew = new List<User>();
			foreach (User u in users.Users)
			{
				if (membershipUsers.ContainsKey(u.Username.ToLower()))
				{
					u.RefreshMembershipUser(membershipUsers[u.Username.ToLower()]);
				}
				else
				{
					throw new CSException(CSExceptionType.UserNotFound, "Username not found in membership store");
				}

				if (profileUsers.ContainsKey(u.Username.ToLower()))
				{
					u.RefreshUserProfile(profileUsers[u.Username.ToLower()]);
				}
				else
				{
					u.RefreshUserProfile(new Profile());
				}
				userListNew.Add(u);
			}
			users.Users.Clear();
			users.Users.AddRange(userListNew);

			return users;
		}

        /// <summary>
        /// IDs of zero or below are skipped without being reported as misses. A user found in
        /// CSCacheStore but not in the collection is added to the collection, so the next lookup
        /// hits it directly. Each missed ID is listed once even if it repeats in the input.
        /// </summary>
        internal static IList<User> GetUsersFromCache(IList<int> userIds, out IList<int> cacheMisses)
        {
            UserCollection collection = UserCollection.Cache;

            IList<User> results = new List<User>();
            cacheMisses = new List<int>();
            UserCollection.UserPrimaryKey primaryKey;
            CachedItem<User> cached;
            User user;

            foreach (int userId in userIds)
            {
                if (userId > 0)
                {
                    primaryKey = new UserCollection.UserPrimaryKey(userId, false, false, string.Empty, true);
					if (collection.ContainsPrimaryKey(primaryKey))
					{
						cached = collection[primaryKey];
						if (cached != null)
							results.Add(cached.Item);
					}
					else
					{
						user = CSCacheStore<User>.Get(User.GetCacheKey(userId));
						if (user != null)
						{
							collection.Add( UserCollection.CreateCachedUser(user) );
							results.Add(user);
						}
						else if (userId != 0 && !cacheMisses.Contains(userId))
							cacheMisses.Add(userId);
					}
                }
            }
            return results;
        }

		/// <summary>
		/// Method to add a User to the cache.
		/// </summary>
		[Obsolete("UserSet now retieved users from the central user cache.", true)]
		public static void AddUserToCache(UserSet users)
		{
			 UserCollection collection = UserCollection.Cache;
			  foreach (User u in users.Users)
			  {
				  collection.Add( UserCollection.CreateCachedUser(u) );
			  }
		}

		public static void AddUsersToCache(IList<int> userIds)
		{
			// Nothing is cached when CSCache.MinuteFactor is zero or less.
			if (CSCache.MinuteFactor > 0 && userIds != null && userIds.Count > 0)
			{
				IList<User> users = GetUsers(userIds);
				IList<string> usernames = new List<string>();
				foreach (User user in users)
					usernames.Add(user.Username);
				Roles.AddUserRolesToCache(usernames);
			}
		}


		/// <summary>
		/// Method to add a User to the cache.
		/// </summary>
		internal static void AddUsersToCache(List<User> users)
		{

			if (CSCache.MinuteFactor > 0 && users != null && users.Count > 0)
			{
				IList<string> usernames = new List<string>();
				UserCollection collection = UserCollection.Cache;
				foreach (User user in users)
				{
					collection.Add(UserCollection.CreateCachedUser(user));
					usernames.Add(user.Username);
				}

				Roles.AddUserRolesToCache(usernames);
			}
		}

		#endregion

		#region Anonymous User tracking

		/// <summary>
		/// Removes the anonymous tracking cookie
		/// </summary>
		public static void RemoveAnonymousTracking(HttpContext context, string cookieName)
		{
			HttpCookie cookie = context.Request.Cookies[cookieName];

			if (cookie != null)
			{
				// Sending the cookie back with an expiry in the past makes the browser discard it.
				cookie.Expires = DateTime.Now.AddDays( -99);
				context.Response.Cookies.Add(cookie);
			}
		}

		/// <summary>
		/// Gets the anonymous trackign id for the anonymous user or creates a new one.
		/// </summary>
		public static Guid GetAnonyousUserTrackingID(HttpContext context)
		{
			Guid trackingId;
			SiteSettings settings = CSContext.Current.SiteSettings;

			HttpCookie cookie = context.Request.Cookies[settings.AnonymousCookieName];

			//any cookie!
			if (cookie == null || cookie.Value == null)
			{
				trackingId = Guid.NewGuid();
				cookie = new HttpCookie(settings.AnonymousCookieName);
			}
			else
			{
				//new guid
				try
				{
					trackingId = new Guid(cookie.Value);
				}
				catch
				{
					//recover
					trackingId = Guid.NewGuid();

				}
			}

			//set
			cookie.Value = trackingId.ToString();
			cookie.Expires = DateTime.Now.AddMinutes(settings.AnonymousCookieExpiration);
			context.Response.Cookies.Add(cookie);


			return trackingId;
		}

		/// <summary>
		/// Gets The Anonymous User
		/// </summary>
		public static User GetAnonymousUser()
		{
			return GetAnonymousUser(true);
		}

		public static User GetAnonymousUser(bool fromCache)
		{
			return GetUser(0, "Anonymous", true, true, fromCache);
		}
		#endregion

		#region Edit Users

		/// <summary>
		/// Method for updating an existing user.
		/// </summary>
		public static bool UpdateUser(User user)
		{
			CSEvents.BeforeUser(user, ObjectState.Update);

			CSContext csContext = CSContext.Current;
			// call the sql code to update the user and return the result
			if (csContext.User.UserID == user.UserID)
				csContext.User = user;

			//save any profile change as well.
			if (user.HasProfile && !user.Profile.IsReadOnly) user.Profile.Save();

			CreateUserStatus status;
			CommonDataProvider.Instance().CreateUpdateDeleteUser(user, DataProviderAction.Update, out status);
			CSEvents.AfterUser(user, ObjectState.Update);

			// Re-caching after the provider update lets later lookups see the saved values.
			UserCollection.Cache.Add( UserCollection.CreateCachedUser(user) );

			return true;
		}

		public static RenameUserStatus RenameUser(User user, string desiredUserName, bool ignoreDisallowedNames)
		{
			return RenameUser(user, desiredUserName, ignoreDisallowedNames, false);
		}

		public static RenameUserStatus RenameUser(User user, string desiredUserName, bool ignoreDisallowedNames, bool skipPermissionCheck)
		{
			CSEvents.BeforeUser(user, ObjectState.Update);

			User currentUser = CSContext.Current.User;

			if (!skipPermissionCheck)
			{
				if (!(currentUser.IsAdministrator || currentUser.IsMembershipAdministrator))
				{
					return RenameUserStatus.InsufficientPermissions;
				}
			}

			RenameUserStatus status = CommonDataProvider.Instance().RenameUser(user.UserID, desiredUserName, ignoreDisallowedNames);
			if (status == RenameUserStatus.Success)
			{
				// clear out the cached version
				UserCollection.Cache.Remove(user);
			}

			CSEvents.AfterUser(user, ObjectState.Update);
			return status;
		}

		/// <summary>
		/// Method for deleting a user.
		/// </summary>
        public static DeleteUserStatus DeleteUser(User user)
        {
            // Content is reassigned to the anonymous user.
            return DeleteUser(user, GetAnonymousUser().Username);
        }

		/// <summary>
		/// Method for deleting a user.
		/// </summary>
        public static DeleteUserStatus DeleteUser(User user, string reassignUserName)
		{
            CSEvents.BeforeUser(user, ObjectState.Delete);
			// make sure they have permission to be deleting these users
			User currentUser = CSContext.Current.User;

			if (!(currentUser.IsAdministrator || currentUser.IsMembershipAdministrator))
			{
				return DeleteUserStatus.InsufficientPermissions;
			}

            // The reassign target must resolve to an existing user before anything is removed.
            // Otherwise the call returns InvalidReassignUserName and no delete is attempted.
            User reassignToUser = Users.GetUser(0, reassignUserName, false, true);

            if(reassignToUser == null)
            {
                return DeleteUserStatus.InvalidReassignUserName;
            }

            CSEvents.UserRemoved(user);

            DeleteUserStatus status = CommonDataProvider.Instance().DeleteUser(user.UserID, reassignUserName);

			if (status == DeleteUserStatus.Success)
			{
                Avatars.DeleteAvatar(user.UserID);

				// clear out the cached version
				UserCollection cacheCollection = UserCollection.Cache;

				// The reassign user is evicted too, because the provider delete call is given that
				// user's name for the reassignment.
				cacheCollection.Remove(user);
				cacheCollection.Remove(reassignToUser);
			}
			CSEvents.AfterUser(user, ObjectState.Delete);

			return status;
		}




		/// <summary>
		/// Toggles the hide read threads setting between shown and hidden.
		/// </summary>
		public static void ToggleOptions(string username, bool hideReadThreads)
		{
			ToggleOptions(username, hideReadThreads, ViewOptions.NotSet);
		}

		/// <summary>
		/// Toggles the hide read posts setting and the View options setting.
		/// </summary>
		public static void ToggleOptions(string username, bool hideReadThreads, ViewOptions viewOptions)
		{
			CommonDataProvider cdp = CommonDataProvider.Instance();

			// call the sql code to update the user and return the result
			cdp.ToggleOptions(username, hideReadThreads, viewOptions);
		}
		#endregion

		#region Login

		/// <summary>
		/// Validates whether or not the user has supplied the correct password for their account. Also verifies
		/// that the account is in good-standing (It's not banned or deactivated for some reason).
		/// </summary>
		public static LoginUserStatus ValidUser(User user)
		{
            CSContext csContext = CSContext.Current;

            if (!(MemberRoleProfileProvider.Instance().Members.ValidateUser(user.Username, user.Password)))
			{
				EventLogs.Write(new EventLogEntry { Category = "Security", EventID = 600, SettingsID = csContext.SettingsID, EventType = EventType.Warning, Message = "Failed login for " + user.Username });

				return LoginUserStatus.InvalidCredentials;
			}

			User validatedUser = Users.FindUserByUsername(user.Username);

			if (validatedUser == null)
				return LoginUserStatus.InvalidCredentials;

			if (!validatedUser.Member.IsApproved)
			{
				return LoginUserStatus.AccountPending;
			}

            // Blocked only while the ban is still running, and only if the site does not let
            // banned users log in.
            if (!csContext.SiteSettings.EnableBannedUsersToLogin && validatedUser.IsBanned && DateTime.Now <= validatedUser.BannedUntil)
			{
				return LoginUserStatus.AccountBanned;
			}

            // A ban whose end time has passed is lifted here: the account goes back to Approved
            // and the change is saved. This happens before the status checks below.
            if (validatedUser.IsBanned && DateTime.Now > validatedUser.BannedUntil)
            {
                validatedUser.AccountStatus = UserAccountStatus.Approved;
                validatedUser.BannedUntil = DateTime.Now;
                Users.UpdateUser(validatedUser);
            }

			if (validatedUser.AccountStatus == UserAccountStatus.ApprovalPending)
			{
				return LoginUserStatus.AccountPending;
			}

			if (validatedUser.AccountStatus == UserAccountStatus.Disapproved)
			{
                return LoginUserStatus.AccountDisapproved;
			}

            csContext.User = validatedUser;

            // Removing the anonymous tracking cookie stops the visitor from being tracked as
            // anonymous once signed in.
            if (csContext.IsWebRequest)
            {
                RemoveAnonymousTracking(csContext.Context, csContext.SiteSettings.AnonymousCookieName);
            }

            CSEvents.UserValidated(validatedUser);

            return LoginUserStatus.Success;
		}

		#endregion

		#region Create users

        /// <summary>
        /// Creates a CS user.
        /// </summary>
        public static CreateUserStatus Create(User user, bool sendEmail)
        {
            return Create(user, sendEmail, false);
        }

        /// <summary>
        /// Creates a CS user.
        /// </summary>
        public static CreateUserStatus Create(User user, bool sendEmail, bool ignoreDisallowNames)
        {
            return Users.Create(user, sendEmail, ignoreDisallowNames, false);
        }

        public static CreateUserStatus Create(User user, bool sendEmail, bool ignoreDisallowNames, bool createLocalUserOnly)
        {
            CSContext context = CSContext.Current;
            SiteSettings settings = context.SiteSettings;

            AccountActivation activationMethod = settings.AccountActivation;

			// The plain password is captured before the provider call so the welcome emails below
			// can include it.
			string password = user.Password;

            if (!ignoreDisallowNames && DisallowedNames.NameIsDisallowed(user.Username))
			{
                return CreateUserStatus.DisallowedUsername;
			}


			if (!CSRegex.EmailRegex().IsMatch(user.Email))
			{
				return CreateUserStatus.InvalidEmail;
			}

			user.ModerationLevel = CSContext.Current.SiteSettings.NewUserModerationLevel;

		  CSEvents.BeforeUser(user, ObjectState.Create);
			
			CreateUserStatus status;
            User u;
            
			try
			{
                u = CommonDataProvider.Instance().CreateUpdateDeleteUser(user, DataProviderAction.Create, createLocalUserOnly, out status);

                //if we have a user and we created the account successfully
                if (u != null && status == CreateUserStatus.Created)
                {
                    CSConfiguration config = context.Config;

                    //assign user default roles
                    if (settings.EnableDefaultRole && config.DefaultRoles.Length > 0)
                    {
                        foreach (string role in config.DefaultRoles)
                        {
                            Roles.AddUserToRole(u.Username, role);
                        }
                    }
                    CSEvents.AfterUser(u, ObjectState.Create);
                }
            }
            catch (CSException cse)
			{
				return cse.CreateUserStatus;
			}
            
			if (sendEmail)
			{
				User creatingUser = context.User;
				
				// A creating user who administers any application skips admin approval, so the
				// automatic welcome email is sent instead of the pending notice.
				if (activationMethod == AccountActivation.AdminApproval)
				{
					if (creatingUser.IsForumAdministrator || creatingUser.IsBlogAdministrator || creatingUser.IsMediaGalleryAdministrator || creatingUser.IsGroupAdministrator || creatingUser.IsWikiAdministrator)
					{
						activationMethod = AccountActivation.Automatic;
					}
				}
				
				switch (activationMethod)
				{
					case AccountActivation.AdminApproval:
                        CommonEmailsProvider.Instance().UserAccountPending(user);
						
						break;
					case AccountActivation.Automatic:
					case AccountActivation.InvitationOnly:
                        CommonEmailsProvider.Instance().UserCreate(user, password);

						break;
					case AccountActivation.Email:
                        CommonEmailsProvider.Instance().UserCreateGeneratedPassword(user, password);
						
						break;
				}

			}

			return CreateUserStatus.Created;
		}

		#endregion

		#region forced login

		/// <summary>
		/// Toggles the user's forced login requirement.
		/// </summary>
		public static void ToggleForceLogin(User user)
		{
			CommonDataProvider cdp = CommonDataProvider.Instance();
			cdp.ToggleUserForceLogin(user);

			// clear out the cached version
			UserCollection cacheCollection = UserCollection.Cache;
			cacheCollection.Remove(user);
		}
		#endregion

		#region Check last post date

		/// <summary>
		/// Returns true when the user may post now. Entries older than postInterval seconds are
		/// pruned under the table lock. With postInterval 30 and a last post 31 seconds ago, the
		/// entry is removed and posting is allowed. Anonymous users are keyed by ID plus IP
		/// address, so anonymous visitors from different addresses do not share one limit.
		/// </summary>
		public static bool CheckUserLastPostDate(User user, int postInterval)
		{
			string cacheKey = "UserLastPostTable";
			string userKey  = "User:" + user.UserID;

			Hashtable ht = CSCache.Get(cacheKey) as Hashtable;

			if(user.IsAnonymous)
			{
				userKey += ":IP:" + CSContext.Current.Context.Request.UserHostAddress;
			}

			// With no table cached, no posts have been recorded yet, so posting is allowed.
			if(ht == null)
			{
				return true;
			}

			lock(ht.SyncRoot)
			{
				string[] keys = new string[ht.Count];
				ht.Keys.CopyTo(keys, 0);

				foreach(string key in keys)
				{
					if(((DateTime)ht[key]).AddSeconds(postInterval) <= DateTime.Now)
						ht.Remove(key);
				}
			}
			
			if(!ht.Contains(userKey))
				return true;
			
			return false;
		}

		public static void UpdateUserLastPostDate(User user)
		{
			string cacheKey = "UserLastPostTable";
			string userKey = "User:" + user.UserID;

			Hashtable ht = CSCache.Get(cacheKey) as Hashtable;

            CSContext context = CSContext.Current;

			// The IP address is appended only for web requests, so an anonymous post outside a web
			// request records the bare ID key. CheckUserLastPostDate appends the address whenever
			// the user is anonymous.
			if(user.IsAnonymous && context.IsWebRequest)
			{
				userKey += ":IP:" + context.Context.Request.UserHostAddress;
			}

			if(ht == null)
			{
				ht = new Hashtable();
				CSCache.Max(cacheKey, ht);
			}
			if(ht.Contains(userKey))
				ht.Remove(userKey);

			ht.Add(userKey, DateTime.Now);
		}

		#endregion

		#region Age

		public static int GetUserAge(User user)
		{
			return GetUserAge(user.Profile);
		}

		public static int GetUserAge(Profile profile)
		{
			DateTime birthDate = profile.BirthDate;
			DateTime now = DateTime.Now;

			// Int32.MinValue marks "no birth date" for callers.
			int age = Int32.MinValue;

			if(birthDate > DateTime.MinValue)
			{
				age = now.Year - birthDate.Year;

				// One year is subtracted when this year's birthday has not come yet. With a year
				// difference of 24, birth month 6 day 15 and today month 6 day 14, the age is 23.
				if(now.Month < birthDate.Month || (now.Month == birthDate.Month && now.Day < birthDate.Day))
				{
					age--;
				}
			}

			return age;
		}
		#endregion


		/// <summary>
		/// Validates a users requested membership password based on the new requirements of the built-in membership service.
		/// This method should be called prior to setting a users password using UserPassword.ChangePassword or
		/// when creating a user account.
		/// </summary>
		/// <param name="newPassword">New password.</param>
		/// <param name="errorMessage">Any failure message associated with password validation.</param>
		public static bool PasswordIsMembershipCompliant(string newPassword, out string errorMessage)
        {
			return MemberRoleProfileProvider.Instance().Members.PasswordIsMembershipCompliant(newPassword, out errorMessage);
		}

        #region Utitlity Functions


        public static List<User> Filter(List<User> usersToFilter, UserQuery query)
        {
            List<User> users = new List<User>();

            if (usersToFilter == null)
                return users;

            users.AddRange(usersToFilter);
            users.Sort(new UserSorter(query.SortBy, query.Order));

            // Paging applies only when there are more users than one page holds. With PageSize 10,
            // PageIndex 2 and 25 users, the range starts at 20 and holds 5. A start index beyond
            // the end falls back to the first page.
            if (query.PageSize > 0 && users.Count > query.PageSize)
            {
                int firstIndex = query.PageSize * query.PageIndex;
                if (firstIndex > users.Count)
                {
                    firstIndex = 0;
                }

                int lastIndex = query.PageSize;
                if (firstIndex + lastIndex > users.Count)
                {
                    lastIndex = users.Count - firstIndex;
                }

                users = users.GetRange(firstIndex, lastIndex);
            }

            return users;
        }
		public static List<ApiKey> GetUserApiKeys(int userId)
		{
			return CommonDataProvider.Instance().GetApiKeys(userId);
		}

		/// <summary>
		/// The impersonator is returned only when the ticket decrypts to a name and a token, that
		/// name resolves to an administrator, and the token validates for that administrator.
		/// </summary>
		public static User GetImpersonatorFromCookie(HttpContext context)
		{
			User impersonator = null;
			if (context != null)
			{
				HttpCookie cookie = context.Request.Cookies["Impersonator"];
				if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
				{
					FormsAuthenticationTicket tick = FormsAuthentication.Decrypt(cookie.Value);
					string userName = tick.Name;
					string token = tick.UserData;
					if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(token))
					{
						User user = GetUser(0, userName, true, true);
						if (user != null && user.IsAdministrator)
						{
							if (TemporaryUserTokens.Validate(user.UserID, new Guid(token)))
							{
								impersonator = user;
							}
						}
					}
				}
			}
			return impersonator;
		}

		/// <summary>
		/// Performs a user validation without actually logging them in via a password. This is used by the "SSO"-like functionality when viewing a user's profile.
		/// You must be an administrator in order to impersonate.
		/// </summary>
		public static LoginUserStatus ImpersonateUser(string username)
        {
			CSContext context = CSContext.Current;

            if (!context.User.IsAdministrator)
            {
                throw new CSException(CSExceptionType.AccessDenied);
            }

            User validatedUser = Users.FindUserByUsername(username);
            if (validatedUser == null)
            {
                return LoginUserStatus.InvalidCredentials;
            }
            if (!validatedUser.Member.IsApproved)
            {
                return LoginUserStatus.AccountPending;
            }
            if (!context.SiteSettings.EnableBannedUsersToLogin && validatedUser.IsBanned && DateTime.Now <= validatedUser.BannedUntil)
            {
                return LoginUserStatus.AccountBanned;
            }
            if (validatedUser.IsBanned && DateTime.Now > validatedUser.BannedUntil)
            {
                validatedUser.AccountStatus = UserAccountStatus.Approved;
                validatedUser.BannedUntil = DateTime.Now;
                Users.UpdateUser(validatedUser);
            }

            if (validatedUser.AccountStatus == UserAccountStatus.ApprovalPending)
            {
                return LoginUserStatus.AccountPending;
            }

            if (validatedUser.AccountStatus == UserAccountStatus.Disapproved)
            {
                return LoginUserStatus.AccountDisapproved;
            }

			// Logged before the current session is torn down, while context.User is still the
			// administrator.
			string message = string.Format("The user {0} is now impersonating the user {1}", context.User.Username, username);
			EventLogs.Info(message,"Security", 601);
			//sign current user out
			FormsAuthentication.SignOut();
			HttpCookie cookie = FormsAuthentication.GetAuthCookie(context.User.Username, false);
			UserCookie uc = context.User.GetUserCookie();
			uc.DeleteCookie(cookie);
            new OpenIdHelper().RemoveOpenIdCookie();
			Roles.SignOut();
			// The temporary token is tied to the administrator's ID and expires together with the
			// Impersonator cookie, three hours from now. GetImpersonatorFromCookie later checks
			// this token to recognise the original administrator.
			DateTime expire = DateTime.Now.AddHours(3);
			string token = TemporaryUserTokens.Create(context.User.UserID, expire).ToString();
			FormsAuthenticationTicket tick = new FormsAuthenticationTicket(2, context.User.Username, DateTime.Now, expire, false, token);
			
			string encrypt = FormsAuthentication.Encrypt(tick);
			HttpCookie impersonateCookie = context.Context.Request.Cookies["Impersonator"];
			if (impersonateCookie == null)
			{
				impersonateCookie = new HttpCookie("Impersonator");
			}

			impersonateCookie.Value = encrypt;
			impersonateCookie.Expires = expire;
			uc.WriteCookie(impersonateCookie, 0, false);
            // Switched only after the Impersonator cookie has been written with the
            // administrator's name. From here on the auth cookie is issued for the impersonated
            // user.
            context.User = validatedUser;

            CSEvents.UserValidated(validatedUser);

			cookie = FormsAuthentication.GetAuthCookie(username, false);
			uc = context.User.GetUserCookie();
			uc.WriteCookie(cookie, 1, false);
			return LoginUserStatus.Success;
		}


        
        #endregion
	}
}
