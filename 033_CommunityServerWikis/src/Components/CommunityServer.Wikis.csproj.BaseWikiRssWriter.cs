/*
 * Builds an RSS 2.0 document as a string. The constructor writes the XML declaration straight into
 * a StringWriter that also backs the XmlTextWriter. GetXml runs the Build template once to add an
 * optional stylesheet instruction, the rss element with its namespaces, and a channel filled by
 * the subclass's WriteChannelInfo and WriteItems. GenerateBody gives subclasses an HTML item body
 * for a wiki page revision, diffed against the preceding revision when one exists.
 */
namespace CommunityServer.Wikis.Components
{
	using System;
	using System.Collections;
    using System.IO;
	using System.Text;
	using System.Xml;
	using CommunityServer.Components;
  using CommunityServer.Wikis.Components;

	/// <summary>
	/// The base wiki RSS writer that outputs the basic XML structure
	/// that's consistent across RSS feed types
	/// </summary>
	public abstract class BaseWikiRssWriter:XmlTextWriter
	{
        StringWriter sw;
        protected const string styleElement = "<?xml-stylesheet type=\"text/xsl\" href=\"{0}\" media=\"screen\"?>";

        protected string _baseUrl;
        protected string _baseGuid;
		Wiki _wiki;
		protected ICollection items;

        /// <summary>
        /// The StringWriter is passed in so that the same instance is both the base writer's target
        /// and the one kept in sw, which GetXml reads from.
        /// </summary>
        private BaseWikiRssWriter(ICollection entries, Wiki w, string baseUrl,StringWriter sw)
            : base(sw)
        {
            items = entries;
            this.sw = sw;
            _wiki = w;
            _baseUrl = baseUrl;
            _baseGuid = CSContext.Current.SiteSettings.PublicSiteKey.ToString();

            // Written raw before any writer call, so the declaration precedes the stylesheet
            // instruction and the rss element.
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
        }

        public BaseWikiRssWriter(ICollection entries, Wiki w, string baseUrl)
            : this(entries, w, baseUrl, new StringWriter())
		{
			
		}

		#region public methods and properties
        /// <summary>
        /// Filled at construction from the site's RSS stylesheet setting; setting it to null or
        /// empty makes Build skip the stylesheet instruction.
        /// </summary>
        private string _styleSheet = Globals.GetSiteUrls().RssStyleSheet();
        public string StyleSheet
        {
            get { return _styleSheet; }
            set { _styleSheet = value; }
        }

        protected Wiki CurrentWiki
        {
            get { return _wiki; }
        }

        protected virtual void WriteStyleSheet(string path)
        {
            // WriteRaw emits the processing instruction unescaped; path is appended to _baseUrl,
            // so a site-relative path yields an absolute href.
            WriteRaw(
                string.Format(
                    styleElement,_baseUrl+path
                    )
                );
        }

		/// <summary>
		/// Gets the fully rendered RSS XML
		/// </summary>
		/// <returns>Fully rendered RSS</returns>
		public string GetXml()
		{
			// Build runs only on the first call; later calls, including ToString, return the same
			// accumulated text.
			if (!isBuilt)
			{
				Build();
			    isBuilt = true;
			}
            return sw.ToString();
		}

        private bool isBuilt;

		public override string ToString()
		{
			return GetXml();
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Writes the channel information
		/// </summary>
		protected abstract void WriteChannelInfo();

		/// <summary>
		/// Writes the feed items
		/// </summary>
		protected abstract void WriteItems();

		/// <summary>
		/// Formats a url to ensure the structure is that of a valid permalink
		/// </summary>
		/// <param name="url">Url to be formatted</param>
		/// <returns>Fully formed permalink</returns>
		protected virtual string FormatUrl(string url)
		{
		    return (url.IndexOf("http://", 0) >= 0) ? url : (_baseUrl + url);
			
		}

	    /// <summary>
		/// Template method to build the final Xml
		/// </summary>
		protected virtual void Build()
		{
            if (!Globals.IsNullorEmpty(StyleSheet))
                WriteStyleSheet(StyleSheet);
		    StartDocument();			
			SetNamespaces();
			WriteStartElement("channel");
			WriteChannelInfo();
			WriteItems();
			// The two end elements close channel and then the rss element opened in StartDocument.
			WriteEndElement();
			WriteEndElement();
		}

		/// <summary>
		/// Writes the opening RSS element
		/// </summary>
		protected virtual void StartDocument()
		{
			WriteStartElement("rss");
			WriteAttributeString("version", "2.0");
		}

		/// <summary>
		/// Sets any valid namespaces inside the RSS output.
		/// </summary>
		protected virtual void SetNamespaces()
		{
			WriteAttributeString("xmlns:dc", "http://purl.org/dc/elements/1.1/");
		}
        #endregion

        #region Wiki RSS Methods
        protected virtual string GenerateBody(PageRevision revision)
        {
            PageRevision prev = null;
            PagedSet<PageRevision> ret = Wikis.GetPageRevisions(revision.Page, 0, 50);
            // Picks the highest-numbered revision below the given one; a revision number of 0 lets
            // every returned revision qualify, so the highest overall is taken. With revisions 1,
            // 2 and 3 returned, revision 3 gets 2, revision 1 gets none, and revision 0 gets 3.
            if (ret != null && ret.Items.Count > 0)
            {
                foreach (PageRevision r in ret.Items)
                {
                    if ((r.RevisionNumber < revision.RevisionNumber) || revision.RevisionNumber == 0)
                    {
                        if (prev == null || r.RevisionNumber > prev.RevisionNumber)
                            prev = r;
                    }
                }
            }



            var sb = new StringBuilder();
            if (revision.RevisionNumber == 0)
            {
                sb.Append(ResourceManager.GetString("Wikis_History_CurrentRevision"));
            }
            else
            {
                sb.AppendFormat("{0} {1}", ResourceManager.GetString("Wikis_History_Revision"),
                                revision.RevisionNumber);
            }
            sb.AppendFormat(ResourceManager.GetString("Wiki_RSS_BodyHeaderTemplate"),
                            revision.Page.Wiki.Name,
                            revision.User.DisplayName,
                            revision.LastModifiedDate.ToString()
                );
            sb.Append("<br />\n");
            // Without an earlier revision the full rendered body is used; otherwise title, body
            // and tags are each merged from the earlier and current values and laid out as
            // heading, tag list, then body.
            if (prev == null)
                sb.Append(revision.RenderedBody(PostTarget.Rss));
            else
            {
                var title = new Merger(prev.Title, revision.Title).Merge();
                var body = new Merger(prev.FormattedBody, revision.FormattedBody).Merge();
                var tags = new Merger(prev.Tags, revision.Tags).Merge();
                if (!string.IsNullOrEmpty(tags))
                    tags = "\n<div style=\"font-size: 90%;\">" + ResourceManager.GetString("TagListTitle") + tags +
                           "</div>\n";

                sb.AppendFormat("<h2>{0}</h2>{2}\n{1}", title, body, tags);
            }

            // The diff classes become inline styles so additions and deletions show without the
            // site stylesheet; the replacement covers the whole builder, header included.
            sb.Replace("class=\"DiffAdded\"", "style=\"background: SpringGreen;\"");
            sb.Replace("class=\"DiffDeleted\"", "style=\"text-decoration: line-through; color: red;\"");

            return sb.ToString();
        }
		#endregion
    }
}
