/*
 * Imports a BlogML XML document into the blog's data layer. LoadBlog saves every category first,
 * recording which data-layer ID each BlogML category ID received. It then saves each post, its
 * category links and its comments. Before a post is saved, its attachment URLs are pointed under
 * Data/Images and any embedded image data is written to that folder. Categories must come before
 * posts, because post category references are looked up in the ID map built in the first loop.
 */
using BlogML.Xml;
using BlogML;
using TelleMex.SingleUserBlog.Services;
using TelleMex.SingleUserBlog.Common;
using System.IO;
using System.Web;
using System.Collections;
using System.Drawing;

namespace TelleMex.SingleUserBlog.UI
{
    public sealed class SUBBlogMLReader
    {
        public void LoadBlog(string xml)
        {
            BlogMLBlog blogml = BlogMLSerializer.Deserialize(new StringReader(xml));
            // Keys are BlogML category IDs and values are the IDs the data layer assigned. Add
            // throws on a duplicate key, so two categories sharing an ID stop the import.
            Hashtable categories = new Hashtable();

            Category category;

            foreach (BlogMLCategory cat in blogml.Categories)
            {
                category = new Category();
                category.Id = cat.ID;
                category.DateCreated = cat.DateCreated;
                category.DateModified = cat.DateModified;
                category.Description = cat.Description;
                category.DisplayName = cat.Title;
                category.IsApproved = cat.Approved;

                if (cat.ParentRef != null)
                {
                    // ParentRef is copied unchanged, so this holds the BlogML parent ID rather
                    // than a value looked up in the map.
                    category.ParentId = cat.ParentRef;                    
                }



                category.CategoryType = CategoryType.Content;
                // The returned category replaces the local one, so category.Id below is the ID the
                // data layer assigned.
                category = DataLayer.Instance.SaveCategory(category);
                // A category with a null or empty ID is still saved, but posts cannot reference
                // it.
                if (cat.ID != null && cat.ID.Length > 0)
                {
                    categories.Add(cat.ID, category.Id);
                }
                
            }


            foreach (BlogMLPost p in blogml.Posts)
            {
                string strippedContent = p.Content.UncodedText;
                if (p.Attachments.Count > 0)
                {
                    string imageFolder = HttpContext.Current.Server.MapPath("~/Data/Images");

                    if(!Directory.Exists(imageFolder))
                    {
                        Directory.CreateDirectory(imageFolder);
                    }
                    for (int o = 0; o < p.Attachments.Count; o++)
                    {
                        BlogMLAttachment att = p.Attachments[o];

                        string imageName = Path.GetFileName(att.Url);

                        string MappedFolder = HttpContext.Current.Server.MapPath("~/Data/Images/" + imageName);
                        string urlFolder = Globals.UrlStartPath + "Data/Images/" + imageName;
                        // Every attachment's URL is rewritten, embedded or not, e.g. a.png becomes
                        // UrlStartPath + "Data/Images/a.png".
                        strippedContent = BlogMLWriterBase.SgmlUtil.CleanAttachmentUrls(strippedContent, att.Url, urlFolder);
                        if (att.Embedded)
                        {
                            // An existing file is left untouched, and this check also keeps
                            // FileMode.CreateNew from throwing.
                            if (File.Exists(MappedFolder) == false)
                            {
                                MemoryStream memStr = new MemoryStream(att.Data);
                                Bitmap map = (Bitmap)Image.FromStream(memStr);

                                using (FileStream fs = new FileStream(MappedFolder, FileMode.CreateNew))
                                {
                                    // The data is re-encoded as JPEG whatever extension the file
                                    // name has.
                                    map.Save(fs, System.Drawing.Imaging.ImageFormat.Jpeg);
                                }
                            }

                        }
                    }
                }
                Post post = new Post();
                post.Id = p.ID;
                post.DateCreated = p.DateCreated;
                post.DateModified = p.DateModified;
                post.DisplayName = p.Title;
                post.IsApproved = p.Approved;
                post.Description = strippedContent;

                
                
                
                post = DataLayer.Instance.SavePost(post);

                if(p.Categories.Count > 0)
                {
                    string[] timeCatId = new string[p.Categories.Count];
                    for (int i = 0; i < p.Categories.Count; i++)
                    {
                        // A reference that is not in the map gives null from the Hashtable
                        // indexer, so the array can hold nulls.
                        timeCatId[i] = (string)categories[p.Categories[i].Ref];
                    }
                    DataLayer.Instance.SavePostCategories(post.Id, timeCatId);
                }
                
                

                if (p.Comments.Count > 0)
                {
                    foreach (BlogMLComment comment in p.Comments)
                    {
                        FeedbackItem feedback = new FeedbackItem();
                        feedback.Id = comment.ID;
                        feedback.DateCreated = comment.DateCreated;
                        feedback.DateModified = comment.DateModified;
                        feedback.Description = comment.Content.UncodedText;
                        feedback.DisplayName = comment.Title;
                        feedback.IsApproved = comment.Approved;
                        // PostId is taken from the BlogML post ID, not from the post returned by
                        // SavePost.
                        feedback.PostId = p.ID;
                        feedback.Username = comment.UserName;
                        feedback.UserUrl = comment.UserUrl;
                        
                        DataLayer.Instance.SaveFeedback(feedback);
                    }
                }
            }
        }
    }
}
