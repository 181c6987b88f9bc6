/*
 * Drives the blog's outgoing features against a temporary site: the RSS handler writes into the
 * site's response, and publishing sends a trackback ping. The trackback test runs a loopback
 * HttpListener on a background thread. That thread serves one page pointing at a ping URL and
 * records the body of the POST sent there.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using TelleMex.SingleUserBlog.Services;
using TelleMex.SingleUserBlog.UI;
using Xunit;

namespace Tests.SingleUserBlog
{
    [Collection("SingleUserBlog")]
    public class FeedTests
    {
        /// <summary>
        /// Saves a new post; the caller must be signed in as owner.
        /// </summary>
        private static Post Publish(string title, string body)
        {
            Post post = new Post();
            post.DisplayName = title;
            post.Description = body;
            return DataLayer.Instance.SavePost(post);
        }

        [Fact]
        public void RssHandlerListsTheLatestPosts()
        {
            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                Post post = Publish("In the feed", "feed body");
                // Signs out so the feed is rendered as a reader sees it.
                site.SignOut();

                new RssFeedHandler().ProcessRequest(HttpContext.Current);
                // Flushing pushes the response into site.Output.
                HttpContext.Current.Response.Flush();

                XmlDocument feed = new XmlDocument();
                string output = site.Output.ToString();
                // Parses from the first "<rss", ignoring anything the response wrote before it.
                feed.LoadXml(output.Substring(output.IndexOf("<rss", StringComparison.Ordinal)));
                Assert.Equal("Test Blog", feed.SelectSingleNode("/rss/channel/title").InnerText);
                XmlNode item = feed.SelectSingleNode("/rss/channel/item");
                Assert.Equal("In the feed", item.SelectSingleNode("title").InnerText);
                // The item's link ends with the post page and its id.
                Assert.EndsWith("Posts/Post.aspx?postId=" + post.Id, item.SelectSingleNode("link").InnerText);
            }
        }

        [Fact]
        public void PublishingPingsTheTrackbackOfLinkedPages()
        {
            // Binding to port 0 gets a free port from the OS; the probe stops so HttpListener can
            // take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string page = "http://127.0.0.1:" + port + "/page.html";
            string ping = "http://127.0.0.1:" + port + "/ping";
            string pingBody = null;

            using (HttpListener listener = new HttpListener())
            using (BlogSite site = new BlogSite())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Thread server = new Thread(() =>
                {
                    // Serves exactly two requests: a GET for the linked page, then the POST ping.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext request = listener.GetContext();
                        string answer;
                        if (request.Request.HttpMethod == "POST")
                        {
                            using (StreamReader reader = new StreamReader(request.Request.InputStream))
                                pingBody = reader.ReadToEnd();
                            // An error value of 0 reports the ping as accepted.
                            answer = "<response><error>0</error></response>";
                        }
                        else
                        {
                            // The trackback RDF sits inside an HTML comment in the page, naming
                            // the ping URL.
                            answer = "<html><body><!-- <rdf:RDF><rdf:Description trackback:ping=\"" + ping + "\" /></rdf:RDF> --></body></html>";
                        }
                        byte[] bytes = Encoding.UTF8.GetBytes(answer);
                        request.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        request.Response.Close();
                    }
                });
                // A background thread cannot keep the process alive if a request never arrives.
                server.IsBackground = true;
                server.Start();

                site.SignInAsOwner();
                Post post = Publish("Linking", "See <a href=\"" + page + "\">this page</a>.");
                TrackingHelper.DoTrackbacks(post);
                // Waits at most five seconds; if no ping came, pingBody stays null and the next
                // assert fails.
                server.Join(5000);

                Assert.NotNull(pingBody);
                // The ping is form-encoded, so the space in the blog name appears as "+".
                Assert.Contains("title=Linking", pingBody);
                Assert.Contains("blog_name=Test+Blog", pingBody);
                Assert.Contains("url=" + HttpUtility.UrlEncode(UrlFormatter.FormatUri(post)), pingBody);
            }
        }
    }
}
