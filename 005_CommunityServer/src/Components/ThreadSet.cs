using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// A page of threads (their starting posts) with the count over all pages.
	/// </summary>
	public class ThreadSet
	{
		private List<Post> threads = new List<Post>();
		private List<Post> announcements = new List<Post>();

		public List<Post> Threads
		{
			get { return threads; }
		}

		/// <summary>
		/// Announcements shown above the threads of the page.
		/// </summary>
		public List<Post> Announcements
		{
			get { return announcements; }
		}

		/// <summary>
		/// The announcements followed by the threads.
		/// </summary>
		public List<Post> AllThreads
		{
			get
			{
				List<Post> all = new List<Post>(announcements);
				all.AddRange(threads);
				return all;
			}
		}

		public int TotalRecords { get; set; }

		/// <summary>
		/// The page each listed thread starts on (PostID to page index), when the query asks for it.
		/// </summary>
		public Dictionary<int, int> PageIndex { get; set; } = new Dictionary<int, int>();

		public bool HasResults
		{
			get { return threads.Count > 0; }
		}
	}
}
