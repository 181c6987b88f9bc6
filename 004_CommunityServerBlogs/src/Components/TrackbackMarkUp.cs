using System.Web;
using System.Web.UI;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// The trackback auto-discovery block of a post page: an RDF description (inside an HTML
	/// comment) naming the post's permalink, title and trackback ping url, which trackback clients
	/// read to find where to ping.
	/// </summary>
	public class TrackbackMarkUp : Control
	{
		public string Title { get; set; }
		public string PermaLink { get; set; }
		public string PingUrl { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.WriteLine("<!--");
			writer.WriteLine("<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:trackback=\"http://madskills.com/public/xml/rss/module/trackback/\">");
			writer.WriteLine("<rdf:Description rdf:about=\"{0}\" dc:identifier=\"{0}\" dc:title=\"{1}\" trackback:ping=\"{2}\" />",
				HttpUtility.HtmlAttributeEncode(PermaLink), HttpUtility.HtmlAttributeEncode(HttpUtility.HtmlDecode(Title)), HttpUtility.HtmlAttributeEncode(PingUrl));
			writer.WriteLine("</rdf:RDF>");
			writer.WriteLine("-->");
		}
	}

	/// <summary>A control that subscribes the user to a thread (BlogPostToolBar's thread subscription button).</summary>
	public interface ITrackedThread
	{
		int ThreadID { get; set; }
		bool IsTracked { get; set; }
		bool Visible { get; set; }
	}
}
