/*
 * When registered, hooks PrePostUpdate so that gallery image posts being created or updated are
 * altered before processing. Their formatted body is cleaned by HtmlScrubber and their excerpt is
 * HTML-encoded.
 */
using System.Web;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
    public class HtmlScrubberModule : ICSModule
    {
        public HtmlScrubberModule()
        {}
        public void Init(CSApplication csa, XmlNode node)
        {
            csa.PrePostUpdate += new CSPostEventHandler(csa_BeforeProcessPost);
        }

        private void csa_BeforeProcessPost(IContent content, CSPostEventArgs e)
        {
            if (e.ApplicationType == ApplicationType.Gallery)
            {
                if (e.State == ObjectState.Create || e.State == ObjectState.Update)
                {
                    // Other application types, other object states, and gallery posts that are not
                    // images pass through unchanged.
                    GalleryPost p = content as GalleryPost;
                    if (p != null && p.GalleryPostType == GalleryPostType.Image)
                    {
                        p.FormattedBody = HtmlScrubber.Clean(p.FormattedBody, true, true);

                        // The excerpt is encoded rather than scrubbed, so any markup in it shows
                        // as literal text.
                        p.Excerpt = Globals.HtmlEncode(p.Excerpt);
                    }
                }
            }
        }
    }
}
