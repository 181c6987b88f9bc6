/*
 * Renders a localized attachment line with a link for a forum post, and writes nothing when there
 * is no post or it has no attachment. Only the post ID is kept in view state, so on a postback the
 * post is reloaded by ID for the current user. Its attachment record is fetched at render time if
 * it is not already loaded.
 */
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.ControlPanel.Controls
{
    public class ForumPostAttachment : WebControl
    {
        /// <summary>
        /// Format string in which {0} is the attachment URL and {1} the file name, after a
        /// localized label.
        /// </summary>
        private string attachment = CommunityServer.Components.ResourceManager.GetString("PostFlatView_Attachment") + "<a href=\"{0}\">{1}</a>";
        ForumPost post = null;

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {

            if (Post == null || !Post.HasAttachment)
            {
                return;
            }

            if (Post.Attachment == null)
            {
                // Fetched only when not already loaded, and stored back on the post.
                Post.Attachment = CommunityServer.Components.PostAttachments.GetPostAttachtment(Post.PostID);
            }

            writer.Write(attachment, Post.Attachment.Url, Post.AttachmentFilename);
        }


        public ForumPost Post
        {
            get
            {
                // Reloaded from the view-state ID at most once per request while the post exists;
                // later reads use the cached field.
                if (post == null)
                {
                    object o = ViewState["Post"];
                    if (o != null)
                    {
                        int postId = (int)o;
                        post = Posts.GetPost(postId, CSContext.Current.User.UserID, false);
                    }
                }
                return post;
            }
            set
            {
                post = value;
                // Setting null also removes the stored ID, so a later postback does not reload the
                // previous post.
                if (post != null)
                {
                    ViewState["Post"] = post.PostID;
                }
                else
                {
                    ViewState.Remove("Post");
                }
            }
        }
    }
}
