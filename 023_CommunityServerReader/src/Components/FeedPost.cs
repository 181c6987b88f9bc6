using System;
using CommunityServer.Components;

namespace CommunityServer.Reader.Components
{
	/// <summary>
	/// An item of a subscribed feed (RSS/Atom) as the reader stores it.
	/// </summary>
	public class FeedPost : IContent
	{
		public int FeedPostID { get; set; }
		public int FeedID { get; set; }
		public string Title { get; set; }
		public string Author { get; set; }
		public string Creator { get; set; }
		public DateTime PubDate { get; set; }
		public string Link { get; set; }
		/// <summary>The link of the feed the item came from.</summary>
		public string FeedLink { get; set; }
		public string CommentsUrl { get; set; }
		/// <summary>int.MinValue when the feed gives no comment count.</summary>
		public int CommentCount { get; set; }
		public string Body { get; set; }
		public string FormattedBody { get; set; }

		public FeedPost()
		{
			CommentCount = int.MinValue;
		}

		/// <summary>
		/// The item's content for a page: its formatted body, else its description scrubbed of unsafe
		/// markup (feeds come from other sites).
		/// </summary>
		public string RenderedBody(PostTarget target)
		{
			if (!Globals.IsNullorEmpty(FormattedBody))
				return FormattedBody;
			return HtmlScrubber.Clean(Body ?? string.Empty, false, false);
		}
	}
}
