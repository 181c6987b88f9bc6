using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// The threads of a forum (ForumID; -1 = every forum the user may see) to list: sorting, filters by
	/// status, users, activity and date. Threads.GetThreads caches shared first pages by these values.
	/// </summary>
	public class ForumThreadQuery : ThreadQuery
	{
		public int ForumID = -1;
		public SortThreadsBy SortBy = SortThreadsBy.LastPost;
		public ThreadUsersFilter UserFilter = ThreadUsersFilter.None;
		public ThreadStatus Status = ThreadStatus.None;
		public bool ActiveTopics = false;
		public bool UnAnsweredOnly = false;
		public bool UnReadOnly = false;
		public bool IgnoreStickyPosts = false;
		public DateTime ThreadsNewerThan = DateTime.MinValue;
		public List<int> FilterBySectionList;
		public List<int> ExcludeSectionList;

		public bool HasFilterBySectionList
		{
			get { return FilterBySectionList != null && FilterBySectionList.Count > 0; }
		}

		public bool HasExcludeSectionList
		{
			get { return ExcludeSectionList != null && ExcludeSectionList.Count > 0; }
		}

		/// <summary>
		/// The sort direction (the query's SortOrder).
		/// </summary>
		public SortOrder Order
		{
			get { return SortOrder; }
			set { SortOrder = value; }
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Forum; }
		}
	}
}
