/*
 * Rewrites a forum post's FormattedBody in place with the output of Transforms.BBcodeToHtml
 * applied to that same body.
 */
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	public class BBcodeToHtmlModule : BaseForumFormattedBodyModule
	{
		public BBcodeToHtmlModule()
		{
		}

		protected override void Format(ForumPost post)
		{
		    post.FormattedBody = Transforms.BBcodeToHtml(post.FormattedBody);
		}

	}
}
