using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Theme page base for forum pages: the current forum post, the post replied to and the thread,
	/// with the application type fixed to Forum.
	/// </summary>
	public class CSForumThemePage : CSThemePageBase
	{
		public override ApplicationType CurrentApplicationType
		{
			get { return ApplicationType.Forum; }
		}

		/// <summary>
		/// The forum threads of the page's forum (or group), as the site's thread lists query them.
		/// </summary>
		public override CommunityServer.Components.ThreadQuery GetCurrentThreadQuery()
		{
			ForumThreadQuery query = new ForumThreadQuery();
			PopulateCurrentThreadQuery(query);
			query.ForumID = CurrentSection != null ? CurrentSection.SectionID : -1;
			return query;
		}

		public ForumPost CurrentParentPost
		{
			get { return ForumControlUtility.Instance().GetCurrentParentForumPost(this); }
		}

		public Thread CurrentThread
		{
			get { return ForumControlUtility.Instance().GetCurrentThread(this); }
		}
	}
}
