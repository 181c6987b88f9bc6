/*
 * Exports the blog as BlogML by overriding the writer base's InternalWriteBlog. It writes the blog
 * header and author, then all categories, then every post. Each post carries its category
 * references, its comments, and attachments for the images found in its HTML. Each WriteStart call
 * opens an element that a later WriteEndElement closes, so the start and end calls must stay
 * paired and in order. GetMimeType and MakeFullUrl serve only the attachment step.
 */
using System;
using BlogML.Xml;
using BlogML;
using TelleMex.SingleUserBlog.Services;
using TelleMex.SingleUserBlog.Common;
using System.IO;
using System.Security.Cryptography;
using System.Drawing.Imaging;

namespace TelleMex.SingleUserBlog.UI
{
    public sealed class SUBBlogMLWriter : BlogML.BlogMLWriterBase
    {
        protected override void InternalWriteBlog()
        {
            this.WriteStartBlog(BlogConfigurationSettings.BlogTitle, BlogConfigurationSettings.BlogSubTitle, Globals.UrlStartPath, DateTime.Now);
            this.WriteAuthor(Globals.UserLoginName, Globals.UserLoginName, Globals.AdministratorEmail, DateTime.MinValue, DateTime.MinValue, true);

            this.WriteStartCategories();
            foreach (Category c in DataLayer.Instance.ListCategories())
            {             
                this.WriteCategory(c.Id, c.DisplayName, c.DateCreated, c.DateModified, c.IsApproved, c.Description, c.ParentId);
            }
            // Closes the categories element opened by WriteStartCategories.
            this.WriteEndElement();
            
            this.WriteStartPosts();
            PostCollection posts = DataLayer.Instance.ListPostsByAll();
            // Posts are ordered with PostAddedDateComparer, so the export order is set by that
            // comparer and not by the data layer.
            posts.Sort(new PostAddedDateComparer(true));
            foreach (Post p in posts)
            {
                this.WriteStartPost(p.Id, p.DisplayName, p.DateCreated, p.DateModified, p.IsApproved, p.Description, UrlFormatter.FormatUri(p), 0, BlogPostTypes.Normal, string.Empty);

                CategoryCollection categories = DataLayer.Instance.ListCategoriesByPost(p.Id);
                // The per-post categories element is written only when the post has at least one
                // category.
                if (categories.Count > 0)
                {
                    this.WriteStartCategories();
                    foreach (Category c in categories) { this.WriteCategoryReference(c.Id); }
                    this.WriteEndElement();
                }

                FeedbackItemCollection comments = DataLayer.Instance.ListFeedbackByPost(p.Id);
                if (comments.Count > 0)
                {
                    this.WriteStartComments();
                    foreach (FeedbackItem c in comments)
                    {
                        string title = c.DisplayName;
                        // A null or empty comment title is replaced with a fixed placeholder
                        // before writing.
                        if (String.IsNullOrEmpty(title)) { title = "No title entered"; }
                        this.WriteComment(c.Id, title, c.DateCreated, c.DateModified, c.IsApproved, c.Username, null, c.UserUrl, c.Description);
                    }
                    this.WriteEndElement();
                }
                #region -- writes embedded images ---
                
                // Collects the src value of every img tag in the post HTML.
                string[] images = SgmlUtil.GetAttributeValues(p.Description, "img", "src");
                if (images.Length > 0)
                {
                    this.WriteStartAttachments();
                    for (int x = 0; x < images.Length; x++)
                    {
                        // The URL is lowercased before the root check and before MakeFullUrl,
                        // which also lowercases the prefix it strips.
                        string myImage = images[x].ToLower();

                        #region -- pre pend absolute path to Url ---
                        // Only images under the blog's root URL become attachments; other src
                        // values are not exported as attachments.
                        if(SgmlUtil.IsRootUrlOf(Globals.UrlStartPath, myImage))
                        {
                            try
                            {
                                string fullImageName = MakeFullUrl(myImage);

                                this.WriteAttachment(myImage, GetMimeType(fullImageName), fullImageName);
                            }
                            catch (Exception e)
                            {
                                // A failing image is reported on the console and skipped, so the
                                // rest of the export continues.
                                Console.WriteLine(e.Message);
                            }
                        }
                        #endregion

                    }
                    this.WriteEndElement();
                }
                #endregion
                // Closes this post, and the two calls after the loop close the posts element and
                // then the blog element.
                this.WriteEndElement();
            }
            this.WriteEndElement();
            this.WriteEndElement();
            
        }

        /// <summary>
        /// Maps the extension to a short type token, e.g. photo.JPEG gives jpg. Unknown extensions
        /// give "none" and a URL without an extension gives an empty string.
        /// </summary>
        private string GetMimeType(string fullUrl)
        {
            string extention = Path.GetExtension(fullUrl);

            if (string.IsNullOrEmpty(extention))
                return "";

            extention = extention.TrimStart('.');
            string type = "none";
            switch (extention.ToLower())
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

        /// <summary>
        /// Example: with UrlBasePage "/blog/", "/blog/data/a.png" becomes "data/a.png" and
        /// UrlStartPath is prepended. A URL matching neither prefix comes back lowercased without
        /// leading slashes.
        /// </summary>
        private string MakeFullUrl(string imageUrl)
        {
            if (imageUrl.StartsWith(Globals.UrlStartPath))
            {
                return imageUrl;
            }
            
            string trim = Globals.UrlBasePage.TrimStart('/').ToLower();
            imageUrl = imageUrl.TrimStart('/').ToLower();
            if (imageUrl.StartsWith(trim))
            {
                imageUrl = imageUrl.Substring(trim.Length);
                imageUrl = Globals.UrlStartPath + imageUrl;
            }
            return imageUrl;
        }
    }
    
}
