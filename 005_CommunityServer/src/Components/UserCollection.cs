/*
 * Two-key user cache that finds users by ID or by username, layered over CSCacheStore, which holds
 * each User under its ID key and a small ID record under its username key. Lookups by name first
 * resolve the ID through that record, then load the User by ID, falling back to the data provider
 * and then to the membership provider, which creates a local user on first sight. One collection
 * exists per site settings ID, and removals by key clear both the collection and the matching
 * store entry.
 */
using System;
using System.Collections.Generic;

using Valbeto.Common.Components;
using Valbeto.Common.Caching;
using System.Web.Security;
namespace CommunityServer.Components
{
    internal class UserCollection : DualKeyLockbox<UserCollection.UserPrimaryKey, UserCollection.UserSecondaryKey, CachedItem<User>>
    {
        /// <summary>
        /// Equality and hash use only UserID; the other fields carry load options to
        /// TryLoadByPrimaryKey and do not affect which entry matches.
        /// </summary>
        public class UserPrimaryKey : IEquatable<UserPrimaryKey>
        {
            private readonly int _UserID;
            public int UserID { get { return _UserID; } }

            private readonly bool _IsOnline;
            public bool IsOnline { get { return _IsOnline; } }

            private readonly bool _IsEditable;
            public bool IsEditable { get { return _IsEditable; } }

            private readonly string _LastAction;
            public string LastAction { get { return _LastAction; } }

            private readonly bool _IsCacheable;
            public bool IsCacheable { get { return _IsCacheable; } }

            public UserPrimaryKey(int userID, bool isOnline, bool isEditable, string lastAction, bool isCacheable)
            {
                this._UserID = userID;
                this._IsOnline = isOnline;
                this._IsEditable = isEditable;
                this._LastAction = lastAction;
                this._IsCacheable = isCacheable;
            }

            public override int GetHashCode()
            {
                return this._UserID.GetHashCode();
            }

            public bool Equals(UserPrimaryKey other)
            {
                return this._UserID == other._UserID;
            }
        }

        /// <summary>
        /// Matches on Username only, with empty names stored as null; the extra fields are load
        /// options, as on the primary key.
        /// </summary>
        public class UserSecondaryKey : IEquatable<UserSecondaryKey>
        {
            private readonly string _Username;
            public string Username { get { return _Username; } }

            private readonly bool _IsOnline;
            public bool IsOnline { get { return _IsOnline; } }

            private readonly bool _IsEditable;
            public bool IsEditable { get { return _IsEditable; } }

            private readonly string _LastAction;
            public string LastAction { get { return _LastAction; } }

            private readonly bool _IsCacheable;
            public bool IsCacheable { get { return _IsCacheable; } }


            public UserSecondaryKey(string username, bool isOnline, bool isEditable, string lastAction, bool isCacheable)
            {
                this._Username = !string.IsNullOrEmpty(username) ? username : null;
                this._IsOnline = isOnline;
                this._IsEditable = isEditable;
                this._LastAction = lastAction;
                this._IsCacheable = isCacheable;
            }

            public override int GetHashCode()
            {
                return this._Username.GetHashCode();
            }

            public bool Equals(UserSecondaryKey other)
            {
                return this._Username == other._Username;
            }
        }

        /// <summary>
        /// Keys derived from a stored value use default options with IsCacheable true.
        /// </summary>
        protected override UserCollection.UserPrimaryKey GetPrimaryKeyFromValue(CachedItem<User> value)
        {
            return new UserPrimaryKey(value.Item.UserID, false, false, string.Empty, true);
        }

        protected override UserCollection.UserSecondaryKey GetSecondaryKeyFromValue(CachedItem<User> value)
        {
            return new UserSecondaryKey(value.Item.Username, false, false, string.Empty, true);
        }

        /// <summary>
        /// cachedUser is always set, wrapping null when no user was found; the result is true only
        /// when a user exists and the key allows caching, so a key with IsCacheable false reports
        /// failure even when a user loaded.
        /// </summary>
        protected override bool TryLoadByPrimaryKey(UserCollection.UserPrimaryKey pkey, out CachedItem<User> cachedUser)
        {
            User user = UserCollection.GetUserFromCache(pkey.UserID, null, pkey.IsOnline, pkey.IsEditable, pkey.LastAction);

            cachedUser = CreateCachedUser(user);

            return user != null && pkey.IsCacheable;
        }

        protected override bool TryLoadBySecondaryKey(UserCollection.UserSecondaryKey skey, out CachedItem<User> cachedUser)
        {
            User user = UserCollection.GetUserFromCache(0, skey.Username, skey.IsOnline, skey.IsEditable, skey.LastAction);

            cachedUser = CreateCachedUser(user);

            return user != null && skey.IsCacheable;
        }

        /// <summary>
        /// Also drops the User stored under the ID key, so a later lookup by ID does not find it in
        /// the store.
        /// </summary>
        public override bool RemoveByPrimary(UserPrimaryKey pkey)
        {
            CSCacheStore.Remove(User.GetCacheKey(pkey.UserID));

            return base.RemoveByPrimary(pkey);
        }

        /// <summary>
        /// Removes the username-to-ID record as well as the collection entry.
        /// </summary>
        public override bool RemoveBySecondary(UserSecondaryKey skey)
        {
            CSCacheStore.Remove(User.GetCacheKey(skey.Username));

            return base.RemoveBySecondary(skey);
        }

        /// <summary>
        /// A null user returns false. This calls the base removal directly, so unlike
        /// RemoveByPrimary the User stored under the ID key stays in CSCacheStore.
        /// </summary>
        public bool Remove(User user)
        {
            if (user == null)
                return false;

            return base.RemoveByPrimary(new UserPrimaryKey(user.UserID, false, false, string.Empty, false));
        }

        /// <summary>
        /// Stored under a username cache key to map a name to its user ID, so name lookups reuse
        /// the User cached by ID.
        /// </summary>
        [Serializable]
        [CacheSettingsAttribute]
        private class UserCacheInt
        {
            private readonly int _UserID;
            public int UserID { get { return _UserID; } }

            public UserCacheInt(int _UserID)
            {
                this._UserID = _UserID;
            }
        }

        public static CachedItem<User> CreateCachedUser(User user)
        {
            return new CachedItem<User>(user);
        }

        /// <summary>
        /// Resolves in three steps: name to ID through UserCacheInt, ID to User through the store
        /// (loading from the data provider on a miss), then makes sure the name record exists.
        /// Returns null when neither a positive ID nor a name is given, or when no user is found.
        /// </summary>
        private static User GetUserFromCache(int userID, string username, bool isOnline, bool isEditable, string lastAction)
        {
            User user = null;

            //
            // if no userID, try to lookup userID using username
            //
            if (userID <= 0)
            {
                //
                // if no userID and no username, return null
                //
                if (string.IsNullOrEmpty(username))
                    return null;

                UserCacheInt cacheInt = CSCacheStore<UserCacheInt>.Get(User.GetCacheKey(username), 0, 0, null);

                //
                // if userID was found in cache, use it
                //
                if (null != cacheInt)
                {
                    userID = cacheInt.UserID;
                }
                //
                // otherwise, load user from data layer
                // (this will store user for each) key so subsequent calls using userID
				// argument will benefit from item caching as well)
                //
                else
                {
                    // On a name-record miss the user is loaded by name directly; since user is
                    // then non-null, the load by ID below is skipped.
                    user = GetUserFromDataProvider(0, username, isOnline, isEditable, lastAction);
                    if (null != user)
                        userID = user.UserID;
                }
            }

            //
            // if a valid userID was specified (will not be true if only username provided in arguments)
            // attempt retrieve Item (user)
            //
            if (userID > 0 && null == user)
            {
                // The loader passes isEditable false and an empty last action whatever the caller
                // asked for, so the stored User is the same for every caller.
                user = CSCacheStore<User>.Get(User.GetCacheKey(userID), 0, 0, delegate()
                {
                    return GetUserFromDataProvider(userID, null, isOnline, false, String.Empty);
                });
            }
            
            //
            // make sure cacheInt has been stored for user item
            //
            if (null != user)
            {
                // Copied to a local so the delegate captures the ID value rather than the user
                // object.
                int internalUserID = user.UserID;
                CSCacheStore<UserCacheInt>.Get(User.GetCacheKey(user.Username), 0, 0, delegate()
                {
                    return new UserCacheInt(internalUserID);
                });
            }

            return user;
        }

        /// <summary>
        /// Asks the data provider first. If that finds nothing and a name was given, the membership
        /// provider is asked; a found member is created as a local user and reloaded through
        /// Users.GetUser, and a CSException of type UserNotFound is thrown when creation does not
        /// report Created. Returns null if neither source has the user.
        /// </summary>
        public static User GetUserFromDataProvider(int userID, string username, bool isOnline, bool isEditable, string lastAction)
		{
            CommonDataProvider dataProvider = CommonDataProvider.Instance();

            User user = dataProvider.GetUser(userID, username, isOnline, isEditable, lastAction);
            if (user != null)
                return user;

            if (!String.IsNullOrEmpty(username))
            {
                MembershipUser csUser = MemberRoleProfileProvider.Instance().Members.GetUser(username);
                if (csUser != null)
                {
                    CommunityServer.Components.CreateUserStatus status = CommunityServer.Components.Users.Create(dataProvider.CreateLocalUser(csUser), false, true, true );
                    if (status == CommunityServer.Components.CreateUserStatus.Created)
                        user = Users.GetUser(0, csUser.UserName, false, true);
                    else
                        throw new CSException(CSExceptionType.UserNotFound, csUser.UserName);
                }
            }

            return user;
        }

        /// <summary>
        /// One collection per site settings ID, kept in CSCache under "UserLookupTable:SID-" plus
        /// the ID for three times CSCache.MinuteFactor; a new empty one is made when absent.
        /// </summary>
        public static UserCollection Cache
        {
            get
            {
                return CSCache<UserCollection>.Get("UserLookupTable:SID-" + CSContext.Current.SettingsID.ToString(),
                    CSCache.MinuteFactor * 3, CSCache.MinuteFactor * 3, delegate()
                    {
                        return new UserCollection();
                    });
            }
        }

        /// <summary>
        /// Copies a user already in the collection into CSCacheStore under both the ID key and the
        /// username key, with no expiration. Returns whether the ID was in the collection, even if
        /// its entry held no user.
        /// </summary>
        public static bool SaveUserToCache(int userID)
        {
            UserCollection cache = UserCollection.Cache;
            UserPrimaryKey pkey = new UserPrimaryKey(userID, false, false, string.Empty, true);

            bool isCached = cache.ContainsPrimaryKey(pkey);
            if (isCached)
            {
                CachedItem<User> cachedUser = cache[pkey];
                User user = cachedUser != null ? cachedUser.Item : null;
                if (null != user)
                {
                    CSCacheStore.Insert(User.GetCacheKey(user.UserID), user, null, CSCacheStore.NoAbsoluteExpiration, CSCacheStore.NoSlidingExpiration, TCacheItemPriority.Normal, null);
                    CSCacheStore.Insert(User.GetCacheKey(user.Username), new UserCacheInt(user.UserID), null, CSCacheStore.NoAbsoluteExpiration, CSCacheStore.NoSlidingExpiration, TCacheItemPriority.Normal, null);
                }
            }

            return isCached;
        }
    }
}
