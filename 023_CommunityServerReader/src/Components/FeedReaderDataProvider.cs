using System.Collections;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Reader.Components
{
	/// <summary>
	/// Data access of the feed reader; the concrete provider is the one communityserver.config names
	/// "FeedReaderDataProvider".
	/// </summary>
	public abstract class FeedReaderDataProvider
	{
		public static readonly string FeedReaderDataProviderName = "FeedReaderDataProvider";
		private static FeedReaderDataProvider _defaultInstance = null;

		static FeedReaderDataProvider()
		{
			CSConfiguration config = CSConfiguration.GetConfig();
			Provider provider = (Provider)config.Providers[FeedReaderDataProviderName];
			_defaultInstance = DataProviders.CreateInstance(provider) as FeedReaderDataProvider;
		}

		public static FeedReaderDataProvider Instance()
		{
			return _defaultInstance;
		}

		/// <summary>The feeds the user has subscribed to (for the anonymous user: the roller's feeds).</summary>
		public abstract ArrayList GetRollerFeeds(int userID);

		public abstract FeedPostSet GetRollerPosts(int pageIndex, int pageSize);

		public abstract FeedPost GetPostFullDetails(int feedPostID);
	}
}
