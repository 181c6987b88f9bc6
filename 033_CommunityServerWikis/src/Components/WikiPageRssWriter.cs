/*
 * Writes an RSS feed of wiki page revisions, optionally headed by the live version of one page.
 * The base writer supplies the revision collection, the wiki and the base URL, and this class
 * overrides the channel header and the item output. When a page is given, the channel title and
 * link point at that page, and the page itself is written as the first item ahead of the revision
 * items.
 */
using System;
using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
    public class WikiPageRssWriter : BaseWikiRssWriter
    {
        /// <summary>
        /// Optional; when null the feed describes the whole wiki and has no leading page item.
        /// </summary>
        protected Page _page;

        public WikiPageRssWriter(ICollection revisions, Wiki wiki, Page page, string baseUrl)
            :base(revisions, wiki, baseUrl)
        {
            _page = page;
        }

        protected override void WriteChannelInfo()
        {
            if (_page == null)
            {
                this.WriteElementString("title", Globals.HtmlDecode(CurrentWiki.Name));
                this.WriteElementString("link", FormatUrl(WikiUrls.Instance().View(CurrentWiki)));
            }
            else
            {
                this.WriteElementString("title", Globals.HtmlDecode(_page.Title));
                this.WriteElementString("link", FormatUrl(WikiUrls.Instance().View(_page)));
            }

            // The description always comes from the wiki, even when the channel is titled after a
            // single page.
            this.WriteElementString("description", CurrentWiki.Description);
            this.WriteElementString("dc:language", "en-US");
            this.WriteElementString("generator", SiteStatistics.CommunityServerVersionVersionInfo);
        }

        protected override void WriteItems()
        {
            if (_page != null)
                WritePageItem();

            foreach (PageRevision revision in items)
            {
                WriteStartElement("item");
                this.WriteElementString("title", Globals.HtmlDecode(revision.Title));
                this.WriteElementString("link", FormatUrl(WikiUrls.Instance().View(revision)));
                // Dates are converted to UTC and formatted with "r", the RFC 1123 pattern used for
                // RSS dates.
                this.WriteElementString("pubDate", revision.LastModifiedDate.ToUniversalTime().ToString("r"));
                WriteStartElement("guid");
                this.WriteAttributeString("isPermaLink", "false");
                // The guid is the base guid and the revision ID joined by a colon. It is marked as
                // not a permalink so readers treat it only as an identifier.
                this.WriteString(String.Format("{0}:{1}", _baseGuid, revision.ID));
                this.WriteEndElement();
                this.WriteElementString("dc:creator", Globals.HtmlDecode(revision.User.DisplayName));
                this.WriteElementString("comments", FormatUrl(WikiUrls.Instance().Comments(revision.Page)));
                this.WriteElementString("description", GenerateBody(revision));
                this.WriteEndElement();
            }

        }

        protected virtual void WritePageItem()
       {
            WriteStartElement("item");
            this.WriteElementString("title", Globals.HtmlDecode(_page.Title));
            this.WriteElementString("link", FormatUrl(WikiUrls.Instance().View(_page)));
            this.WriteElementString("pubDate", _page.LastModifiedDate.ToUniversalTime().ToString("r"));
            WriteStartElement("guid");
            this.WriteAttributeString("isPermaLink", "false");
            this.WriteString(String.Format("{0}:{1}", _baseGuid, _page.ID));
            this.WriteEndElement();
            this.WriteElementString("dc:creator", Globals.HtmlDecode(_page.User.DisplayName));
            this.WriteElementString("comments", FormatUrl(WikiUrls.Instance().Comments(_page)));

            string tags = "";
            if (_page.Tags != null && _page.Tags.Length > 0)
                tags = string.Join(", ", _page.Tags);

            // Wraps the live page in a PageRevision built from its fields, so GenerateBody renders
            // it the same way as stored revisions. Tags are passed as one comma-separated string,
            // which is empty when the page has none.
            this.WriteElementString("description", GenerateBody(new PageRevision(_page.ID, _page.ID, _page.UserID, _page.Title, _page.PageKey, _page.Body, _page.FormattedBody, tags, _page.LastModifiedDate, 0)));
            this.WriteEndElement();
        }

    }
}
