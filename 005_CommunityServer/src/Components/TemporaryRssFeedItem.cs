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

		public string Title { get; set; }

		public string Description { get; set; }
	}
}
