// Stand-in for the BlogML library's object model (namespace BlogML.Xml): the blog, its categories
// and posts, and each post's content, category references, comments, trackbacks and attachments,
// as BlogMLSerializer reads them from a BlogML document.
using System;
using System.Collections.Generic;
using System.Text;

namespace BlogML.Xml
{
    /// <summary>
    /// Unlike the library's BlogMLBlog, this one has no Title, SubTitle, RootUrl, DateCreated or
    /// Authors, so those parts of a document are lost when it is read into this model.
    /// </summary>
    public class BlogMLBlog
    {
        private readonly List<BlogMLCategory> _categories = new List<BlogMLCategory>();
        private readonly List<BlogMLPost> _posts = new List<BlogMLPost>();
        private readonly ExtendedPropertiesCollection _extendedProperties = new ExtendedPropertiesCollection();

        public List<BlogMLCategory> Categories { get { return _categories; } }
        public List<BlogMLPost> Posts { get { return _posts; } }
        public ExtendedPropertiesCollection ExtendedProperties { get { return _extendedProperties; } }

        public class ExtendedPropertiesCollection : List<Pair<string, string>>
        {
        }
    }

    public abstract class BlogMLNode
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public bool Approved { get; set; }
    }

    public class BlogMLCategory : BlogMLNode
    {
        public string Description { get; set; }
        /// <summary>The id of the parent category, or null.</summary>
        public string ParentRef { get; set; }
    }

    public class BlogMLCategoryReference
    {
        public string Ref { get; set; }
    }

    public enum ContentTypes
    {
        Text,
        Base64
    }

    public class BlogMLContent
    {
        public ContentTypes ContentType { get; set; }
        public string Text { get; set; }

        /// <summary>The content as written by its author: base64 content is decoded.</summary>
        public string UncodedText
        {
            get
            {
                if (Text == null)
                    return null;
                if (ContentType == ContentTypes.Base64)
                    return Encoding.UTF8.GetString(Convert.FromBase64String(Text));
                return Text;
            }
        }
    }

    /// <summary>
    /// Unlike the library's BlogMLPost, this one has no PostUrl, PostName, Excerpt or Authors, so
    /// the post-url, post-name and excerpt that the writer emits do not come back when a document
    /// is read.
    /// </summary>
    public class BlogMLPost : BlogMLNode
    {
        private readonly List<BlogMLCategoryReference> _categories = new List<BlogMLCategoryReference>();
        private readonly List<BlogMLComment> _comments = new List<BlogMLComment>();
        private readonly List<BlogMLTrackback> _trackbacks = new List<BlogMLTrackback>();
        private readonly List<BlogMLAttachment> _attachments = new List<BlogMLAttachment>();

        public BlogMLPost()
        {
            Content = new BlogMLContent();
            PostType = BlogPostTypes.Normal;
        }

        public BlogMLContent Content { get; set; }
        public BlogPostTypes PostType { get; set; }
        public uint Views { get; set; }
        public List<BlogMLCategoryReference> Categories { get { return _categories; } }
        public List<BlogMLComment> Comments { get { return _comments; } }
        public List<BlogMLTrackback> Trackbacks { get { return _trackbacks; } }
        public List<BlogMLAttachment> Attachments { get { return _attachments; } }
    }

    /// <summary>
    /// Unlike the library's BlogMLComment, this one has no UserEMail, so a user-email attribute is
    /// dropped on reading.
    /// </summary>
    public class BlogMLComment : BlogMLNode
    {
        public BlogMLComment()
        {
            Content = new BlogMLContent();
        }

        public string UserName { get; set; }
        public string UserUrl { get; set; }
        public BlogMLContent Content { get; set; }
    }

    public class BlogMLTrackback : BlogMLNode
    {
        public string Url { get; set; }
    }

    public class BlogMLAttachment
    {
        public string Url { get; set; }
        public string MimeType { get; set; }
        /// <summary>True when the file's bytes are in the document (Data); else only Url is known.</summary>
        public bool Embedded { get; set; }
        public byte[] Data { get; set; }
    }
}
