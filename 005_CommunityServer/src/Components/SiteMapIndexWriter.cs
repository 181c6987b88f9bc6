/*
 * Writes a sitemap index by overriding the base writer's hooks. The root is sitemapindex, and each
 * SiteMapItem becomes a sitemap element holding its loc URL and lastmod date. The posts and
 * section go only to the base constructor.
 */
using System.Collections.Generic;
namespace CommunityServer.Components
{
    public class SiteMapIndexWriter : BaseSiteMapWriter
    {
        List<SiteMapItem> items = null;

        public SiteMapIndexWriter(List<SiteMapItem> _items, List<Post> posts, Section s, string baseUrl)
            : base(posts, s, baseUrl)
        {
            items = _items;
        }

        protected override void StartDocument()
        {
            base.WriteStartElement("sitemapindex");
        }

        protected override void BuildItems()
        {
            int index = 1;
            foreach (SiteMapItem item in items )
            {
                // index starts at 1 and rises only when an item is written, so at most 999 items
                // appear. Later items are passed over without output.
                if (index < 1000)
                {
                    StartItem();
                    WriteItem(item);
                    EndItem();
                    index++;
                }
            }
        }

        /// <summary>
        /// Opens each item's sitemap element; EndItem from the base writer follows WriteItem in
        /// BuildItems.
        /// </summary>
        protected override void StartItem()
        {
            base.WriteStartElement("sitemap");
        }

        protected virtual void WriteItem(SiteMapItem item)
        {
            base.WriteStartElement("loc");
            base.WriteString(FormatUrl(item.loc));
            base.WriteEndElement();
            base.WriteStartElement("lastmod");
            base.WriteString(FormatDate(item.lastmod));
            base.WriteEndElement();
        }

        /// <summary>
        /// Returns null for every attachment.
        /// </summary>
        protected override string EnclosureUrl(PostAttachment pa)
        {
            return null;
        }
    }
}
