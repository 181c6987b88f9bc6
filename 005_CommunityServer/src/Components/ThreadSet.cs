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

		public int PageIndex { get; set; }

		public bool HasResults
		{
			get { return threads.Count > 0; }
		}
	}
}
