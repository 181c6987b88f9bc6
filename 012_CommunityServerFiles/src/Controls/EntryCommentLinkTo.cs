using System.Web.UI;
using CommunityServer.Files.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI.WebControls;

namespace CommunityServer.Files.Controls
{
    /// <summary>
    /// Possible link values for an EntryComment.
    /// </summary>
    public enum EntryCommentLinkTo
    {
        /// <summary>
        /// Links the user to the profile of the EntryComment author.
        /// </summary>
        User,
        /// <summary>
        /// Links the user to the EntryComment page.
        /// </summary>
        Comment,
        /// <summary>
        /// Generates no hyperlink for the post.  This is the default.
        /// </summary>
        Nothing
    }
}
