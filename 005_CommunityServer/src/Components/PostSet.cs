using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// A page of the posts of a thread with the count over all pages. Organize splits it into the
	/// thread starter and its replies.
	/// </summary>
	public class PostSet
	{
		private List<Post> posts = new List<Post>();
		private List<Post> replies = new List<Post>();
		private Post threadStarter;

		public List<Post> Posts
		{
			get { return posts; }
		}

		public int TotalRecords { get; set; }

		public int PageIndex { get; set; }

		/// <summary>
		/// The thread's first post (level 1); null before Organize or when the page doesn't hold it.
		/// </summary>
		public Post ThreadStarter
		{
			get { return threadStarter; }
		}

		/// <summary>
		/// The other posts of the page, in their order; filled by Organize.
		/// </summary>
		public List<Post> Replies
		{
			get { return replies; }
		}

		public bool HasResults
		{
			get { return posts.Count > 0; }
		}

		public void Organize()
		{
			threadStarter = null;
			replies = new List<Post>();
			foreach (Post post in posts)
			{
				if (threadStarter == null && post.PostLevel <= 1)
					threadStarter = post;
				else
					replies.Add(post);
			}
		}
	}
}
