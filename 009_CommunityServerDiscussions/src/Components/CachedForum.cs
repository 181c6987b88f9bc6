/*
 * Pairs a Forum with a Created DateTime; both are public fields with no checks.
 */
using System;
using System.Web;
using System.Web.Caching;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Components
{
    public class CachedForum
    {
        public Forum Forum;
        public DateTime Created;
    }
}
