/*
 * Notifies the sites a weblog post links to, trying TrackBack first and then Pingback. The static
 * Track validates the post, copies its body, title, URL, blog name, description and host path into
 * a new proxy, and runs the instance Track either inline or on the managed thread pool. The
 * instance Track fetches each distinct href target and hands its headers and page text to
 * TryToPing. TryToPing sends a TrackBack ping when one is found and otherwise falls back to an
 * XML-RPC Pingback through PingBackClientProxy. A failure while fetching or pinging one link is
 * logged and does not stop the remaining links.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Collections.Specialized;
using System.Threading;
using System.Text.RegularExpressions;
using System.Web;
using Valbeto.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CookComputing.XmlRpc;
using CommunityServer.Configuration;

namespace QuariFen.CommunityServerStuff.Proxies {
	/// <summary>
	/// Handles sending the trackback notifications to remote servers
	/// </summary>
	public class TrackBackNotificationProxy
	{
		/// <summary>
		/// Matches an opening rdf: tag with at least one attribute, plus an optional closing
		/// rdf:rdf tag right after it. The second regex captures a trackback:ping attribute value
		/// as group 1.
		/// </summary>
		private static readonly Regex trackBackRDFRegex = new Regex("<rdf:\\w+\\s[^>]*?>(</rdf:rdf>)?", RegexOptions.IgnoreCase | RegexOptions.Compiled );
		private static readonly Regex trackBackPingRegex = new Regex("trackback:ping=\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Compiled );

		private string body, title, link, blogname, description, hostPath;
		private int postID, settingsID;

		public TrackBackNotificationProxy( int settingsID, string body, string title, string link, string blogname, string description, int postID, string hostPath ) {
			this.settingsID = settingsID;
			this.body = body;
			this.title = title;
			this.link = link;
			this.blogname = blogname;
			this.description = description;
			this.postID = postID;
			this.hostPath = hostPath;
		}

		public static void Track( WeblogPost post, bool backGroundThread ) {
			Weblog weblog = post.Section as Weblog;
			if( weblog != null && weblog.ValidateTrackBacks( post ) ) {
				// The description is the post's excerpt when it has one; otherwise it is the
				// formatted body run through Formatter.RemoveHtml with 100.
				string strDescription = post.HasExcerpt ? post.Excerpt : Formatter.RemoveHtml( post.FormattedBody, 100 );
				CSContext csContext = CSContext.Current;
				TrackBackNotificationProxy sender = new TrackBackNotificationProxy( csContext.SettingsID, post.FormattedBody, post.Subject, Globals.FullPath( BlogUrls.Instance().Post( post, weblog ) ), weblog.Name, strDescription, post.PostID, csContext.HostPath );

				if( backGroundThread ) {
					// On a pool thread the object overload runs. It first creates a CSContext for
					// the captured settings ID, so later steps can read CSContext.Current.
					ManagedThreadPool.QueueUserWorkItem( new WaitCallback( sender.Track ) );
				} else {
					sender.Track();
				}
			}
		}

		public void Track( object state ) {
			// Setup context
			CSContext.Create( this.settingsID );

			Track();
		}

		public void Track() {
			StringCollection postLinks = GetLinks( body );
			for( int i = 0; i < postLinks.Count; i++ ) {
				string externalUrl = postLinks[i];
				try {
					// Get contents of links in post
					HttpWebResponse response = TRequest.GetResponse( externalUrl, this.link );
					WebHeaderCollection headers = response.Headers;

					string pageText = TRequest.GetPageText( response );
					if( pageText != null ) {
						// Attempt TrackBack and then PingBack.
						TryToPing( headers, pageText, externalUrl );
					}
				} catch( Exception exc ) {
					if( externalUrl == null )
						externalUrl = "null";
					string strMessage = string.Format( "Trackback/Pingback attempt to the url [{0}] failed for PostID {1} while retrieving the remote document. Error message returned was: {2}.", externalUrl, this.postID, exc.Message );
					EventLogs.Warn( strMessage, "Weblogs", 301, CSContext.Current.SettingsID );
				}
			}
		}

		public bool TryToPing( WebHeaderCollection headers, string pageText, string externalUrl ) {
			CSContext csContext = CSContext.Current;
			// Rewrites a fixed old host prefix in the target URL to this site's URL plus /blogs,
			// before discovery and logging.
			externalUrl = externalUrl.Replace( "http://www.oldblogs.example", csContext.SiteSettings.SiteUrl + "/blogs" );

			// Test to see if there are trackback pings
			try {
				string trackBackItem = QuariFen.CommunityServerStuff.Proxies.TrackBackNotificationProxy.GetTrackBackText( pageText, externalUrl, this.link );

				if( !Globals.IsNullorEmpty( trackBackItem ) ) {
					if( !trackBackItem.ToLower().StartsWith( "http://" ) && !trackBackItem.ToLower().StartsWith( "https://" ) ) {
						trackBackItem = "http://" + trackBackItem;
					}

					SendTrackBackPing( trackBackItem );

					                                string message = string.Format("Trackback sent to {0} for PostID {1}.", externalUrl, this.postID);
					EventLogs.Info( message, "Weblogs", 301, csContext.SettingsID );
					return true;
				}
			} catch( Exception exc ) {
				// A failed TrackBack, including an error status from the remote server, is only
				// logged. Control then falls through to the Pingback attempt.
				string message = string.Format("Trackback attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}.", externalUrl, this.postID, exc.Message);
				EventLogs.Warn( message, "Weblogs", 301, csContext.SettingsID );
			}

			// No trackback pings were successful...
			try {
				// Pingback is tried only when no TrackBack was sent, either because none was found
				// or because sending it failed.
				string responseURI = QuariFen.CommunityServerStuff.Proxies.TrackBackNotificationProxy.GetPingBackServerURI( headers, pageText );
				if( !Globals.IsNullorEmpty( responseURI ) ) {
					SendPingBackPing( responseURI.Trim(), externalUrl );

					                                string message = string.Format("Pingback sent to {0} for PostID {1}.", externalUrl, this.postID);
					EventLogs.Info( message, "Weblogs", 303, csContext.SettingsID );
					return true;
				}
			} catch( XmlRpcException ex ) {
				// XML-RPC faults and other errors log the same message shape, stack trace
				// included, under event ID 303.
				string message = string.Format("Pingback attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}. XmlRpc Message: {3}", externalUrl, this.postID, ex.Message, ex.StackTrace );
				EventLogs.Warn( message, "Weblogs", 303, csContext.SettingsID );
			} catch( Exception exc ) {
				string message = string.Format( "Pingback attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}. XmlRpc Message: {3}", externalUrl, this.postID, exc.Message, exc.StackTrace );
				EventLogs.Warn( message, "Weblogs", 303, csContext.SettingsID );
			}

			return false;
		}

		/// <summary>
		/// Posts title, url, blog_name and excerpt as a form-encoded body. Title and blog name are
		/// HTML-decoded before URL-encoding, and ContentLength is the UTF-8 byte count of that
		/// body.
		/// </summary>
		protected virtual void SendTrackBackPing( string trackBackItem ) {
			// Send Trackback Ping
			string strUploadData = string.Format( "title={0}&url={1}&blog_name={2}&excerpt={3}", Globals.UrlEncode( Globals.HtmlDecode( this.title ) ), Globals.UrlEncode( this.link ), Globals.UrlEncode( Globals.HtmlDecode( this.blogname ) ), Globals.UrlEncode( this.description ) );
			byte[] data = System.Text.Encoding.UTF8.GetBytes( strUploadData );

			HttpWebRequest request = TRequest.CreateRequest( trackBackItem, link );
			request.Method = "POST";
			request.ContentLength = data.Length;
			request.ContentType = "application/x-www-form-urlencoded";
			request.KeepAlive = false;
			using( Stream stream = request.GetRequestStream() ) {
				stream.Write( data, 0, data.Length );
				stream.Close();
				// The response is fetched only to finish the exchange and is closed without being
				// read; an error status throws to the caller.
				using( WebResponse resp = request.GetResponse() ) {
					resp.Close();
				}
			}
		}

		protected virtual void SendPingBackPing( string PingBackServerURI, string externalUrl ) {
			// SEND PINGBACK PING
			PingBackClientProxy client = new PingBackClientProxy( PingBackServerURI );
			client.Ping( link, externalUrl );
		}

		/// <summary>
		/// Returns null without scanning when the remote page already contains this post's URL,
		/// matched literally and ignoring case. Otherwise it takes the first RDF tag that mentions
		/// the target URL after its first character. It returns that tag's trackback:ping value, or
		/// the whole tag text when there is none. Example: for target U, a tag holding
		/// dc:identifier="U" trackback:ping="P" yields P.
		/// </summary>
		private static string GetTrackBackText( string pageText, string url, string PostUrl ) {
			// First check to see if the trackback RDF exists on the page.  If it does, then check to see if the blog is the correct one.
			if( !Regex.IsMatch( pageText, Regex.Escape( PostUrl ), RegexOptions.IgnoreCase | RegexOptions.Singleline ) ) {
				for( Match match = trackBackRDFRegex.Match( pageText ); match.Success; match = match.NextMatch() ) {
					if( match.Groups.ToString().Length > 0 ) {
						string strMatch = match.Groups[0].ToString();
						//Do not modify the below condition, it is intentionally checking for an greater than 0, meaning that
						//there must be a character prior to this index in the string, If (trackback) is at index position
						//zero of a string, then we risk an indexoutofbounds exception when we iterate for our trackback url
						if( strMatch.IndexOf( url ) > 0 ) {
							Match trackBackPing = trackBackPingRegex.Match( strMatch );
							if( trackBackPing.Success ) {
								return trackBackPing.Result( "$1" );
							} else {
								return strMatch;
							}
						}
					}
				}
			}

			return null;
		}

		private static string GetPingBackServerURI( WebHeaderCollection headers, string pageText ) {
			string responseURI = null;

			// FIRST CHECK THE HEADERS FOR THE PINGBACK SERVER.
			if( headers != null && headers.HasKeys() ) {
				foreach( string key in headers.Keys ) {
					// Header names are compared trimmed and lower-cased; when several match, the
					// last one wins.
					if( key.ToLower().Trim() == "x-pingback" ) {
						responseURI = headers[key];
					}
				}
			}

			// NEXT CHECK THE BODY FOR THE PINGBACK HEADER.
			if( Globals.IsNullorEmpty( responseURI ) && !Globals.IsNullorEmpty( pageText ) ) {
				// When there is no X-Pingback header, the body is searched with the trackback:ping
				// pattern and the first value found is used as the server URI.
				Match trackBackReference = trackBackPingRegex.Match( pageText );
				if( trackBackReference.Success ) {
					responseURI = trackBackReference.Result( "$1" );
				}
			}

			return responseURI;
		}

		/// <summary>
		/// Local URLs are first converted with the host path. Every href value is then collected
		/// once, in order of first appearance.
		/// </summary>
		public StringCollection GetLinks( string text ) {
			text = Formatter.ConvertLocalUrls( text, hostPath );

			StringCollection links = new StringCollection();
			string strFindNamespace = @"(?:[hH][rR][eE][fF]\s*=)(?>[\s""']*)(?!#|[Mm]ailto|[lL]ocation.|[jJ]avascript|.*css|.*this\.)(.*?)(?:[\s>""'])";
			Regex repl = new Regex( strFindNamespace, RegexOptions.IgnoreCase );

			Match match;
			string value = null;

			for( match = repl.Match( text ); match.Success; match = match.NextMatch() ) {
				if( match.Groups.ToString().Length > 0 ) {
					value = match.Groups[1].ToString();
					if( !links.Contains( value ) ) {
						links.Add( value );
					}
				}
			}

			return links;
		}
	}

	/// <summary>
	/// A proxy for the pingback.ping service-oriented block component.
	/// </summary>
	public class PingBackClientProxy : XmlRpcClientProtocol
	{
		/// <summary>
		/// Sets up the XML-RPC client with the shared TRequest user agent, a 60-second timeout, the
		/// discovered server URI, and every non-standard tolerance the library offers.
		/// </summary>
		public PingBackClientProxy( string remoteServerURI ) {
			this.UserAgent = TRequest.UserAgent;
			this.Timeout = 60000;
			this.Url = remoteServerURI;
			this.NonStandard = XmlRpcNonStandard.All;

			// USE THE SITE'S PROXY CONFIGURATION VALUES.
			CSConfiguration config = CSConfiguration.GetConfig();
			// A non-empty proxy host in the site configuration sends the call through a WebProxy.
			// That proxy uses the configured port, the comma-separated bypass list, the
			// local-bypass flag and optional credentials.
			if( config.ProxyHost != string.Empty ) {
				WebProxy proxy = new WebProxy( config.ProxyHost, config.ProxyPort );
				if( config.ProxyBypassList != string.Empty )
					proxy.BypassList = config.ProxyBypassList.Split( ',' );
				proxy.BypassProxyOnLocal = config.ProxyBypassOnLocal;
				if( config.ProxyUsername != string.Empty )
					proxy.Credentials = new NetworkCredential( config.ProxyUsername, config.ProxyPassword );
				this.Proxy = proxy;
			}
		}

		/// <summary>
		/// Notifies the server that a link has been added to sourceURI, pointing to targetURI
		/// </summary>
		[XmlRpcMethod( "pingback.ping", Description = "Notifies the server that a link has been added to sourceURI, pointing to targetURI." )]
		[return: XmlRpcReturnValue( Description = "A Message String" )]
		public string Ping( string sourceURI, string  targetURI ) {
			//send the request
			return (string)this.Invoke( "Ping", new object[] { sourceURI, targetURI } );
		}
	}
}
