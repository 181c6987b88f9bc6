/*
 * Defines the storage contract for feeds and their posts, plus the shared mapping from result rows
 * to objects. Concrete providers implement the abstract list, add, update and delete operations.
 * They call the two static Populate methods for each row they read, so the column names used here
 * must match what their stored procedures return.
 */
using System;
using System.Collections;
using System.Configuration.Provider;
using System.Data;

using CommunityServer.Components;

namespace CommunityServer.RollerBlogs.Components
{
	public abstract class RollerBlogsDataProvider : DataProvider 
	{

		/// <summary>
		/// SectionID narrows the list to one section; the SQL provider shows how zero and false
		/// values are treated.
		/// </summary>
		public abstract ArrayList GetFeeds(bool enabledOnly,bool updateNeededOnly, int SectionID) ;
		public abstract ArrayList GetRollerBlogPosts(RollerBlogFeed rbf) ;
		public abstract DateTime UpdateRollerBlogFeed(RollerBlogFeed rbf) ;
		public abstract int AddRollerBlogFeed(RollerBlogFeed rbf) ;
		public abstract void DeleteRollerBlogFeed(RollerBlogFeed rbf) ;

		public abstract void AddRollerBlogPost(RollerBlogPost rbp) ;
		public abstract void UpdateRollerBlogPost(RollerBlogPost rbp) ;

		/// <summary>
		/// Each column is cast directly, so a NULL in any of them raises InvalidCastException. The
		/// state is read from an int column named FeedState, and LastModifiedDate is read from
		/// LastModifyDate.
		/// </summary>
		public static RollerBlogFeed PopulateRollerBlogFeedFromIDataReader(IDataReader reader)
		{
			RollerBlogFeed rbf = new RollerBlogFeed();
			rbf.SectionId = (int)reader["SectionId"];
			rbf.IsBlogAggregated = (bool)reader["IsBlogAggregated"];
			rbf.IsBlogRollAggregated = (bool)reader["IsBlogRollAggregated"];
			rbf.UrlId = (int)reader["UrlId"];
			rbf.Url = (string)reader["Url"];
			rbf.SiteUrl = (string)reader["SiteUrl"];
			rbf.SettingsID = (int)reader["SettingsID"];
			rbf.IntervalMinutes = (int)reader["IntervalMinutes"];
			rbf.Enabled = (bool)reader["Enabled"];
			rbf.Title = (string)reader["Title"];
			rbf.PostFullText = (bool)reader["PostFullText"];
			rbf.ExerptSize = (int)reader["ExerptSize"];
			rbf.State = (CommunityServer.Reader.Components.FeedState)((int)reader["FeedState"]);
			rbf.SubscribeDate = (DateTime)reader["SubscribeDate"];
			rbf.LastUpdateDate = (DateTime)reader["LastUpdateDate"];
			rbf.LastModifiedDate = (DateTime)reader["LastModifyDate"];
			rbf.Etag = (string)reader["ETag"];
			return rbf;
		}

		/// <summary>
		/// PostID, SectionId and UrlId tie the post to its feed; CommentCount is read from the
		/// CommentsCount column.
		/// </summary>
		public static RollerBlogPost PopulateRollerBlogPostFromIDataReader(IDataReader reader)
		{
			RollerBlogPost rbp = new RollerBlogPost();

			rbp.PostID = (int)reader["PostID"];
			rbp.SectionId = (int)reader["SectionId"];
			rbp.PermaLink = (String)reader["PermaLink"];
			rbp.CommentsUrl = (String)reader["CommentsUrl"];
			rbp.CommentCount = (int)reader["CommentsCount"];
			rbp.GuidName = (String)reader["GuidName"];
			rbp.GuidIsPermaLink = (Boolean)reader["GuidIsPermaLink"];
			rbp.UrlId = (int)reader["UrlId"];
			return rbp;
		}

	}
}
