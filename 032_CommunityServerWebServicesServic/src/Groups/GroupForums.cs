/*
 * Builds the serialized views of a group's forum from its hub, reading the forum sub-application
 * the hub holds, and writes the enabled flag back. GetGroupForum reuses GetGroupForumInfo on the
 * richer object to fill the shared fields first. After that it adds group info, the hub's forum
 * settings and, when a forum exists, thread and statistics data.
 */
namespace CommunityServer.WebServices.Services.Groups {
using System.Web;
using System.Xml.Serialization;
using CommunityServer;
using CommunityServer.WebServices;
using CommunityServer.WebServices.Serialization;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.Hubs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Discussions.Controls;
using CommunityServer.Components;

	public class GroupForums
	{
        public static GroupForumInfoSerialized GetGroupForumInfo(Hub hub)
        {
            return GetGroupForumInfo(hub, new GroupForumInfoSerialized());
        }

        public static GroupForumInfoSerialized GetGroupForumInfo(Hub hub, GroupForumInfoSerialized info)
        {
            ServiceUrls serviceUrlBuilder = new ServiceUrls(CSContext.Current.FullSiteUrl);
            info.Endpoint = serviceUrlBuilder.GroupForumUrl(hub.SectionID);
            // The hub may hold no forum; Enabled is then reported as false rather than failing.
            Forum forum = hub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;
            info.Enabled = forum != null ? forum.IsActive : false;
            return info;
        }

        public static GroupForumInfoSerialized GetGroupForum(Hub hub)
        {
            return GetGroupForum(hub, new GroupForumSerialized());
        }

        public static GroupForumInfoSerialized GetGroupForum(Hub hub, GroupForumSerialized groupForum)
        {
            ServiceUrls serviceUrlBuilder = new ServiceUrls(CSContext.Current.FullSiteUrl);

            // GetGroupForumInfo returns the very object it is given, so the cast back to
            // GroupForumSerialized holds.
            groupForum = (GroupForumSerialized)GetGroupForumInfo(hub, groupForum);
            groupForum.GroupInfo = GroupsFactory.GetGroupInfo(hub, new GroupInfoSerialized());
			groupForum.EnableModeration = hub.GetBool("Forum-EnableModeration", true);
			groupForum.MembersCanCreateThreads = hub.GetBool("Forum-MembersCanCreateThreads", true);
			Forum forum = hub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;
			// Threads and Statistics stay null when the hub has no forum.
			if (forum != null)
			{
				groupForum.Threads = new EndpointSerialized(serviceUrlBuilder.GroupForumThreadsUrl(forum.HubSectionID));
				groupForum.Statistics = new ForumStatisticsSerialized();
				groupForum.Statistics.Posts = forum.TotalPosts;
				groupForum.Statistics.Threads = forum.TotalThreads;
				groupForum.Statistics.DiskUsage = forum.DiskUsage;
				groupForum.Statistics.PostsToModerate = forum.PostsToModerate;
			}
                        
            return groupForum;
        }

		public static void SetGroupForum(Hub hub, GroupForumSerialized groupForum)
		{
			// Only the Enabled flag of the incoming forum is applied; the other fields are not
			// written back.
			HubForumConfigurationSubForm.ConfigureHubForum(hub, groupForum.Enabled, CSContext.Current.SettingsID);
		}


	}
}
