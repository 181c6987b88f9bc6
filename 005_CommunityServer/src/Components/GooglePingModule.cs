/*
 * Pings Google's sitemap service after every post update once Init has subscribed it. PingGoogle
 * builds the full, URL-encoded sitemap index address on the calling thread. It then queues a
 * GooglePingSender on the managed thread pool, so the post update does not wait for the network
 * call.
 */
using CommunityServer.Components;
using System.Xml;
using CommunityServer;

namespace CommunityServer.Components
{
    public class GooglePingModule : ICSModule
    {

        public GooglePingModule() { }

        public void Init(CSApplication csa, XmlNode node)
        {
            csa.PostPostUpdate += new CSPostEventHandler(csa_AfterProcessPost);
        }

        private void csa_AfterProcessPost(IContent content, CSPostEventArgs e)
        {
            PingGoogle();
        }

        public void PingGoogle()
        {
            CSContext cntx = CSContext.Current;
            // The address is encoded because it is appended as a query-string value to the ping
            // URL.
            string index = Globals.UrlEncode(
                Globals.FullPath(SiteUrls.Instance().UrlData.FormatUrl("siteMapIndex"))
               );
            string pingUrl = "http://www.google.com/webmasters/sitemaps/ping?sitemap=";
            GooglePingSender pGoogle = new GooglePingSender(cntx.SettingsID, index, pingUrl);
            ManagedThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(pGoogle.SendPing));
        }
    }
}
