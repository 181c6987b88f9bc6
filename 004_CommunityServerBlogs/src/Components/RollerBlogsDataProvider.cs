/*
 * Defines the abstract data access contract for roller blog feeds and their posts. It also
 * provides static helpers that obtain a provider and map data reader rows into feed and post
 * objects. The static constructor reads the provider entry named by RollerBlogsDataProviderName
 * from the site configuration and stores one default instance, which Instance() returns.
 * Instance(Provider) instead looks up a cached instance by provider name, creating and caching one
 * on a miss. The two Populate methods turn one result row into a RollerBlogFeed or a
 * RollerBlogPost.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlTypes;
using CommunityServer.Configuration;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using Valbeto.Common;
using Valbeto.Common.Components;

namespace CommunityServer.Blogs.Components
{
	public abstract class RollerBlogsDataProvider
	{
		/// <summary>
		/// Key under which the provider entry is looked up in the configuration's Providers
		/// collection.
		/// </summary>
		public static readonly string RollerBlogsDataProviderName;
		private static RollerBlogsDataProvider _defaultInstance = null;

		public abstract ArrayList GetFeeds(bool enabledOnly, bool updateNeededOnly, int SectionID);
		public abstract ArrayList GetRollerBlogPosts(RollerBlogFeed rbf);
		public abstract DateTime UpdateRollerBlogFeed(RollerBlogFeed rbf);
		public abstract int AddRollerBlogFeed(RollerBlogFeed rbf) ;
		public abstract void DeleteRollerBlogFeed(RollerBlogFeed rbf);
		public abstract void AddRollerBlogPost(RollerBlogPost rbp);
		public abstract void UpdateRollerBlogPost(RollerBlogPost rbp);

		/// <summary>
		/// A static constructor runs once before the type is first used, so the default provider is
		/// created a single time per application domain. An exception thrown here surfaces as a
		/// TypeInitializationException on every later access to the type.
		/// </summary>
		static RollerBlogsDataProvider()
		{
			RollerBlogsDataProviderName = "RollerBlogsDataProvider";
			_defaultInstance = null;
			CreateDefaultCommonProvider();
		}

		/// <summary>
		/// Returns the default instance of the provider object using the default provider specified in the configuration
		/// file.
		/// </summary>
		/// <returns></returns>
		public static RollerBlogsDataProvider Instance()
		{
			return _defaultInstance;
		}

		/// <summary>
		/// Returns an instance of the provider type specified in the config file
		/// </summary>
		/// <returns></returns>
		public static RollerBlogsDataProvider Instance(Provider dataProvider)
		{
			// The provider's Name doubles as the cache key, so two providers with the same name
			// share one instance.
			RollerBlogsDataProvider instance = CSCache.Get(dataProvider.Name) as RollerBlogsDataProvider;

			if (instance == null)
			{
				// On a cache miss the instance is built with DataProviders.Invoke, whereas the
				// default instance is built with CreateInstance.
				instance = DataProviders.Invoke(dataProvider) as RollerBlogsDataProvider;
				// Stored under the provider name so later calls for the same provider can find it
				// in the cache.
				CSCache.Max(dataProvider.Name, instance);
			}

			return instance;
		}

		/// <summary>
		/// Creates the default instance by first pulling the provider object out of the configuration file.
		/// </summary>
		/// <returns></returns>
		private static void CreateDefaultCommonProvider()
		{
			CSConfiguration config = CSConfiguration.GetConfig();
			// The entry is fetched by its fixed name and cast to Provider before the instance is
			// created from it.
			Provider dataProvider = (Provider)config.Providers[RollerBlogsDataProviderName];
			_defaultInstance = DataProviders.CreateInstance(dataProvider) as RollerBlogsDataProvider;
		}


		public static RollerBlogFeed PopulateRollerBlogFeedFromIDataReader(IDataReader dr)
		{
			RollerBlogFeed feed = new RollerBlogFeed();

			// Integer, boolean and date columns are read without a fallback value, while Title and
			// ETag fall back to an empty string.
			feed.SectionId = DataRecordHelper.GetInt32(dr, "SectionID");
			feed.UrlId = DataRecordHelper.GetInt32(dr, "UrlId");
			feed.Url = DataRecordHelper.GetString(dr, "Url");
			feed.SiteUrl = DataRecordHelper.GetString(dr, "SiteUrl");
			feed.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID");
			feed.Enabled = DataRecordHelper.GetBoolean(dr, "Enabled");
			feed.IntervalMinutes = DataRecordHelper.GetInt32(dr, "IntervalMinutes");
			feed.Title = DataRecordHelper.GetString(dr, "Title", string.Empty);
			feed.SubscribeDate = DataRecordHelper.GetDateTime(dr, "SubscribeDate");
			feed.LastUpdateDate = DataRecordHelper.GetDateTime(dr, "LastUpdateDate");
			feed.LastModifiedDate = DataRecordHelper.GetDateTime(dr, "LastModifiedDate");
			// The PostFullArticle column feeds PostFullText, and ExerptSize is read under that
			// exact spelling, so the result set must use these column names.
			feed.PostFullText = DataRecordHelper.GetBoolean(dr, "PostFullArticle");
			feed.ExerptSize = DataRecordHelper.GetInt32(dr, "ExerptSize");
			feed.Etag = DataRecordHelper.GetString(dr, "ETag", string.Empty);
            feed.IsBlogAggregated  = DataRecordHelper.GetBoolean(dr, "IsBlogAggregated");
            feed.IsBlogRollAggregated = DataRecordHelper.GetBoolean(dr, "IsBlogRollAggregated");

			return feed;
		}
		public static RollerBlogPost PopulateRollerBlogPostFromIDataReader(IDataReader dr)
		{
			RollerBlogPost post = new RollerBlogPost();

			// CommentUrl maps to CommentsUrl. CommentUrl and GuidName default to an empty string,
			// while PermaLink is read with no default.
			post.PostID = DataRecordHelper.GetInt32(dr, "PostID");
			post.SectionId = DataRecordHelper.GetInt32(dr, "SectionID");
			post.UrlId = DataRecordHelper.GetInt32(dr, "UrlId");
			post.CommentCount = DataRecordHelper.GetInt32(dr, "CommentCount");
			post.CommentsUrl = DataRecordHelper.GetString(dr, "CommentUrl", string.Empty);
			post.GuidName = DataRecordHelper.GetString(dr, "GuidName", string.Empty);
			post.GuidIsPermaLink = DataRecordHelper.GetBoolean(dr, "GuidIsPermaLink");
			post.PermaLink = DataRecordHelper.GetString(dr, "PermaLink");

			return post;
		}
	}
}
