/*
 * Keeps a forum thread list's query overrides in ViewState, so they persist across postbacks. Each
 * getter falls back to a default when its key is absent: -1 for IDs, false for flags, no user
 * filter, and last-post descending order. ApplyQueryOverrides then copies onto a ForumThreadQuery
 * only those settings whose ViewState key exists.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Lets a page (or ThreadListContentFragment) override the implicit query a ThreadList uses to
	/// list forum threads: forum, group, filters, sort, paging, and the list that shows announcements.
	/// Only values that were set are applied.
	/// </summary>
	public class ThreadQuery : QueryOverrideBase
	{
		public int ForumID
		{
			// -1 stands for no forum. An unset key is never copied, but an explicitly stored -1
			// is.
			get { object val = ViewState["ForumID"]; return val != null ? (int)val : -1; }
			set { ViewState["ForumID"] = value; }
		}

		public int GroupID
		{
			get { object val = ViewState["GroupID"]; return val != null ? (int)val : -1; }
			set { ViewState["GroupID"] = value; }
		}

		public bool UnAnsweredOnly
		{
			// The three flags read false when unset, so only a stored value can turn a filter on
			// or explicitly off.
			get { object val = ViewState["UnAnsweredOnly"]; return val != null && (bool)val; }
			set { ViewState["UnAnsweredOnly"] = value; }
		}

		public bool UnReadOnly
		{
			get { object val = ViewState["UnReadOnly"]; return val != null && (bool)val; }
			set { ViewState["UnReadOnly"] = value; }
		}

		public bool ActiveTopics
		{
			get { object val = ViewState["ActiveTopics"]; return val != null && (bool)val; }
			set { ViewState["ActiveTopics"] = value; }
		}

		public ThreadUsersFilter UserFilter
		{
			get { object val = ViewState["UserFilter"]; return val != null ? (ThreadUsersFilter)val : ThreadUsersFilter.None; }
			set { ViewState["UserFilter"] = value; }
		}

		public SortThreadsBy SortBy
		{
			get { object val = ViewState["SortBy"]; return val != null ? (SortThreadsBy)val : SortThreadsBy.LastPost; }
			set { ViewState["SortBy"] = value; }
		}

		public SortOrder SortOrder
		{
			get { object val = ViewState["SortOrder"]; return val != null ? (SortOrder)val : SortOrder.Descending; }
			set { ViewState["SortOrder"] = value; }
		}

		/// <summary>
		/// ID of another ThreadList that shows the announcements (this list then shows only threads).
		/// </summary>
		public string AnnouncementsThreadListId
		{
			get { return ViewState["AnnouncementsThreadListId"] as string; }
			set { ViewState["AnnouncementsThreadListId"] = value; }
		}

		/// <summary>
		/// Any base query that is not a ForumThreadQuery, null included, is returned from
		/// unchanged.
		/// </summary>
		public override void ApplyQueryOverrides(object baseQuery)
		{
			ForumThreadQuery query = baseQuery as ForumThreadQuery;
			if (query == null)
				return;

			// The test is on the raw ViewState entry rather than the getter, so defaults never
			// overwrite the base query's own values.
			if (ViewState["ForumID"] != null)
			{
				query.ForumID = ForumID;
				// The forum ID goes into SectionID as well as ForumID.
				query.SectionID = ForumID;
			}
			if (ViewState["GroupID"] != null)
				query.GroupID = GroupID;
			if (ViewState["UnAnsweredOnly"] != null)
				query.UnAnsweredOnly = UnAnsweredOnly;
			if (ViewState["UnReadOnly"] != null)
				query.UnReadOnly = UnReadOnly;
			if (ViewState["ActiveTopics"] != null)
				query.ActiveTopics = ActiveTopics;
			if (ViewState["UserFilter"] != null)
				query.UserFilter = UserFilter;
			if (ViewState["SortBy"] != null)
				query.SortBy = SortBy;
			// The SortOrder property is written to the query's Order property.
			if (ViewState["SortOrder"] != null)
				query.Order = SortOrder;
			// Paging is applied only when the base class reports a page index or size was given.
			if (HasPageIndex)
				query.PageIndex = PageIndex;
			if (HasPageSize)
				query.PageSize = PageSize;
		}
	}
}
