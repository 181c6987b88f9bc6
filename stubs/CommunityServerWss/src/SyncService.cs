// Stand-in for CommunityServer.Wss.WebServices.SyncService of the SharePoint integration: the address of its
// web service and the account used to call it, read from SharePoint.config:
// <SharePoint url="http://127.0.0.1/_vti_bin/CommunityServer.asmx" userName="" password="" domain="" />
// With no userName the caller's default credentials are used.
using System.Net;
using System.Xml;

namespace CommunityServer.Wss.WebServices
{
	public class SyncService
	{
		private string url;
		private ICredentials proxyUser;

		public SyncService(string configFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(configFile);
			XmlElement root = doc.DocumentElement;
			url = root.GetAttribute("url");
			string userName = root.GetAttribute("userName");
			if (userName.Length > 0)
				proxyUser = new NetworkCredential(userName, root.GetAttribute("password"), root.GetAttribute("domain"));
			else
				proxyUser = CredentialCache.DefaultCredentials;
		}

		public string Url
		{
			get { return url; }
		}

		public ICredentials ProxyUser
		{
			get { return proxyUser; }
		}
	}
}
