/*
 * Moves a blog through BlogML: one temporary site writes its posts, categories and comments, and a
 * fresh site reads the XML back. Other tests import a post whose image is embedded as base64, and
 * feed in malformed XML. Export needs a site already entered, and LoadBlog needs a signed-in
 * owner.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using TelleMex.SingleUserBlog.Services;
using TelleMex.SingleUserBlog.UI;
using Xunit;

namespace Tests.SingleUserBlog
{
    /// <summary>
    /// Joins the collection that runs blog tests one at a time, because they share
    /// HttpContext.Current and the cache.
    /// </summary>
    [Collection("SingleUserBlog")]
    public class BlogMLTests
    {
        /// <summary>
        /// Serialises the current site's blog to a string.
        /// </summary>
        private static string Export()
        {
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                // The using block disposes the writer before the text is read, so all output is
                // flushed.
                new SUBBlogMLWriter().Write(writer);
            }
            return text.ToString();
        }

        [Fact]
        public void ExportedBlogImportsIntoAnotherBlog()
        {
            string xml, postId;
            // The source site is disposed before the target exists; only the XML string carries
            // data across.
            using (BlogSite source = new BlogSite())
            {
                source.SignInAsOwner();
                Category category = new Category();
                category.DisplayName = "Travel";
                category = DataLayer.Instance.SaveCategory(category);
                Post post = new Post();
                post.DisplayName = "Trip";
                post.Description = "<p>We went <b>north</b>.</p>";
                post = DataLayer.Instance.SavePost(post);
                postId = post.Id;
                DataLayer.Instance.SavePostCategories(post.Id, new[] { category.Id });
                FeedbackItem comment = new FeedbackItem();
                comment.PostId = post.Id;
                comment.Username = "Reader";
                comment.Description = "Lovely";
                DataLayer.Instance.SaveFeedback(comment);

                xml = Export();
            }

            using (BlogSite target = new BlogSite())
            {
                target.SignInAsOwner();
                new SUBBlogMLReader().LoadBlog(xml);

                // Loaded by the source's id, so import keeps post ids.
                Post imported = DataLayer.Instance.LoadPost(postId);
                Assert.Equal("Trip", imported.DisplayName);
                Assert.Equal("<p>We went <b>north</b>.</p>", imported.Description);
                // The category name and the link between post and category both survive the trip.
                Assert.Equal("Travel", DataLayer.Instance.ListCategoriesByPost(postId)[0].DisplayName);
                FeedbackItemCollection comments = DataLayer.Instance.ListFeedbackByPost(postId);
                Assert.Single(comments);
                Assert.Equal("Reader", comments[0].Username);
                Assert.Equal("Lovely", comments[0].Description);
                // The comment title left empty is exported with the writer's placeholder.
                Assert.Equal("No title entered", comments[0].DisplayName);
            }
        }

        [Fact]
        public void ImportSavesEmbeddedImagesAndPointsThePostAtThem()
        {
            MemoryStream png = new MemoryStream();
            // A real 4x4 PNG supplies bytes that can be saved as an image file.
            using (Bitmap bitmap = new Bitmap(4, 4))
                bitmap.Save(png, ImageFormat.Png);
            string xml =
                "<blog xmlns='http://www.blogml.com/2006/09/BlogML'><posts>" +
                "<post id='p1' date-created='2020-05-01T10:00:00' date-modified='2020-05-01T10:00:00' approved='true'>" +
                "<title type='text'>Pictures</title>" +
                "<content type='text'><![CDATA[<img src=\"http://old.example/img/cat.png\" />]]></content>" +
                "<attachments><attachment url='http://old.example/img/cat.png' mime-type='png' embedded='true'>" +
                Convert.ToBase64String(png.ToArray()) + "</attachment></attachments>" +
                "</post></posts></blog>";

            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                new SUBBlogMLReader().LoadBlog(xml);

                // The image is saved under Data/Images with its original file name.
                Assert.True(File.Exists(Path.Combine(site.Root, "Data", "Images", "cat.png")));
                Post post = DataLayer.Instance.LoadPost("p1");
                // The src is rewritten from the old host to the site's own Data/Images path.
                Assert.Equal("<img src=\"http://localhost/SingleUserBlogWeb/Data/Images/cat.png\" />", post.Description);
            }
        }

        [Fact]
        public void ImportOfBadXmlThrowsBeforeSavingAnything()
        {
            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                // The document is never closed, so reading fails with XmlException.
                Assert.Throws<XmlException>(() => new SUBBlogMLReader().LoadBlog("<blog><posts>"));
                // Nothing was saved before the failure.
                Assert.Empty(DataLayer.Instance.ListPostsByAll());
            }
        }
    }
}
