/*
 * Manages site roles and users' role membership, layering per-request context items over a shared
 * cache over a role/membership provider. Role definitions are loaded into one collection keyed by
 * both role ID and name (GetRolesInternal), and most lookups resolve against it. Each user's
 * membership is cached as an array of role GUIDs in UserRoleIDsCollection and turned into names or
 * Role objects on demand. For authenticated requests, GetUserRoles takes role names from an
 * encrypted forms-authentication cookie when its ticket names the current user; otherwise it loads
 * them and reissues the cookie, then installs a principal carrying those roles. Mutating methods
 * call the provider first and then clear the affected cache entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.Hosting;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using CommunityServer.Configuration;
using System.Web.Caching;
using CommunityServer;

using Valbeto.Common.Components;
using Valbeto.Common.Caching;
using WebCache = System.Web.Caching.Cache;


namespace CommunityServer.Components
{
    public class Roles
    {
		/// <summary>
		/// Key passed to CentralizedFileStorageProvider.Instance by GetRoleImageUrl, SaveRoleImage
		/// and DeleteRoleImage, so all role images live under the one provider instance.
		/// </summary>
		public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.Roles";
        /// <summary>
        /// Static readonly, so configuration is read once per application domain; every built-in
        /// role property below and defaultRoles derive from this snapshot.
        /// </summary>
        private static readonly RolesConfiguration rolesConfig = CSConfiguration.GetConfig().RolesConfiguration;
        /// <summary>
        /// Used as a regular expression pattern by IsBuiltInRole, not as a plain list that is
        /// split.
        /// </summary>
        private static readonly string defaultRoles = rolesConfig.RoleList();
        /// <summary>
        /// Composite format templates whose placeholders CacheKey fills; for example keyUserRoles
        /// with "alice" and application "app" gives "Roles:User:alice:Application:app".
        /// </summary>
        private static readonly string keyUserRoleNames = "UserRoleNames:User:{0}:Application:{1}";
        private static readonly string keyUserRoles = "Roles:User:{0}:Application:{1}";
        private static readonly string keyRoles = "Roles:Application:{0}";
        private static readonly string keyRole = "Roles:RoleID:{0}";
        private static readonly string keyRoleNames = "RoleNames:Application:{0}";
        private static readonly string keyRoleImage = "RoleImage-Role:{0}-Site:{1}";
        /// <summary>
        /// Checked against the configured cookie domain in CreateRolesCookie before that domain is
        /// put on the role cookie.
        /// </summary>
        private static Regex matchNotTLD = CSRegex.MatchNotTldRegex();
        private enum CacheKeyKind
        {
            UserRoleNames,
            UserRoles,
            Roles,
            Role,
            RoleNames,
            RoleImage
        }

        /// <summary>
        /// Picks the template for the kind and formats it with the arguments. string.Format throws
        /// FormatException when fewer arguments are given than the template has placeholders, and
        /// ignores extra ones; e.g. CacheKey(Roles, "app") gives "Roles:Application:app". A value
        /// outside the enum leaves the template empty, so the key is an empty string.
        /// </summary>
        private static string CacheKey(CacheKeyKind cacheKeyKind, params object[] obj)
        {
            string key = string.Empty;
            switch (cacheKeyKind)
            {
                case CacheKeyKind.UserRoleNames:
                    key = keyUserRoleNames;
                    break;
                case CacheKeyKind.UserRoles:
                    key = keyUserRoles;
                    break;
                case CacheKeyKind.Roles:
                    key = keyRoles;
                    break;
                case CacheKeyKind.Role:
                    key = keyRole;
                    break;
                case CacheKeyKind.RoleNames:
                    key = keyRoleNames;
                    break;
                case CacheKeyKind.RoleImage:
                    key = keyRoleImage;
                    break;
            }
            return string.Format(key, obj);
        }

        public static string Everyone
        {
            get { return rolesConfig.Everyone; }
        }

        public static string RegisteredUsers
        {
            get { return rolesConfig.RegisteredUsers; }
        }

        public static string SystemAdministrator
        {
            get { return rolesConfig.SystemAdministrator; }
        }

        public static string Moderator
        {
            get { return rolesConfig.Moderator; }
        }

        public static string Editor
        {
            get { return rolesConfig.Editor; }
        }

        public static string ForumsAdministrator
        {
            get { return rolesConfig.ForumsAdministrator; }
        }

        public static string BlogAdministrator
        {
            get { return rolesConfig.BlogAdministrator; }
        }

        public static string GroupAdministrator
        {
            get { return rolesConfig.GroupAdministrator; }
        }

        public static string WikiAdministrator
        {
            get { return rolesConfig.WikiAdministrator; }
        }

        /// <summary>The role of the gallery administrators (User.IsGalleryAdministrator).</summary>
        public static string GalleryAdministrator
        {
            // Unlike the other role properties, this name is a literal and is not read from roles
            // configuration.
            get { return "MediaGalleryAdministrator"; }
        }

        public static string Owners
        {
            get { return rolesConfig.Owners; }
        }

        public static bool IsBuiltInRole(string roleName)
        {
            // Regex.IsMatch looks for the pattern anywhere in the name, case-insensitively, so the
            // result depends on how the configured pattern is anchored. A null roleName makes
            // Regex.IsMatch throw ArgumentNullException.
            return Regex.IsMatch(roleName, defaultRoles, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }


        /// <summary>
        /// Anonymous requests return without touching the principal. Otherwise roles come from the
        /// role cookie when it is valid for this user, or else from GetUserRoleNames. They are then
        /// stored on the context and wrapped in a new principal.
        /// </summary>
        public void GetUserRoles()
        {
            CSContext csContext = CSContext.Current;
            HttpContext context = csContext.Context;

            if (!context.Request.IsAuthenticated)
                return;

            string[] roles;
            // The same cookie name that CreateRolesCookie writes and SignOut expires.
            HttpCookie rolesCookie = context.Request.Cookies[csContext.SiteSettings.RoleCookieName] as HttpCookie;

            // A missing or empty cookie means loading from GetUserRoleNames and writing a cookie.
            // CreateRolesCookie does nothing when role cookies are disabled, so in that
            // configuration every authenticated request takes this branch.
            if (null == rolesCookie || string.IsNullOrEmpty(rolesCookie.Value))
            {
                // Cookie doesn't exist, so load roles from DB
                roles = GetUserRoleNames(csContext.User.Username);

                // Create cookie
                CreateRolesCookie(roles);
            }
            else
            {
                // Validate cookie's integrity
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(rolesCookie.Value);
                // The ticket's name must equal the current username. A cookie issued for another
                // account is replaced with one built from freshly loaded roles. A matching
                // ticket's UserData holds the names joined with ';' by CreateRolesCookie, so
                // splitting restores the array; e.g. "Everyone;Moderator" gives two roles.
                if (ticket.Name != csContext.User.Username)
                {
                    // objects don't match!
                    // rebuild cookie, and cache DB-loaded roles
                    roles = GetUserRoleNames(csContext.User.Username);
                    CreateRolesCookie(roles);
                }
                else
                {
                    // Cookie was valid, splitting results
                    roles = ticket.UserData.Split(';');
                }
            }

            // Keeps the role set on the context as one ';'-joined string; e.g. roles "Everyone"
            // and "Moderator" give "Everyone;Moderator".
            csContext.RolesCacheKey = string.Join(";", roles);
            // The new principal keeps the existing identity but carries this array, so IsInRole
            // checks on context.User answer from these names.
            context.User = new GenericPrincipal(context.User.Identity, roles);
        }

        /// <summary>
        /// Shorthand that reads from cache, lists only approved accounts and requests the record
        /// count.
        /// </summary>
        public static UserSet UsersInRole(
            int pageIndex,
            int pageSize,
            SortUsersBy sortBy,
            SortOrder sortOrder,
            Guid roleID)
        {
            return UsersInRole(
                pageIndex,
                pageSize,
                sortBy,
                sortOrder,
                roleID,
                true,
                UserAccountStatus.Approved,
                true);
        }

        public static UserSet UsersInRole(
            int pageIndex,
            int pageSize,
            SortUsersBy sortBy,
            SortOrder sortOrder,
            Guid roleID,
            bool fromCache,
            UserAccountStatus accountStatus,
            bool returnRecordCount)
        {
            // The key concatenates every query parameter except fromCache, so each page, sort,
            // role, status and count combination is cached separately. ClearUserRoleCache drops
            // them all through the "UsersInRole-" prefix.
            StringBuilder keyb = new StringBuilder();
            keyb.Append("UsersInRole-");
            keyb.Append(pageIndex.ToString());
            keyb.Append(pageSize.ToString());
            keyb.Append(sortBy.ToString());
            keyb.Append(sortOrder.ToString());
            keyb.Append(roleID.ToString());
            keyb.Append(accountStatus.ToString());
            keyb.Append(returnRecordCount.ToString());
            string key = keyb.ToString();

            UserSet cached = null;
            // The cache is read even when fromCache is false; the result then only decides whether
            // a fresh set gets inserted below.
            cached = CSCache.Get(key) as UserSet;

            if (fromCache && cached != null)
                return cached;

            CommonDataProvider provider = CommonDataProvider.Instance();
            UserQuery query = new UserQuery();
            query.PageIndex = pageIndex;
            query.PageSize = pageSize;
            query.SortBy = sortBy;
            query.Order = sortOrder;
            query.RoleID = roleID;
            query.Status = accountStatus;
            query.IncludeRecordCount = returnRecordCount;
            // Users for the role come from the data provider and are then enriched with membership
            // data before being wrapped in a UserSet.
            List<User> convertedUsers = provider.GetUserList(query, false);
            UserSet us = new UserSet(Users.AddMembershipDataToUser(convertedUsers));

            // Inserts only when no entry existed, so a forced reload over an existing entry
            // returns fresh data but leaves the cached set as it was. The lifetime comes from
            // CSCache.SecondFactorCalculate(5).
            if (us != null && cached == null)
                CSCache.Insert(key, us, CSCache.SecondFactorCalculate(5));

            return us;

        }

        /// <summary>
        /// Writes the roles as the UserData of an encrypted forms-authentication ticket issued to
        /// the current username; GetUserRoles compares that name on later requests. Does nothing
        /// when EnableRoleCookie is off.
        /// </summary>
        private void CreateRolesCookie(string[] roles)
        {
            CSContext csContext = CSContext.Current;
            HttpContext context = csContext.Context;

            if (!csContext.SiteSettings.EnableRoleCookie)
                return;

            string commaDelimitedRoles = string.Join(";", roles);
            // One timestamp drives the ticket's issue time, its one-hour expiration and the cookie
            // expiry, so all three are consistent.
            DateTime utcNow = DateTime.Now;
            FormsAuthenticationTicket t = new FormsAuthenticationTicket(
                1,
                csContext.User.Username,
                utcNow,
                utcNow.AddHours(1),
                false,
                commaDelimitedRoles);
            // FormsAuthentication.Decrypt in GetUserRoles reverses this to recover the ticket name
            // and UserData.
            string crypted = FormsAuthentication.Encrypt(t);
            HttpCookie cookie = context.Response.Cookies[csContext.SiteSettings.RoleCookieName];
            cookie.Value = crypted;
            // Path "/" is also what SignOut sets when expiring the cookie.
            cookie.Path = "/";
            string cookiedomain = csContext.SiteSettings.CookieDomain.ToString();
            string domain = context.Request.Url.AbsoluteUri;
            // The configured domain is applied only when it passes matchNotTLD and occurs
            // somewhere in the request's absolute URI. Otherwise Domain stays unset and the
            // browser scopes the cookie to the request host.
            if (matchNotTLD.IsMatch(cookiedomain) && domain.IndexOf(cookiedomain) > -1)
            {
                cookie.Domain = cookiedomain;
            }
            // The cookie lifetime is RoleCookieExpiration minutes and is independent of the
            // one-hour ticket expiration set above.
            cookie.Expires = utcNow.AddMinutes(csContext.SiteSettings.RoleCookieExpiration);
        }

        /// <summary>
        /// Creating an existing role is skipped, so repeated calls with the same name are harmless
        /// to the provider. ClearRoleCache runs either way.
        /// </summary>
        public static void AddRole(string roleName, string description)
        {
            IRoles roleManager = MemberRoleProfileProvider.Instance().Roles;

            if (!roleManager.RoleExists(roleName))
            {
                roleManager.CreateRole(roleName, description);
            }

            ClearRoleCache(null);
        }

        /// <summary>
        /// Members are removed one by one before the role itself is deleted, then the role's image
        /// and the role cache are cleared.
        /// </summary>
        public static void DeleteRole(Role role)
        {
            IRoles roleManager = MemberRoleProfileProvider.Instance().Roles;

            // first remove users from the role
            UserQuery uq = new UserQuery();
            uq.RoleID = role.RoleID;
            // Members are found by querying users with this RoleID.
            UserSet us = Users.GetUsers(uq, false);
            foreach (User u in us.Users)
                roleManager.RemoveUserFromRole(u.Username, role.Name);

            // next remove the role
            roleManager.DeleteRole(role.Name);
            Roles.DeleteRoleImage(role);
            ClearRoleCache(role);
        }

        /// <summary>
        /// A null or empty name returns silently. The provider updates by RoleID, so a rename keeps
        /// the ID that per-user GUID arrays and the image storage path rely on.
        /// </summary>
        public static void UpdateRole(Role role)
        {
            if (role.Name == null || role.Name.Length == 0)
                return;

            MemberRoleProfileProvider.Instance().Roles.UpdateRole(role.RoleID, role.Name, role.Description);

            ClearRoleCache(role);
        }

        public static Role GetRole(Guid roleID)
        {
            return GetRole(roleID, true, true);
        }

        /// <summary>
        /// Resolves the ID against the shared role collection and returns null for an unknown ID;
        /// fromCache is passed on to GetRolesInternal.
        /// </summary>
        public static Role GetRole(Guid roleID, bool cacheable, bool fromCache)
        {
            RoleCollection roleColl = GetRolesInternal(fromCache);
            if (roleColl != null && roleColl.ContainsPrimaryKey(roleID))
                return roleColl[roleID];
            return null;
        }

        /// <summary>
        /// Lookup by name goes straight to the provider, bypassing the cached role collection.
        /// </summary>
        public static Role GetRole(string roleName)
        {
            return MemberRoleProfileProvider.Instance().Roles.GetRole(roleName);
        }

        /// <summary>
        /// IDs come out as strings in the collection's enumeration order; the anonymous method
        /// advances the captured counter i for each role.
        /// </summary>
        public static string[] GetRoleIDs()
        {
            RoleCollection roleColl = GetRolesInternal(true);
            string[] roleIDs = new string[roleColl.Count];

            int  i = 0;
            roleColl.ForEach(delegate(Role role) {
                roleIDs[i] = role.RoleID.ToString();
                i++;
            });

            return roleIDs;
        }

        public static ArrayList GetRoles()
        {
            return GetRoles(true, true);
        }

        /// <summary>
        /// The ArrayList is kept in the request's items under the roles key plus "::ArrayList".
        /// Repeat calls in the same request return that same instance, whatever fromCache says, and
        /// any change a caller makes to it is seen by later callers in the request.
        /// </summary>
        public static ArrayList GetRoles(bool cacheable, bool fromCache)
        {
            CSContext csContext = CSContext.Current;
            string context_key = CacheKey(CacheKeyKind.Roles, csContext.SiteSettings.ApplicationName) + "::ArrayList";
            ArrayList rolesFromCurrentContext = csContext.Items[context_key] as ArrayList;
            if (null != rolesFromCurrentContext)
                return rolesFromCurrentContext;

            RoleCollection roleColl = GetRolesInternal(fromCache);
            ArrayList arrRoles = new ArrayList(roleColl.Count);
            roleColl.ForEach(delegate(Role role) {
                arrRoles.Add(role);
            });

            // last, add this to the current context
            csContext.Items[context_key] = arrRoles;

            return arrRoles;
        }

        /// <summary>
        /// Returns the request's copy when one exists, so a later fromCache false in the same
        /// request returns here before reaching the store. Otherwise, when fromCache is false, it
        /// first calls CSCacheStore.Update on the key, then reads the store with 5 * MinuteFactor
        /// timings, loading from the provider on a miss.
        /// </summary>
        private static RoleCollection GetRolesInternal(bool fromCache)
        {
            CSContext csContext = CSContext.Current;
            RoleCollection roles;
            string roleKey = CacheKey(CacheKeyKind.Roles, csContext.SiteSettings.ApplicationName);
            roles = csContext.Items[roleKey] as RoleCollection;
            if (null != roles)
                return roles;

            if (!fromCache)
                CSCacheStore.Update(roleKey);

            roles = CSCacheStore<RoleCollection>.Get(
                    roleKey,
                    5 * CSCache.MinuteFactor,
                    5 * CSCache.MinuteFactor,
                    delegate()
                    {
                        Role[] rolesFromDatabase = MemberRoleProfileProvider.Instance().Roles.GetRoles();
                        // An empty or null provider result becomes an empty collection rather than
                        // null, so callers can take Count without a check.
                        if (rolesFromDatabase == null || rolesFromDatabase.Length == 0)
                            return new RoleCollection();

                        RoleCollection newRoles = new RoleCollection(rolesFromDatabase.Length);
                        foreach (Role r in rolesFromDatabase)
                        {
                            newRoles.Add(r);
                        }
                        return newRoles;

                    });
            // Cached in the request items so every other role lookup in this request reuses the
            // same collection.
            csContext.Items[roleKey] = roles;

            return roles;
        }

        public static ArrayList GetRoles(string userName)
        {
            return GetRoles(userName, true);
        }

        /// <summary>
        /// ArrayList.Sort uses the default comparer, so this needs Role to be comparable.
        /// </summary>
        public static ArrayList GetRoles(string userName, bool cacheable)
        {
            ArrayList arr = new ArrayList(GetRoles(userName, cacheable, true));
            arr.Sort();
            return arr;
        }

        /// <summary>
        /// fromCache false drops the user's cached entry before the lookup, so the indexer has to
        /// fill it again. TryLoadByPrimaryKey below is the override that does that through
        /// LoadFromCache and LoadFromDatabase. A null result gives an empty array.
        /// </summary>
        public static Role[] GetRoles(string userName, bool cacheable, bool fromCache)
        {
            UserRoleIDsCollection c = UserRoleIDsCollection.Cache;

            if (!fromCache)
                c.RemoveByPrimary(userName);

            Guid[] ids = c[userName];
            if (ids != null)
            {
                // With cacheable false, the entry is dropped again after reading, so the next call
                // reloads.
                if (!cacheable)
                    c.RemoveByPrimary(userName);

                // A forced, cacheable reload also clears the user's dependent caches, including
                // every cached UsersInRole page.
                if (cacheable && !fromCache)
                    ClearUserRoleCache(userName);

                List<Role> roles = new List<Role>(ids.Length);
                if (ids.Length > 0)
                {
                    RoleCollection rc = GetRolesInternal(fromCache);
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // IDs missing from the role collection are skipped, so the result can be
                        // shorter than the stored ID array.
                        if (rc.ContainsPrimaryKey(ids[i]))
                            roles.Add(rc[ids[i]]);
                    }
                }
                return roles.ToArray();
            }
            else
                return new Role[0];
        }

        public static string[] GetRoleNames()
        {
            // Passes false, which GetRoleNames hands to GetRolesInternal as fromCache, so the
            // store entry is updated before reading.
            return GetRoleNames(false);
        }

        /// <summary>
        /// Names come out in the collection's enumeration order; no roles gives an empty array, not
        /// null.
        /// </summary>
        public static string[] GetRoleNames(bool flush)
        {
            RoleCollection roles = GetRolesInternal(flush);
            if (roles == null || roles.Count == 0)
                return new string[0];

            string[] roleNames = new string[roles.Count];

            int i = 0;
            roles.ForEach(
                delegate(Role role)
                {
                    roleNames[i] = role.Name;
                    i++;
                }
            );

            return roleNames;
        }

        public static void AddUserToRole(string userName, string roleName)
        {
            AddUserToRole(userName, roleName, true);
        }

        /// <summary>
        /// Logs an info entry with event id 401 and the acting username before the provider call.
        /// With flush false, the user's cached roles are not cleared, so they stay stale until
        /// something else clears or reloads them.
        /// </summary>
        public static void AddUserToRole(string userName, string roleName, bool flush)
        {
            CSContext csContext = CSContext.Current;

            EventLogs.Info(string.Format("{0} was added from the role {1} by {2}", userName, roleName, csContext.User.Username), "Role Update", 401, csContext.SettingsID);

            MemberRoleProfileProvider.Instance().Roles.AddUserToRole(userName, roleName);

            if (flush)
                ClearUserRoleCache(userName);
        }

        public static void RemoveUserFromRole(string userName, string roleName)
        {
            RemoveUserFromRole(userName, roleName, true);
        }

        public static void RemoveUserFromRole(string userName, string roleName, bool flush)
        {
            CSContext csContext = CSContext.Current;
            // Logged as a warning with event id 400, paired with the info entry AddUserToRole
            // writes.
            EventLogs.Warn(string.Format("{0} was removed from the role {1} by {2}", userName, roleName, csContext.User.Username), "Role Update", 400, csContext.SettingsID);

            MemberRoleProfileProvider.Instance().Roles.RemoveUserFromRole(userName, roleName);

            // Runs after the provider removal and uses a freshly fetched user, so the subscription
            // update works on the user as it exists after the change.
            CommonDataProvider.Instance().UpdateUserSubscriptions(Users.GetUser(userName));

            if (flush)
                ClearUserRoleCache(userName);
        }

        public static string[] GetUserRoleNames(IPrincipal user)
        {
            // Uses the identity's name; a null principal or identity throws
            // NullReferenceException.
            return GetUserRoleNames(user.Identity.Name);
        }

        public static string[] GetUserRoleNames(string username)
        {
            return GetUserRoleNames(username, true);
        }

        /// <summary>
        /// Looks first in the request items, then in CSCache under the HttpCacheOnly key with a
        /// lifetime from SecondFactorCalculate(10). Only on a miss does it build names from the
        /// cached role-ID array, and a non-null result is copied into the request items.
        /// </summary>
        public static string[] GetUserRoleNames(string username, bool cacheable)
        {
            string[] roles = null;
            CSContext csContext = CSContext.Current;

            string roleKey = UserRoleIDsCollection.CacheKey(username, true);
            roles = csContext[roleKey] as string[];

            if (null != roles)
                return roles;

            int min = CSCache.SecondFactorCalculate(10);
            roles = CSCache<string[]>.Get(roleKey, min, min, delegate()
            {
                string[] rolez;
                UserRoleIDsCollection uric = UserRoleIDsCollection.Cache;

                // Retries until every stored ID resolves to a role name, dropping and reloading
                // the user's ID array each time; e.g. IDs [A, B] with B unknown to the role
                // collection fail the match and trigger a reload.
                while (!TryMatchUserRoleNames(username, uric, out rolez))
                {
                    uric.RemoveByPrimary(username);
                    uric.GetValueByPrimary(username);
                }

                return rolez;
            });

            if (null != roles)
                csContext[roleKey] = roles;

            return roles;
        }

        /// <summary>
        /// Fills names in ID order while index counts the matches, and succeeds only when every ID
        /// matched. For example, three IDs with one unknown give index 1, and 2 != 3 returns false
        /// with a trailing null left in roles. An empty ID array yields an empty array and true.
        /// </summary>
        private static bool TryMatchUserRoleNames(string username, UserRoleIDsCollection uric, out string[] roles)
        {
            Guid[] ids = uric[username];
            roles = new string[ids.Length];
            RoleCollection rc = GetRolesInternal(true);
            int index = -1;
            foreach (Guid id in ids)
            {
                if (rc.ContainsPrimaryKey(id))
                {
                    index++;
                    roles[index] = rc[id].Name;
                }
            }
            return ((index+1) == ids.Length);
        }

        /// <summary>
        /// Replaces the role cookie in the response with an empty value, a past expiry and path
        /// "/", so the browser discards the one CreateRolesCookie wrote.
        /// </summary>
        public static void SignOut()
        {
            CSContext csContext = CSContext.Current;

            string roleCookieName = csContext.SiteSettings.RoleCookieName;

            HttpCookieCollection cookies =
                csContext.Context.Response.Cookies;
            cookies[roleCookieName].Value = null;
            cookies[roleCookieName].Expires = new DateTime(1999, 10, 12);
            cookies[roleCookieName].Path = "/";
        }

        /// <summary>
        /// Preloads role IDs for a batch of users in one provider call. It returns at once when
        /// CSCache.MinuteFactor is zero or negative, or when the list is null or empty.
        /// </summary>
        public static void AddUserRolesToCache(IList<string> userNames)
        {
            if (CSCache.MinuteFactor <= 0)
                return;

            if (userNames == null || userNames.Count <= 0)
                return;

            string cacheKey = "RoleIdsForUsers:";
            // Names are sorted before joining, so one set in any order gets the same key; e.g.
            // ["bob","amy"] gives "RoleIdsForUsers:amy//bob".
            if (userNames.Count == 1)
            {
                cacheKey += userNames[0];
            }
            else
            {
                List<string> tempUsernames = new List<string>(userNames);
                tempUsernames.Sort();
                string[] uNames = tempUsernames.ToArray();
                cacheKey += string.Join("//", uNames);
            }

            // The per-key lock keeps concurrent preloads of the same user set from querying the
            // provider twice at once.
            lock (CSCache.GetCacheEntryLock(cacheKey, 0, 0, null))
            {
                UserRoleIDsCollection c = UserRoleIDsCollection.Cache;

                IList<string> userNamesToQuery = new List<string>();

                foreach (string userName in userNames)
                {
                    // Users already cached are skipped, and duplicates in the input are queried
                    // only once.
                    if (!c.ContainsPrimaryKey(userName) && !userNamesToQuery.Contains(userName))
                        userNamesToQuery.Add(userName);
                }

                if (userNamesToQuery.Count > 0)
                {
                    IDictionary<string, Guid[]> loadedRoleIDs = MemberRoleProfileProvider.Instance().Roles.GetRoles(userNamesToQuery);
                    // Only users the provider returns are added; a user missing from the result
                    // keeps no entry and is loaded singly later.
                    foreach (string userName in loadedRoleIDs.Keys)
                    {
                        c.Add(userName, loadedRoleIDs[userName]);
                    }
                }
            }
        }

        /// <summary>
        /// Obsolete with error set to true, so any call to this member fails to compile.
        /// </summary>
        [Obsolete("Unnecessary to use this method now.", true)]
        public static void AddRoleToCache(Role role)
        {
            string roleKey = CacheKey(CacheKeyKind.Role, role.RoleID.ToString());

            CSCache.Remove(roleKey);
            CSCache.Insert(roleKey, role, 3 * CSCache.MinuteFactor, CacheItemPriority.Normal);
        }

        [Obsolete("Use Roles.GetRole(Guid roleId) instead.", true)]
        public static Role GetRoleFromCache(Guid roleId)
        {
            return GetRole(roleId);
        }

        [Obsolete("Do not use", true)]
        static IList<string> GetUserWithoutCachedRoles(IList<string> userNames)
        {
            IList<string> userWithoutCachedRoles = new List<string>();

            foreach (string userName in userNames)
            {
                Role[] roles = GetUserRolesFromCache(userName);
                if (roles == null)
                    userWithoutCachedRoles.Add(userName);
            }

            return userWithoutCachedRoles;
        }

        [Obsolete("Do not use.", true)]
        static Role[] GetUserRolesFromCache(string userName)
        {
            CSContext csContext = CSContext.Current;

            string roleKey = CacheKey(CacheKeyKind.UserRoles, userName, csContext.SiteSettings.ApplicationName);
            Role[] roleCollection = csContext.Items[roleKey] as Role[];

            if (roleCollection == null)
            {
                roleCollection = CSCache.Get(roleKey) as Role[];
                if (roleCollection != null)
                    csContext[roleKey] = roleCollection;
            }

            return roleCollection;
        }

        /// <summary>
        /// Works through GetRoleNames(true), which hands true on to GetRolesInternal as its
        /// fromCache argument.
        /// </summary>
        protected static void ClearRoleCache(Role role)
        {
            GetRoleNames(true);
        }

        protected static void ClearUserRoleCache(string userName)
        {
            CSContext csContext = CSContext.Current;

            // Every cached UsersInRole page is removed, whichever role it lists, because the user
            // may appear in any of them.
            CSCache.RemoveByPattern("^UsersInRole-");
            // RemoveByPrimary also drops the user's GUID array from the store and the name array
            // under the HttpCacheOnly key.
            UserRoleIDsCollection.Cache.RemoveByPrimary(userName);
            string roleKey = CacheKey(CacheKeyKind.UserRoles, userName, csContext.SiteSettings.ApplicationName);
            CSCache.Remove(roleKey);

            // Also evicts the user's entry from the user cache, looked up by secondary key.
            UserCollection.Cache.RemoveBySecondary(new UserCollection.UserSecondaryKey(userName, false, false, string.Empty, true));
        }


        /// <summary>
        /// Returns an empty string for a null role or an empty ID. Otherwise the URL is cached per
        /// role and per site SettingsID with MinuteFactor timings. SaveRoleImage and
        /// DeleteRoleImage remove only the current site's entry.
        /// </summary>
        public static string GetRoleImageUrl(Role role)
		{
			if (null == role || Guid.Empty == role.RoleID)
				return string.Empty;

			return CSCache<string>.Get(
				CacheKey(CacheKeyKind.RoleImage, role.RoleID.ToString(), CSContext.Current.SettingsID.ToString()),
				CSCache.MinuteFactor,
				CSCache.MinuteFactor,
				delegate()
				{
					Role r = Roles.GetRole(role.RoleID);
					// The first top-level file in the role's storage folder wins; with no file,
					// the lookup falls back to skin image files.
					List<ICentralizedFile> files = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(MakeCfsPath(r), PathSearchOption.TopLevelPathOnly);

					if(files != null && files.Count > 0)
						return CentralizedFileStorageProvider.GetGenericDownloadUrl(files[0]);

					// FindRoleImage uses the role ID string as the file name stem.
					return Roles.FindRoleImage(role.RoleID.ToString().Replace(" ", "_"));
				}
			);
        }

		/// <summary>
		/// Tries .gif, then .jpg, then .png under the skin's roleicons folder, returning the first
		/// virtual path whose mapped physical file exists; e.g. skinPath + "/images/roleicons/" +
		/// id + ".gif". No match gives an empty string.
		/// </summary>
		private static string FindRoleImage(string roleIDString)
		{
			string path = Globals.GetSkinPath() + "/images/roleicons/" + roleIDString;
			string imagePath = null;

			imagePath = path + ".gif";
			if (File.Exists(HostingEnvironment.MapPath(imagePath)))
				return imagePath;

			imagePath = path + ".jpg";
			if (File.Exists(HostingEnvironment.MapPath(imagePath)))
				return imagePath;

			imagePath = path + ".png";
			if (File.Exists(HostingEnvironment.MapPath(imagePath)))
				return imagePath;

			return string.Empty;
		}

		/// <summary>
		/// An empty RoleID returns without storing. Otherwise Delete is called on the role's path
		/// before the new file is added, then the cached URL is removed so the next GetRoleImageUrl
		/// rebuilds it.
		/// </summary>
		public static void SaveRoleImage(Role role, string fileName, Stream contentStream)
		{
			if (Guid.Empty == role.RoleID)
				return;


			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(Roles.MakeCfsPath(role));
			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(Roles.MakeCfsPath(role), fileName, contentStream);
			CSCache.Remove(CacheKey(CacheKeyKind.RoleImage, role.RoleID.ToString(), CSContext.Current.SettingsID.ToString()));
		}

		/// <summary>
		/// Clears storage and the cached URL for the current site in the same way as SaveRoleImage,
		/// without adding a file.
		/// </summary>
		public static void DeleteRoleImage(Role role)
		{
			if (Guid.Empty == role.RoleID)
				return;

			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(Roles.MakeCfsPath(role));
			CSCache.Remove(CacheKey(CacheKeyKind.RoleImage, role.RoleID.ToString(), CSContext.Current.SettingsID.ToString()));
		}

		private static string MakeCfsPath(Role role)
		{
			// Splits the ID on '-' into its five segments; e.g.
			// "11111111-2222-3333-4444-555555555555" becomes the segments "11111111", "2222",
			// "3333", "4444", "555555555555" passed to MakePath.
			return CentralizedFileStorageProvider.MakePath(role.RoleID.ToString().Split('-'));
		}

		/// <summary>
		/// Wrapper class for DualKeyLockbox
		/// </summary>
		[Serializable]
		private class RoleCollection : DualKeyLockbox<Guid, string, Role>
		{
			public RoleCollection() { }
			public RoleCollection(int size) : base(size) { }

			#region DualKeyLockbox implementation

			/// <summary>
			/// Keyed by RoleID as primary and Name as secondary, supporting ContainsPrimaryKey and
			/// indexing by ID as well as GetValueBySecondary by name in LoadFromDatabase.
			/// </summary>
			protected override Guid GetPrimaryKeyFromValue(Role value)
			{
				return value.RoleID;
			}

			protected override string GetSecondaryKeyFromValue(Role value)
			{
				return value.Name;
			}

			/// <summary>
			/// Both load hooks throw, so the collection holds only what GetRolesInternal adds;
			/// callers test ContainsPrimaryKey before indexing.
			/// </summary>
			protected override bool TryLoadByPrimaryKey(Guid pkey, out Role value)
			{
				throw new NotSupportedException();
			}

			protected override bool TryLoadBySecondaryKey(string skey, out Role value)
			{
				throw new NotSupportedException();
			}

			#endregion
		}

		internal class UserRoleIDsCollection : SingleKeyLockbox<string, Guid[]>
		{
			/// <summary>
			/// Loading goes through LoadFromCache; a null array reports failure to the lockbox.
			/// </summary>
			protected override bool TryLoadByPrimaryKey(string pkey, out Guid[] value)
			{
				value = this.LoadFromCache(pkey);
				if (value != null)
					return true;
				return false;
			}

			/// <summary>
			/// A GUID array carries no username, so entries are set by name through Add(userName,
			/// value).
			/// </summary>
			protected override string GetPrimaryKeyFromValue(Guid[] value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Get the cache key to store the user/role id collection in the http cache.
			/// </summary>
			/// <param name="username">User name.</param>
			/// <param name="isHttpCacheOnly">Do not concider this parameter, is only for internal usage.</param>
			/// <returns>Cache key.</returns>
			public static string CacheKey(string username) { return CacheKey(username, false); }
			/// <summary>
			/// e.g. "alice" in application "app" gives "UserRoleNames-User:alice:Application-app".
			/// With isHttpCacheOnly true, "-HttpCacheOnly:true" is appended, keeping the name array
			/// that GetUserRoleNames caches apart from the GUID array in CSCacheStore.
			/// </summary>
			public static string CacheKey(string username, bool isHttpCacheOnly)
			{
				return "UserRoleNames-User:" + username + ":Application-" + CSContext.Current.SiteSettings.ApplicationName + (isHttpCacheOnly ? "-HttpCacheOnly:true" : string.Empty);
			}

			public Guid[] LoadFromCache(string username)
			{
				// Reads the store with 0, 0 timing arguments, falling back to LoadFromDatabase on
				// a miss.
				return CSCacheStore<Guid[]>.Get(CacheKey(username), 0, 0,
					delegate()
					{
						return LoadFromDatabase(username);
					}
				);
			}

			/// <summary>
			/// Converts the provider's role names to GUIDs through the role collection's name key,
			/// and returns an empty array when the user has no roles.
			/// </summary>
			public Guid[] LoadFromDatabase(string username)
			{
				try
				{
					string[] roleNames = MemberRoleProfileProvider.Instance().Roles.GetRolesForUser(username);
					if (roleNames == null || roleNames.Length == 0)
						return new Guid[] { };

					RoleCollection allRoles = GetRolesInternal(true);

					// convert role names to guids
					Guid[] roles = new Guid[roleNames.Length];
					int i = 0;
					foreach (string roleName in roleNames)
					{
						roles[i] = allRoles.GetValueBySecondary(roleName).RoleID;
						i++;
					}
					return roles;
				}
				catch (Exception e)
				{
					// Any failure is logged as RoleNotFound, and an empty array is returned.
					CSException cse = new CSException(
						CSExceptionType.RoleNotFound,
						string.Format("Error while trying to find a role for the user '{0}'. Possible cause is a invalid client cookie or a user rename.", username),
						e);
					cse.Log();

					HttpContext httpContext = HttpContext.Current;
					// When CSContext's raw URL differs from the HTTP request's, the user is signed
					// out and redirected home. Response.Redirect ends the request with a
					// ThreadAbortException, so the return below runs only when no redirect
					// happens.
					if (CSContext.Current.RawUrl != httpContext.Request.RawUrl)
					{
						FormsAuthentication.SignOut();
						httpContext.Response.Redirect(SiteUrls.Instance().Home);
					}
				}
				return new Guid[] { };
			}

			public new static UserRoleIDsCollection Cache
			{
				get
				{
					// A single shared instance is stored in CSCache with 3 * MinuteFactor timings.
					// When it expires, a new empty collection replaces it, dropping every per-user
					// array it held.
					return CSCache<UserRoleIDsCollection>.Get(
						"Roles:UserRoleIDs",
						CSCache.MinuteFactor * 3,
						CSCache.MinuteFactor * 3,
						delegate() { return new UserRoleIDsCollection(); }
					);
				}
			}

			/// <summary>
			/// Clears the user's GUID array from the store and the name array from CSCache before
			/// removing the in-memory entry. A copy already placed in the current request's items
			/// stays for that request.
			/// </summary>
			public override bool RemoveByPrimary(string username)
			{
				CSCacheStore.Remove(CacheKey(username));
				CSCache.Remove(CacheKey(username, true));
				return base.RemoveByPrimary(username);
			}
			public bool Remove(Guid[] roles)
			{ throw new NotSupportedException(); }
			/// <summary>
			/// Values can't be added without a username; AddUserRolesToCache uses Add(userName,
			/// value) instead.
			/// </summary>
			public override void Add(Guid[] value)
			{
				throw new NotSupportedException("Cannot add user roles in this fashion.");
			}
			public void Add(string userName, Guid[] value)
			{
				// Sets the in-memory entry directly without writing to CSCacheStore.
				base.SetValueForPrimary(userName, value);
			}
		}
    }
}
