using System.Collections;

namespace CommunityServer.Components
{
	/// <summary>
	/// Set of feed links, keyed by feed url
	/// </summary>
	public class FeedLinkSet
	{
		public void Add( FeedLinkItem value )
		{
			// Hashtable.Add throws if an item with the same FeedUrl is already present, or if
			// FeedUrl is null. Use Update to replace an item.
			this.list.Add( value.FeedUrl, value );
		}

		public void Update( FeedLinkItem value )
		{
			// Indexer assignment adds a new entry or replaces an existing one.
			this.list[value.FeedUrl] = value;
		}

		public void Remove( FeedLinkItem value )
		{
			this.list.Remove( value.FeedUrl );
		}

		#region Helper functions

		/// <summary>
		/// Whether or not the list contains the feed link
		/// </summary>
		/// <param name="value">FeedLinkItem</param>
		/// <returns>True or False</returns>
		public bool ContainsFeed( FeedLinkItem value )
		{
			return this.list.ContainsKey( value.FeedUrl );
		}

		/// <summary>
		/// Whether or not the list contains a feed link with the given url
		/// </summary>
		/// <param name="feedUrl">Feed url</param>
		/// <returns>True or False</returns>
		public bool ContainsFeed( string feedUrl )
		{
			return this.list.ContainsKey( feedUrl );
		}

		#endregion

		public Hashtable List
		{
			get { return this.list; }
			// The table is used as given, so entries must be keyed by FeedUrl for ContainsFeed and
			// Remove to work.
			set { this.list = value; }
		}
		private Hashtable list = new Hashtable();
	}
}
