/*
 * Sets up the outgoing web request defaults used by the TRequest base class: a 60000 timeout, a
 * fixed referer, a user agent string, and an optional proxy taken from site configuration. The
 * work is done once in the static constructor, which writes into TRequest's static members. As a
 * result, every request type that reads those statics shares these settings, not just CSRequest
 * instances.
 */
using System;
using System.Net;
using Valbeto.Common.Components;
using CommunityServer.Configuration;


namespace CommunityServer.Components
{
	/// <summary>
	/// Created this class to encapsulate the default connection timeout in
	/// the webclient.
	/// </summary>
	public class CSRequest : TRequest
	{
        const int cs_defaultTimeout = 60000;
        private static string cs_referer = "Community Server";
        /// <summary>
        /// Builds the user agent once from the site version, the OS version and the CLR version.
        /// </summary>
        private static readonly string cs_userAgent = string.Format("Community Server {0} ({1}; .NET CLR {2};)", SiteStatistics.CommunityServerVersion, Environment.OSVersion.ToString(), Environment.Version.ToString());
		/// <summary>
		/// Initializes the <see cref="CSRequest"/> class.
		/// </summary>
        static CSRequest()
        {
            TRequest.defaultTimeout = CSRequest.cs_defaultTimeout;
            TRequest.referer = CSRequest.cs_referer;
            TRequest.userAgent = CSRequest.cs_userAgent;

            CSConfiguration csc = CSConfiguration.GetConfig();
            // A proxy is configured only when a host is set, so a blank ProxyHost leaves
            // TRequest.WebProxy untouched.
            if (csc.ProxyHost != string.Empty)
            {
                WebProxy proxy = new WebProxy(csc.ProxyHost, csc.ProxyPort);
                if (csc.ProxyBypassList != string.Empty)
                {
                    // Splits the bypass list on commas only, so "a.com, b.com" yields " b.com"
                    // with a leading space.
                    proxy.BypassList = csc.ProxyBypassList.Split(',');
                }

                proxy.BypassProxyOnLocal = csc.ProxyBypassOnLocal;

                // Credentials are attached only when a username is set; the password is used only
                // together with a username.
                if (csc.ProxyUsername != string.Empty)
                {
                    proxy.Credentials = new NetworkCredential(csc.ProxyUsername, csc.ProxyPassword);
                }

                TRequest.WebProxy = proxy;
            }

        }
		/// <summary>
		/// Initializes a new instance of the <see cref="CSRequest"/> class.
		/// </summary>
		public CSRequest()
			: base()
		{

		}
	}
}
