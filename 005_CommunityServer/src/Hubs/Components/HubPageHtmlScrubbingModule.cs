/*
 * Hooks into the post pipeline and scrubs the formatted body of hub pages with HtmlScrubber on
 * each pre-update event.
 */
using System.Xml;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
    /// <summary>
    /// Module to scrub HTML of HubPages
    /// </summary>
    public class HubPageHtmlScrubbingModule : ICSModule
    {
        public HubPageHtmlScrubbingModule() 
        {
        }

        #region ICSModule Members

        public void Init(CSApplication csa, XmlNode node)
        {
            csa.PrePostUpdate += new CSPostEventHandler(csa_BeforeProcessPost);
        }

        #endregion

        #region Events

        void csa_BeforeProcessPost(IContent content, CSPostEventArgs e)
        {
            if (e.ApplicationType == ApplicationType.Hub)
            {
                HubPage page = content as HubPage;

                // Deletes are skipped, as are other application types and any content that is not
                // a HubPage.
                if (page != null && e.State != ObjectState.Delete)
                {
                    // Only FormattedBody is cleaned; the page's other fields pass through
                    // unchanged.
                    page.FormattedBody = HtmlScrubber.Clean(page.FormattedBody, false, true);
                }
            }
        }

        #endregion
    }
}
