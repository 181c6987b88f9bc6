/*
 * Implements outgoing trackbacks for posts, along with the helpers around them. DoTrackbacks pulls
 * absolute http links from a post's HTML with FindUrls and builds a plain-text excerpt of at most
 * 50 characters. It then sends one trackback per link through AsyncTrackBackWorker, waiting a
 * bounded time for each. GetTrackBackTag produces the RDF discovery block embedded in a post page,
 * which points at this blog's trackback handler. ValidateTrackback checks that the page at a given
 * URL links back to the post.
 */
using System;
using System.Collections;
using System.Net;
using System.Text.RegularExpressions;
using TelleMex.SingleUserBlog.Common;
using System.Web;
using TelleMex.SingleUserBlog.Services;

namespace TelleMex.SingleUserBlog.UI
{
    public class TrackingHelper
    {
        private TrackingHelper() { }

        public static string GetTrackBackTag(Post post)
        {
            string nl = Environment.NewLine;
            string postUrl = UrlFormatter.FormatUri(post);
            string pingUrl = 
                String.Format(
                    "{0}Trackbackhandler.ashx?postId={1}",
                    Globals.UrlStartPath,
                    post.Id.ToString());
            // The RDF is wrapped in an HTML comment so browsers do not display it, while it
            // remains in the page source. {0} is the post URL, {1} its display name and {2} the
            // ping URL, for example UrlStartPath followed by 'Trackbackhandler.ashx?postId=42'.
            string trackbackXml =
                nl + "<!--" + nl +
                "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"" + nl +
                "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"\n" +
                "xmlns:trackback=\"http://madskills.com/public/xml/rss/module/trackback/\">" + nl +
                "<rdf:Description" + nl +
                "rdf:about=\"{0}\"" + nl +
                "dc:identifier=\"{0}\"" + nl +
                "dc:title=\"{1}\"" + nl +
                "trackback:ping=\"{2}\" />" + nl +
                "</rdf:RDF>" + nl +
                "-->" + nl;
            return String.Format(trackbackXml, postUrl, post.DisplayName, pingUrl);
        }

        internal static string ReadUrl(string url)
        {
            return ReadUrl(url, null);
        }

        internal static string ReadUrl(string url, IWebProxy proxy)
        {
            WebClient wc = new WebClient();

            if (proxy != null)
            {
                wc.Proxy = proxy;
            }

            return wc.DownloadString(url);
        }

        /// <summary>
        /// Returns null when the URL does not produce an HttpWebRequest. Otherwise it sets the blog
        /// title as Referer, a 40-second timeout (40 * 1000 ms) and a fixed user agent.
        /// </summary>
        internal static HttpWebRequest GetHttpRequest(string url)
        {
            WebRequest www = WebRequest.Create(url);
            HttpWebRequest req = www as HttpWebRequest;
            if (req != null)
            {
                req.Referer = BlogConfigurationSettings.BlogTitle;
                req.Timeout = 40 * 1000;
                req.UserAgent = "TelleMex SingleUserBlog/2.0 (" + Environment.OSVersion.ToString() + "; .NET CLR )";
            }
            return req;
        }

        public static string[] FindUrls(string post)
        {
            ArrayList urls = new ArrayList();
            string urlKeyword = @"<a[^h>]*href\s?=\s?['""]?(?'url'[^'"" >]*)['""]?[^>]*>";
            Regex urlParser = new Regex(urlKeyword, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            for (Match m = urlParser.Match(post); m.Success; m = m.NextMatch())
            {
                string url = m.Groups["url"].Value;
                if (url.StartsWith("http://"))
                {
                    urls.Add(url);
                }
            }
            return (string[])urls.ToArray(typeof(string));
        }

        public static bool ValidateTrackback(string url, Post post)
        {
            // Regex pattern for 'Posts/Post.aspx?postId=<id>' with '/', '.', '?' and '=' escaped.
            // The downloaded page must contain it, compared case-insensitively.
            string postId = "Posts\\/Post\\.aspx\\?postId\\=" + post.Id.ToString();
            try
            {
                string targetContent = TrackingHelper.ReadUrl(url);
                if (Regex.IsMatch(targetContent, postId, RegexOptions.IgnoreCase | RegexOptions.Singleline) == false)
                {
                    Notifications.NotifyAdministrator("invalid trackback text at url: " + url,
                                                      "Failed to find " + postId + " in " + targetContent);
                    return false;
                }
            }
            catch
            {
            }
            // Reached both when the link is found and when downloading or matching throws, since
            // the catch block is empty.
            return true;
        }

        public static void DoTrackbacks(Post post)
        {
            string[] urls = TrackingHelper.FindUrls(post.Description);
            const int maxCharLength = 50;

            // get text to use as "excerpt" in trackback call, strip out HTML
            string title = post.DisplayName;
            string reHTML = "<[^>]+>";
            string strippedText = Regex.Replace(post.Description, reHTML, "");
            // Excerpt length is capped at 50. A 120-character stripped description yields its
            // first 50 characters, while a 30-character one is used whole.
            int tbLen = strippedText.Length < maxCharLength ? strippedText.Length : maxCharLength;
            string excerpt = strippedText.Substring(0, tbLen);

            string url_tb = UrlFormatter.FormatUri(post);
            string blog_name = BlogConfigurationSettings.BlogTitle;
            for (int i = 0; i < urls.Length; i++)
            {
                TrackBackPingResult ar = (TrackBackPingResult)AsyncTrackBackWorker.BeginTrackBack(
                    urls[i], title, excerpt, url_tb, blog_name, null);
                // Links are pinged one at a time. Each gets up to 4000 ms before its pending call
                // is cancelled, so a post with five slow links can block for about 20 seconds.
                ar.AsyncWaitHandle.WaitOne(4000, true);
                if (!ar.IsCompleted)
                {
                    ar.Cancel();
                }
            }
        }
    }
}
