using System.Web;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Discussions.Controls {
	public class PostPollSubForm : CommunityServer.Controls.PostPollSubForm {

		// Poll_Add is a piggyback permission. It doesn't exist on it's own. So we check if the user can edit the post and
		// then tack on this permission
		protected override bool EnableSubForm(Section section, Post post) {
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			return Permissions.ValidatePermissions(ForumControlUtility.Instance().GetCurrentForum(this), Permission.Forum_Post_EditAnyPost, csContext.User) && ForumControlUtility.Instance().GetCurrentParentForumPost(this) == null;
		}
	}
} // CommunityServer.Discussions.Controls
