/*
 * Holds a list of section IDs and a record count that starts at zero.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Components {
    public class CachedForumList
    {
        public List<int> SectionIds;
        public int TotalRecords = 0;
    }
}
