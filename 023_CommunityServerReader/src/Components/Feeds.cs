using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Reader.Components
{
	public static class Feeds
	{
		/// <summary>The feeds aggregated into the site's roller (those of the anonymous user).</summary>
		public static ArrayList GetAggregatedFeeds()
		{
			return FeedReaderDataProvider.Instance().GetRollerFeeds(Users.GetAnonymousUser().UserID);
		}
	}
}
