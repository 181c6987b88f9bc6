/*
 * Exports the whole blog as BlogML by overriding InternalWriteBlog of BlogMLWriterBase. It opens
 * the blog element with title, subtitle and root URL, then writes the author and all categories.
 * Next come every post, sorted with PostAddedDateComparer, with its category references, comments
 * and locally hosted images as attachments. Each WriteStart call must stay paired with a
 * WriteEndElement in nesting order, because each WriteEndElement closes the innermost open
 * element. GetMimeType and MakeFullUrl serve only the attachment step.
 */
using System;

using System.Web;

using System.IO;
using System.Drawing.Imaging;

using BlogML;
using BlogML.Xml;

using TelleMex.SingleUserBlog.Common;
using TelleMex.SingleUserBlog.Services;

namespace TelleMex.SingleUserBlog.UI
{
	public sealed class SUBBlogMLWriter : BlogMLWriterBase
	{
		protected override void InternalWriteBlog()
		{
            WriteStartBlog(BlogConfigurationSettings.BlogTitle, BlogConfigurationSettings.BlogSubTitle, Globals.UrlStartPath, DateTime.Now);
            WriteAuthor(Globals.UserLoginName, Globals.FromEmail);
            WriteStartCategories();
            foreach (Category cat in DataLayer.Instance.ListCategories())
            {
                Category blogCat = cat as Category;
                WriteCategory(blogCat.Id, blogCat.DisplayName, blogCat.DateCreated, blogCat.DateModified, blogCat.IsApproved, blogCat.Description, blogCat.ParentId);

            }
            // Closes the blog-level categories element.
            WriteEndElement();
            WriteStartPosts();
            PostCollection posts = DataLayer.Instance.ListPostsByAll();
            // Sorting here makes the export order independent of the order in which the store
            // lists posts.
            posts.Sort(new PostAddedDateComparer(true));
            foreach (Post post in posts)
            {
                WriteStartPost(post.Id, post.DisplayName, post.DateCreated, post.DateModified, post.IsApproved, post.Description, UrlFormatter.FormatUri(post));
        
                //write categories
                CategoryCollection cats = DataLayer.Instance.ListCategoriesByPost(post.Id);
            // The categories and comments elements are written only when the post has entries, so
            // empty containers never appear.
            if (cats.Count > 0)
            {
                WriteStartCategories();
                foreach (Category cat in cats)
                {
                    Category blogCat = cat as Category;
                    WriteCategoryReference(blogCat.Id);
                }
                WriteEndElement();
            }
            //write comments
            FeedbackItemCollection comments = DataLayer.Instance.ListFeedbackByPost(post.Id);
            if (comments.Count > 0)
            {
                WriteStartComments();
                foreach (FeedbackItem comment in (FeedbackItemCollection)comments)
                {
                    string title = comment.DisplayName;
                    // Comments with a null or empty title are exported with a placeholder title.
                    if (title == null || title.Length == 0)
                        title = "No title entered";
                    WriteComment(comment.Id, title, comment.DateCreated, comment.DateModified, comment.IsApproved, comment.Username, null, comment.UserUrl, comment.Description);
                }
                WriteEndElement();
            }

                //write image attachments
                string[] imgSrcs = BlogMLWriterBase.SgmlUtil.GetAttributeValues(post.Description, "img", "src");
                if (imgSrcs.Length > 0)
                {
                    WriteStartAttachments();
                    for (int i = 0; i < imgSrcs.Length; i++)
                    {
                        // URLs are lower-cased before the root check, so the attachment URLs
                        // written out are lower case too.
                        string imageUrl = imgSrcs[i].ToLower();
                        //only internal images, otherwise let the users do it
                        if (BlogMLWriterBase.SgmlUtil.IsRootUrlOf(Globals.UrlStartPath, imageUrl))
                        {
                            //get the real path
                            try
                            {
                                string fullUrl = MakeFullUrl(imageUrl);

                                WriteAttachment(imageUrl, GetMimeType(fullUrl), fullUrl);
                            }
                            catch (Exception ex)
                            {
                                // A failure on one image is written to the console and skipped, so
                                // the rest of the post still exports.
                                Console.WriteLine(ex.Message);
                            }
                        }
                    }
                    // The attachments element is closed even when every image was skipped or
                    // failed.
                    WriteEndElement();
                }

                WriteEndElement(); //end of Post
            }
            // Closes the posts element.
            WriteEndElement();

            WriteEndElement(); //end of Blog
		}

        /// <summary>
        /// Maps the extension to a short type name: png gives png, jpg or jpeg gives jpg, bmp gives
        /// bmp, any other extension gives none, and no extension gives an empty string; for example
        /// photo.JPEG gives jpg because the match is lower-cased.
        /// </summary>
        private string GetMimeType(string fullUrl)
        {
            string ext = Path.GetExtension(fullUrl);
            if (string.IsNullOrEmpty(ext))
                return "";
            else
            {
                ext = ext.TrimStart('.');
                string type = "none";

                switch (ext.ToLower())
                {
                    case "png":
                        type = "png";
                        break;
                    case "jpg":
                    case "jpeg":
                        type = "jpg";
                        break;
                    case "bmp":
                        type = "bmp";
                        break;
                    default:
                        type = "none";
                        break;
                }
                return type;
            }
        }

        private string MakeFullUrl(string imageUrl)
        {

            // A URL already starting with UrlStartPath is returned unchanged.
            if (imageUrl.StartsWith(Globals.UrlStartPath))
            {
                return imageUrl;
            }
            else
            {

                // Example: with UrlBasePage "/blog/", "/blog/data/images/a.jpg" is trimmed to
                // "blog/data/images/a.jpg", loses the "blog/" prefix and becomes UrlStartPath +
                // "data/images/a.jpg"; a path outside the base path comes back with only its
                // leading slashes removed.
                string basePath = Globals.UrlBasePage.TrimStart('/').ToLower();//application path
                imageUrl = imageUrl.TrimStart('/').ToLower();

                if (imageUrl.StartsWith(basePath))
                {
                    imageUrl = imageUrl.Substring(basePath.Length);
                    imageUrl = Globals.UrlStartPath + imageUrl;
                }
                return imageUrl;
            }
        }
	}
}
