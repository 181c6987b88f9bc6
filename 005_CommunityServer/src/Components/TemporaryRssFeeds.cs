/*
 * Returns a feed for a URL from the cache, keyed by the lowercased URL. On a miss it builds a new
 * one and caches it for the given seconds, 30 by default.
 */
using System;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	public static class TemporaryRssFeeds
	{
		public static TemporaryRssFeed GetRssFeed(string url)
		{
			return GetRssFeed(url, 30);
		}

		public static TemporaryRssFeed GetRssFeed(string url, int cacheSeconds)
		{
			TemporaryRssFeed feed = CSCache.Get("TemporaryRssFeeds-" + url.ToLower()) as TemporaryRssFeed;
			if (feed != null)
				return feed;

			feed = new TemporaryRssFeed(url);
			CSCache.Insert(
				"TemporaryRssFeeds-" + url.ToLower(),
				feed,
				(int)(cacheSeconds * CSCache.SecondFactor)
				);

			return feed;
		}
	}
}
