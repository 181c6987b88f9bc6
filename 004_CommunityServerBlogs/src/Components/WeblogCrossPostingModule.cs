/*
 * After a post is updated, cross-posts weblog entries of type Post or Article, but only when
 * cross-posting is enabled both in the weblog configuration and on the post itself. Init
 * subscribes the handler to PostPostUpdate, and the event's State is passed through to
 * CrossPostingProxy.CrossPost.
 */
using System.Xml;

using CommunityServer;
using CommunityServer.Components;

using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Components
{
	public class WeblogCrossPostingModule : ICSModule
	{
		public WeblogCrossPostingModule()
		{
		}

		#region ICSModule Members

		public void Init(CommunityServer.Components.CSApplication csa, System.Xml.XmlNode node)
		{
			csa.PostPostUpdate += new CommunityServer.Components.CSPostEventHandler(csa_PostPostUpdate);
		}

		private void csa_PostPostUpdate(IContent content, CSPostEventArgs e)
		{
			if(e.ApplicationType == ApplicationType.Weblog)
			{
				WeblogPost post = content as WeblogPost;
				if(post != null)
				{
					if(post.BlogPostType == BlogPostType.Post
						|| post.BlogPostType == BlogPostType.Article)
					{
						if(WeblogConfiguration.Instance().EnableCrossPosting 
							&& post.EnableCrossPosting)
						{
							CrossPostingProxy.CrossPost(post,e.State);
						}
					}
				}
			}
			
		}

		#endregion
	}
}
