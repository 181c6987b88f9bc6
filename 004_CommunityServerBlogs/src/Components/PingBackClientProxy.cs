/*
 * Builds an XML-RPC client that sends a pingback notification to a remote server. When a proxy
 * host is set in the site configuration, the client also uses that proxy. The constructor fixes
 * the target URL, user agent and a 60-second timeout. Ping then sends the source and target URIs
 * in one remote call and returns the server's reply string.
 */
using System;
using System.Net;
using CookComputing.XmlRpc;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Common.Components;

namespace CommunityServer.Blogs.Components
{
	public class PingBackClientProxy : XmlRpcClientProtocol
	{
		public PingBackClientProxy(string remoteServerURI)
		{
			UserAgent = TRequest.UserAgent;
			// Timeout is in milliseconds, so 60000 gives the remote server one minute to answer.
			Timeout = 60000;
			Url = remoteServerURI;
			// Turns on every non-standard leniency option the XML-RPC library offers, so responses
			// that stray from the protocol can still be parsed.
			NonStandard = XmlRpcNonStandard.All;

			CSConfiguration config = CSConfiguration.GetConfig();

			// An empty proxy host leaves the client's default proxy in place; otherwise a WebProxy
			// is built from the configured host and port.
			if(config.ProxyHost != string.Empty)
			{
				WebProxy proxy = new WebProxy(config.ProxyHost,config.ProxyPort);

				// The bypass list is one comma-separated string, so "a.local,b.local" becomes two
				// bypass entries.
				if(config.ProxyBypassList != string.Empty)
					proxy.BypassList = config.ProxyBypassList.Split(',');

				proxy.BypassProxyOnLocal = config.ProxyBypassOnLocal;

				// Credentials are attached only when a user name is configured, and the password
				// is passed as stored.
				if(config.ProxyUsername != string.Empty)
					proxy.Credentials = new NetworkCredential( config.ProxyUsername, config.ProxyPassword );

				Proxy = proxy;
			}
		}

		/// <summary>
		/// The following method exposes the XML-RPC remote procedure
		/// called by the client. Attributes are used to specify
		/// serialization details(method name, encoding, etc)
		/// </summary>
		[XmlRpcMethod("pingback.ping",Description="Notifies the server that a link has been added to sourceURI, pointing to targetURI.")]
		[return: XmlRpcReturnValue(Description="A Message String")]
		public string Ping(string sourceURI, string targetURI)
		{
			return (string)Invoke("Ping", new object[]{sourceURI,targetURI});
		}
	}
}
