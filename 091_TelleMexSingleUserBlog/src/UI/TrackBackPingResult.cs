using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace TelleMex.SingleUserBlog.UI
{
    /// <summary>
    /// One trackback ping, run by AsyncTrackBackWorker: reads the linked page, finds the trackback
    /// address it announces (its trackback:ping RDF, as TrackingHelper.GetTrackBackTag writes) and
    /// posts the blog's title, excerpt, post address and name to it. Result is the ping answer,
    /// or empty when the page announces no trackback address.
    /// </summary>
    public class TrackBackPingResult : BaseAsyncResult
    {
        private readonly string _pageUrl;
        private readonly string _title;
        private readonly string _excerpt;
        private readonly string _url;
        private readonly string _blogName;
        private string _result;

        public TrackBackPingResult(string pageUrl, string title, string excerpt, string url, string blogName, AsyncCallback callback)
        {
            _pageUrl = pageUrl;
            _title = title;
            _excerpt = excerpt;
            _url = url;
            _blogName = blogName;
            this.callback = callback;
            this.waitHandle = new ManualResetEvent(false);
        }

        public string Result
        {
            get { return _result; }
        }

        public override void DoWork()
        {
            string page = TrackingHelper.ReadUrl(_pageUrl);
            Match ping = Regex.Match(page, "trackback:ping\\s*=\\s*\"(?<url>[^\"]+)\"", RegexOptions.IgnoreCase);
            if (!ping.Success)
            {
                _result = string.Empty;
                return;
            }

            byte[] body = Encoding.UTF8.GetBytes(
                "title=" + HttpUtility.UrlEncode(_title) +
                "&url=" + HttpUtility.UrlEncode(_url) +
                "&excerpt=" + HttpUtility.UrlEncode(_excerpt) +
                "&blog_name=" + HttpUtility.UrlEncode(_blogName));

            HttpWebRequest request = TrackingHelper.GetHttpRequest(HttpUtility.HtmlDecode(ping.Groups["url"].Value));
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                _result = reader.ReadToEnd();
            }
        }
    }
}
