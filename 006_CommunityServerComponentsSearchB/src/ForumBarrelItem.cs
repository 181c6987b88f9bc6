/*
 * Sets the two links a forum search hit shows, the post's URL and the URL of its forum
 * application, using hub-scoped links when the post belongs to a hub section and the site-wide
 * permalink and forums home otherwise.
 */
using CommunityServer.Components.SearchBarrel;
using CommunityServer.Blogs.Components;
using CommunityServer.Configuration;
using CommunityServer.Discussions.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Components.SearchBarrel
{
	public class ForumBarrelItem : BarrelItem
	{
		public ForumBarrelItem()
		{
		}

		public override void Format(IndexPost post)
		{
			if (post.HasHubSection)
			{
				Hub hub = CommunityServer.Hubs.Components.Hubs.GetHub(post.HubSectionID);
				
				// When no hub is found, both links are left as they were.
				if (hub != null)
				{
					post.Url = ForumUrls.Instance().HubPost(hub.ApplicationKey, post.ThreadID, post.PostID);
					post.ApplicationUrl = ForumUrls.Instance().HubForum(hub.ApplicationKey);
				}
			}
			else
			{
				post.Url = ForumUrls.Instance().PostPermaLink(post.ThreadID, post.PostID);
				post.ApplicationUrl = Globals.GetSiteUrls().ForumsHome;
			}
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Discussion; }
		}
	}
}
