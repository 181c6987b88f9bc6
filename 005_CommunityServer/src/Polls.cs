/*
 * Static entry points for polls that pass straight through to the common data provider.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using CommunityServer;
using CommunityServer.Components;


namespace CommunityServer
{
	public class Polls
	{
		public static PollSummary GetPoll(Post post)
		{
			CommonDataProvider dp = CommonDataProvider.Instance();

			// The provider receives a summary built from the post and returns the poll summary it
			// fills.
			return dp.GetPoll(new PollSummary(post));
		}

		public static void Vote(int postID, int userID, string selection)
		{
			CommonDataProvider dp = CommonDataProvider.Instance();

			dp.Vote(postID, userID, selection);
		}
	}
}
