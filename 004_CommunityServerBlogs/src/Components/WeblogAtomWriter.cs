/*
 * Supplies the blog-specific parts of an Atom feed to BaseWeblogAtomWriter. The channel title,
 * description and home page come from CurrentWeblog, and entry links come from BlogUrls.Post. The
 * home, self and enclosure urls are passed through FormatUrl.
 */
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>Atom feed of one blog (WeblogAtomHandler): entries linked to the blog's own pages.</summary>
	public class WeblogAtomWriter : BaseWeblogAtomWriter
	{
		public WeblogAtomWriter(List<Post> posts, Section section, string baseUrl)
			: base(posts, section, baseUrl)
		{
		}

		protected override string BuildLink(Post post)
		{
			// The as cast gives null for a post that is not a WeblogPost.
			return BlogUrls.Instance().Post(post as WeblogPost, CurrentWeblog);
		}

		protected override string HomeLink
		{
			get { return FormatUrl(BlogUrls.Instance().HomePage(CurrentWeblog.ApplicationKey)); }
		}

		protected override string SelfUrl
		{
			get { return FormatUrl(BlogUrls.Instance().Atom(CurrentWeblog.ApplicationKey)); }
		}

		protected override void WriteChannel()
		{
			BuildChannel(CurrentWeblog.Name, HomeLink, CurrentWeblog.Description);
		}

		protected override string EnclosureUrl(PostAttachment pa)
		{
			return FormatUrl(pa.Url);
		}
	}
}
