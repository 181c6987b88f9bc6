using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Receives trackback pings at a post's ping url (BlogUrls.TrackbackPingUrl, announced by
	/// TrackbackMarkUp): a form POST with url, title, excerpt and blog_name becomes a trackback on
	/// the post, with the same rules as pingbacks (the blog must take trackbacks, no repeat of the
	/// same source url). Answers with the trackback response document (error 0, or 1 and a message).
	/// </summary>
	public class TrackbackHandler : PingBack, IHttpHandler
	{
		/// <summary>A ping's fields, read from the posted form.</summary>
		public class TrackbackPing
		{
			public string Url;
			public string Title;
			public string Excerpt;
			public string BlogName;
		}

		/// <summary>Reads a ping; a ping without url is refused (the trackback spec requires it).</summary>
		public static TrackbackPing ParsePing(NameValueCollection form)
		{
			string url = form["url"];
			if (Globals.IsNullorEmpty(url))
				throw new ArgumentException("A trackback ping must give the url of the entry that links here.");

			TrackbackPing ping = new TrackbackPing();
			ping.Url = url.Trim();
			ping.Title = Globals.IsNullorEmpty(form["title"]) ? ping.Url : form["title"];
			ping.Excerpt = form["excerpt"] ?? string.Empty;
			ping.BlogName = form["blog_name"] ?? string.Empty;
			return ping;
		}

		/// <summary>The trackback response: error 0, or error 1 with the message.</summary>
		public static void WriteResponse(TextWriter output, string errorMessage)
		{
			XmlTextWriter writer = new XmlTextWriter(output);
			writer.WriteStartDocument();
			writer.WriteStartElement("response");
			writer.WriteElementString("error", errorMessage == null ? "0" : "1");
			if (errorMessage != null)
				writer.WriteElementString("message", errorMessage);
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
		}

		/// <summary>Stores the ping as a trackback of the post; throws when the rules refuse it.</summary>
		public void ReceivePing(WeblogPost post, TrackbackPing ping, User user)
		{
			if (post == null)
				throw new ArgumentException("The trackback target does not exist.");
			Weblog weblog = post.Weblog;
			if (weblog == null || !weblog.ValidateTrackBacks(post))
				throw new ArgumentException("Trackbacks are not enabled.");
			if (!IsNewTrackBack(post, ping.Url))
				throw new ArgumentException("A Trackback or PingBack for this source URI already exists.");

			WeblogPost trackback = new WeblogPost();
			trackback.BlogPostType = BlogPostType.Trackback;
			trackback.SectionID = weblog.SectionID;
			trackback.ParentID = post.PostID;
			trackback.Subject = ping.Title;
			trackback.TitleUrl = ping.Url;
			trackback.TrackBackName = ping.BlogName;
			trackback.Body = ping.Excerpt;
			trackback.IsApproved = !weblog.IsPostModerated(post, user);
			trackback.PostDate = DateTime.Now;
			trackback.UserTime = DateTime.Now;

			int postID;
			if (WeblogPosts.Add(trackback, user, out postID) != BlogPostResults.OK)
				throw new ArgumentException("The trackback could not be saved.");
		}

		void IHttpHandler.ProcessRequest(HttpContext context)
		{
			context.Response.ContentType = "text/xml";
			CSContext csContext = CSContext.Current;
			string error = null;
			try
			{
				if (context.Request.HttpMethod != "POST")
					throw new ArgumentException("Trackback pings must be sent by POST.");
				TrackbackPing ping = ParsePing(context.Request.Form);
				WeblogPost post = WeblogPosts.GetPost(csContext.GetIntFromQueryString("PostID", -1), false, true, false);
				ReceivePing(post, ping, csContext.User);
				EventLogs.Info(string.Format("Trackback from [{0}] saved for PostID {1}.", ping.Url, post.PostID), "Weblogs", 302, csContext.SettingsID);
			}
			catch (ArgumentException ex)
			{
				error = ex.Message;
				EventLogs.Warn("Trackback refused: " + ex.Message, "Weblogs", 302, csContext.SettingsID);
			}
			WriteResponse(context.Response.Output, error);
		}

		bool IHttpHandler.IsReusable
		{
			get { return false; }
		}
	}
}
