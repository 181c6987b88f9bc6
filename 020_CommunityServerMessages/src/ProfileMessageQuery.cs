/*
 * Paging and filter settings for profile message lookups: first page, ten items and UserId -1 by
 * default.
 */
using CommunityServer;
using System.Web;

namespace CommunityServer.Messages
{
    public class ProfileMessageQuery
    {
        public int PageIndex = 0;
        public int PageSize = 10;
        public int UserId = -1;
        public ProfileMessageQueryType QueryType;
    }
}
