/*
 * Writes an RSS 2.0 feed from search results (IndexPost) instead of Post objects. It passes an
 * empty post list to BaseSyndicationWriter and keeps the results in its own list. Build repeats
 * the RSS sequence: stylesheet, rss root with namespaces, channel, channel metadata, one item per
 * result, then the closing tags. The channel links back to advanced search with the current query
 * string. Both its title and description use the title given to the constructor.
 */
using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    public class SearchRssWriter : BaseSyndicationWriter
    {

        private string baseGuid;
        private string title;
        protected List<IndexPost> indexPosts;

        public SearchRssWriter(List<IndexPost> posts, Section s, string baseUrl, string title)
            : base(new List<Post>(), s, baseUrl)
        {
            indexPosts = posts;
            this.title = title;
            baseGuid = CSContext.Current.SiteSettings.PublicSiteKey.ToString();
        }

      
        protected virtual string Title
        {
            get { return this.title; }
        }

        protected override string EnclosureUrl(PostAttachment pa)
        {
            // Returns a null enclosure URL because this writer never writes enclosures for its
            // items.
            return null;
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

            // An empty result list still produces a valid channel with no items.
            foreach (IndexPost p in indexPosts)
            {
                StartItem();
                WriteItem(p);
                EndItem();
            }

            EndChannel();
            EndDocument();
        }

        protected virtual void StartDocument()
		{
			this.WriteStartElement("rss");
			this.WriteAttributeString("version","2.0");
		}

		protected virtual void SetNamespaces()
		{
			this.WriteAttributeString("xmlns:dc","http://purl.org/dc/elements/1.1/");
			this.WriteAttributeString("xmlns:slash","http://purl.org/rss/1.0/modules/slash/");
			this.WriteAttributeString("xmlns:wfw","http://wellformedweb.org/CommentAPI/");
		}

		protected void StartChannel()
		{
			this.WriteStartElement("channel");
        }

        /// <summary>
        /// Appending the current query string makes the channel link repeat the same search; for
        /// example, "?q=rss" is added to the advanced search URL.
        /// </summary>
        protected void WriteChannel()
        {
            BuildChannel(
               Globals.GetSiteUrls().EmptySearchAdvanced + CSContext.Current.CurrentUri.Query,
               Title
               );
        }

		protected void BuildChannel(string link,string description)
		{
			BuildChannel(link, description, "en-US");
		}

		protected void BuildChannel(string link, string description, string lang)
		{
			this.WriteElementString("title", Title);
			this.WriteElementString("link", FormatUrl(link));
			this.WriteElementString("description", description);
			this.WriteElementString("dc:language", lang);
			this.WriteElementString("generator",SiteStatistics.CommunityServerVersionVersionInfo);
		}

		protected void StartItem()
		{
			this.WriteStartElement("item");
		}


        protected string BuildLink(IndexPost p)
        {
            // Returns an empty string; WriteItem uses IndexPost.Url directly instead of calling
            // this method.
            return string.Empty;
        }

        /// <summary>
        /// Search results write no slash:comments element.
        /// </summary>
        protected virtual void PostComments(IndexPost p)
		{
            return;
		}

        protected virtual void WritePostEnclosure(IndexPost p)
        {
        }

        protected virtual void PostBody(IndexPost p)
		{
			this.WriteElementString("description", p.RenderedBody(PostTarget.Syndication));
		}

        protected virtual string WritePubDate(IndexPost p)
        {
            DateTime foo = p.PostDate;
            return foo.ToUniversalTime().ToString("r");
        }

        protected virtual string GetUserName(IndexPost p)
        {
            return p.UserName;
        }

        protected virtual void WriteItem(IndexPost p)
        {

            // The result title is written as-is, while BaseRssWriter HTML-decodes the post
            // subject.
            this.WriteElementString("title", p.Title);
            this.WriteElementString("link", FormatUrl(p.Url));
            this.WriteElementString("pubDate", WritePubDate(p));
            this.WriteStartElement("guid");
            this.WriteAttributeString("isPermaLink", "false");
            // The guid has the same site-key:PostID form as regular feeds; for example, key K and
            // post 7 give "K:7".
            this.WriteString(string.Format("{0}:{1}", baseGuid, p.PostID));
            this.WriteEndElement();
            this.WriteElementString("dc:creator", GetUserName(p));
            // Items carry no comment count and no enclosure, only a description.
            PostBody(p);
        }

		/// <summary>
		/// The End methods close the most recently opened element, so they must run in Build's
		/// order.
		/// </summary>
		protected void EndItem()
		{
			this.WriteEndElement();
		}

		protected void EndChannel()
		{	
			this.WriteEndElement();	
		}

		protected void EndDocument()
		{
			this.WriteEndElement();
		}
    }
}
