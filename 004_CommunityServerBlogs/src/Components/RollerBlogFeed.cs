/*
 * Holds the settings and fetch state of one subscribed feed tied to a blog section: where the feed
 * lives, how often and whether it is polled, how its entries are posted, and the dates and ETag
 * recorded from earlier fetches. Apart from CreateRequest, every member is a plain property over a
 * private field with no checks, so values are stored exactly as they are set, null strings and
 * default dates included.
 */
using System;
using System.Data.SqlTypes;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Services.Description;
using System.Net;
using System.Web.Caching;
using Valbeto.Common.Components;

namespace CommunityServer.Blogs.Components
{
	public class RollerBlogFeed
	{
		private int sectionId;
		private bool isBlogAggregated;
		private bool isBlogRollAggregated;
		private int urlId;
		private string url;
		private string siteUrl;
		private int settingsID;
		private int intervalMinutes;
		private bool enabled;
		private string title;
		private bool postFullText;
		private int exerptSize;
		/// <summary>
		/// Current FeedState of the subscription; this class enforces no transitions between
		/// states.
		/// </summary>
		private FeedState state;
		private DateTime subscribeDate;
		private DateTime lastUpdateDate;
		private DateTime lastModifiedDate;
		private string etag;

        public RollerBlogFeed()
		{
		}

        /// <summary>
        /// Builds the web request from the Url value at the time of the call, so Url must be
        /// assigned first.
        /// </summary>
        public HttpWebRequest CreateRequest()
        {
            HttpWebRequest request =  TRequest.CreateRequest(Url);
            return request;
        }

		public int SectionId
		{
			get { return sectionId; }
			set { sectionId = value; }
		}

		public bool IsBlogAggregated
		{
			get { return isBlogAggregated; }
			set { isBlogAggregated = value; }
		}

		public bool IsBlogRollAggregated
		{
			get { return isBlogRollAggregated; }
			set { isBlogRollAggregated = value; }
		}

		public int UrlId
		{
			get { return urlId; }
			set { urlId = value; }
		}

		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		public string SiteUrl
		{
			get { return siteUrl; }
			set { siteUrl = value; }
		}

		public int SettingsID
		{
			get { return settingsID; }
			set { settingsID = value; }
		}

		
		public int IntervalMinutes
		{
			get { return intervalMinutes; }
			set { intervalMinutes = value; }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}
		
		public bool PostFullText
		{
			get { return postFullText; }
			set { postFullText = value; }
		}
		
		public int ExerptSize
		{
			get { return exerptSize; }
			set { exerptSize = value; }
		}
		
		public FeedState State
		{
			get { return state; }
			set { state = value; }
		}

		public DateTime SubscribeDate
		{
			get { return subscribeDate; }
			set { subscribeDate = value; }
		}

		public DateTime LastUpdateDate
		{
			get { return lastUpdateDate; }
			set { lastUpdateDate = value; }
		}

		public DateTime LastModifiedDate
		{
			get { return lastModifiedDate; }
			set { lastModifiedDate = value; }
		}

		public string Etag
		{
			get { return etag; }
			set { etag = value; }
		}

	}
}
