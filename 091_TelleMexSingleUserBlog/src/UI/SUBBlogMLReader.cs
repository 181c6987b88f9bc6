/*
 * Imports a BlogML XML string into the blog store. Categories are saved first, and their incoming
 * IDs are mapped to the Ids the store returns. Each post is then handled in turn: its image
 * attachments are written under ~/Data/Images, its content is rewritten to point there, and the
 * post is saved along with its category links and comments. Posts look categories up in that map,
 * so the category loop must finish before any post is processed. Mapping paths needs
 * HttpContext.Current, so posts with attachments can only be imported inside a web request.
 */
using System.Collections;
using System.IO;

using BlogML;
using BlogML.Xml;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;

using TelleMex.SingleUserBlog.Services;

namespace TelleMex.SingleUserBlog.UI
{
	public sealed class SUBBlogMLReader
	{
		public void LoadBlog(string xml)
		{
			// Parse the blogml xml document
			BlogMLBlog blog = BlogMLSerializer.Deserialize(new StringReader(xml));

            // Maps each BlogML category ID to the Id of the Category returned by SaveCategory; a
            // repeated ID makes Hashtable.Add throw after that category has already been saved.
            Hashtable catIds = new Hashtable();

            foreach (BlogMLCategory blogCategory in blog.Categories)
            {
                Category cat = new Category();
                cat.Id = blogCategory.ID;
                cat.DateCreated = blogCategory.DateCreated;
                cat.DateModified = blogCategory.DateModified;
                cat.Description = blogCategory.Description;
                cat.DisplayName = blogCategory.Title;
                cat.IsApproved = blogCategory.Approved;
                // ParentId is set only when the BlogML category names a parent; otherwise it keeps
                // its default.
                if(blogCategory.ParentRef!=null)
                    cat.ParentId = blogCategory.ParentRef;
                // Every imported category is typed as Content, whatever it was in the source blog.
                cat.CategoryType = CategoryType.Content;

                cat = DataLayer.Instance.SaveCategory(cat);
                
                // Categories with a null or empty ID are saved but never mapped, so posts cannot
                // reference them.
                if(blogCategory.ID!=null && blogCategory.ID.Length>0)
                    catIds.Add(blogCategory.ID, cat.Id);
            }

            string content;
            foreach (BlogMLPost blogPost in blog.Posts)
            {
                content = blogPost.Content.UncodedText;
                //attachments
                if (blogPost.Attachments.Count > 0)
                {
                    // The images directory is checked and created once per post that has
                    // attachments, before any file is written.
                    string imageDir = HttpContext.Current.Server.MapPath("~/Data/Images");
                    if (!Directory.Exists(imageDir)) Directory.CreateDirectory(imageDir);
                    for (int i = 0; i < blogPost.Attachments.Count; i++)
                    {
                        BlogMLAttachment attachment = blogPost.Attachments[i];

                        string imageName = Path.GetFileName(attachment.Url);
                        string realPath = HttpContext.Current.Server.MapPath("~/Data/Images/" + imageName);
                        string newUrl = Common.Globals.UrlStartPath + "Data/Images/" + imageName;

                        // Content is rewritten for every attachment, embedded or not, so all
                        // references point at the local images folder.
                        content = BlogMLWriterBase.SgmlUtil.CleanAttachmentUrls(content, attachment.Url, newUrl);
                        if (attachment.Embedded)
                        {
                            // An existing file is left as it is; opening it with
                            // FileMode.CreateNew would otherwise throw.
                            if(!File.Exists(realPath))
                            {
                                MemoryStream myMemStrm = new MemoryStream(attachment.Data);
                                // The embedded bytes are decoded as an image and saved as JPEG
                                // regardless of the file name's extension.
                                Bitmap bitmap = (Bitmap)Image.FromStream(myMemStrm);

                                using (FileStream fs = new FileStream(realPath, FileMode.CreateNew))
                                {
                                    bitmap.Save(fs, ImageFormat.Jpeg);
                                }
                            }
                        }
                    }
                }
                //post 
                Post post = new Post();
                post.Id = blogPost.ID;
                post.DateCreated = blogPost.DateCreated;
                post.DateModified = blogPost.DateModified;
                post.DisplayName = blogPost.Title;
                post.IsApproved = blogPost.Approved;
                post.Description = content;
                // The post returned by SavePost supplies the Id used below for SavePostCategories.
                post = DataLayer.Instance.SavePost(post);

                //categories
                if (blogPost.Categories.Count > 0)
                {
                    string[] cats = new string[blogPost.Categories.Count];
                    for(int i=0;i<blogPost.Categories.Count;i++)
                    {
                        // Each category reference is translated through catIds; a reference not in
                        // the map leaves null in that array slot.
                        cats[i] = (string)catIds[blogPost.Categories[i].Ref];
                    }
                    DataLayer.Instance.SavePostCategories(post.Id, cats);
                }

                //feedback
                if (blogPost.Comments.Count > 0)
                {
                    foreach (BlogMLComment comment in blogPost.Comments)
                    {
                        FeedbackItem fi = new FeedbackItem();
                        fi.Id = comment.ID;
                        fi.DateCreated = comment.DateCreated;
                        fi.DateModified = comment.DateModified;
                        fi.Description = comment.Content.UncodedText;
                        fi.DisplayName = comment.Title;
                        fi.IsApproved = comment.Approved;
                        // Comments keep their BlogML ID and are linked through the BlogML post ID.
                        fi.PostId = blogPost.ID;
                        fi.Username = comment.UserName;
                        fi.UserUrl = comment.UserUrl;

                        DataLayer.Instance.SaveFeedback(fi);
                    }
                }
            }
		}
	}
}
