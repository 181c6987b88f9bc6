/*
 * Serves the site's OpenSearch description as UTF-8 XML that shared caches may store publicly.
 * ProcessRequest builds an OpenSearchWriter for the current site settings over an in-memory UTF-8
 * string writer, then writes that writer's string form to the response.
 */
using System.Web;
using System.Text;
using System.Xml.Xsl;
using System.Security.Permissions;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;
using QuariFen.CommunityServerStuff.Writers;
using QuariFen.CommunityServerStuff.Utilities;

namespace QuariFen.CommunityServerStuff.Handlers {
	public class OpenSearchHandler : IHttpHandler {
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

		/// <summary>
		/// A new handler instance serves each request, because IsReusable returns false.
		/// </summary>
		public void ProcessRequest(System.Web.HttpContext context) {
			// set response properties
			context.Response.ContentEncoding = Encoding.UTF8;
			context.Response.ContentType = "text/xml";
			context.Response.Cache.SetCacheability(HttpCacheability.Public);

			OpenSearchWriter o = new OpenSearchWriter(CSContext.Current.SiteSettings, new EncodedStringWriter(new StringBuilder(), System.Text.Encoding.UTF8));
			context.Response.Write(o.ToString());
		}
	}
}
