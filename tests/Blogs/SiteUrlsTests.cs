/*
 * Checks that every url key passed as a string literal to FormatUrl in the blogs and wikis sources
 * has an entry in SiteUrls.config. It then checks that two post urls formatted from that config
 * rewrite to the post page's query string.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using CommunityServer.Urls;
using Xunit;

namespace Tests.Blogs
{
	// The site's SiteUrls.config holds every url the blogs (004) and wikis (033) format, and rewrites a
	// post's url to the post the pingback handler looks up.
	public class SiteUrlsTests
	{
		/// <summary>
		/// Goes three directories above the test binary's folder; the config file and both source
		/// folders are found relative to this root.
		/// </summary>
		static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));

		[Fact]
		public void EveryUrlBlogsAndWikisFormatIsInTheSiteUrls()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(Repo, "web", "CommunityServer", "SiteUrls.config"));
			UrlsData urls = new UrlsData(doc, "");

			// The regex captures only a first argument that is a double-quoted literal, so
			// FormatUrl calls whose key is a variable or constant are not checked here.
			foreach (string part in new[] { "004_CommunityServerBlogs", "033_CommunityServerWikis" })
				foreach (string file in Directory.GetFiles(Path.Combine(Repo, part, "src"), "*.cs", SearchOption.AllDirectories))
					foreach (Match m in Regex.Matches(File.ReadAllText(file), "FormatUrl\\(\\s*\"([^\"]+)\""))
						Assert.True(urls.Paths[m.Groups[1].Value] != null, m.Groups[1].Value + " (" + file + ")");

			UrlReWriteProvider rewriter = new UrlReWriteProvider(urls.LocationSet, urls.LocationFilter);
			// A post's url can be formatted by name or by id. The name key rewrites to a PostName
			// query and the id key to a PostID query, and the year, month and day arguments do not
			// appear in either rewritten query.
			Assert.Equal("/blogs/post.aspx?App=news&PostName=hello", rewriter.GetRewrittenUrl(urls.FormatUrl("weblogpostName", "news", 2008, "03", "05", "hello"), ""));
			Assert.Equal("/blogs/post.aspx?App=news&PostID=42", rewriter.GetRewrittenUrl(urls.FormatUrl("weblogpostId", "news", 2008, "03", "05", 42), ""));
		}
	}
}
