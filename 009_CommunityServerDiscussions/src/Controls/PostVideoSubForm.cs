using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Controls;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Represents the video portion of the post editor
    /// </summary>
    public class PostVideoSubForm : CommunityServer.Controls.PostVideoSubForm
    {
        /// <summary>
        /// Video is offered only to users with the Video permission on the current forum, and only for a
        /// new thread, not for a reply to a parent post.
        /// </summary>
        protected override bool EnableSubForm(Section section, Post post)
        {
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
            return Permissions.ValidatePermissions(ForumControlUtility.Instance().GetCurrentForum(this),
                                                   Permission.Video,
                                                   csContext.User)
                   && (ForumControlUtility.Instance().GetCurrentParentForumPost(this) == null);
        }
    }
}
