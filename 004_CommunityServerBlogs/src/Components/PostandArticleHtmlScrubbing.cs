/*
 * Hooks the pre-update event so that weblog posts and articles have their formatted body and
 * excerpt passed through HtmlScrubber.Clean before the update continues. Other application types,
 * other post types and updates in the UpdateNoSideEffects state are left untouched.
 */
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	public class PostandArticleHtmlScrubbing : ICSModule
	{
		public PostandArticleHtmlScrubbing()
		{
		}

		#region ICSModule Members
		public void Init( CSApplication csa, XmlNode node )
		{
			//when Posts & Articles are created or updated, they are cleaned
			csa.PrePostUpdate += new CSPostEventHandler( csa_BeforeProcessPost );
		}

		#endregion


		private void csa_BeforeProcessPost( IContent content, CSPostEventArgs e )
		{
			if( e.ApplicationType == ApplicationType.Weblog )
			{
				WeblogPost post = content as WeblogPost;
				if( post != null && (post.BlogPostType == BlogPostType.Post || post.BlogPostType == BlogPostType.Article) )
				{
					if( e.State != ObjectState.UpdateNoSideEffects )
					{
						post.FormattedBody = HtmlScrubber.Clean( post.FormattedBody, false, true );
						post.Excerpt = HtmlScrubber.Clean( post.Excerpt, false, true );
					}
				}
			}
		}
	}
}
