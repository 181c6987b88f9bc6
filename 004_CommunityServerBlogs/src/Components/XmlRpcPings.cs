/*
 * Sends weblogUpdates ping notifications over XML-RPC to each configured ping service for a weblog
 * post, either inline or on a ManagedThreadPool worker. The static SendPings builds an instance
 * from the current CSContext, and the instance walks the ping URLs, trying
 * weblogUpdates.extendedPing first and falling back to weblogUpdates.ping. The ping type that
 * worked for each service URL is kept in CSCache for seven days, so later runs call only that
 * method. Each attempt ends in one Info or Warn event log entry with event ID 303.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using Valbeto.Common.Components;
using CookComputing.XmlRpc;
using System.Threading;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Components
{
	[Serializable]
	public class XmlRpcPings : XmlRpcClientProtocol
	{
        /// <summary>
        /// Site settings ID captured on the request thread; the background path uses it to create a
        /// CSContext on the worker thread.
        /// </summary>
        private int settingsID;
        private WeblogPost post;
        private CSContext context;

        private Weblog weblog
        { get { return post.Weblog; } }

        public XmlRpcPings(int settingsID, WeblogPost wp, CSContext ctx)
        {
            this.settingsID = settingsID;
            this.post = wp;
            this.context = ctx;

            UserAgent = Valbeto.Common.Components.TRequest.UserAgent;
            
            //Set the connection to 60 seconds
            Timeout = 60000;

            //Turn on all non standard xml-rpc extension
            NonStandard = CookComputing.XmlRpc.XmlRpcNonStandard.All;

            //Look for a proxy in the configuration and apply it as needed
            CSConfiguration csConfig = CSConfiguration.GetConfig();
            // A proxy is applied only when ProxyHost is non-empty; the bypass list is split on
            // commas, and credentials are set only when ProxyUsername is non-empty.
            if ( csConfig.ProxyHost != String.Empty )
            {
                WebProxy webproxy;

                webproxy = new WebProxy(csConfig.ProxyHost, csConfig.ProxyPort);
                if (csConfig.ProxyBypassList != String.Empty)
                    webproxy.BypassList = csConfig.ProxyBypassList.Split(',');

                webproxy.BypassProxyOnLocal = csConfig.ProxyBypassOnLocal;

                if (csConfig.ProxyUsername != String.Empty)
                    webproxy.Credentials = new System.Net.NetworkCredential(csConfig.ProxyUsername, csConfig.ProxyPassword);

                Proxy = webproxy;
            }
        }

        /// <summary>
        /// checks to see if this should allowed to be pinged based on post and weblog settings.
        /// </summary>
        public bool CanPing
        {
            get { return post != null && weblog != null && weblog.EnablePings && post.EnableXmlRpcPings; }
        }

        
        /// <summary>
        /// Reads the settings ID from CSContext.Current on the calling thread before any work is
        /// queued, then either queues the instance's SendPings(object) or pings synchronously.
        /// </summary>
        public static void SendPings(WeblogPost wp, bool useBackGroundThread)
        {
            CSContext context = CSContext.Current;
            
            XmlRpcPings xmlrpcPings = new XmlRpcPings(context.SettingsID, wp, context);

            if (useBackGroundThread)
            {
                ManagedThreadPool.QueueUserWorkItem(xmlrpcPings.SendPings);
            }
            else
            {
                xmlrpcPings.SendPings();
            }
        }

        public void SendPings(object state)
        {
            // Creates a CSContext for the captured settings ID before pinging, because the run
            // later reads CSContext.Current.SettingsID when writing event log entries.
            CSContext.Create( settingsID );
            SendPings();
        }

		public void SendPings()
		{

            if (!this.CanPing)
                return;

            // The weblog's own PingUrls replace the configured defaults entirely whenever it has
            // at least one entry; the two lists are not merged.
            string[] pingUrls = WeblogConfiguration.Instance().DefaultPingServices;

            if (weblog.PingUrls != null && weblog.PingUrls.Length > 0)
                pingUrls = weblog.PingUrls;

            if (pingUrls == null || pingUrls.Length == 0)
                return;

            string name = weblog.Name;

            BlogUrls weblogURLs = BlogUrls.Instance();
            string url = Globals.FullPath(weblogURLs.HomePage(weblog.ApplicationKey));
            string checkUrl = url;

			string feedUrl;
			// The feed URL prefers RSS, then Atom; with both disabled, the extended ping is sent
			// with an empty feed URL.
			if(weblog.EnableRss) 
				feedUrl = Globals.FullPath(weblogURLs.Rss(weblog.ApplicationKey));
			else if (weblog.EnableAtom)
				feedUrl = Globals.FullPath(weblogURLs.Atom(weblog.ApplicationKey));
			else
				feedUrl = String.Empty;

			foreach( string pingUrl in pingUrls )
			{
				// Null or empty entries are skipped without logging; the URL is trimmed before use
				// as the endpoint, while the cache key and log messages use the string as given.
				if( !Globals.IsNullorEmpty(pingUrl) )
				{
					this.Url = pingUrl.Trim();

					bool success = false;
					string errorMessage = string.Empty;

					// we'll cache the preferred ping type, if discovered. so we don't keep
					// hammering endpoints with the first call that fails
					PingType preferredPingType = PingType.Unresolved;
					PingType successfulPingType = PingType.Unresolved;

					// A cached value decides which pings run: Extended runs only the extended
					// ping, Basic only the basic one, and a cached Unresolved behaves like no
					// entry and tries both.
					object p = CSCache.Get(CacheKey(pingUrl));
					if(p != null)
					{
						preferredPingType = (PingType)p;
					}
					
					//Start off by sending a extended ping.
					if( (preferredPingType == PingType.Unresolved && !success) || preferredPingType == PingType.Extended )
                    {
                        try
                        {
                            PingResult extPingResult = ExtendedPing(name, url, checkUrl, feedUrl);

                            // Only an explicit true flerror counts as failure; the remote message
                            // is kept, or a fixed text when it is empty. Any other response counts
                            // as success.
                            if (extPingResult.flerror != null && extPingResult.flerror == true)
                            {
                                if (!Globals.IsNullorEmpty(extPingResult.message))
                                {
                                    errorMessage = extPingResult.message;
                                }
                                else
                                {
                                    errorMessage = "Remote weblogUpdates.extendedPing service indicated an error but provided no error message.";
                                }
                            }
                            else
                            {
                                success = true;
                                successfulPingType = PingType.Extended;
                            }
                        }
                        catch (XmlRpcException ex)
                        {

                            // XML-RPC faults and any other exception are reduced to their message
                            // and logged as a failed attempt rather than propagated, so the loop
                            // goes on to the remaining URLs.
                            errorMessage = ex.Message;
                        }
                        catch (Exception ex)
                        {
                            errorMessage = ex.Message;
                        }
                    }

                    //Only attempt the basic ping if the extended failed
                    if ((preferredPingType == PingType.Unresolved && !success) || preferredPingType == PingType.Basic)
                    {
                        try
                        {
                            PingResult pingResult = BasicPing(name, url);


                            if (pingResult.flerror != null && pingResult.flerror == true)
                            {
                                if (!Globals.IsNullorEmpty(pingResult.message))
                                {
                                    errorMessage = pingResult.message;
                                }
                                else
                                {
                                    errorMessage = "Remote weblogUpdates.ping service indicated an error but provided no error message.";
                                }
                            }
                            else
                            {
									success = true;
									successfulPingType = PingType.Basic;
                            }
								
                        }
                        catch (XmlRpcException ex)
                        {
                            errorMessage = ex.Message;
                        }
                        catch (Exception ex)
                        {
                            errorMessage = ex.Message;
                        }
                    }

					// we attempted an unresolved test, update the cache for the successful ping type
					// if a ping wasn't successful neither type, we should cache the ping type as "none"
					if(preferredPingType == PingType.Unresolved)
					{
						CSCache.Insert(CacheKey(pingUrl), successfulPingType, 7 * CSCache.DayFactor);
					}

                    if (success)
                    {
                        string successMessage = string.Format("Weblog Ping sent to {0} for PostID {1}.", pingUrl, post.PostID);
                        EventLogs.Info(successMessage, "Weblogs", 303, CSContext.Current.SettingsID);
                    }
                    else
                    {
                        string failureMessage = String.Format("Weblog Ping attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}.", pingUrl, post.PostID, errorMessage);
                        EventLogs.Warn(failureMessage, "Weblogs", 303, CSContext.Current.SettingsID);
                    }
                }
			}
		}

        /// <summary>
        /// get an appropriate key for the cache
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
		private string CacheKey(string url)
		{
			// Keys are built from the exact URL string, so differently spelled URLs for one
			// service are cached separately.
			return String.Format("PingService:PingType:{0}",url);
		}
		
		[XmlRpcMethod("weblogUpdates.ping")]
		public PingResult BasicPing(String name, String url)
		{
			// Invoke finds the XmlRpcMethod attribute by this method name, so the call goes out as
			// weblogUpdates.ping with the weblog name and homepage URL as parameters.
			return (PingResult)Invoke("BasicPing", new Object[]{ name, url });
		}

		[XmlRpcMethod("weblogUpdates.extendedPing")]
		public PingResult ExtendedPing(String name, String url, String checkUrl, String feedUrl)
		{
			// Sends name, homepage URL, check URL (SendPings passes the homepage URL again) and
			// feed URL as weblogUpdates.extendedPing parameters.
			return (PingResult)Invoke("ExtendedPing", new Object[] { name, url, checkUrl, feedUrl });
		}
	}
}
