using System.Collections.Generic;

namespace CommunityServer.Reader.Components
{
	/// <summary>
	/// A page of feed posts with the number of posts over all pages.
	/// </summary>
	public class FeedPostSet : List<FeedPost>
	{
		public int TotalRecords { get; set; }
	}
}
