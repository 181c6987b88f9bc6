/*
 * Exercises TrackbackHandler's parsing of a ping's form fields and its XML response writer, with
 * no web request, using a plain NameValueCollection and a StringWriter.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using CommunityServer.Blogs.Components;
using Xunit;

namespace Tests.Blogs
{
	public class TrackbackTests
	{
		[Fact]
		public void PingFromFormTakesUrlAsTitleWhenNoneGiven()
		{
			NameValueCollection form = new NameValueCollection();
			// The url is padded with spaces, and the asserts expect it trimmed. The form has no
			// title field, so the title falls back to that trimmed url.
			form["url"] = " http://127.0.0.1/other/entry ";
			form["excerpt"] = "links here";
			form["blog_name"] = "Other";

			TrackbackHandler.TrackbackPing ping = TrackbackHandler.ParsePing(form);

			Assert.Equal("http://127.0.0.1/other/entry", ping.Url);
			Assert.Equal(ping.Url, ping.Title);
			Assert.Equal("links here", ping.Excerpt);
			Assert.Equal("Other", ping.BlogName);
		}

		[Fact]
		public void PingWithoutUrlIsRefused()
		{
			NameValueCollection form = new NameValueCollection();
			// The form has a title but no url, and ParsePing must throw ArgumentException for it.
			form["title"] = "no source";
			Assert.Throws<ArgumentException>(() => TrackbackHandler.ParsePing(form));
		}

		[Fact]
		public void ResponseCarriesErrorFlagAndMessage()
		{
			StringWriter refused = new StringWriter();
			TrackbackHandler.WriteResponse(refused, "Trackbacks are not enabled.");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(refused.ToString());
			Assert.Equal("1", doc.SelectSingleNode("/response/error").InnerText);
			Assert.Equal("Trackbacks are not enabled.", doc.SelectSingleNode("/response/message").InnerText);

			StringWriter accepted = new StringWriter();
			// A null message means the ping was accepted: the response's error is "0" and no
			// message element is written.
			TrackbackHandler.WriteResponse(accepted, null);
			doc.LoadXml(accepted.ToString());
			Assert.Equal("0", doc.SelectSingleNode("/response/error").InnerText);
			Assert.Null(doc.SelectSingleNode("/response/message"));
		}
	}
}
