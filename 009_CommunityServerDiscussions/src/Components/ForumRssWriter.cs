/*
 * Writes the RSS feed for one forum. The channel links to the forum page, and each item gets a
 * comments link to the post plus a wfw:commentRss link to that post's comment feed.
 */
using System.Web;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	public class ForumRssWriter : BaseForumsRssWriter
	{
        protected int ForumID;

		public ForumRssWriter(System.Collections.Generic.List<CommunityServer.Components.Post> posts, Section s, string baseUrl ) : base(posts, s, baseUrl)
		{
			ForumID = s.SectionID;
		}


		protected override void WriteChannel()
		{
			BuildChannel(ForumUrls.Instance().Forum(ForumID), this.CurrentSection.Description, this.CurrentSection.DefaultLanguage);
		}

		protected override bool AllowComments
		{
			get {return false;}
		}

		protected override void PostComments (Post p)
		{
			base.PostComments(p);
			CSContext context = CSContext.Current;
			WriteElementString("comments", FormatUrl(SiteUrls.Instance().Post(p.PostID)));
			var url = FormatUrl(ForumUrls.Instance().CommentRss(p.SectionID, p.PostID));
			// On user token requests, the comment feed URL is passed through
			// FormatUrlWithUserNameToken with the current user before writing; otherwise the plain
			// formatted URL is written.
			if (!context.IsUserTokenRequest)
				WriteElementString("wfw:commentRss", url);
			else
				WriteElementString("wfw:commentRss", SiteUrls.FormatUrlWithUserNameToken(url, context.User));
		}
	}
}
