/*
 * Sends one sitemap ping as an HTTP GET from a thread-pool worker. The constructor stores the site
 * ID and the two URL parts. SendPing rebuilds a CSContext for that site, applies any proxy
 * settings from CSConfiguration and sets a one-minute timeout. Every exception is caught and
 * ignored, so a failed ping never reaches the caller.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Configuration;
using System.Net;

namespace CommunityServer.Components
{
    public class GooglePingSender
    {
        private int _settingsID;
        private string _indexURL;
        private string _pingURL;
        public GooglePingSender(int settingsID, string indexURL, string pingURL)
        {
            _settingsID = settingsID;
            _indexURL = indexURL;
            _pingURL = pingURL;
        }
        public void SendPing(object state)
        {
            // The context is rebuilt from the stored site ID because the worker thread runs
            // outside the request that queued it.
            CSContext context = CSContext.Create(_settingsID);
            HttpWebRequest httpRequest = null;
            try
            {
                // The caller has already URL-encoded the index URL, so plain concatenation
                // produces a valid query string.
                httpRequest = Valbeto.Common.Components.TRequest.CreateRequest(_pingURL + _indexURL);
                CSConfiguration config = CSConfiguration.GetConfig();
                if (config.ProxyHost != string.Empty)
                {
                    WebProxy myProxy = new WebProxy(config.ProxyHost, config.ProxyPort);
                    if (config.ProxyBypassList != string.Empty)
                    {
                        // For example, "a.local,b.local" gives two bypass entries.
                        myProxy.BypassList = config.ProxyBypassList.Split(new char[] { ',' });
                    }
                    myProxy.BypassProxyOnLocal = config.ProxyBypassOnLocal;
                    if (config.ProxyUsername != string.Empty)
                    {
                        myProxy.Credentials = new NetworkCredential(config.ProxyUsername, config.ProxyPassword);
                    }
                    httpRequest.Proxy = myProxy;
                }

                // The timeout is in milliseconds, so the request waits at most one minute.
                httpRequest.Timeout = 60000;
                httpRequest.Method = "Get";
                httpRequest.KeepAlive = false;
                // Only whether the call succeeds matters; the response itself is not used.
                httpRequest.GetResponse();

            }
            catch
            {
                //send couldn't be done...
            }
        }
    }
}
