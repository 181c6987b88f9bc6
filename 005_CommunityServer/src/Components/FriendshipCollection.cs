using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// One page of friendships, with the count over all pages.
	/// </summary>
	public class FriendshipCollection : List<Friendship>
	{
		public FriendshipCollection()
		{
		}

		public FriendshipCollection(IEnumerable<Friendship> friendships) : base(friendships)
		{
		}

		public int TotalCount { get; set; }
	}
}
