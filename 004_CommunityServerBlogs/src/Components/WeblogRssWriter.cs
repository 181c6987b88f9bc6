using System.Collections;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Base RSS writer of the blog feeds: the current blog, aggregator bugs, enclosure urls and a
	/// category element per tag of each item.
	/// </summary>
	public abstract class BaseWeblogRssWriter : BaseRssWriter
	{
		public BaseWeblogRssWriter(List<Post> posts, Section weblog, string baseUrl)
			: base(posts, weblog, baseUrl)
		{
		}

		protected Weblog CurrentWeblog
		{
			get { return CurrentSection as Weblog; }
		}

		/// <summary>Items carry a 1x1 image that counts aggregator views, when the blog wants it.</summary>
		protected bool EnableAggBugs
		{
			get { return CurrentWeblog != null && CurrentWeblog.EnableAggBugs; }
		}

		protected override bool UseAggBugs
		{
			get { return EnableAggBugs; }
		}

		protected override string EnclosureUrl(PostAttachment postAttachment)
		{
			return FormatUrl(postAttachment.Url);
		}

		/// <summary>A category element per tag of the post, its domain the blog's page for the tag.</summary>
		protected virtual void AddCategoriesToWriter(Post post)
		{
			WeblogPost wp = post as WeblogPost;
			if (wp == null || !wp.HasCategories)
				return;

			ArrayList categories = WeblogPosts.GetCategoryTags(wp);
			if (categories == null)
				return;
			foreach (CategoryTag tag in categories)
			{
				WriteStartElement("category");
				WriteAttributeString("domain", FormatUrl(BlogUrls.Instance().TagsBrowser(wp.Section.ApplicationKey, new string[] { tag.Name })));
				WriteString(tag.Name);
				WriteEndElement();
			}
		}

		protected override void WriteItem(Post post)
		{
			base.WriteItem(post);
			AddCategoriesToWriter(post);
		}
	}

	/// <summary>
	/// RSS feed of one blog: its entries linked to the blog's pages, excerpts where the post asks
	/// for them, comment feed and comments links where the blog takes comments.
	/// </summary>
	public class WeblogRssWriter : BaseWeblogRssWriter
	{
		public WeblogRssWriter(List<Post> posts, Weblog weblog, string baseUrl)
			: base(posts, weblog, baseUrl)
		{
		}

		protected override string BuildLink(Post post)
		{
			return BlogUrls.Instance().Post(post as WeblogPost, CurrentWeblog);
		}

		protected override void WriteChannel()
		{
			BuildChannel(BlogUrls.Instance().HomePage(CurrentWeblog.ApplicationKey), CurrentWeblog.Description, CurrentWeblog.DefaultLanguage);
		}

		protected override void PostBody(Post post)
		{
			WeblogPost weblogPost = post as WeblogPost;
			if (weblogPost == null)
			{
				base.PostBody(post);
				return;
			}

			string body;
			if (weblogPost.SyndicateExcerpt)
			{
				body = weblogPost.HasExcerpt ? weblogPost.Excerpt : Formatter.RemoveHtml(post.RenderedBody(PostTarget.Syndication), weblogPost.ExcerptSize);
				body = string.Format("{0}...(<a href=\"{1}\">read more</a>)", body, FormatUrl(BuildLink(post)));
			}
			else
				body = weblogPost.RenderedBody(PostTarget.Syndication);

			if (EnableAggBugs)
				body = string.Format("{0}<img src=\"{1}\" width=\"1\" height=\"1\">", body, FormatUrl(Globals.GetSiteUrls().AggView(weblogPost.PostID)));

			WriteElementString("description", body);
		}

		protected override void PostComments(Post post)
		{
			base.PostComments(post);

			WeblogPost wp = post as WeblogPost;
			if (wp == null || CurrentWeblog == null || !AllowComments || !CurrentWeblog.EnableCommentsOverride || wp.IsLocked)
				return;

			if (CurrentWeblog.EnableRssCommentFeedsOverride)
				WriteElementString("wfw", "commentRss", "http://wellformedweb.org/CommentAPI/", FormatUrl(BlogUrls.Instance().RssComments(CurrentWeblog.ApplicationKey, post.PostID)));
			WriteElementString("comments", FormatUrl(BlogUrls.Instance().PostComments(wp, CurrentWeblog)));
		}
	}

	/// <summary>RSS feed of the posts of all blogs (or of one blog group).</summary>
	public class AggregateRssWriter : WeblogRssWriter
	{
		protected Group CurrentGroup;

		public AggregateRssWriter(List<Post> posts, Group group, string baseUrl)
			: base(posts, null, baseUrl)
		{
			CurrentGroup = group;
		}

		protected override string Title
		{
			get { return CurrentGroup != null ? Globals.HtmlDecode(CurrentGroup.Name) : CSContext.Current.SiteSettings.SiteName; }
		}

		protected override string BuildLink(Post post)
		{
			WeblogPost wp = post as WeblogPost;
			return BlogUrls.Instance().Post(wp, wp.Weblog);
		}

		protected override void WriteChannel()
		{
			if (CurrentGroup != null)
				BuildChannel(BlogUrls.Instance().GroupHome(CurrentGroup.GroupID), CurrentGroup.Description);
			else
				BuildChannel(BlogUrls.Instance().Home, CSContext.Current.SiteSettings.SiteDescription);
		}

		protected override void PostBody(Post post)
		{
			WeblogPost wp = post as WeblogPost;
			if (wp == null || !wp.SyndicateExcerpt)
			{
				WriteElementString("description", post.RenderedBody(PostTarget.Syndication));
				return;
			}
			string body = wp.HasExcerpt ? wp.Excerpt : Formatter.RemoveHtml(post.RenderedBody(PostTarget.Syndication), wp.ExcerptSize);
			WriteElementString("description", string.Format("{0}...(<a href=\"{1}\">read more</a>)", body, FormatUrl(BuildLink(post))));
		}
	}
}
