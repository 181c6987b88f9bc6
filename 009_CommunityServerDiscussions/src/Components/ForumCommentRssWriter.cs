/*
 * Builds the RSS channel for a single forum post from the post and its list of posts. The link
 * comes from SiteUrls when the section has no hub, and from ForumUrls' hub post URL otherwise.
 */
using System.Collections.Generic;

using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// ForumCommentRssWriter provides the replies to a forum post in RSS format
	/// </summary>
	public class ForumCommentRssWriter : BaseForumsRssWriter
	{

		protected ForumPost CurrentPost;

		public ForumCommentRssWriter(ForumPost post, List<CommunityServer.Components.Post> posts, Section s, string baseUrl)
			: base(posts, s, baseUrl)
		{
			CurrentPost = post;
		}

		protected override void WriteChannel()
		{
			// Both branches use the post's RSS rendering as the description and the section's
			// default language.
			if (CurrentSection.Hub == null)
				BuildChannel(SiteUrls.Instance().Post(CurrentPost.PostID), CurrentPost.RenderedBody(PostTarget.RSS), CurrentSection.DefaultLanguage);
			else
				BuildChannel(ForumUrls.Instance().HubPost(CurrentSection.Hub.ApplicationKey, CurrentPost.ThreadID, CurrentPost.PostID), CurrentPost.RenderedBody(PostTarget.RSS), CurrentSection.DefaultLanguage);
		}

		protected override string Title
		{
			get
			{
				return CurrentPost.Subject;
			}
		}

		/// <summary>
		/// Left empty, and AllowComments returns false, so feed items get no comment data.
		/// </summary>
		protected override void PostComments(Post p)
		{
		}

		protected override bool AllowComments
		{
			get
			{
				return false;
			}
		}

	}
}
