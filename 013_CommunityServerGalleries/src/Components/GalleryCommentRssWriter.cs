/*
 * Builds the RSS channel for the comments on one gallery picture. The base writer takes the
 * comment posts. This subclass supplies the picture's link, a description with HTML removed and
 * the picture's subject as the title. PostComments is overridden with an empty body.
 */
using System.Collections.Generic;

using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	public class GalleryCommentRssWriter : BaseGalleryRssWriter
	{
		protected GalleryPost CurrentPost;

		public GalleryCommentRssWriter(GalleryPost post, List<Post> posts, Gallery g, string baseUrl)
            : base(posts, g, baseUrl)
		{
			CurrentPost = post;
		}

		protected override void WriteChannel()
		{
            // The excerpt is used when there is one; otherwise the body is rendered for the feed
            // target. Either way, Formatter.RemoveHtml strips the HTML with a limit of 250.
            string description = CurrentPost.HasExcerpt ? CurrentPost.Excerpt : CurrentPost.RenderedBody(PostTarget.Feed);
            description = Formatter.RemoveHtml(description, 250);
            BuildChannel(GalleryUrls.Instance().ViewPicture(CurrentPost.Section.ApplicationKey, CurrentPost), description, CurrentGallery.DefaultLanguage);
		}

		protected override string Title
		{
			get { return CurrentPost.Subject; }
		}


        protected override void PostComments(Post p)
        {}
	}
}
