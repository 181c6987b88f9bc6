/*
 * Holds one subscribed feed's settings and fetch state as plain get/set properties, with no
 * validation or logic beyond a request factory. The data provider fills instances column by column
 * from a data reader. It then passes them back into its add, update, delete and post lookup calls,
 * which read SectionId and UrlId as the feed's key. CreateRequest builds an HTTP request for the
 * Url value, so Url must be set before calling it.
 */
using System;
using System.Data.SqlClient;

using CommunityServer.Components;
using System.Net;
using CommunityServer.Reader.Components;
using Valbeto.Components;

namespace CommunityServer.RollerBlogs.Components
{
	public class RollerBlogFeed
	{
		private int		sectionId;
		private bool	isBlogAggregated;
		private bool	isBlogRollAggregated;
		private int		urlId;
		private string	url;
		private string	siteUrl;
		private int		settingsID;

		private int intervalMinutes ;
		private bool enabled ;
		private string title ;
		private bool postFullText ;
		private int exerptSize ;
		private FeedState state ;
		private DateTime subscribeDate ;
		private DateTime lastUpdateDate ;
		private DateTime lastModifiedDate ;
		private string etag ;

		/// <summary>
		/// Leaves every field at its type default (zero, false, null, DateTime.MinValue and
		/// FeedState's zero value) until the properties are assigned.
		/// </summary>
		public RollerBlogFeed()
		{
		}

		/// <summary>
		/// Delegates to TRequest.CreateRequest with the current Url; no other property here, such
		/// as Etag or LastModifiedDate, is passed to that call.
		/// </summary>
		public HttpWebRequest CreateRequest()
		{
			HttpWebRequest wreq = TRequest.CreateRequest(this.Url);

			return wreq;
		}

		public int SectionId {
			get { return sectionId; }
			set { sectionId = value; }
		}

		public bool IsBlogAggregated {
			get { return isBlogAggregated; }
			set { isBlogAggregated = value; }
		}

		public bool IsBlogRollAggregated {
			get { return isBlogRollAggregated; }
			set { isBlogRollAggregated = value; }
		}

		public int UrlId {
			get { return urlId; }
			set { urlId = value; }
		}

		public string Url {
			get { return url; }
			set { url = value; }
		}

		public string SiteUrl {
			get { return siteUrl; }
			set { siteUrl = value; }
		}

		public int SettingsID {
			get { return settingsID; }
			set { settingsID = value; }
		}

		public int IntervalMinutes {
			get { return intervalMinutes; }
			set { intervalMinutes = value; }
		}

		public bool Enabled {
			get { return enabled; }
			set { enabled = value; }
		}

		public string Title {
			get { return title; }
			set { title = value; }
		}

		public bool PostFullText {
			get { return postFullText; }
			set { postFullText = value; }
		}

		public int ExerptSize {
			get { return exerptSize; }
			set { exerptSize = value; }
		}

		/// <summary>
		/// Stored in the database as an int column and cast back to this enum when a row is read.
		/// </summary>
		public FeedState State {
			get { return state; }
			set { state = value; }
		}

		public DateTime SubscribeDate {
			get { return subscribeDate; }
			set { subscribeDate = value; }
		}

		public DateTime LastUpdateDate {
			get { return lastUpdateDate; }
			set { lastUpdateDate = value; }
		}

		public DateTime LastModifiedDate {
			get { return lastModifiedDate; }
			set { lastModifiedDate = value; }
		}

		public string Etag {
			get { return etag; }
			set { etag = value; }
		}

	}
}
