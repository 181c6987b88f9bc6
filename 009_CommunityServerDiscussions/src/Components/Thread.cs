using System;
using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// A forum thread: its starting post together with what the thread lists show of the whole
	/// thread (most recent post, read state, popularity, question status).
	/// </summary>
	public class Thread : ForumPost, IThread
	{
		private ArrayList ratings = new ArrayList();

		public Thread() : base()
		{
		}

		public ThreadStatus Status { get; set; }

		public ThreadType ThreadType { get; set; }

		/// <summary>
		/// A copy of the thread (Threads.GetThreads marks read state on copies of cached threads).
		/// </summary>
		public virtual object Copy()
		{
			return MemberwiseClone();
		}

		public string MostRecentPostAuthor { get; set; }

		public int MostRecentPostAuthorID { get; set; }

		public int MostRecentPostID { get; set; }

		public IList Ratings
		{
			get { return ratings; }
		}

		/// <summary>
		/// Active within the forums' popularPostLevelDays and over their reply or view threshold.
		/// </summary>
		public bool IsPopular
		{
			get
			{
				ForumConfiguration config = ForumConfiguration.Instance();
				if (this.ThreadDate > DateTime.Now.AddDays(-config.PopularPostLevelDays))
					return Replies > config.PopularPostLevelPosts || Views > config.PopularPostLevelViews;
				return false;
			}
		}

		/// <summary>
		/// Announcements are locked threads kept on top (sticky) more than two years ahead.
		/// </summary>
		public bool IsAnnouncement
		{
			get { return this.StickyDate > DateTime.Now.AddYears(2) && IsLocked; }
		}
	}
}
