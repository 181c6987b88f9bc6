/*
 * Hooks into the application's pre-update event so that, when site settings enable censorship, a
 * weblog post's formatted body, subject, excerpt and submitter name pass through the censor
 * transform before being saved. Init must run to attach the handler. After that, every weblog
 * update that is not a delete goes through csa_BeforeProcessPost, and other content passes through
 * unchanged.
 */
using System.Xml;

using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Censors weblog posts before they are updated.
	/// </summary>
	public class CensorModule : ICSModule
	{
		public CensorModule()
		{

		}

		public void Init( CSApplication csa, XmlNode node )
		{
            csa.PrePostUpdate += new CommunityServer.Components.CSPostEventHandler(csa_BeforeProcessPost);
		}

        private void csa_BeforeProcessPost(IContent content, CSPostEventArgs e)
        {
            if (e.ApplicationType == ApplicationType.Weblog && e.State != ObjectState.Delete)
            {
                WeblogPost post = content as WeblogPost;
                
                if (post != null)
                {
                    if (CSContext.Current.SiteSettings.EnableCensorship)
                    {
                        post.FormattedBody = Transforms.CensorPost(post.FormattedBody);
                        post.SetSubjectRaw(Transforms.CensorPost(post.Subject));
                        post.Excerpt = Transforms.CensorPost(post.Excerpt);
                        post.SubmittedUserName = Transforms.CensorPost(post.SubmittedUserName);
                    }
                }
            }
        }
	}
}
