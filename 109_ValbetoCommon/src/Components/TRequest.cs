using System;
using System.IO;
using System.Net;
using System.Text;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// Makes outgoing HTTP requests with the site's timeout, referer, user agent and proxy, which a
    /// derived class sets once (see the platform's CSRequest).
    /// </summary>
    public class TRequest
    {
        protected static int defaultTimeout = 30000;
        protected static string referer = string.Empty;
        protected static string userAgent = "Valbeto";
        private static IWebProxy webProxy = null;

        public TRequest() { }

        /// <summary>The proxy of every request made here; null for none set.</summary>
        public static IWebProxy WebProxy
        {
            get { return webProxy; }
            set { webProxy = value; }
        }

        public static string UserAgent
        {
            get { return userAgent; }
        }

        public static HttpWebRequest CreateRequest(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = defaultTimeout;
            request.UserAgent = userAgent;
            if (!string.IsNullOrEmpty(referer))
                request.Referer = referer;
            if (webProxy != null)
                request.Proxy = webProxy;
            return request;
        }

        /// <summary>
        /// A request to url sending refererUrl as the referer when given (004 trackback pings).
        /// </summary>
        public static HttpWebRequest CreateRequest(string url, string refererUrl)
        {
            HttpWebRequest request = CreateRequest(url);
            if (!string.IsNullOrEmpty(refererUrl))
                request.Referer = refererUrl;
            return request;
        }

        public static HttpWebResponse GetResponse(string url)
        {
            return GetResponse(url, null);
        }

        /// <summary>
        /// GETs url, sending refererUrl as the referer when given.
        /// </summary>
        public static HttpWebResponse GetResponse(string url, string refererUrl)
        {
            HttpWebRequest request = CreateRequest(url);
            if (!string.IsNullOrEmpty(refererUrl))
                request.Referer = refererUrl;
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// The body of the response as text, decoded by the charset the server named (UTF-8 when it
        /// named none or an unknown one). The response is closed.
        /// </summary>
        public static string GetPageText(HttpWebResponse response)
        {
            Encoding encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(response.CharacterSet))
            {
                try { encoding = Encoding.GetEncoding(response.CharacterSet); }
                catch (ArgumentException) { }
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                return reader.ReadToEnd();
        }

        public static string GetPageText(string url, string refererUrl)
        {
            return GetPageText(GetResponse(url, refererUrl));
        }

        /// <summary>
        /// Like GetPageText, but null when the page cannot be had (bad url, network or HTTP error).
        /// </summary>
        public static string GetSafePageText(string url, string refererUrl)
        {
            try
            {
                return GetPageText(url, refererUrl);
            }
            catch (WebException) { }
            catch (UriFormatException) { }
            catch (NotSupportedException) { }
            catch (IOException) { }
            return null;
        }
    }
}
