using System.Collections.Specialized;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Read state and status icons of forums and threads for the current user.
	/// </summary>
	public class ForumFormatter
	{
		/// <summary>
		/// True when the current user has read the forum's newest post: anonymous users, forums
		/// without posts, and forums whose newest post ID is not above the one the user last read
		/// (the user's section read marks, SectionID -> post ID).
		/// </summary>
		public static bool HasRead(Forum forum)
		{
			User user = CSContext.Current.User;
			if (user == null || user.IsAnonymous || forum.MostRecentPostID <= 0)
				return true;

			HybridDictionary forumsRead = Forums.GetForumsRead(user.UserID, false);
			object lastRead = forumsRead == null ? null : forumsRead[forum.SectionID];
			return lastRead != null && forum.MostRecentPostID <= (int)lastRead;
		}

		/// <summary>
		/// The icon of a forum with posts the user has not read; read forums have none ("").
		/// </summary>
		public static string StatusIcon(Forum forum)
		{
			return forum.HasRead ? string.Empty : Icon("forum_unread");
		}

		/// <summary>
		/// The icon of a thread's state: announcement, sticky, locked, popular, or unread; an ordinary
		/// read thread has none ("").
		/// </summary>
		public static string StatusIcon(Thread thread)
		{
			string name;
			if (thread.IsAnnouncement)
				name = "announcement";
			else if (thread.IsSticky)
				name = "sticky";
			else if (thread.IsLocked)
				name = "locked";
			else if (thread.IsPopular)
				name = "popular";
			else if (!thread.HasRead)
				name = "unread";
			else
				return string.Empty;
			return Icon(name);
		}

		static string Icon(string name)
		{
			return "<img src=\"" + Globals.GetSkinPath() + "/images/forum_status/" + name + ".gif\" alt=\"" + name + "\" title=\"" + name + "\" />";
		}
	}
}
