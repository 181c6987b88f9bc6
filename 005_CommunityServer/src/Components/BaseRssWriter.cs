/*
 * Writes an RSS 2.0 feed for a list of posts in one section, using the element and attribute
 * helpers inherited from BaseSyndicationWriter. Build fixes the order: an optional stylesheet, the
 * rss root with its version and namespace declarations, the channel element, channel metadata from
 * WriteChannel, one item per post, then the closing channel and root tags. Subclasses supply
 * WriteChannel and BuildLink and may override the per-item hooks. Each Start call has to be
 * matched by its End call so the elements stay nested.
 */
using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    public abstract class BaseRssWriter : BaseSyndicationWriter
	{

		private string baseGuid;

        public BaseRssWriter(List<Post> posts, Section section, string baseUrl)
            : base(posts, section, baseUrl)
        {
            // Read once per writer from the current request's site settings; each item guid
            // combines this key with the post ID.
            baseGuid = CSContext.Current.SiteSettings.PublicSiteKey.ToString();
        }

        protected virtual string Title
        {
            get { return Globals.HtmlDecode(CurrentSection.Name); }
        }

        protected override void Build()
        {
            // The stylesheet is written before the root element because an XML stylesheet
            // instruction must come before the document element.
            if (!Globals.IsNullorEmpty(StyleSheet))
            {
                WriteStyleSheet(StyleSheet);
            }

            StartDocument();
            // Namespace attributes have to be written while rss is still the open element, before
            // StartChannel opens a child, so that the dc, slash and wfw prefixes are declared on
            // the root.
            SetNamespaces();
            StartChannel();

            WriteChannel();

            foreach (Post p in posts)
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

		protected void BuildChannel(string link,string description)
		{
			// Uses en-US as the channel language when the caller gives none.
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

        protected abstract void WriteChannel();

        protected abstract string BuildLink(Post post);

        protected virtual void PostComments(Post post)
		{
			// The slash:comments element carries the post's reply count.
			this.WriteElementString("slash:comments", post.Replies.ToString());
		}

		protected virtual void WritePostEnclosure(Post post)
		{
			if(post.Attachment != null)
			{
                PostAttachment attachment = post.Attachment;
				this.WriteStartElement("enclosure");
                this.WriteAttributeString("url", EnclosureUrl(attachment));
				this.WriteAttributeString("length", attachment.Length.ToString());
				this.WriteAttributeString("type", attachment.ContentType);
				this.WriteEndElement();
			}
		}

		protected virtual void WriteVideoEnclosure( Post post )
		{
			if( post.HasVideo )
			{
				this.WriteStartElement("enclosure");
				this.WriteAttributeString( "url" ,post.VideoUrl );
				// The length of a video enclosure is always written as 0.
				this.WriteAttributeString("length", "0");
				this.WriteAttributeString( "type", post.VideoContentType );
				this.WriteEndElement();
			}
		}

        protected virtual void PostBody(Post post)
		{
			this.WriteElementString("description", post.RenderedBody(PostTarget.Syndication));
		}

        protected virtual string WritePubDate(Post post)
        {
            DateTime foo = post.PostDate;
            // The "r" format is RFC 1123. For example, a post at 14:30 local time in a UTC+2 zone
            // is written as 12:30:00 GMT.
            return foo.ToUniversalTime().ToString("r");
        }

        protected virtual string GetUserName(Post post)
        {
            return post.Username;
        }

        protected virtual void WriteItem(Post post)
        {
            this.WriteElementString("title", Globals.HtmlDecode(post.Subject));
            this.WriteElementString("link", FormatUrl(BuildLink(post)));
            this.WriteElementString("pubDate", WritePubDate(post));
            this.WriteStartElement("guid");
            this.WriteAttributeString("isPermaLink", "false");
            // For example, site key K and post 42 give "K:42". Setting isPermaLink to false tells
            // readers the guid is not a URL.
            this.WriteString(string.Format("{0}:{1}", baseGuid, post.PostID));
            this.WriteEndElement();
            this.WriteElementString("dc:creator", GetUserName(post));
            PostComments(post);
            PostBody(post);
            // WritePostEnclosure also checks Attachment for null, so an override can be called
            // safely without this guard.
            if (post.HasAttachment)
            {
                WritePostEnclosure(post);
            }

            if (post.HasVideo)
            {
                WriteVideoEnclosure(post);
            }

        }

		/// <summary>
		/// EndItem, EndChannel and EndDocument each close whatever element is currently open. They
		/// only close the intended element when called in Build's order.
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
