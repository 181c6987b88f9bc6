/*
 * Sends trackback or pingback notifications to each external page linked from a weblog post. The
 * static Track copies the post's body, title, full URL, blog name and a description into a new
 * instance. It then runs the instance Track either inline or on the managed thread pool; on the
 * pool, a CSContext is created for the stored settings ID first and unloaded afterwards. For each
 * distinct link in the body, the page is fetched and TryToPing tries a trackback address found in
 * the page first. If none works, it falls back to a pingback server named in an X-Pingback header
 * or the page body. A failure on one link is logged as a warning, and the remaining links are
 * still processed.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using Valbeto.Common.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Blogs.Components
{
	public class TrackBackNotificationProxy
	{
		/// <summary>
		/// Values captured from the post when the object is built; the instance methods read only
		/// these fields, not the post itself.
		/// </summary>
		private string body = null;
		private string title = null;
		private string link = null;
		private string blogname = null;
		private string description = null;
		private string hostPath = null;
		/// <summary>
		/// postID appears only in log messages; settingsID is what the background path uses to
		/// rebuild the context.
		/// </summary>
		private int postID = -1;
		private int settingsID = -1;


		public TrackBackNotificationProxy(int settingsID, string body, string title, string link, string blogname, string description, int postID, string hostPath)
		{
			this.settingsID = settingsID;
			this.body = body;
			this.title = title;
			this.link = link;
			this.blogname = blogname;
			this.description = description;
			this.postID = postID;
			this.hostPath = hostPath;
		}

		public static void Track(WeblogPost post, bool backGroundThread)
		{
			Weblog weblog = post.Section as Weblog;
			// Nothing is sent unless the post's section is a Weblog and that weblog's
			// ValidateTrackBacks accepts the post.
			if (weblog != null && weblog.ValidateTrackBacks(post)) {
				// The description is the excerpt when there is one. Otherwise it is the formatted
				// body with HTML removed, passing 100 as RemoveHtml's limit.
				string description = post.HasExcerpt ? post.Excerpt : Formatter.RemoveHtml(post.FormattedBody, 100);
 				// The settings ID and host path are read here on the calling thread and stored,
 				// because the background overload rebuilds the context only from the settings ID.
 				CSContext csContext = CSContext.Current;
				TrackBackNotificationProxy p = new TrackBackNotificationProxy(csContext.SettingsID, post.FormattedBody, post.Subject, Globals.FullPath(BlogUrls.Instance().Post(post, weblog)), weblog.Name, description, post.PostID, csContext.HostPath);
				if (backGroundThread) {
					// The instance is queued as the work item's state, and the private
					// Track(object) overload unwraps it.
					CommunityServer.Components.ManagedThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Track), p);
				} else {
					p.Track();
				}
			}
		}

		private static void Track(object state)
		{
			TrackBackNotificationProxy p = state as TrackBackNotificationProxy;

			// A state of any other type is ignored without logging.
			if (p == null) return;

			CSContext.Create(p.settingsID);
			p.Track();
			CSContext.Unload();
		}

		public void Track()
		{
			// GetLinks returns each distinct link once, so a page linked twice in the body is only
			// notified once.
			StringCollection links = GetLinks(body);
			for(int i=0; i < links.Count;i++)
			{
				// create new pingback service request and retrieve result
				string externalUrl = links[i];
				try
				{
					HttpWebResponse response = TRequest.GetResponse(externalUrl, this.link);
					WebHeaderCollection headers = response.Headers;
					string pageText = TRequest.GetPageText(response);
					// A null page text skips this link without any ping attempt or log entry.
					if (pageText != null) {
						TryToPing(headers, pageText, externalUrl);
					}
				}
				catch(Exception ex)
				{
					// Replaces a null URL with the word "null" so the log message still shows
					// which entry failed.
					if(externalUrl == null)
						externalUrl = "null";
					string msg = string.Format("Trackback/Pingback attempt to the url [{0}] failed for PostID {1} while retrieving the remote document. Error message returned was: {2}.", externalUrl, postID, ex.Message);
					EventLogs.Warn(msg, "Weblogs", 301, CSContext.Current.SettingsID);
				}
			}
		}

		public bool TryToPing(WebHeaderCollection headers, string pageText, string externalUrl) {
			CSContext csContext = CSContext.Current;
			try
			{
				// Trackback is tried first, and returning true on success means no pingback is
				// sent to the same page.
				string trackBackItem = GetTrackBackText(pageText, externalUrl, this.link);
				if(!Globals.IsNullorEmpty(trackBackItem))
				{
					if (trackBackItem.ToLower().StartsWith("http://") || trackBackItem.ToLower().StartsWith("https://"))
						SendTrackBackPing(trackBackItem);
					else
						SendTrackBackPing("http://" + trackBackItem);
					string msg = string.Format("Trackback sent to {0} for PostID {1}.", externalUrl, postID);
					EventLogs.Info(msg, "Weblogs", 301, csContext.SettingsID);
					return true; // We've successfully done a Trackback, so we are done...
				}
			}
			catch(Exception ex)
			{
				// A trackback failure is logged and then falls through to the pingback attempt
				// below.
				string msg = string.Format("Trackback attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}.",
												externalUrl, postID, ex.Message);
				EventLogs.Warn(msg, "Weblogs", 301, csContext.SettingsID);
			}

			try
			{
				//check for autodiscovery tag in both the document headder response (no tag) and in the page body (tag)
				string pingBackServerURI = GetPingBackServerURI(headers, pageText);
				// The server URI is trimmed before use, so surrounding whitespace from a header or
				// the page does not reach the XML-RPC client.
				if(!Globals.IsNullorEmpty(pingBackServerURI))
				{
					SendPingBackPing(pingBackServerURI.Trim(), externalUrl);
					string msg = string.Format("Pingback sent to {0} for PostID {1}.", externalUrl, postID);
					EventLogs.Info(msg, "Weblogs", 303, csContext.SettingsID);
					return true; // We've successfully done a Pingback, so we are done...
				}
			}
			catch(CookComputing.XmlRpc.XmlRpcException ex1)
			{
				string msg = string.Format("Pingback attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}.", externalUrl, postID, ex1.Message);
				EventLogs.Warn(msg, "Weblogs", 303, csContext.SettingsID);
			}
			catch(CookComputing.XmlRpc.XmlRpcFaultException ex1)
			{
				string msg = string.Format("Pingback attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}.", externalUrl, postID, ex1.Message);
				EventLogs.Warn(msg, "Weblogs", 303, csContext.SettingsID);
			}
			catch(Exception ex1)
			{
				string msg = string.Format("Pingback attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}.", externalUrl, postID, ex1.Message);
				EventLogs.Warn(msg, "Weblogs", 303, csContext.SettingsID);
			}

			// False means no usable trackback address or pingback server was found, or every
			// attempt that was made threw.
			return false;
		}

		// Members that may need to be overriden
		protected virtual void SendTrackBackPing(string trackBackItem)
		{
			// Title and blog name are HTML-decoded before URL-encoding, so entities such as &amp;
			// are sent as plain characters; the URL and excerpt are only URL-encoded.
			string data = "title="+Globals.UrlEncode(Globals.HtmlDecode(this.title));
			data += "&url="+Globals.UrlEncode(this.link);
			data += "&blog_name="+Globals.UrlEncode(Globals.HtmlDecode(this.blogname));
			data += "&excerpt="+Globals.UrlEncode(this.description);

			// ContentLength is set from the UTF-8 byte count rather than the string length, since
			// the two differ for non-ASCII text.
			byte[] packet = Encoding.UTF8.GetBytes(data);
			HttpWebRequest web = TRequest.CreateRequest(trackBackItem, link);
			web.Method = "POST";
			web.ContentLength = packet.Length;
			web.ContentType = "application/x-www-form-urlencoded";
			web.KeepAlive = false;
			using (Stream oHttpReqStream = web.GetRequestStream()) 
			{
				oHttpReqStream.Write(packet, 0, packet.Length);
				oHttpReqStream.Close();

				// The response is closed unread and only completes the request. An error status
				// from GetResponse surfaces as a WebException, which TryToPing catches and logs.
				using(WebResponse response = web.GetResponse())
				{
					response.Close();
				}
			}
		}

		protected virtual void SendPingBackPing(string PingBackServerURI, string externalUrl)
		{
			// configure client proxy and send request
			PingBackClientProxy pingBackProxy = new PingBackClientProxy(PingBackServerURI);
			// Sends this post's URL as the source and the linked external page as the target.
			pingBackProxy.Ping(this.link, externalUrl);
		}

		protected static string GetTrackBackText(string pageText, string url, string PostUrl)
		{
			// A page that already contains the post URL gets no trackback. The URL is matched as a
			// regular expression pattern, case-insensitively.
			if (!Regex.IsMatch(pageText, PostUrl, RegexOptions.IgnoreCase | RegexOptions.Singleline)) {
				// Walks each block matched by the RDF pattern and stops at the first one that
				// contains the linked URL after its first character. That block supplies the
				// address from the ping pattern's first group, or the whole block is returned if
				// the ping pattern does not match.
				for (Match m = CSRegex.TrackbackRdfRegex().Match(pageText); m.Success; m = m.NextMatch()) {
					if (m.Groups.ToString().Length > 0) {
						string strGroup = m.Groups[0].ToString();
						if(strGroup.IndexOf(url) > 0)
						{
							Match matched = CSRegex.TrackbackPingRegex().Match(strGroup);
							if (matched.Success)
								return matched.Result("$1");
							else
								return strGroup;
						}
					}
				}
			}
			return null;
		}

		protected static string GetPingBackServerURI(WebHeaderCollection headers, string pageText)
		{
			string ret = null;
			// Header names are compared after lowercasing and trimming, and if several keys match,
			// the last one read wins.
			if (headers != null && headers.HasKeys()) {
				foreach(string key in headers.Keys) {
					if (key.ToLower().Trim() == "x-pingback") {
						ret = headers[key];
					}
				}
			}

			// The page body is searched only when no header value was found, using the same
			// pattern as the trackback ping lookup.
			if (Globals.IsNullorEmpty(ret) && !Globals.IsNullorEmpty(pageText)) {
				Match m = CSRegex.TrackbackPingRegex().Match(pageText);
				if (m.Success)
					ret = m.Result("$1");
			}
			
			return ret;
		}

		public StringCollection GetLinks(string text)
		{
			// Local URLs in the body are rewritten against the stored host path before the links
			// are matched.
			text = Formatter.ConvertLocalUrls(text, hostPath);

			StringCollection mc = new StringCollection();
			for (Match m = CSRegex.TrackbackGetLinksRegex().Match(text); m.Success; m = m.NextMatch())
			{
				if (m.Groups.ToString().Length > 0) {
					// Group 1 of the link pattern holds the URL. StringCollection.Contains
					// compares case-sensitively, so links that differ only in case are both kept.
					string strGroup = (m.Groups[1].ToString());
					if (!mc.Contains(strGroup)) {
						mc.Add(strGroup);
					}
				}
			}
			return mc;
		}
	}
}
