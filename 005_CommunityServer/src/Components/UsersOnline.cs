/*
 * Tracks who is browsing each site, holding one instance per site settings ID with members keyed
 * by user ID and guests keyed by anonymous ID. SetLocation records the current user's location,
 * replacing any earlier entry for the same key, and ClearMembers and ClearGuests drop entries
 * older than a cutoff. Members and Guests return list snapshots cached for 15 times
 * CSCache.SecondFactor, which Query filters by role, sorts and pages. Writes and snapshot copies
 * lock the dictionary they use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Security.Principal;
using CommunityServer.Components;
using CommunityServer.Configuration;
using System.Web.Security;
using Valbeto.Glow;
using Valbeto.Common.Caching;
using Valbeto.Common.Components;
using p = CommunityServer.Components.Providers;

namespace CommunityServer.Components
{
	public class UsersOnline
	{
		/// <summary>
		/// The lock makes each settings ID get exactly one instance even when requests race to
		/// create it.
		/// </summary>
		private class UsersOnlineNested { 
    		private static readonly object locker = new object();
    		private static readonly Dictionary<int, UsersOnline> instance = new Dictionary<int, UsersOnline>();
    		
            internal static UsersOnline Get(int settingsID) {
                lock (locker)
                {
                    UsersOnline uso;
                    if (!instance.TryGetValue(settingsID, out uso))
                    {
                        uso = new UsersOnline();
                        instance.Add(settingsID, uso);
                    }

                    return uso;
                }
            }
        }// end nested class

        // Private constructor.  This prevents consumers
        // from creating a new instance with the new operator.
        private UsersOnline ()
        {
        }

		// Users Online -->
		private Dictionary<Guid, UserOnline> _guests = new Dictionary<Guid, UserOnline>();
		/// <summary>
		/// Both dictionaries are keyed so a repeat visit overwrites the earlier entry: guests by
		/// their anonymous Guid above, members by user ID here.
		/// </summary>
		private Dictionary<int, UserOnline> _members = new Dictionary<int, UserOnline>();

        /// <summary>
        /// Snapshot of the members, shared through CSCache per settings ID. The second cache check
        /// inside the lock keeps several threads from each copying the dictionary on a miss.
        /// Changes made while a snapshot is cached are not seen until it expires.
        /// </summary>
        internal List<UserOnline> GetMembers
        {
            get
            {
                string key = "OnlineUsers-" + CSContext.Current.SettingsID.ToString() + "-GetMembers";

                List<UserOnline> uol = CSCache.Get(key) as List<UserOnline>;
                if (null == uol)
                {
                    lock (_members)
                    {
                        uol = CSCache.Get(key) as List<UserOnline>;
                        if (null == uol)
                        {
                            uol = new List<UserOnline>(_members.Values);
                            CSCache.Insert(key, uol, (int)CSCache.SecondFactor * 15, System.Web.Caching.CacheItemPriority.Normal);
                        }
                    }
                }

                return uol;
            }
        }

        /// <summary>
        /// Same double-checked snapshot as GetMembers, for guests.
        /// </summary>
        internal List<UserOnline> GetGuests
        {
            get
            {
                string key = "OnlineUsers-" + CSContext.Current.SettingsID.ToString() + "-GetGuests";

                List<UserOnline> uol = CSCache.Get(key) as List<UserOnline>;
                if (null == uol)
                {
                    lock (_guests)
                    {
                        uol = CSCache.Get(key) as List<UserOnline>;
                        if (null == uol)
                        {
                            uol = new List<UserOnline>(_guests.Values);
                            CSCache.Insert(key, uol, (int)CSCache.SecondFactor * 15, System.Web.Caching.CacheItemPriority.Normal);
                        }
                    }
                }

                return uol;
            }
        }

		/// <summary>
		/// The latest call wins for a given key, so the stored entry reflects the most recent
		/// SetLocation.
		/// </summary>
		private void Insert(UserOnline uo)
		{
			if (uo.User.IsAnonymous)
			{
				lock(_guests)
				{
					_guests[uo.AnonymousId] = uo;
				}
			}
			else
			{
				lock(_members)
				{
					_members[uo.UserID] = uo;
				}
			}
		}

		private bool Exists(User user)
		{
			if (user.IsAnonymous)
			{
				return _guests.Count > 0;
			}
			else
			{
				return _members.ContainsKey(user.UserID);
			}
		}

		private void MemberCleanUp( int minutes )
		{
			lock(_members)
			{
				List<UserOnline> users = CollectionCleanUp(_members, minutes);
				foreach(UserOnline user in users)
				{
					_members[user.UserID] = user;
				}
			}
		}

		private void GuestCleanUp( int minutes )
		{
			lock(_guests)
			{
				List<UserOnline> guests = CollectionCleanUp(_guests, minutes);
				foreach(UserOnline guest in guests)
				{
					_guests[guest.AnonymousId] = guest;
				}
			}
		}

		/// <summary>
		/// Returns the entries active at or after the cutoff and empties the dictionary; callers
		/// re-add the keepers while still holding the same lock. Example: minutes 20 at 10:00 gives
		/// a cutoff of 9:40, so an entry last active at 9:39 is dropped.
		/// </summary>
		private List<UserOnline> CollectionCleanUp(IDictionary collection, int minutes)
		{
			DateTime cutoff = DateTime.Now.AddMinutes(-1 * minutes);
			List<UserOnline> keepers = new List<UserOnline>(collection.Count);

			foreach(UserOnline uo in collection.Values)
			{
				if (uo.LastActivity >= cutoff)
				{
					keepers.Add(uo);
				}
			}
			collection.Clear();

			return keepers;
		}

        /// <summary>
        /// Get members users online list
        /// </summary>
        /// <returns></returns>
        public static List<UserOnline> Members()
        {
            return Instance().GetMembers;
        }

        /// <summary>
        /// Get guest users online list
        /// </summary>
        /// <returns></returns>
        public static List<UserOnline> Guests()
        {
            return Instance().GetGuests;
        }

        /// <summary>
        /// Query and filter users online
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static UserOnlineSet Query(UserOnlineQuery query)
        {
            // Anonymous queries use the guest snapshot, all others the member snapshot.
            List<UserOnline> usersOnline = (query.QueryType == UsersOnlineQueryType.AnonymousUsers) ? UsersOnline.Guests() : UsersOnline.Members();

            // Role filtering builds a new list, leaving the cached snapshot as it was.
            if (!string.IsNullOrEmpty(query.Role))
            {
                List<UserOnline> roleFiltered = new List<UserOnline>();
                foreach (UserOnline user in usersOnline)
                    if (user.User.IsInRoles(new string[] { query.Role }))
                        roleFiltered.Add(user);
                usersOnline = roleFiltered;
            }

            // Sort
            usersOnline.Sort(new UserOnlineSorter(query.SortBy, query.SortOrder));

            // Page results if needed
            UserOnlineSet uos = null;
            // Paging applies only when a page size is set and the list is larger. Example: 25
            // users, page size 10 and page index 2 give begin 20 with size trimmed to 5; a begin
            // index beyond the count restarts at the first page. The set's total is always the
            // unpaged count.
            if (query.PageSize > 0 && usersOnline.Count > query.PageSize)
            {
                int beginIndex = query.PageSize * query.PageIndex;
                if (beginIndex > usersOnline.Count)
                    beginIndex = 0;

                int size = query.PageSize;

                if (beginIndex + size > usersOnline.Count)
                    size = usersOnline.Count - beginIndex;

                uos = new UserOnlineSet(usersOnline.GetRange(beginIndex, size), usersOnline.Count);
            }
            else
            {
                uos = new UserOnlineSet(usersOnline, usersOnline.Count);
            }

            return uos;
        }

        /// <summary>
        /// Get guest users online count
        /// </summary>
        public static int GuestCount
        {
            // Reads the live dictionary rather than the cached snapshot, so it can differ briefly
            // from Guests().Count.
            get { return Instance()._guests.Count; }
        }


        /// <summary>
        /// Get members users online count
        /// </summary>
        public static int MemberCount
        {
            get { return Instance()._members.Count; }
        }

        /// <summary>
        /// Update private area location
        /// </summary>
        public static void PrivateLocation()
        {
            // A null location becomes the localized private-area name in SetLocation, and the link
            // is left null.
            SetLocation(null, (string)null);
        }

        /// <summary>
        /// Set the location using the current url
        /// </summary>
        /// <param name="location">Translated location name string</param>
        public static void SetLocation(string location)
        {
            SetLocation(location, CSContext.Current.RawUrl);
        }

        /// <summary>
        /// Sets the location of the user.  If the user is not tracked (not authenticated and anonymous tracking
        /// is not enabled, this will not add them to the collection).
        /// </summary>
        public static void SetLocation(string location, string link)
        {
            CSContext csContext = CSContext.Current;

            // Nothing is recorded when users-online is off, when there is no user, or when the
            // user is neither authenticated nor covered by anonymous tracking.
            if (csContext.Config.EnableUsersOnline)
            {
                UserOnline uo = null;

                User user = csContext.User;

                if(user != null)
                {
                    if( csContext.IsAuthenticated )
                    {
                        uo = new UserOnline(user.UserID);
                    }
                    else if( csContext.SiteSettings.EnableAnonymousUserTracking )
                    {
                        uo = new UserOnline(user.UserID, csContext.AnonymousUserID);
                    }
                }

                if( uo != null )
                {
                    if (location == null)
                        location = ResourceManager.GetString("location_PrivateArea", true);

                    uo.Location = location;
                    uo.Link = link;
                    Instance().Insert( uo );
                }
            }
        }

        /// <summary>
        /// Clears members users online every "minutes" lapsed inactivity time
        /// </summary>
        /// <param name="minutes"></param>
        public static void ClearMembers( int minutes )
        {
            Instance().MemberCleanUp( minutes );
        }

        /// <summary>
        /// Clears guest users online every "minutes" lapsed inactivity time
        /// </summary>
        /// <param name="minutes"></param>
        public static void ClearGuests( int minutes )
        {
            Instance().GuestCleanUp( minutes );
        }

        /// <summary>
        /// Tells if the user is listed as online or not
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool IsOnline(User user)
        {
            return Instance().Exists(user);
        }

		#region Private Class Members
        /// <summary>
        /// Gets an instance of the UsersOnline class
        /// </summary>
        /// <returns></returns>
        private static UsersOnline Instance()
        {
            // The instance comes from the current request's settings ID, so every static member
            // here needs a CSContext.
            return UsersOnlineNested.Get(CSContext.Current.SettingsID);
        }
		#endregion
	}
}
