/*
 * Writes an RSS channel whose header describes either a single wiki page or a whole wiki, followed
 * by one item per page revision. The revisions, wiki and base URL go to the base writer, and only
 * the optional page is kept here. The base writer drives output by calling WriteChannelInfo and
 * then WriteItems.
 */
using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
    /// <summary>
    /// Writes an RSS feed of page revisions for a wiki or for a single page.
    /// </summary>
    public class WikiRssWriter : BaseWikiRssWriter
    {
        protected Page _page;

        public WikiRssWriter(ICollection revisions, Wiki wiki, Page page, string baseUrl)
            : base(revisions, wiki, baseUrl)
        {
            _page = page;
        }

        /// <summary>
        /// When a page is supplied, only the title and link switch to that page. The description
        /// always comes from the wiki, and the language is fixed to "en-US".
        /// </summary>
        protected override void WriteChannelInfo()
        {
            // the channel describes the page when one is given, otherwise the wiki
            if (_page == null)
            {
                WriteElementString("title", Globals.HtmlDecode(CurrentWiki.Name));
                WriteElementString("link", FormatUrl(WikiUrls.Instance().View(CurrentWiki)));
            }
            else
            {
                WriteElementString("title", Globals.HtmlDecode(_page.Title));
                WriteElementString("link", FormatUrl(WikiUrls.Instance().View(_page)));
            }

            WriteElementString("description", CurrentWiki.Description);
            WriteElementString("dc:language", "en-US");
            WriteElementString("generator", SiteStatistics.CommunityServerVersionVersionInfo);
        }

        protected override void WriteItems()
        {
            foreach (PageRevision revision in items)
            {
                WriteStartElement("item");

                WriteElementString("title", Globals.HtmlDecode(revision.Title));
                WriteElementString("link", FormatUrl(WikiUrls.Instance().View(revision)));
                // The date is converted to UTC and formatted with the "r" pattern, which gives RFC
                // 1123 text ending in "GMT", as RSS pubDate expects.
                WriteElementString("pubDate", revision.LastModifiedDate.ToUniversalTime().ToString("r"));

                // The guid is "baseGuid:revisionId", so revision 42 gives "<base>:42". Because
                // this is not a URL, isPermaLink is set to false.
                WriteStartElement("guid");
                WriteAttributeString("isPermaLink", "false");
                WriteString(string.Format("{0}:{1}", _baseGuid, revision.ID));
                WriteEndElement();

                WriteElementString("dc:creator", Globals.HtmlDecode(revision.User.DisplayName));
                WriteElementString("description", GenerateBody(revision));

                WriteEndElement();
            }
        }
    }
}
