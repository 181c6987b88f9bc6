namespace CommunityServer.Components
{
	/// <summary>
	/// One item read from a remote RSS feed by TemporaryRssFeed (link, plain-text title and description).
	/// </summary>
	public class TemporaryRssFeedItem
	{
		public TemporaryRssFeedItem(string link, string title, string description)
		{
			Link = link;
			Title = title;
			Description = description;
		}

		public string Link { get; set; }

		/// <summary>
		/// The item's url (its link).
		/// </summary>
		public string Url
		{
			get { return Link; }
		}

		public string Title { get; set; }

		public string Description { get; set; }
	}
}
