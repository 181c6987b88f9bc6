/*
 * Hooks the application's pre-render event for posts. For external blog posts that should show an
 * excerpt but have none, it replaces the rendered body with a length-limited, HTML-stripped
 * excerpt followed by a localized read-more link to the post's title URL.
 */
using System.Xml;
using System.Data;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Make different experience for aggregated blogs
	/// </summary>
	public class RollerBlogRules : ICSModule
	{
		/// <summary>
		/// Initialize the module
		/// </summary>
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);
		}

		/// <summary>
		/// Exceprt posts.
		/// </summary>
		private void csa_PreRenderPost(IContent content, CSPostEventArgs e)
		{
			WeblogPost post = content as WeblogPost;
			if (post != null
				&& post.BlogPostType == BlogPostType.Post
				&& post.IsExternal
				&& post.DisplayExcerpt
				&& !post.HasExcerpt)
			{
				post.FormattedBody = string.Format("{0} <a href=\"{1}\">{2}</a>",
					Formatter.RemoveHtml(post.FormattedBody, post.ExcerptSize),
					post.TitleUrl,
					ResourceManager.GetString("roller_ReadMore"));
				// The excerpt is set to the same text, so the post now has an excerpt just like
				// the displayed body.
				post.Excerpt = post.FormattedBody;
			}
		}
	}
}
