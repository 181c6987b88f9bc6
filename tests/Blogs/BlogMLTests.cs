/*
 * Writes a blog held in memory out as BlogML and reads the file back in. The fixture is one post
 * in category 5 with one comment under it. XPath checks on the export cover the author's e-mail,
 * the post URL, the category reference and the comment's user name. The stores are then emptied,
 * and the import rebuilds them with new IDs handed out by the test providers.
 */
using System;
using System.IO;
using System.Xml;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using Tests.Core;
using Xunit;

namespace Tests.Blogs
{
	// BlogML export (003 Writer) of a blog held in memory, and import (003 Reader) of the file.
	[Collection("CoreInfrastructure")]
	public class BlogMLTests
	{
		[Fact]
		public void ExportedBlogIsWrittenAndReadBack()
		{
			using (CoreSite site = new CoreSite())
			{
				BlogTestData.Start(site);
				try
				{
					CSContext.Current.SiteSettings = new SiteSettings { SettingsID = 1 };
					CSContext.Current.User = new User { Username = "Anonymous" };
					BlogTestData.Categories[5] = new PostCategory { CategoryID = 5, SectionID = 3, Name = "News", IsEnabled = true };
					DateTime day = new DateTime(2008, 1, 2);
					// Post 12 is its own parent at level 1, which makes it a thread start; the
					// level-2 comment points back to it through ParentID.
					BlogTestData.Posts[12] = new WeblogPost { PostID = 12, ParentID = 12, PostLevel = 1, SectionID = 3, BlogPostType = BlogPostType.Post,
						Subject = "Hello", Body = "<p>Hi</p>", UserTime = day, PostDate = day, IsApproved = true, AuthorID = 2, Categories = new[] { "News" } };
					BlogTestData.Posts[20] = new WeblogPost { PostID = 20, ParentID = 12, PostLevel = 2, SectionID = 3, BlogPostType = BlogPostType.Comment,
						Subject = "re: Hello", Body = "Nice", Username = "bob", UserTime = day, PostDate = day, IsApproved = true };

					StringWriter text = new StringWriter();
					// Disposing the XmlWriter flushes it, so the StringWriter holds the whole
					// document before it is parsed.
					using (XmlWriter xml = XmlWriter.Create(text))
						new CommunityServer.BlogML.Writer("myblog").Write(xml);

					XmlDocument doc = new XmlDocument();
					doc.LoadXml(text.ToString());
					XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
					ns.AddNamespace("b", global::BlogML.BlogMLWriterBase.BlogMLNamespace);
					// Author 2's e-mail comes from CommonTestProvider.GetUser, which resolves only
					// the blog owner's name.
					Assert.Equal("ann@example.org", doc.SelectSingleNode("/b:blog/b:authors/b:author[@id='2']/@email", ns).Value);
					XmlNode post = doc.SelectSingleNode("/b:blog/b:posts/b:post[@id='12']", ns);
					// The weblogpostId pattern {0}/archive/{1}/{2}/{3}/{4}.aspx is filled with the
					// blog key, the year, month and day, and the post ID.
					Assert.Equal("/blogs/myblog/archive/2008/01/02/12.aspx", post.Attributes["post-url"].Value);
					Assert.Equal("5", post.SelectSingleNode("b:categories/b:category/@ref", ns).Value);
					Assert.Equal("bob", post.SelectSingleNode("b:comments/b:comment[@id='20']/@user-name", ns).Value);

					// Emptying both stores makes the imported IDs start from the providers' bases.
					BlogTestData.Posts.Clear();
					BlogTestData.Categories.Clear();
					// After the import the first category gets ID 50 + 0 = 50, the post 100 + 0 =
					// 100 and the comment 100 + 1 = 101.
					Assert.Equal("Post:1 , Comment:1 , TrackBack:0 , Attachment:0", new CommunityServer.BlogML.Reader("myblog").LoadBlog(text.ToString(), false));
					Assert.Equal("News", BlogTestData.Categories[50].Name);
					WeblogPost imported = BlogTestData.Posts[100], comment = BlogTestData.Posts[101];
					Assert.Equal(new[] { "Hello", "<p>Hi</p>", "News" }, new[] { imported.Subject, imported.Body, imported.Categories[0] });
					Assert.Equal(BlogPostType.Comment, comment.BlogPostType);
					// The comment's parent is remapped from the exported ID 12 to the post's new
					// ID 100.
					Assert.Equal(100, comment.ParentID);
					// The commenter's name returns as an extended attribute rather than in the
					// Username field.
					Assert.Equal("bob", comment.GetExtendedAttribute("SubmittedUserName"));
				}
				finally
				{
					BlogTestData.Use(null, null);
				}
			}
		}
	}
}
