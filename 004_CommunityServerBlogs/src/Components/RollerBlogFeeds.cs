using System;
using System.Collections;

namespace CommunityServer.Blogs.Components
{
	/// <summary>The outside feeds that blogs copy posts from (RollerBlogUpdater), through RollerBlogsDataProvider.</summary>
	public static class RollerBlogFeeds
	{
		/// <summary>Enabled feeds of every blog of the site whose update interval has passed.</summary>
		public static ArrayList GetAllOutOfDateEnabledFeeds()
		{
			return RollerBlogsDataProvider.Instance().GetFeeds(true, true, -1);
		}

		public static ArrayList GetEnabledFeedsBySectionID(int sectionID)
		{
			return RollerBlogsDataProvider.Instance().GetFeeds(true, false, sectionID);
		}

		/// <summary>Stores the feed's state and dates after an update attempt.</summary>
		public static void UpdateFeed(RollerBlogFeed feed)
		{
			feed.LastUpdateDate = RollerBlogsDataProvider.Instance().UpdateRollerBlogFeed(feed);
		}

		public static void DeleteFeed(RollerBlogFeed feed)
		{
			RollerBlogsDataProvider.Instance().DeleteRollerBlogFeed(feed);
		}
	}

	/// <summary>The posts copied in from outside feeds, linking each feed item to its blog post.</summary>
	public static class RollerBlogPosts
	{
		public static void AddPost(RollerBlogPost post)
		{
			RollerBlogsDataProvider.Instance().AddRollerBlogPost(post);
		}

		public static void UpdatePost(RollerBlogPost post)
		{
			RollerBlogsDataProvider.Instance().UpdateRollerBlogPost(post);
		}
	}
}
