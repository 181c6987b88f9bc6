/*
 * CS module that sends trackback notifications after a weblog post is saved. Init subscribes to
 * PostPostUpdate. The handler passes a post to TrackBackNotificationProxy.Track only if it is of
 * type Normal or Article, is not being deleted, is enabled and has trackbacks allowed.
 */
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace QuariFen.CommunityServerStuff.Modules
{
    public class TrackbackModule : ICSModule
    {
        public TrackbackModule()
        { }

        public void Init(CSApplication csa, System.Xml.XmlNode node)
        {
            // The handler runs after each post update.
            csa.PostPostUpdate += new CSPostEventHandler(csa_AfterProcessPost);
        }

        private void csa_AfterProcessPost(IContent content, CSPostEventArgs e)
        {
            if (e.ApplicationType == ApplicationType.Weblog)
            {
                WeblogPost post = content as WeblogPost;
                if (post != null)
                {
                    if ((post.BlogPostType == BlogPostType.Normal) || (post.BlogPostType == BlogPostType.Article))
                    {
                        // Deletions, disabled posts and posts whose weblog rejects trackbacks send
                        // no notification.
                        if ((e.State != ObjectState.Delete)
                            && post.IsPostEnabled
                            && (post.Weblog.ValidateTrackBacks(post)))
                        {
                            QuariFen.CommunityServerStuff.Proxies.TrackBackNotificationProxy.Track(post, true);
                        }
                    }
                }
            }
        }
    }
}
