/*
 * Serves a Really Simple Discovery document that tells blog editors where the Metaweblog API
 * endpoint is and which blog ID to use. ProcessRequest sets UTF-8 XML with public caching and
 * creates the nested writer over an in-memory string writer. Calling ToString on that writer runs
 * Build once through WriterBase and returns the text, which is written to the response.
 */
using System.Web;
using System.Text;
using CommunityServer.Components;
using QuariFen.CommunityServerStuff.Writers;
using QuariFen.CommunityServerStuff.Utilities;
using System.Xml;

namespace QuariFen.CommunityServerStuff.Handlers {
	public class ReallySimpleDiscoveryHandler : IHttpHandler {
		protected HttpContext _context;

		public bool IsReusable {
			get {
				return false;
			}
		}

		protected string IfModifiedSinceHeader {
			get {
				return _context.Request.Headers["If-Modified-Since"];
			}
		}

		protected string IfNoneMatchHeader {
			get {
				return _context.Request.Headers["If-None-Match"];
			}
		}

		private void WriteNotModifiedResponse() {
			_context.Response.StatusCode = 304;
			_context.Response.Status = "304 Not Modified";
		}

		public void ProcessRequest(System.Web.HttpContext context) {
			// set response properties
			context.Response.ContentEncoding = Encoding.UTF8;
			context.Response.ContentType = "text/xml";
			context.Response.Cache.SetCacheability(HttpCacheability.Public);

			ReallySimpleDiscoveryWriter rsd = new ReallySimpleDiscoveryWriter(CSContext.Current.SiteSettings, new EncodedStringWriter(new StringBuilder(), System.Text.Encoding.UTF8));
			context.Response.Write(rsd.ToString());
		}
		
		/// <summary>
		/// Builds the XML by nesting rsd, service, apis and api. The four WriteEndElement calls
		/// close these innermost first, so any added element must keep the count balanced.
		/// </summary>
		internal class ReallySimpleDiscoveryWriter : WriterBase {
			internal ReallySimpleDiscoveryWriter(CommunityServer.Components.SiteSettings siteSettings, System.IO.StringWriter sw) : base(siteSettings, sw) { }

			public override void Build() {
				this.Formatting = System.Xml.Formatting.Indented;
				this.WriteStartDocument();
				this.WriteStartElement("rsd");
				this.WriteAttributeString("version", "1.0");
				this.WriteAttributeString("xmlns", "http://archipelago.phrasewise.com/rsd");
				this.WriteStartElement("service");
				this.WriteElementString("engineName", "Community Server");
				this.WriteElementString("engineLink", "http://communityserver.org");
				this.WriteElementString("homePageLink", this.SiteSettings.SiteUrl);
				this.WriteStartElement("apis");
				this.WriteStartElement("api");
				this.WriteAttributeString("name", "Metaweblog");
				this.WriteAttributeString("preferred", "true");
				this.WriteAttributeString("apiLink", this.SiteSettings.SiteUrl + "/blogs/metablog.ashx");
				// The blog ID is the current weblog's application key. Reading GetCurrentWeblog
				// loads the weblog and runs the view permission check the first time it is read.
				this.WriteAttributeString("blogID", this.GetCurrentWeblog.ApplicationKey);
				this.WriteEndElement();
				this.WriteEndElement();
				this.WriteEndElement();
				this.WriteEndElement();
				this.WriteEndDocument();
			}
		}
	}
}
