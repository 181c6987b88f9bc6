/*
 * Checks two parts of the trackback proxy: which links it takes from a post's HTML, and the form
 * it posts to a trackback address. The nested subclass fixes the post's details and exposes the
 * protected ping, which is caught by a local HTTP listener on a background task.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using QuariFen.CommunityServerStuff.Proxies;
using Xunit;

namespace Tests.AddOns
{
	public class QuariFenTests
	{
		private class Sender : TrackBackNotificationProxy
		{
			/// <summary>
			/// The title holds an HTML entity, and the last argument is the site base that relative
			/// links are joined to.
			/// </summary>
			public Sender(string body) : base(1, body, "My &amp; post", "http://127.0.0.1/blogs/me/post.aspx", "Me", "short text", 7, "http://127.0.0.1/site") { }
			public void Ping(string url) { SendTrackBackPing(url); }
		}

		[Fact]
		public void LinksOfAPostSkipAnchorsMailAndScriptsAndMakeLocalLinksAbsolute()
		{
			var links = new Sender(null).GetLinks(
				"<a href=\"http://127.0.0.1/a\">a</a> <a href='#top'>t</a> <a href=\"mailto:x@y\">m</a>" +
				"<a href=\"javascript:go()\">j</a> <a href=\"/local/page\">l</a> <a href=\"http://127.0.0.1/a\">again</a>");
			// Only the first absolute link is kept, once despite its repeat, and /local/page is
			// joined to the site base; the anchor, mailto and javascript links are dropped.
			Assert.Equal(new[] { "http://127.0.0.1/a", "http://127.0.0.1/site/local/page" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<string>(links)));
		}

		[Fact]
		public void TrackbackPingPostsTheFormOfThePost()
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:8097/tb/");
			listener.Start();
			try
			{
				Task<string> received = Task.Run(() =>
				{
					HttpListenerContext ctx = listener.GetContext();
					string form = new StreamReader(ctx.Request.InputStream).ReadToEnd();
					ctx.Response.Close();
					return ctx.Request.HttpMethod + " " + ctx.Request.UrlReferrer + " " + form;
				});
				new Sender(null).Ping("http://127.0.0.1:8097/tb/7");
				// The title's &amp; is decoded to & before form encoding, giving My+%26+post, and
				// the post's address goes both in the Referer and in url.
				Assert.Equal("POST http://127.0.0.1/blogs/me/post.aspx title=My+%26+post&url=http%3a%2f%2f127.0.0.1%2fblogs%2fme%2fpost.aspx&blog_name=Me&excerpt=short+text",
					received.Result);
			}
			finally { listener.Stop(); }
		}
	}
}
