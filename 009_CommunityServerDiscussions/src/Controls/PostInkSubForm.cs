/*
 * Saves an ink-edited post as the current user when it is a forum post; other post types are left
 * unsaved.
 */
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class PostInkSubForm : CommunityServer.Controls.PostInkSubForm
	{

		protected override void SavePost(Post post)
		{
			var forumPost = post as ForumPost;
			if (forumPost != null)
				Posts.UpdatePost(forumPost, ForumControlUtility.Instance().GetCurrentCSContext(Page).User.UserID);
		}
	}
}
