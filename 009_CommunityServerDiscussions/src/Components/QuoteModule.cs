/*
 * Hooks post pre-rendering so that quote markup in forum post bodies is turned into HTML before
 * display.
 */
namespace CommunityServer.Discussions.Components
{
    using System.Xml;
    using CommunityServer.Components;

    public class QuoteModule : ICSModule
    {
        public QuoteModule()
        {
        }

        public void Init(CSApplication csa, XmlNode node)
        {
            // Subscribes once per Init call; calling Init again would add a second handler and
            // format each post twice.
            csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);
        }

        void csa_PreRenderPost(IContent content, CSPostEventArgs e)
        {
            // Only forum posts are changed, and the edit-post target is skipped, so an edit view
            // gets the body without this conversion.
            if (e.ApplicationType == ApplicationType.Forum && e.Target != PostTarget.EditPost)
            {
                ForumPost post = content as ForumPost;

                if (post != null)
                {
                    Format(post);
                }
            }
        }

        protected void Format(ForumPost post)
        {
            // Rewrites FormattedBody in place.
            post.FormattedBody = Transforms.BBQuoteCodeToHtml(post.FormattedBody);
        }
    }
}
