/*
 * Writes an indented OpenSearch description document from the current site's settings. It covers
 * the site name, description, admin contact and an HTML search URL template. Build emits the whole
 * document in one pass through the WriterBase write methods.
 */
using System.IO;
using System.Xml;

namespace QuariFen.CommunityServerStuff.Writers
{
    internal class OpenSearchWriter : WriterBase
    {
        CommunityServer.Components.CSContext _csContext;
        CommunityServer.Components.SiteSettings _siteSettings;

        /// <summary>
        /// The passed settings go to the base class, while the fields are filled from
        /// CSContext.Current.
        /// </summary>
        internal OpenSearchWriter(CommunityServer.Components.SiteSettings siteSettings, StringWriter sw)
            : base(siteSettings, sw)
        {
            _csContext = CommunityServer.Components.CSContext.Current;
            _siteSettings = _csContext.SiteSettings;
        }

        public override void Build()
        {
            // Formatting must be set before anything is written.
            Formatting = System.Xml.Formatting.Indented;

            WriteStartDocument();

            WriteStartElement("OpenSearchDocument");
            WriteAttributeString("xmlns", "http://a9.com/-/spec/opensearch/1.1/");

            WriteElementString("ShortName", _siteSettings.SiteName);
            WriteElementString("Description", _siteSettings.SiteDescription);
            WriteElementString("Contact", _siteSettings.AdminEmailAddress);

            WriteStartElement("Url");
            WriteAttributeString("type", "text/html");
            // {searchTerms} is written literally for the search client to fill in, giving for
            // example "/search/SearchResults.aspx?q=term" after the site URL.
            WriteAttributeString("template", _siteSettings.SiteUrl
                + "/search/SearchResults.aspx?q={searchTerms}");
            WriteEndElement();

            WriteEndElement();

            WriteEndDocument();
        }
    }
}
