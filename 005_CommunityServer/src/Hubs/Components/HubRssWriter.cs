/*
 * Writes an RSS feed for a hub section from either regular posts or search index results. When the
 * second constructor receives index results, Build writes them through this class's WriteItem.
 * Otherwise each Post goes through BaseRssWriter.WriteItem. The stylesheet uses the hub theme's
 * rss.xsl when that file exists on disk. The channel uses the hub's home page and the hub's
 * default language.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using System.Diagnostics;
using CommunityServer;
using System.IO;

namespace CommunityServer.Hubs.Components
{
    public class HubRssWriter : BaseRssWriter
    {
        /// <summary>
        /// Null selects the Post path in Build.
        /// </summary>
        List<IndexPost> _indexPosts = null;

        public HubRssWriter(List<Post> posts, Section s, string baseUrl)
            : base(posts, s, baseUrl)
        {
        }

        public HubRssWriter(List<Post> posts, List<IndexPost> indexPosts, Section s, string baseUrl)
            : base(posts, s, baseUrl)
        {
            _indexPosts = indexPosts;
        }

        protected override void Build()
        {
            if (!Globals.IsNullorEmpty(StyleSheet))
            {
                WriteStyleSheet(StyleSheet);
            }

            StartDocument();
            SetNamespaces();
            StartChannel();

            WriteChannel();

            // A non-null list wins even when it is empty. In that case the posts are ignored and
            // the channel has no items.
            if (_indexPosts != null)
            {
                foreach (IndexPost p in _indexPosts)
                {
                    StartItem();
                    WriteItem(p);
                    EndItem();
                }
            }
            else
            {
                foreach (Post p in posts)
                {
                    StartItem();
                    // The base call writes the full Post item, including comment count and
                    // enclosures.
                    base.WriteItem(p);
                    EndItem();
                }
            }

            EndChannel();
            EndDocument();
        }
        protected void WriteItem(IndexPost p)
        {
            this.WriteElementString("title", Globals.HtmlDecode(p.Title));
            this.WriteElementString("link", FormatUrl(BuildLink(p)));
            // Dates use the same UTC RFC 1123 format as BaseRssWriter.WritePubDate.
            this.WriteElementString("pubDate", p.PostDate.ToUniversalTime().ToString("r"));

            this.WriteStartElement("guid");
            this.WriteAttributeString("isPermaLink", "false");
            // The site key is read from the current context for every item rather than cached
            // once.
            this.WriteString(string.Format("{0}:{1}", CSContext.Current.SiteSettings.PublicSiteKey.ToString(), p.PostID));
            this.WriteEndElement();

            this.WriteElementString("dc:creator", p.UserName);

            // The stored FormattedBody is written as the description, with no RenderedBody call.
            this.WriteElementString("description", p.FormattedBody);
        }

        protected override void WriteStyleSheet(string path)
        {
            Debug.Assert(path != null);
            string styleSheetXsl = string.Empty;

            if (this.CurrentHub != null)
            {
                // For example, themes location T and hub theme X give "THubs/X/rss.xsl".
                styleSheetXsl = string.Format("{0}Hubs/{1}/rss.xsl", SiteUrls.Instance().Locations["themes"], CurrentHub.Theme);
            }

            CSContext cntx = CSContext.Current;
            // When the hub file is missing, the stylesheet falls back to the path passed in by the
            // base class.
            if (File.Exists(cntx.MapPath(styleSheetXsl)))
            {
                string linkPath = Globals.FullPath(BaseUrl, styleSheetXsl);
                // The styleElement format string is filled in with the absolute link built from
                // BaseUrl.
                this.WriteRaw(String.Format(styleElement, linkPath));
            }
            else
            {
                base.WriteStyleSheet(path);
            }
        }

        protected override void WriteChannel()
        {
            // When there is no current section, no channel metadata is written and the items
            // follow channel directly.
            if (base.CurrentSection != null)
            {
                BuildChannel(HubUrls.Instance().HomePage(this.CurrentSection.ApplicationKey), CurrentSection.Description, CurrentHub.DefaultLanguage);
            }
        }

        protected override string BuildLink(Post p)
        {
            return SiteUrls.Instance().Post(p.PostID);
        }

        protected string BuildLink(IndexPost p)
        {
            return p.Url;
        }

        protected override string EnclosureUrl(PostAttachment pa)
        {
            return pa.Url;
        }

        protected Hub CurrentHub
        {
            get
            {
                // The as cast yields null when the current section is not a Hub.
                return this.CurrentSection as Hub;
            }
        }
    }
}
