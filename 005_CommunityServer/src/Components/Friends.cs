/*
 * Manages friendships between two users: requesting, approving, rejecting and reading them, with
 * reads served through a two-level cache. Single pairs are cached under Friendship:{a}:{b} keys
 * and query results under keys built by FriendshipQuery, both in the shared CSCache and in the
 * per-request CSContext items. Inserts and state updates go through Save, which clears the pair
 * entries and the query entries for both users in both directions; deletes clear the same entries
 * themselves. Every create, update and delete is wrapped in CSEvents before/after notices, and
 * CommonEmailsProvider sends a notice when a request is left pending or is approved.
 */
using System.Collections.Generic;
using Valbeto.Common;
using CommunityServer.Components;

namespace CommunityServer.Components
{
    public static class Friendships
    {
        /// <summary>
        /// Pair key; GetFriendship formats it in both orders, so users 5 and 9 give Friendship:5:9
        /// and Friendship:9:5.
        /// </summary>
        private static readonly string _friendshipCachKeyFormat = "Friendship:{0}:{1}";

        /// <summary>
        /// Persists through the data provider and returns its result, then clears cached pair and
        /// query entries for both users so later reads see the change. UpdateFriendshipState treats
        /// a result above zero as success.
        /// </summary>
        public static int Save(Friendship friendship)
        {
            int result = CommonDataProvider.Instance().SaveFriendship(friendship);
            RemoveFriendshipFromCache(friendship.RequestorID, friendship.RequesteeID);
            RemoveFriendshipsFromCache(friendship.RequestorID, friendship.RequesteeID);
            return result;
        }

        public static bool RequestFriendship(int userId, int friendId)
        {
            return RequestFriendship(userId, friendId, string.Empty);
        }

        /// <summary>
        /// Returns false for an anonymous caller or when either id is the anonymous user. With no
        /// stored pair, it inserts one (already approved when both ids are equal, otherwise
        /// pending), re-reads it, emails a request notice unless it is approved, and returns true.
        /// With a stored pair, it approves only when the signed-in user is that pair's requestee
        /// and the pair is pending, returning whether the save succeeded; any other existing pair
        /// returns true with no change.
        /// </summary>
        public static bool RequestFriendship(int userId, int friendId, string message)
        {
            User requestor = CSContext.Current.User;
            User anonymous = Users.GetAnonymousUser();

            if (requestor.IsAnonymous || anonymous.UserID == userId || anonymous.UserID == friendId)
                return false;

            bool friendshipResult = false;

            Friendship friendship = GetFriendship(userId, friendId);

            if (friendship == null || friendship.IsNew)
            {
                if (userId == friendId)
                    InsertFriendship(userId, friendId, message, FriendshipState.Approved);
                else
                    InsertFriendship(userId, friendId, message, FriendshipState.Pending);

                // refresh friendship object
                friendship = GetFriendship(userId, friendId);
                // If the re-read finds nothing, control falls through to the final return and
                // false comes back.
                if (friendship != null)
                {
                    if (friendship.FriendshipState != FriendshipState.Approved)
                        CommonEmailsProvider.Instance().FriendshipRequested(friendship);

                    return true;
                }
            }
            else
            {
                // Compared with the signed-in user rather than userId, so the requestee calling
                // this on a pending pair turns the request into an approval.
                if (friendship.RequesteeID == requestor.UserID && friendship.FriendshipState == FriendshipState.Pending)
                {
                    friendshipResult = UpdateFriendshipState(userId, friendship, FriendshipState.Approved);
                    CommonEmailsProvider.Instance().FriendshipApproved(friendship);
                }
                else
                    return true;
            }

            return friendshipResult;
        }

        /// <summary>
        /// Builds the record from the arguments and saves it between the Create events; the stored
        /// id is not read back here, so callers re-read through GetFriendship.
        /// </summary>
        public static void InsertFriendship(int userId, int friendId, string message, FriendshipState state)
        {
            Friendship friendship = new Friendship();
            friendship.RequestorID = userId;
            friendship.RequesteeID = friendId;
            friendship.RequestMessage = message;
            friendship.FriendshipState = state;

            CSEvents.BeforeFriendship(friendship, ObjectState.Create);
            Save(friendship);
            CSEvents.AfterFriendship(friendship, ObjectState.Create);
        }

        /// <summary>
        /// Returns false when no save happened or the provider reported no rows; on success the
        /// pair is re-read so the approval email receives the refreshed record.
        /// </summary>
        public static bool ApproveFriendship(int userId, int friendId)
        {
            if (UpdateFriendshipState(userId, friendId, FriendshipState.Approved))
            {
                Friendship friendship = GetFriendship(userId, friendId);
                CommonEmailsProvider.Instance().FriendshipApproved(friendship);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rejection removes the record outright rather than storing a rejected state.
        /// </summary>
        public static void RejectFriendship(Friendship friendship)
        {
            DeleteFriendship(friendship);
        }

        /// <summary>
        /// Resolves the pair through GetFriendship, cache first, before taking the shared update
        /// path below.
        /// </summary>
        private static bool UpdateFriendshipState(int userId, int friendId, FriendshipState friendshipState)
        {
            Friendship friendship = GetFriendship(userId, friendId);
            return UpdateFriendshipState(userId, friendship, friendshipState);
        }

        /// <summary>
        /// The state is set before the Update events fire, so handlers see the new state. A record
        /// still marked IsNew is not saved, yet both events fire and false is returned; otherwise
        /// success means Save returned more than zero.
        /// </summary>
        private static bool UpdateFriendshipState(int userId, Friendship friendship, FriendshipState friendshipState)
        {
            int result = 0;
            friendship.FriendshipState = friendshipState;

            CSEvents.BeforeFriendship(friendship, ObjectState.Update);
            if (!friendship.IsNew)
            {
                result = Save(friendship);
            }
            CSEvents.AfterFriendship(friendship, ObjectState.Update);

            return (result > 0);
        }

        /// <summary>
        /// Deletes by user pair when both ids are positive, clearing pair and query caches first;
        /// otherwise it deletes by record id when that is positive. With neither, only the Delete
        /// events fire.
        /// </summary>
        public static void DeleteFriendship(Friendship friendship)
        {
            CSEvents.BeforeFriendship(friendship, ObjectState.Delete);

            if (friendship.RequestorID > 0 && friendship.RequesteeID > 0)
            {
                RemoveFriendshipFromCache(friendship.RequestorID, friendship.RequesteeID);
                RemoveFriendshipsFromCache(friendship.RequestorID, friendship.RequesteeID);
                RemoveFriendshipFromCache(friendship.RequestorID, friendship.RequesteeID);
                CommonDataProvider.Instance().DeleteFriendship(friendship.RequestorID, friendship.RequesteeID);
            }
            else if (friendship.FriendshipID > 0)
                CommonDataProvider.Instance().DeleteFriendship(friendship.FriendshipID);

            CSEvents.AfterFriendship(friendship, ObjectState.Delete);
        }

        public static Friendship GetFriendship(int friendshipId)
        {
            return CommonDataProvider.Instance().GetFriendship(friendshipId);
        }

        /// <summary>
        /// Defaults to the cacheable path.
        /// </summary>
        public static Friendship GetFriendship(int userId, int friendId)
        {
            return GetFriendship(userId, friendId, true);
        }

        /// <summary>
        /// When cacheable is false, both orderings are dropped from CSCache; otherwise CSCache is
        /// checked under both orderings. On a miss, a per-key lock guards a double check of the
        /// request items and then CSCache, so concurrent requests load once. The provider result is
        /// kept for half a MinuteFactor in CSCache, only under the userId:friendId key, and in the
        /// request items either way, so even an uncached read answers later calls within the same
        /// request.
        /// </summary>
        public static Friendship GetFriendship(int userId, int friendId, bool cacheable)
        {
            CSContext context = CSContext.Current;

            Friendship info = null;
            
            string key = string.Format(_friendshipCachKeyFormat, userId, friendId);
            string altKey = string.Format(_friendshipCachKeyFormat, friendId, userId);

            if (cacheable == false)
            {
                CSCache.Remove(key);
                CSCache.Remove(altKey);
            }
            else
            {
                info = CSCache.Get(key) as Friendship;
                
                if ( info == null )
                    info = CSCache.Get(altKey) as Friendship;
            }

            if (info == null)
            {
                lock (CSCache.GetCacheEntryLock(key))
                {
                    info = context[key] as Friendship;

                    if (null != info)
                        return info;

                    if (cacheable == true)
                    {
                        info = CSCache.Get(key) as Friendship;
                        if (null != info)
                        {
                            return info;
                        }
                    }

                    info = CommonDataProvider.Instance().GetFriendship(userId, friendId);
                    if (cacheable == true)
                        CSCache.Insert(key, info, CSCache.MinuteFactor / 2);
                    context[key] = info;
                }
            }

            return info;
        }

        /// <summary>
        /// Approved friendships for the user, read through the cached query path.
        /// </summary>
        public static FriendshipCollection GetFriendships(int userId)
        {
            FriendshipQuery query = new FriendshipQuery();
            query.RequesteeUserId = userId;
            query.State = FriendshipState.Approved;
            
            return GetFriendships(query);
        }

        /// <summary>
        /// Same cache pattern as GetFriendship, keyed by query.GetCacheKey(): a non-cacheable query
        /// evicts its entry, a locked double check consults the request items then CSCache, and the
        /// provider result is kept for half a MinuteFactor in CSCache when cacheable and always in
        /// the request items.
        /// </summary>
        public static FriendshipCollection GetFriendships(FriendshipQuery query)
        {
            CSContext context = CSContext.Current;

            FriendshipCollection info = null;
            string key = query.GetCacheKey();

            if (query.IsCacheable == false)
                CSCache.Remove(key);
            else
                info = CSCache.Get(key) as FriendshipCollection;

            if (info == null)
            {
                lock (CSCache.GetCacheEntryLock(key))
                {
                    info = context[key] as FriendshipCollection;

                    if (null != info)
                        return info;

                    if (query.IsCacheable == true)
                    {
                        info = CSCache.Get(key) as FriendshipCollection;
                        if (null != info)
                            return info;
                    }

                    info = CommonDataProvider.Instance().GetFriendships(query);
                    if (query.IsCacheable == true)
                        CSCache.Insert(key, info, CSCache.MinuteFactor / 2);
                    context[key] = info;
                }
            }

            return info;
        }

        public static FriendshipCollection GetFriendships(FriendshipQuery query, PendingRequestType pendingRequestType)
        {
            CSContext context = CSContext.Current;

            FriendshipCollection info = null;
            // Appends the pending-request type name to the query key so each type is cached apart
            // from the plain query.
            string key = string.Format("{0}:{1}", query.GetCacheKey(), pendingRequestType.ToString());

            if (query.IsCacheable == false)
                CSCache.Remove(key);
            else
                info = CSCache.Get(key) as FriendshipCollection;

            if (info == null)
            {
                lock (CSCache.GetCacheEntryLock(key))
                {
                    info = context[key] as FriendshipCollection;

                    if (null != info)
                        return info;

                    if (query.IsCacheable == true)
                    {
                        info = CSCache.Get(key) as FriendshipCollection;
                        if (null != info)
                            return info;
                    }

                    info = CommonDataProvider.Instance().GetFriendships(query, pendingRequestType);
                    if (query.IsCacheable == true)
                        CSCache.Insert(key, info, CSCache.MinuteFactor / 2);
                    context[key] = info;
                }
            }

            return info;
        }

        /// <summary>
        /// Collects the User on the other side of each approved friendship; a pair whose requestor
        /// and requestee are both userId adds no one.
        /// </summary>
        public static List<User> GetFriends(int userId)
        {
            List<User> info = new List<User>();
            FriendshipQuery query = new FriendshipQuery();
            query.RequesteeUserId = userId;
            query.State = FriendshipState.Approved;

            FriendshipCollection list = GetFriendships(query);

            foreach (Friendship friend in list)
            {
                if (friend.RequesteeID != userId)
                    info.Add(friend.Requestee);
                else if (friend.RequestorID != userId)
                    info.Add(friend.Requestor);
            }
            return info;
        }

        /// <summary>
        /// Unlike GetFriends, the array has one slot per friendship: requestor 7 with requestee 3
        /// and userId 3 yields 7, and a pair of userId with itself yields userId.
        /// </summary>
        public static int[] GetFriendsUserIds(int userId)
        {
            FriendshipQuery query = new FriendshipQuery();
            query.RequesteeUserId = userId;
            query.State = FriendshipState.Approved;

            FriendshipCollection list = GetFriendships(query);
            int[] idList = new int[list.Count];

            for (int i = 0; i < idList.Length; i++)
            {
                if (list[i].RequesteeID != userId)
                    idList[i] = list[i].RequesteeID;
                else
                    idList[i] = list[i].RequestorID;
            }
            return idList;
        }

        /// <summary>
        /// True only for a stored pair in the Approved state; pending and missing pairs give false.
        /// </summary>
        public static bool IsFriend(int userId, int friendId)
        {
            Friendship friendship = Friendships.GetFriendship(userId, friendId);
            return ((friendship != null && !friendship.IsNew) && friendship.FriendshipState == FriendshipState.Approved);
        }

        /// <summary>
        /// Clears every CSCache entry whose key starts with Friendship: followed by either user's
        /// id, plus the request-item entries for both orderings of the pair.
        /// </summary>
        private static void RemoveFriendshipFromCache(int userId, int friendId)
        {
            CSCache.RemoveByPattern(string.Format("^Friendship:{0}.*?", userId));
            CSCache.RemoveByPattern(string.Format("^Friendship:{0}.*?", friendId));
            CSContext.Current.Items.Remove(string.Format(_friendshipCachKeyFormat, userId, friendId));
            CSContext.Current.Items.Remove(string.Format(_friendshipCachKeyFormat, friendId, userId));
        }

        /// <summary>
        /// Clears query-result caches by FriendshipQuery's requestor and requestee key patterns,
        /// once with the ids as given and once swapped, so lists seen from either user reload.
        /// </summary>
        private static void RemoveFriendshipsFromCache(int requestorId, int requesteeId)
        {
            FriendshipQuery query = new FriendshipQuery();
            
            query.RequestorUserId = requestorId;
            query.RequesteeUserId = requesteeId;

            CSCache.RemoveByPattern(query.RequestorCacheKeyPattern);
            CSCache.RemoveByPattern(query.RequesteeCacheKeyPattern);

            query = new FriendshipQuery();
            
            query.RequestorUserId = requesteeId;
            query.RequesteeUserId = requestorId;

            CSCache.RemoveByPattern(query.RequestorCacheKeyPattern);
            CSCache.RemoveByPattern(query.RequesteeCacheKeyPattern);
        }
    }

    #region UserOnlineQuery

    // class for carrying all data around regarding a Users Online query
    public class UserOnlineQuery {
        public UserOnlineQuery() {
        }
        /// <summary>
        /// Defaults to 20 rows per page and no role filter; PageIndex and the enum fields start at
        /// their zero values.
        /// </summary>
        public int PageSize = 20;
        public string Role = string.Empty;
        public SortOrder SortOrder;
        public int PageIndex;
        public UsersOnlineSortBy SortBy;
        public UsersOnlineQueryType QueryType;
    }

    #endregion




}
