/*
 * Holds the title, feed address and site address of one html feed link. Each field starts as an
 * empty string and can be set through the constructor or the properties.
 */
namespace CommunityServer.Components
{
	/// <summary>
	/// Defines an html feed link
	/// </summary>
	public class FeedLinkItem
	{
		#region Private Variables
		private string _title = string.Empty;
		private string _feedUrl = string.Empty;
		private string _siteUrl = string.Empty;
		#endregion

		#region Constructors
		public FeedLinkItem()
		{
		}

		public FeedLinkItem( string title, string feedUrl, string siteUrl )
		{
			this._title = title;
			this._feedUrl = feedUrl;
			this._siteUrl = siteUrl;
		}

		#endregion

		public string Title
		{
			get { return this._title; }
			set { this._title = value; }
		}

		public string FeedUrl
		{
			get { return this._feedUrl; }
			set { this._feedUrl = value; }
		}

		public string SiteUrl
		{
			get { return this._siteUrl; }
			set { this._siteUrl = value; }
		}

		public bool HasFeed
		{
			// Only an exact empty string counts as having no feed, so a FeedUrl set to null makes
			// HasFeed return true.
			get { return this.FeedUrl != string.Empty; }
		}

	}
}
