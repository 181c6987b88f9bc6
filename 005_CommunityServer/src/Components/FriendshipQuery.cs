/*
 * Holds paging, sort and state filters for a friendship lookup and turns them into a cache key
 * string, plus two regular-expression patterns that match cached keys for a given requestor or
 * requestee.
 */
using System.Configuration.Provider;
using System.Data.Common;
using System.Web;
using CommunityServer;
using CommunityServer.Components;
using Valbeto.Common.Caching;

namespace CommunityServer.Components
{
    #region FriendshipQuery
    public class FriendshipQuery
    {
        public int PageIndex = 0;
        public int PageSize = 20;
        public FriendsSortBy SortBy;
        public SortOrder SortOrder;
        public int RequestorUserId;
        public int RequesteeUserId;
        public FriendshipState State = FriendshipState.Approved;
        public bool IsCacheable = true;

        public string RequestorCacheKeyPattern
        {
            get { return string.Format("^Friendships:RequestorUserId{0}.*?", RequestorUserId); }
        }

        public string RequesteeCacheKeyPattern
        {
            // Any requestor digits are accepted here, and the trailing colon stops requestee 7
            // from matching RequesteeUserId70.
            get { return string.Format("^Friendships:RequestorUserId[0-9]*:RequesteeUserId{0}:.*?", RequesteeUserId); }
        }

        private string _cacheKey = null;

        public string GetCacheKey()
        {
            // The key is built on first call and then reused, so changing a field such as
            // PageIndex afterwards leaves the returned key unchanged.
            if (_cacheKey == null)
            {
                CSContext context = CSContext.Current;
                _cacheKey = string.Format("Friendships:RequestorUserId{0}:RequesteeUserId{1}:SO{2}:State{3}:SB{4}:PI{5}:PS{6}", RequestorUserId, RequesteeUserId, SortOrder.ToString(), State.ToString(), SortBy.ToString(), PageIndex, PageSize);
            }
            return _cacheKey;
        }
    }
    #endregion
}
