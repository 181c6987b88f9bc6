/*
 * Registers a module that rewrites weblog posts and articles with the section's text tokens before
 * they are saved. Init hooks the pre-process post event. The handler filters by application type,
 * post type and object state. WalkTokens then applies each token's FormatText in list order, and
 * each token's output becomes the next token's input.
 */
using System.Collections;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Components
{
	public class PostandArticleTokens : ICSModule
	{
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PreProcessPost += new CSPostEventHandler(csa_PreProcessPost);
		}
	
		private void csa_PreProcessPost(IContent content, CSPostEventArgs e)
		{
			if(e.ApplicationType == ApplicationType.Weblog)
			{
				WeblogPost post = content as WeblogPost;
			
				if(post != null)
				{
					if(post.BlogPostType == BlogPostType.Post || post.BlogPostType == BlogPostType.Article)
					{
						// Posts being deleted are skipped, so only posts in other states get their
						// body and excerpt rewritten.
						if(e.State != ObjectState.Delete)
						{
							ArrayList tokens = TextTokens.GetTokens(post.SectionID);

							// A section with no tokens leaves both texts untouched.
							if(tokens != null && tokens.Count > 0)
							{
								post.FormattedBody = WalkTokens(tokens,post.FormattedBody);
								post.Excerpt = WalkTokens(tokens,post.Excerpt);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks all the tokens and passes changes the text
		/// </summary>
		/// <param name="tokens"></param>
		/// <param name="text"></param>
		/// <returns></returns>
		private string WalkTokens(ArrayList tokens, string text)
		{
			// Null or empty text is returned unchanged, so an empty excerpt stays empty and no
			// token sees it.
			if(Globals.IsNullorEmpty(text))
				return text;

			foreach(TextToken token in tokens)
			{
				text = token.FormatText(text);
			}
			return text;
		}
	}
}
