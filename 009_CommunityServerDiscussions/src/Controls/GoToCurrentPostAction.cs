/*
 * Sends the user to a post's own URL. It uses the parameter when that is a ForumPost, and
 * otherwise the current post from context. It builds a hub or non-hub post URL depending on
 * whether the post's section has a Hub, then passes it to LeaveSecureConnection. Nothing happens
 * when no post is found.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Controls;

namespace CommunityServer.Discussions.Controls
{
	public class GoToCurrentPostAction : ActionBase
	{
		public override void Execute(Control sender, object parameter)
		{
			Discussions.Components.ForumPost post = null;

			if (parameter != null && parameter is Discussions.Components.ForumPost)
				post = parameter as Discussions.Components.ForumPost;
			else
				post = ForumControlUtility.Instance().GetCurrentForumPost(this);

			if (post != null)
			{
				string url;
			    if (post.Section.Hub == null)
			        url = Discussions.Components.ForumUrls.Instance().PostPermaLink(post.ThreadID, post.PostID);
			    else 
			        url = Discussions.Components.ForumUrls.Instance().HubPost(post.Section.Hub.ApplicationKey, post.ThreadID, post.PostID);
			    ForumControlUtility.Instance().LeaveSecureConnection(url, Context);
			}
		}
	}
}
