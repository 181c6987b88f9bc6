using System.Xml;
using CommunityServer.Urls;

namespace CommunityServer.Components
{
	/// <summary>
	/// The url data of the site, read from the site url file (SiteUrls.config) with the
	/// application path as the global path.
	/// </summary>
	public class SiteUrlsData : UrlsData
	{
		public SiteUrlsData(string siteUrlsXmlFile)
			: base(CreateDoc(siteUrlsXmlFile), Globals.ApplicationPath)
		{
		}

		protected static XmlDocument CreateDoc(string siteUrlsXmlFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(siteUrlsXmlFile);
			return doc;
		}
	}
}
