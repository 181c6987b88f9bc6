/*
 * Builds the HTML head section from per-request state. Static Add methods collect the title, meta
 * tags, link tags, style sheets, feed auto-discovery links and raw blocks in HttpContext.Items
 * under fixed keys. Render writes them in a fixed order and fills gaps from SiteSettings. When the
 * page has no server-side head, the control writes its own head and title tags. Otherwise it adds
 * only the inner tags and sets the page title during PreRender. The Add methods have to run before
 * Render, because Render reads Items only once, when it writes the output.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Head control
    /// </summary>
    [
    ParseChildren(false),
    PersistChildren(true)
    ]
    public class Head : System.Web.UI.Control
    {
        /// <summary>
        /// Format strings and Items keys shared by the static Add methods, which write the entries,
        /// and the Render methods, which read them back.
        /// </summary>
        private static readonly string metaFormat = "<meta name=\"{0}\" content=\"{1}\" />";
        private static readonly string titleKey = "CommunityServer.Controls.Title.Value";
        private static readonly string metaKey = "CommunityServer.Controls.MetaTags";
        private static readonly string autoDiscoveryKey = "CommunityServer.Controls.AutoDiscovery";
        private static readonly string styleKey = "CommunityServer.Controls.StyleTags";
        private static readonly string styleFormat = "<link rel=\"stylesheet\" href=\"{0}\" type=\"text/css\" media=\"{1}\" />";
        private static readonly string autoDiscoveryLink = "<link rel=\"alternate\" type=\"application/{0}+xml\" title=\"{1}\" href=\"{2}\"  />";
        private static readonly string linkFormat = "<link rel=\"{0}\" href=\"{1}\" />";
        private static readonly string linkKey = "CommunityServer.Controls.LinkTags";
        private static readonly string rawContentKey = "CommunityServer.Controls.RawHeaderContent";

        /// <summary>
        /// Set the page's HEAD section title and informs the container Head control (if applicable)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A title set directly on the page wins. Otherwise the title comes from Items, then
            // from the site name, with any HTML removed.
            if (Page.Header != null && string.IsNullOrEmpty(Page.Header.Title))
            {
                string title = Context.Items[titleKey] as string;
                if (Globals.IsNullorEmpty(title))
                    title = CSContext.Current.SiteSettings.SiteName;

                Page.Header.Title = CommunityServer.Components.Formatter.RemoveHtml(title);
            }
        }

        /// <summary>
        /// Renders the head section to a control writer
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            SiteSettings settings = CSContext.Current.SiteSettings;

            // With no server-side head, this control writes the head element and title itself and
            // closes the element at the end.
            if (Page.Header == null)
            {
                writer.WriteLine(Environment.NewLine + "<head>");
                RenderTitle(settings, writer);
            }

            // Output order: meta tags, link tags, style sheets, favicon, feed links, declared
            // child content, the site's additional header, then raw blocks.
            RenderMetaTags(settings, writer);
            RenderLinkTags(settings, writer);
            RenderStyleSheets(writer);
            RenderFavicon(writer);
            RenderAutoDiscoverySyndication(writer);

            base.Render(writer);

            RenderAdditionHeader(settings, writer);

            RenderRawContent(writer);
           
            if (Page.Header == null)
                writer.WriteLine("</head>");
        }
        

        /// <summary>
        /// Renders the favicon
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void RenderFavicon(HtmlTextWriter writer)
        {
            writer.WriteLine("<link rel=\"shortcut icon\" type=\"image/ico\" href=\"{0}\" />", Globals.EnsureHtmlEncoded(Globals.GetSiteUrls().Favicon));
        }

        /// <summary>
        /// Renders the additional Raw header information, if any
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="writer"></param>
        protected virtual void RenderAdditionHeader(SiteSettings settings, HtmlTextWriter writer)
        {
            // The site setting's additional header is written as is, without encoding.
            if (!Globals.IsNullorEmpty(settings.RawAdditionalHeader))
                writer.WriteLine(settings.RawAdditionalHeader);
        }

        /// <summary>
        /// Renders the page Auto-discovery links
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void RenderAutoDiscoverySyndication(HtmlTextWriter writer)
        {
            // Entries are already formatted link tags, deduplicated when they were added.
            ArrayList links = Context.Items[autoDiscoveryKey] as ArrayList;
            if (links != null && links.Count > 0)
            {
                foreach (string autoDiscovery in links)
                {
                    writer.WriteLine(autoDiscovery);
                }
            }
        }


        /// <summary>
        /// Render the CSS includes for the page
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void RenderStyleSheets(HtmlTextWriter writer)
        {
            // Three passes over the same queue group the sheets by position. Within one position
            // they keep the order in which they were added.
            RenderStyleSheets(writer, StyleRelativePosition.Beginning);
            RenderStyleSheets(writer, StyleRelativePosition.Middle);
            RenderStyleSheets(writer, StyleRelativePosition.End);
        }

        protected virtual void RenderStyleSheets(HtmlTextWriter writer, StyleRelativePosition position)
        {
            Queue list = Context.Items[styleKey] as Queue;
            if (list != null && list.Count > 0)
            {
                IEnumerator i = list.GetEnumerator();
                while (i.MoveNext())
                {
                    StyleQueueItem item = (StyleQueueItem) i.Current;
                    if(item.Position == position)
                        writer.WriteLine(item.StyleTag);
                }
            }
        }


        /// <summary>
        /// Renders meta tags for the page
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="writer"></param>
        protected virtual void RenderMetaTags(SiteSettings settings, HtmlTextWriter writer)
        {
            NameValueCollection metaTags = Context.Items[metaKey] as NameValueCollection;
            if (metaTags == null)
                metaTags = new NameValueCollection();

            // Description and keywords fall back to the site settings only when no page-specific
            // value was added. A collection created here is local and is not stored back in Items.
            if (Globals.IsNullorEmpty(metaTags["description"]) && !Globals.IsNullorEmpty(settings.SearchMetaDescription))
                metaTags["description"] = settings.SearchMetaDescription;

            if (Globals.IsNullorEmpty(metaTags["keywords"]) && !Globals.IsNullorEmpty(settings.SearchMetaKeywords))
                metaTags["keywords"] = settings.SearchMetaKeywords;

            // GENERATOR is set on every render and replaces any value added under that key.
            metaTags["GENERATOR"] = SiteStatistics.CommunityServerVersionVersionInfo;

            foreach (string key in metaTags.Keys)
            {
                // Values are HTML-encoded; keys are written as they were added.
                writer.WriteLine(metaFormat, key, Globals.EnsureHtmlEncoded(metaTags[key]));
            }
        }

        /// <summary>
        /// Renders Link tags for the page. This is the lowest level build method
        /// that can be overrided to provide specific link rendering
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="writer"></param>
        protected virtual void RenderLinkTags(SiteSettings settings, HtmlTextWriter writer)
        {
            // Each rel has one href, because AddLinkTag replaces a rel that was already added.
            NameValueCollection linkTags = Context.Items[linkKey] as NameValueCollection;
            if (linkTags == null)
                linkTags = new NameValueCollection();

            foreach (string key in linkTags.Keys)
            {
                writer.WriteLine(linkFormat, key, Globals.EnsureHtmlEncoded(linkTags[key]));
            }
        }


        /// <summary>
        /// Renders <title></title> tags
        /// </summary>		
        protected virtual void RenderTitle(SiteSettings settings, HtmlTextWriter writer)
        {
            // Same lookup as OnPreRender: the Items title, or the site name when it is empty, with
            // HTML removed before output.
            string title = Context.Items[titleKey] as string;
            if (Globals.IsNullorEmpty(title))
                title = settings.SiteName;

            writer.WriteLine("<title>{0}</title>", title=CommunityServer.Components.Formatter.RemoveHtml(title));
        }


        protected virtual void RenderRawContent(HtmlTextWriter writer)
        {
            ArrayList rawContentBlocks = Context.Items[rawContentKey] as ArrayList;
            if (rawContentBlocks == null)
                rawContentBlocks = new ArrayList();

            // Blocks are written in the order added and without encoding.
            foreach (string rawContentBlock in rawContentBlocks)
            {
                writer.WriteLine(rawContentBlock);
            }
        }


        #region External Usage Methods

        /// <summary>
        /// Add meta description to the Context
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        public static void AddMetaDescription(string value, HttpContext context)
        {
            AddMetaTag("description", value, context);
        }

        /// <summary>
        /// Add meta keywords to the Context
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        public static void AddMetaKeywords(string value, HttpContext context)
        {
            AddMetaTag("keywords", value, context);
        }

        /// <summary>
        /// Add a meta tag
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="context"></param>
        public static void AddMetaTag(string key, string value, HttpContext context)
        {
            // Calls with an empty key or value are ignored. Setting an existing key replaces its
            // earlier value.
            if (Globals.IsNullorEmpty(key) || Globals.IsNullorEmpty(value))
                return;

            NameValueCollection metaTags = context.Items[metaKey] as NameValueCollection;
            if (metaTags == null)
            {
                metaTags = new NameValueCollection();
                context.Items.Add(metaKey, metaTags);
            }
            metaTags[key] = value;
        }

        /// <summary>
        /// Add Page Title to the Context
        /// </summary>
        /// <param name="title"></param>
        /// <param name="context"></param>
        public static void AddTitle(string title, HttpContext context)
        {
            // The title is kept in Items for Render and OnPreRender. When the handling page has a
            // server-side head, it is also set on the page directly.
            context.Items[titleKey] = title;

            System.Web.UI.Page page = context.Handler as System.Web.UI.Page;
            if(page != null && page.Header != null)
                page.Title = title;
        }

        /// <summary>
        /// Add page title using a ' - ' format pattern with the site name
        /// </summary>
        /// <param name="title"></param>
        /// <param name="context"></param>
        public static void AddSiteNameTitle(string title, HttpContext context)
        {
            // An empty title gives just the site name. Otherwise the "title_format" resource gets
            // the title as {0} and the site name as {1}.
            if(string.IsNullOrEmpty(title))
                AddTitle(CSContext.Current.SiteSettings.SiteName, context);
            else
                AddTitle(string.Format(ResourceManager.GetString("title_format"), title, CSContext.Current.SiteSettings.SiteName), context);
        }

        /// <summary>
        /// Add a style to the Context with a middle relative position
        /// </summary>
        /// <param name="url"></param>
        /// <param name="media"></param>
        /// <param name="context"></param>
        public static void AddStyle(string url, string media, HttpContext context)
        {
            AddStyle(url, media, context, StyleRelativePosition.Middle);
        }

        /// <summary>
        /// Add a style to the Context
        /// </summary>
        /// <param name="url"></param>
        /// <param name="media"></param>
        /// <param name="context"></param>
        /// <param name="position"></param>
        public static void AddStyle(string url, string media, HttpContext context, StyleRelativePosition position)
        {
            if (Globals.IsNullorEmpty(url))
                return;

            Queue styles = context.Items[styleKey] as Queue;
            if (styles == null)
            {
                styles = new Queue();
                context.Items[styleKey] = styles;
            }
            // The URL is HTML-encoded and media is inserted as given. Duplicates are not filtered,
            // so the same sheet can be linked twice.
            styles.Enqueue(new StyleQueueItem(string.Format(styleFormat, Globals.EnsureHtmlEncoded(url), media), position));
        }

        public static void AddRssAutoDiscovery(string title, string url, HttpContext context)
        {
            // For title "News" this produces a link of type application/rss+xml titled "News (RSS
            // 2.0)".
            SetAutoDiscoverty(title + " (RSS 2.0)", url, context, "rss");
        }

        public static void AddAtomDiscovery(string title, string url, HttpContext context)
        {
            SetAutoDiscoverty(title + " (Atom 1.0)", url, context, "atom");
        }

        private static void SetAutoDiscoverty(string title, string url, HttpContext context, string autoType)
        {
            ArrayList autoDiscoveryTags = context.Items[autoDiscoveryKey] as ArrayList;
            if (autoDiscoveryTags == null)
            {
                autoDiscoveryTags = new ArrayList();
                context.Items.Add(autoDiscoveryKey, autoDiscoveryTags);
            }

            // The tag is built from the encoded title and URL, and an exactly identical string
            // already in the list is skipped, so repeated calls add one link.
            if (!autoDiscoveryTags.Contains(string.Format(autoDiscoveryLink, autoType, Globals.EnsureHtmlEncoded(title), Globals.EnsureHtmlEncoded(url))))
            {
                autoDiscoveryTags.Add(string.Format(autoDiscoveryLink, autoType, Globals.EnsureHtmlEncoded(title), Globals.EnsureHtmlEncoded(url)));
            }
        }

        public static void AddLinkTag(string rel, string href, HttpContext context)
        {
            // Empty rel or href is ignored, and a later call with the same rel replaces the href.
            if (Globals.IsNullorEmpty(rel) || Globals.IsNullorEmpty(href))
                return;

            NameValueCollection linkTags = context.Items[linkKey] as NameValueCollection;
            if (linkTags == null)
            {
                linkTags = new NameValueCollection();
                context.Items.Add(linkKey, linkTags);
            }
            linkTags[rel] = href;
        }

        public static void AddRawContent(string content, HttpContext context)
        {
            // Empty content is skipped, and non-empty blocks are appended without encoding or
            // deduplication.
            if (Globals.IsNullorEmpty(content))
                return;

            ArrayList rawContent = context.Items[rawContentKey] as ArrayList;
            if (rawContent == null)
            {
                rawContent = new ArrayList();
                context.Items.Add(rawContentKey, rawContent);
            }
            rawContent.Add(content);
        }
        #endregion
    }
}
