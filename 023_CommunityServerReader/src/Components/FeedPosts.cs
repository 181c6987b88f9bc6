namespace CommunityServer.Reader.Components
{
	/// <summary>
	/// Reading feed posts.
	/// </summary>
	public class FeedPosts
	{
		/// <summary>
		/// A page of the posts of the roller's feeds (the feeds configured for everyone), newest first.
		/// </summary>
		public static FeedPostSet GetRollerPosts(int pageIndex, int pageSize)
		{
			return FeedReaderDataProvider.Instance().GetRollerPosts(pageIndex, pageSize);
		}
	}
}
