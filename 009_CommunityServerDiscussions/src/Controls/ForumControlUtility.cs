using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Static singleton that provides helper methods for ForumControls
	/// </summary>
	public class ForumControlUtility : CSControlUtility
	{
		/// <summary>
		/// Static singleton
		/// </summary>
		private static ForumControlUtility _forumControlUtility = new ForumControlUtility();

		/// <summary>
		/// Static constructor
		/// </summary>
		static ForumControlUtility()
		{
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		protected ForumControlUtility()
		{
		}

		/// <summary>
		/// Creates a Singleton instance of a ForumControlUtility class that can
		/// be used for performing common tasks within the 
		/// Forums Controls.
		/// </summary>
		/// <returns>ForumControlUtility object.</returns>
		public static ForumControlUtility Instance()
		{
			return _forumControlUtility;
		}

		#region Public Methods

		/// <summary>
		/// Gets the ForumPost context by looking it up from the current cs context
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns></returns>
		public virtual ForumPost GetCurrentForumPost(Control currentControl)
		{
			return GetCurrent<ForumPost>(currentControl);
		}

		/// <summary>
		/// Gets the parent ForumPost context by looking it up from the current cs context
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns></returns>
		public virtual ForumPost GetCurrentParentForumPost(Control currentControl)
		{
			ForumPost post = this.GetCurrentForumPost(currentControl);
			if (post != null)
			{
				// A parent exists only when ParentID is positive and differs from PostID; a thread
				// starter points at itself, so it yields null rather than a lookup of its own ID.
				if (post.ParentID != post.PostID && post.ParentID > 0)
					return Posts.GetPost(post.ParentID, GetCurrentCSContext(currentControl.Page).User.UserID);

				// A post was found but has no distinct parent, so the forums context is not
				// consulted as a fallback.
				return null;
			}

			// Reached only when no ForumPost is in scope; the cast assumes the Forum entry of
			// ApplicationContexts is a ForumsContext.
			return ((ForumsContext)GetCurrentCSContext(currentControl.Page).ApplicationContexts[ApplicationType.Forum]).CurrentParentForumPost;
		}


		/// <summary>
		/// Gets the Thread context
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns></returns>
		public virtual Thread GetCurrentThread(Control currentControl)
		{
			return GetCurrent<Thread>(currentControl);
		}

		/// <summary>
		/// Gets the forum context
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns></returns>
		public virtual Forum GetCurrentForum(Control currentControl)
		{
			return GetCurrent<Forum>(currentControl);
		}

		public override Group GetCurrentGroup(Control currentControl)
		{
			// Walks outward through enclosing data containers so the nearest forum group wins over
			// one set further out or on the page.
			DataContainer container = GetParentDataContainer(currentControl);
			while(container != null)
			{
				if(container.Get<Group>() != null)
				{
					Group candidate = container.Get<Group>();
					// Groups from other applications are skipped and the search continues outward
					// instead of stopping.
					if(candidate.ApplicationType == ApplicationType.Forum)
					{
						return candidate;
					}
				}

				// Moves up from the container's own control; a container with no further parent
				// ends the loop.
				container = GetParentDataContainer(container.Control);
			}

			// Page-level group is used only when no enclosing container supplied a forum group.
			Group current = GetPageContext(currentControl.Page).GetCurrent<Group>();
			if(current != null && current.ApplicationType == ApplicationType.Forum)
			{
				return current;
			}

			return null;
		}
		#endregion

		#region Dropdowns

		/// <summary>
		/// Populates a dropdown list with a list of availble sort by options
		/// </summary>
		/// <param name="list"></param>
		public void PopulateWithSortThreadsBy(DropDownList list)
		{
			// Captured before Clear, which would otherwise lose the current selection.
			string selected = list.SelectedValue;

			list.Items.Clear();

			list.Items.Add(new ListItem(ResourceManager.GetString("ThreadSortDropDownList_LastPost"),((int)SortThreadsBy.MostRecentPost).ToString()));
			list.Items.Add(new ListItem(ResourceManager.GetString("ThreadSortDropDownList_StartedBy"),((int)SortThreadsBy.ThreadStarter).ToString()));
			list.Items.Add(new ListItem(ResourceManager.GetString("ThreadSortDropDownList_Ratings"),((int)SortThreadsBy.ReplyRating).ToString()));
			list.Items.Add(new ListItem(ResourceManager.GetString("ThreadSortDropDownList_Views"),((int)SortThreadsBy.Views).ToString()));
			list.Items.Add(new ListItem(ResourceManager.GetString("ThreadSortDropDownList_Replies"),((int)SortThreadsBy.Replies).ToString()));

			// The old selection is reapplied only on the first load and only if its value is still
			// among the rebuilt items.
			if(list.Page.IsPostBack == false && list.Items.FindByValue(selected) != null)
				list.SelectedValue = selected;
		}

		/// <summary>
		/// Populates a Dropdown List with the availble groups and forums
		/// </summary>
		/// <param name="list"></param>
		public void PopulateWithGroupsAndForums(DropDownList list, bool includeAllForumsOption)
		{
			string selected = list.SelectedValue;

			List<Group> forumGroups = ForumGroups.GetForumGroups(true);
			foreach (Group group in forumGroups)
			{
				// Skips groups already listed, so calling this again on the same list adds no
				// duplicate groups.
				if (list.Items.FindByValue("g-" + group.GroupID) != null)
					continue;

				PagedSet<Forum> ps = Forums.GetForumsByForumGroupID(group.GroupID, true, false);
				if (ps != null && ps.Items.Count > 0)
				{
					// Replaces the group's sections with just the forums returned, so HasSections
					// reflects that list.
					group.Sections = new List<Section>();

					foreach (Forum forum in ps.Items)
						group.Sections.Add(forum);
				}

				if (group.HasSections)
				{
					list.Items.Add(new ListItem(group.Name, "g-" + group.GroupID));
					RecursivePopulateWithGroupsAndForums(list, 0, group.Sections);
					// Empty item with value "s" separates one group's forums from the next.
					list.Items.Add(new ListItem("", "s"));
				}
			}

			// Inserted at index 0 after the groups so it appears first; "f--1" is "f-" followed by
			// the ID -1.
			if (includeAllForumsOption && list.Items.FindByValue("f--1") == null)
				list.Items.Insert(0, new ListItem("All Forums", "f--1"));

			if (list.Page.IsPostBack == false && list.Items.FindByValue(selected) != null)
				list.SelectedValue = selected;
		}

		/// <summary>
		/// Forum values are "f-" plus SectionID, e.g. "f-12"; groups use "g-", e.g. "g-3". Each
		/// depth gets its own indent prefix.
		/// </summary>
		private void RecursivePopulateWithGroupsAndForums(DropDownList list, int depth, List<Section> forums)
		{
			foreach (Forum forum in forums)
			{
				switch (depth)
				{
					case 0:
						list.Items.Add(new ListItem(ResourceManager.GetString("Navigation_JumpDropDownList_Indent1") + forum.Name, "f-" + forum.SectionID));

						if (forum.Sections.Count > 0)
						{
							// Sorting changes the child list held by the forum itself, not a copy
							// made here.
							forum.Sections.Sort(new SectionSorter(SectionSortBy.SortOrder));
							RecursivePopulateWithGroupsAndForums(list, depth + 1, forum.Sections);
						}

						break;

					case 1:
						list.Items.Add(new ListItem(ResourceManager.GetString("Navigation_JumpDropDownList_Indent2") + forum.Name, "f-" + forum.SectionID));

						if (forum.Sections.Count > 0)
						{
							forum.Sections.Sort(new SectionSorter(SectionSortBy.SortOrder));
							RecursivePopulateWithGroupsAndForums(list, depth + 1, forum.Sections);
						}

						break;

					case 2:
						list.Items.Add(new ListItem(ResourceManager.GetString("Navigation_JumpDropDownList_Indent3") + forum.Name, "f-" + forum.SectionID));

						if (forum.Sections.Count > 0)
						{
							forum.Sections.Sort(new SectionSorter(SectionSortBy.SortOrder));
							RecursivePopulateWithGroupsAndForums(list, depth + 1, forum.Sections);
						}

						break;

					default:
						// Depths beyond 2 are not listed; return leaves the remaining siblings at
						// that depth out as well.
						return;
				}
			}
		}
		#endregion

		/// <summary>
		/// Marks a thread as read
		/// </summary>
		/// <param name="page"></param>
		/// <param name="thread"></param>
		public void MarkThreadRead(Page page, Thread thread)
		{
			// A Thread is passed as a ForumPost, so only its ThreadID and SectionID are used.
			MarkThreadRead(page, (ForumPost)thread);
		}

		/// <summary>
		/// Marks a thread as read for the current user
		/// and the current instance of the pageload
		/// </summary>
		/// <param name="page"></param>
		/// <param name="post"></param>
		public void MarkThreadRead(Page page, ForumPost post)
		{
			CSContext context = this.GetCurrentCSContext(page);
			// Anonymous users have no read state to record.
			if (!context.User.IsAnonymous)
			{
				// Page.Items lasts for one request, so each thread is marked at most once per
				// request however many controls call this.
				Dictionary<int, bool> threadDictionary = page.Items["ForumControlUtility.MarkThreadRead"] as Dictionary<int, bool>;
				if (threadDictionary == null)
					threadDictionary = new Dictionary<int, bool>();

				if (!threadDictionary.ContainsKey(post.ThreadID))
				{
					// Marked before being recorded; if this call throws, the thread is not
					// recorded and a later call retries it.
					Threads.MarkThreadAsRead(post.ThreadID, post.SectionID, context.User.UserID);
					threadDictionary[post.ThreadID] = true;
					page.Items["ForumControlUtility.MarkThreadRead"] = threadDictionary;
				}
			}
		}
	}
}
