using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Base class for forum syndication handlers.
	/// </summary>
	abstract public class BaseForumSyndicationHandler : BaseSyndicationHandler
	{
		/// <summary>
		/// Set by the syndication base class or subclasses before BuildFeed. ForumRssHandler reads
		/// it without a null check.
		/// </summary>
		protected Forum CurrentForum;
		protected string BaseUrl;

	}

}
