/*
 * Points a hub search hit at its hub page and the hub's page list, only when its section resolves
 * to a hub and the post has a hub section.
 */
using CommunityServer.Hubs.Components;

namespace CommunityServer.Components.SearchBarrel
{
	public class HubBarrelItem : BarrelItem
	{
		public HubBarrelItem()
		{
		}

		public override void Format(IndexPost post)
		{
			Hub hub = CommunityServer.Hubs.Components.Hubs.GetHub(post.SectionID, true);

			if (hub != null && post.HasHubSection)
			{
				HubPage page = HubPages.GetHubPage(post.PostID);
				post.Url = HubUrls.Instance().Page(page);
				post.ApplicationUrl = HubUrls.Instance().PageList(hub.ApplicationKey);
			}
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Hub; }
		}
	}
}
