/*
 * Writes an Atom feed for a list of posts. Build emits an optional stylesheet, opens the root in
 * the Atom namespace with xml:lang, lets the subclass write the feed-level elements through
 * WriteChannel, then writes one entry per post and closes the root. Subclasses supply the links;
 * feed and entry ids are the site key joined with a section or post ID, and every date is written
 * in UTC. Virtual members (Modified, FeedId, Language, PostBody, ExtendendElements, WriteEntry)
 * let a subclass change single parts without rewriting Build.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CommunityServer.Components
{
	/// <summary>
	/// Base Atom 1.0 writer for posts (the Atom counterpart of BaseRssWriter). Subclasses give the
	/// feed data (WriteChannel calling BuildChannel), the home and self links and the item links.
	/// </summary>
	public abstract class BaseAtomWriter : BaseSyndicationWriter
	{
		/// <summary>
		/// Read once in the constructor, so a writer can only be created while a current context
		/// with site settings exists.
		/// </summary>
		private string siteGuid;

		public BaseAtomWriter(List<Post> posts, Section section, string baseUrl)
			: base(posts, section, baseUrl)
		{
			// The site key makes feed and entry ids unique across sites.
			siteGuid = CSContext.Current.SiteSettings.PublicSiteKey.ToString();
		}

		protected string SiteGuid
		{
			get { return siteGuid; }
		}

		protected abstract string HomeLink { get; }

		protected abstract string SelfUrl { get; }

		/// <summary>
		/// The result is passed through FormatUrl in WriteEntry before it becomes the entry's
		/// alternate href.
		/// </summary>
		protected abstract string BuildLink(Post post);

		/// <summary>
		/// Called by Build after the feed element is open and before any entry, so the feed-level
		/// elements come first.
		/// </summary>
		protected abstract void WriteChannel();

		/// <summary>The feed's updated time: the newest post date (or now without posts).</summary>
		protected virtual DateTime Modified
		{
			get
			{
				// Keeps the latest PostDate: posts dated 10:00 and 18:00 of one day give 18:00.
				DateTime newest = DateTime.MinValue;
				foreach (Post p in posts)
					if (p.PostDate > newest)
						newest = p.PostDate;
				// An empty list leaves MinValue, so the feed claims the current time; a post whose
				// date is MinValue counts as no post.
				return newest == DateTime.MinValue ? DateTime.Now : newest;
			}
		}

		protected virtual string FeedId
		{
			// Site key "k" with section 12 gives "k:12"; without a section it gives "k:0".
			get { return SiteGuid + ":" + (CurrentSection != null ? CurrentSection.SectionID : 0); }
		}

		protected virtual string Language
		{
			// Written as xml:lang on the feed root in Build; override to change it.
			get { return "en-US"; }
		}

		protected virtual string PostBody(Post post)
		{
			return post.RenderedBody(PostTarget.Syndication);
		}

		/// <summary>Elements added to each entry; by default the post's categories.</summary>
		protected virtual void ExtendendElements(Post post)
		{
			// Null categories write nothing; each category becomes one category element with a
			// term attribute.
			if (post.Categories == null)
				return;
			foreach (string category in post.Categories)
			{
				this.WriteStartElement("category");
				this.WriteAttributeString("term", category);
				this.WriteEndElement();
			}
		}

		protected static string FormatDate(DateTime date)
		{
			// Converts to UTC first, so a local time of 14:30:00 at UTC+2 is written as 12:30:00Z.
			return date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}

		/// <summary>The feed's own elements: title, subtitle, id, links (alternate, self), updated, generator.</summary>
		protected void BuildChannel(string title, string link, string subtitle)
		{
			this.WriteStartElement("title");
			this.WriteAttributeString("type", "html");
			// The stored title is HTML-decoded before it is written.
			this.WriteString(Globals.HtmlDecode(title));
			this.WriteEndElement();

			if (!Globals.IsNullorEmpty(subtitle))
			{
				this.WriteStartElement("subtitle");
				this.WriteAttributeString("type", "html");
				this.WriteString(subtitle);
				this.WriteEndElement();
			}

			this.WriteElementString("id", FeedId);

			this.WriteStartElement("link");
			this.WriteAttributeString("rel", "alternate");
			this.WriteAttributeString("type", "text/html");
			// The alternate link goes through FormatUrl, while the self link below is written
			// exactly as SelfUrl returns it.
			this.WriteAttributeString("href", FormatUrl(link));
			this.WriteEndElement();

			this.WriteStartElement("link");
			this.WriteAttributeString("rel", "self");
			this.WriteAttributeString("type", "application/atom+xml");
			this.WriteAttributeString("href", SelfUrl);
			this.WriteEndElement();

			this.WriteElementString("updated", FormatDate(Modified));
			this.WriteElementString("generator", SiteStatistics.CommunityServerVersionVersionInfo);
		}

		protected override void Build()
		{
			// The stylesheet instruction has to be written before the root element, so it comes
			// first.
			if (!Globals.IsNullorEmpty(StyleSheet))
				WriteStyleSheet(StyleSheet);

			this.WriteStartElement("feed", "http://www.w3.org/2005/Atom");
			this.WriteAttributeString("xml", "lang", null, Language);

			WriteChannel();

			foreach (Post p in posts)
				WriteEntry(p);

			this.WriteEndElement();
		}

		/// <summary>One entry: title, link, id, published/updated, author, content, enclosure, extended elements.</summary>
		protected virtual void WriteEntry(Post post)
		{
			this.WriteStartElement("entry");

			this.WriteStartElement("title");
			this.WriteAttributeString("type", "html");
			this.WriteString(Globals.HtmlDecode(post.Subject));
			this.WriteEndElement();

			this.WriteStartElement("link");
			this.WriteAttributeString("rel", "alternate");
			this.WriteAttributeString("type", "text/html");
			this.WriteAttributeString("href", FormatUrl(BuildLink(post)));
			this.WriteEndElement();

			// Built from the site key and post ID only, so a post keeps the same id every time the
			// feed is rebuilt.
			this.WriteElementString("id", string.Format("{0}:{1}", SiteGuid, post.PostID));
			this.WriteElementString("published", FormatDate(post.PostDate));
			// Updated repeats the post date, so an edit does not change it.
			this.WriteElementString("updated", FormatDate(post.PostDate));

			this.WriteStartElement("author");
			this.WriteElementString("name", post.Username);
			this.WriteEndElement();

			this.WriteStartElement("content");
			this.WriteAttributeString("type", "html");
			this.WriteString(PostBody(post));
			this.WriteEndElement();

			// Both the flag and the attachment object must be present; length comes from the
			// attachment's Length.
			if (post.HasAttachment && post.Attachment != null)
			{
				this.WriteStartElement("link");
				this.WriteAttributeString("rel", "enclosure");
				this.WriteAttributeString("type", post.Attachment.ContentType);
				this.WriteAttributeString("length", post.Attachment.Length.ToString());
				this.WriteAttributeString("href", EnclosureUrl(post.Attachment));
				this.WriteEndElement();
			}

			// Runs after content and enclosure, while the entry element is still open.
			ExtendendElements(post);

			this.WriteEndElement();
		}
	}
}
