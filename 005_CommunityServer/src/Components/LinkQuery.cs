/*
 * Paging and sort settings for a link query; PageSize starts at 999.
 */
using CommunityServer.Components;

namespace CommunityServer.Components
{
    public class LinkQuery
    {
        public int PageIndex;
        public int PageSize = 999;
        public SortOrder SortOrder;
        public LinkSortBy SortBy;
    }
}
