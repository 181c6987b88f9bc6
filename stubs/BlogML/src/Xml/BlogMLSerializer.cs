// Stand-in for the BlogML library's BlogMLSerializer (namespace BlogML.Xml): reads a BlogML
// document (as BlogMLWriterBase writes it) into a BlogMLBlog.
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace BlogML.Xml
{
    public static class BlogMLSerializer
    {
        /// <summary>
        /// Reads the blog's extended properties, categories and posts (with their category
        /// references, comments, trackbacks and attachments). Throws XmlException when the text is
        /// not well-formed and FormatException when the root is not a blog element.
        /// </summary>
        public static BlogMLBlog Deserialize(TextReader reader)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(reader);
            XmlElement root = doc.DocumentElement;
            // Only the local name is checked, so a blog root in any namespace is accepted, whereas
            // the library's serializer expects the BlogML namespace.
            if (root == null || root.LocalName != "blog")
                throw new FormatException("The document is not a BlogML blog.");

            // Less is read here than the library's serializer reads: the blog's title, sub-title,
            // root-url, date-created and authors, and each post's url, name, excerpt and authors,
            // are skipped.
            BlogMLBlog blog = new BlogMLBlog();
            foreach (XmlElement property in Children(Child(root, "extended-properties"), "property"))
                blog.ExtendedProperties.Add(new Pair<string, string>(property.GetAttribute("name"), property.GetAttribute("value")));

            foreach (XmlElement element in Children(Child(root, "categories"), "category"))
            {
                BlogMLCategory category = new BlogMLCategory();
                ReadNode(element, category);
                category.Description = element.GetAttribute("description");
                category.ParentRef = element.HasAttribute("parentref") ? element.GetAttribute("parentref") : null;
                blog.Categories.Add(category);
            }

            foreach (XmlElement element in Children(Child(root, "posts"), "post"))
                blog.Posts.Add(ReadPost(element));

            return blog;
        }

        private static BlogMLPost ReadPost(XmlElement element)
        {
            BlogMLPost post = new BlogMLPost();
            ReadNode(element, post);
            post.Content = ReadContent(Child(element, "content"));
            string type = element.GetAttribute("type");
            post.PostType = type.Length == 0 ? BlogPostTypes.Normal : (BlogPostTypes)Enum.Parse(typeof(BlogPostTypes), type, true);
            string views = element.GetAttribute("views");
            post.Views = views.Length == 0 ? 0 : uint.Parse(views, CultureInfo.InvariantCulture);

            foreach (XmlElement reference in Children(Child(element, "categories"), "category"))
            {
                BlogMLCategoryReference categoryReference = new BlogMLCategoryReference();
                categoryReference.Ref = reference.GetAttribute("ref");
                post.Categories.Add(categoryReference);
            }
            foreach (XmlElement c in Children(Child(element, "comments"), "comment"))
            {
                BlogMLComment comment = new BlogMLComment();
                ReadNode(c, comment);
                comment.UserName = c.GetAttribute("user-name");
                comment.UserUrl = c.HasAttribute("user-url") ? c.GetAttribute("user-url") : null;
                comment.Content = ReadContent(Child(c, "content"));
                post.Comments.Add(comment);
            }
            foreach (XmlElement t in Children(Child(element, "trackbacks"), "trackback"))
            {
                BlogMLTrackback trackback = new BlogMLTrackback();
                ReadNode(t, trackback);
                trackback.Url = t.GetAttribute("url");
                post.Trackbacks.Add(trackback);
            }
            foreach (XmlElement a in Children(Child(element, "attachments"), "attachment"))
            {
                BlogMLAttachment attachment = new BlogMLAttachment();
                attachment.Url = a.GetAttribute("url");
                attachment.MimeType = a.GetAttribute("mime-type");
                attachment.Embedded = a.GetAttribute("embedded") == "true";
                if (attachment.Embedded)
                    attachment.Data = Convert.FromBase64String(a.InnerText);
                post.Attachments.Add(attachment);
            }
            return post;
        }

        private static void ReadNode(XmlElement element, BlogMLNode node)
        {
            node.ID = element.GetAttribute("id");
            node.DateCreated = ReadDate(element.GetAttribute("date-created"));
            node.DateModified = ReadDate(element.GetAttribute("date-modified"));
            node.Approved = element.GetAttribute("approved") != "false";
            XmlElement title = Child(element, "title");
            node.Title = title == null ? null : title.InnerText;
        }

        private static BlogMLContent ReadContent(XmlElement element)
        {
            BlogMLContent content = new BlogMLContent();
            if (element != null)
            {
                content.ContentType = element.GetAttribute("type") == "base64" ? ContentTypes.Base64 : ContentTypes.Text;
                content.Text = element.InnerText;
            }
            return content;
        }

        private static DateTime ReadDate(string text)
        {
            return text.Length == 0 ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        private static XmlElement Child(XmlElement parent, string name)
        {
            if (parent != null)
                foreach (XmlNode node in parent.ChildNodes)
                    if (node is XmlElement && node.LocalName == name)
                        return (XmlElement)node;
            return null;
        }

        private static System.Collections.Generic.IEnumerable<XmlElement> Children(XmlElement parent, string name)
        {
            if (parent != null)
                foreach (XmlNode node in parent.ChildNodes)
                    if (node is XmlElement && node.LocalName == name)
                        yield return (XmlElement)node;
        }
    }
}
