/*
 * Works out which application a request targets from its parameters, and holds the URL builder
 * shared by the rest of the partial CSGroupsService class. The builder is created once per service
 * instance from the current site URL.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Security.Permissions;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Services.Forums;
using CommunityServer.WebServices.Services.Membership;
using System.Web;
using System.Web.SessionState;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using DiscussionThreads = CommunityServer.Discussions.Components.Threads;
using DiscussionThread = CommunityServer.Discussions.Components.Thread;
using DiscussionForums = CommunityServer.Discussions.Components.Forums;
using DiscussionForum = CommunityServer.Discussions.Components.Forum;
using DiscussionPosts = CommunityServer.Discussions.Components.Posts;
using DiscussionPost = CommunityServer.Discussions.Components.ForumPost;
using Hub = CommunityServer.Hubs.Components.Hub;
using Hubs = CommunityServer.Hubs.Components.Hubs;
using MediaGalleryPost = CommunityServer.MediaGalleries.Components.MediaGalleryPost;

namespace CommunityServer.WebServices.Services.Groups
{
	public partial class CSGroupsService : SectionMembershipService
	{
	    /// <summary>
	    /// Checks the parameters in a fixed order, so the first match wins. A request carrying both
	    /// "blog" and "forum" yields Weblog, one with "mediagallery" and "forum" yields
	    /// MediaGallery, and one with none of the three yields Unknown.
	    /// </summary>
	    private static ApplicationType RequestApplicationType(RequestInfo ri)
	    {
            if (ri.Parameters.Contains("blog"))
            {
                return ApplicationType.Weblog;
            }
            if (ri.Parameters.Contains("mediagallery"))
            {
                return ApplicationType.MediaGallery;
            }
            if (ri.Parameters.Contains("forum"))
            {
                return ApplicationType.Forum;
            }
            return ApplicationType.Unknown;
        }

        // service runs within the context of the current HTTPContext
        private readonly ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
	}

}
