// Stand-in for the BlogML library's BlogMLWriterBase (namespace BlogML): the base of BlogML
// exporters. A subclass writes its blog in InternalWriteBlog with the WriteStart*/Write*
// helpers below, closing each opened element with WriteEndElement; Write runs it on an XmlWriter.
// SgmlUtil holds the HTML helpers used for image attachments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace BlogML
{
    public abstract class BlogMLWriterBase
    {
        public const string BlogMLNamespace = "http://www.blogml.com/2006/09/BlogML";

        private XmlWriter _writer;

        protected XmlWriter Writer
        {
            get { return _writer; }
        }

        /// <summary>Writes the whole BlogML document to the given writer.</summary>
        public void Write(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            _writer = writer;
            try
            {
                writer.WriteStartDocument();
                InternalWriteBlog();
                writer.WriteEndDocument();
                writer.Flush();
            }
            finally
            {
                _writer = null;
            }
        }

        protected abstract void InternalWriteBlog();

        protected void WriteStartBlog(string title, string subTitle, string rootUrl)
        {
            WriteStartBlog(title, subTitle, rootUrl, DateTime.Now);
        }

        protected void WriteStartBlog(string title, string subTitle, string rootUrl, DateTime dateCreated)
        {
            _writer.WriteStartElement("blog", BlogMLNamespace);
            _writer.WriteAttributeString("root-url", rootUrl);
            _writer.WriteAttributeString("date-created", FormatDate(dateCreated));
            WriteText("title", title);
            WriteText("sub-title", subTitle);
        }

        protected void WriteStartAuthors() { _writer.WriteStartElement("authors", BlogMLNamespace); }
        protected void WriteStartExtendedProperties() { _writer.WriteStartElement("extended-properties", BlogMLNamespace); }
        protected void WriteStartCategories() { _writer.WriteStartElement("categories", BlogMLNamespace); }
        protected void WriteStartPosts() { _writer.WriteStartElement("posts", BlogMLNamespace); }
        protected void WriteStartComments() { _writer.WriteStartElement("comments", BlogMLNamespace); }
        protected void WriteStartTrackbacks() { _writer.WriteStartElement("trackbacks", BlogMLNamespace); }
        protected void WriteStartAttachments() { _writer.WriteStartElement("attachments", BlogMLNamespace); }

        protected void WriteEndElement()
        {
            _writer.WriteEndElement();
        }

        protected void WriteAuthor(string id, string name, string email, DateTime dateCreated, DateTime dateModified, bool approved)
        {
            WriteStartNode("author", id, dateCreated, dateModified, approved);
            _writer.WriteAttributeString("email", email);
            WriteText("title", name);
            _writer.WriteEndElement();
        }

        protected void WriteAuthorReference(string authorRef)
        {
            WriteReference("author", authorRef);
        }

        protected void WriteExtendedProperty(string name, string value)
        {
            _writer.WriteStartElement("property", BlogMLNamespace);
            _writer.WriteAttributeString("name", name);
            _writer.WriteAttributeString("value", value);
            _writer.WriteEndElement();
        }

        protected void WriteCategory(string id, string title, DateTime dateCreated, DateTime dateModified, bool approved, string description, string parentRef)
        {
            WriteStartNode("category", id, dateCreated, dateModified, approved);
            _writer.WriteAttributeString("description", description ?? string.Empty);
            if (!string.IsNullOrEmpty(parentRef))
                _writer.WriteAttributeString("parentref", parentRef);
            WriteText("title", title);
            _writer.WriteEndElement();
        }

        protected void WriteCategoryReference(string categoryRef)
        {
            WriteReference("category", categoryRef);
        }

        /// <summary>Opens a post element; the caller closes it with WriteEndElement.</summary>
        protected void WriteStartPost(string id, string title, DateTime dateCreated, DateTime dateModified, bool approved, string content, string postUrl, uint views, BlogPostTypes postType, string postName)
        {
            WriteStartPost(id, title, dateCreated, dateModified, approved, content, postUrl, views, null, postType, postName);
        }

        protected void WriteStartPost(string id, string title, DateTime dateCreated, DateTime dateModified, bool approved, string content, string postUrl, uint views, string excerpt, BlogPostTypes postType, string postName)
        {
            WriteStartNode("post", id, dateCreated, dateModified, approved);
            _writer.WriteAttributeString("post-url", postUrl);
            _writer.WriteAttributeString("type", postType.ToString().ToLowerInvariant());
            _writer.WriteAttributeString("views", views.ToString(CultureInfo.InvariantCulture));
            WriteText("title", title);
            WriteContent("content", content);
            if (!string.IsNullOrEmpty(postName))
                WriteText("post-name", postName);
            if (excerpt != null)
                WriteContent("excerpt", excerpt);
        }

        protected void WriteComment(string id, string title, DateTime dateCreated, DateTime dateModified, bool approved, string userName, string userEmail, string userUrl, string content)
        {
            WriteStartNode("comment", id, dateCreated, dateModified, approved);
            _writer.WriteAttributeString("user-name", userName ?? string.Empty);
            if (userEmail != null)
                _writer.WriteAttributeString("user-email", userEmail);
            if (userUrl != null)
                _writer.WriteAttributeString("user-url", userUrl);
            WriteText("title", title);
            WriteContent("content", content);
            _writer.WriteEndElement();
        }

        protected void WriteTrackback(string id, string title, DateTime dateCreated, DateTime dateModified, bool approved, string url)
        {
            WriteStartNode("trackback", id, dateCreated, dateModified, approved);
            _writer.WriteAttributeString("url", url);
            WriteText("title", title);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Embeds the file found at fullUrl (any URL WebClient reads, file:// included) under the
        /// name url. The file is read before anything is written, so a failure leaves no partial
        /// element and the exception reaches the caller.
        /// </summary>
        protected void WriteAttachment(string url, string mimeType, string fullUrl)
        {
            byte[] data;
            using (WebClient client = new WebClient())
            {
                data = client.DownloadData(fullUrl);
            }
            WriteEmbeddedAttachment(url, mimeType, data);
        }

        protected void WriteAttachment(string url, string mimeType, Stream content)
        {
            MemoryStream buffer = new MemoryStream();
            content.CopyTo(buffer);
            WriteEmbeddedAttachment(url, mimeType, buffer.ToArray());
        }

        private void WriteEmbeddedAttachment(string url, string mimeType, byte[] data)
        {
            _writer.WriteStartElement("attachment", BlogMLNamespace);
            _writer.WriteAttributeString("url", url);
            _writer.WriteAttributeString("mime-type", mimeType);
            _writer.WriteAttributeString("embedded", "true");
            _writer.WriteBase64(data, 0, data.Length);
            _writer.WriteEndElement();
        }

        private void WriteStartNode(string name, string id, DateTime dateCreated, DateTime dateModified, bool approved)
        {
            _writer.WriteStartElement(name, BlogMLNamespace);
            _writer.WriteAttributeString("id", id);
            _writer.WriteAttributeString("date-created", FormatDate(dateCreated));
            _writer.WriteAttributeString("date-modified", FormatDate(dateModified));
            _writer.WriteAttributeString("approved", approved ? "true" : "false");
        }

        private void WriteReference(string name, string reference)
        {
            _writer.WriteStartElement(name, BlogMLNamespace);
            _writer.WriteAttributeString("ref", reference);
            _writer.WriteEndElement();
        }

        private void WriteText(string name, string text)
        {
            _writer.WriteStartElement(name, BlogMLNamespace);
            _writer.WriteAttributeString("type", "text");
            WriteCDataOrText(text);
            _writer.WriteEndElement();
        }

        /// <summary>Text that CDATA cannot hold ("]]>") is written base64-encoded.</summary>
        private void WriteContent(string name, string text)
        {
            text = text ?? string.Empty;
            _writer.WriteStartElement(name, BlogMLNamespace);
            if (text.Contains("]]>"))
            {
                _writer.WriteAttributeString("type", "base64");
                _writer.WriteString(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
            }
            else
            {
                _writer.WriteAttributeString("type", "text");
                _writer.WriteCData(text);
            }
            _writer.WriteEndElement();
        }

        private void WriteCDataOrText(string text)
        {
            text = text ?? string.Empty;
            if (text.Contains("]]>"))
                _writer.WriteString(text);
            else
                _writer.WriteCData(text);
        }

        private static string FormatDate(DateTime date)
        {
            return date.ToString("s", CultureInfo.InvariantCulture);
        }

        /// <summary>Helpers for the HTML of posts.</summary>
        public static class SgmlUtil
        {
            /// <summary>
            /// The values of one attribute on every tag of one name, in document order, e.g. the
            /// src of each img. Tag and attribute names match in any case; values may be quoted
            /// with " or ' or not at all.
            /// </summary>
            public static string[] GetAttributeValues(string html, string tagName, string attributeName)
            {
                List<string> values = new List<string>();
                if (string.IsNullOrEmpty(html))
                    return values.ToArray();
                Regex tag = new Regex("<" + Regex.Escape(tagName) + @"\b[^>]*>", RegexOptions.IgnoreCase);
                Regex attribute = new Regex(@"\s" + Regex.Escape(attributeName) + @"\s*=\s*(?:""(?<v>[^""]*)""|'(?<v>[^']*)'|(?<v>[^\s>]+))", RegexOptions.IgnoreCase);
                foreach (Match m in tag.Matches(html))
                {
                    Match a = attribute.Match(m.Value);
                    if (a.Success)
                        values.Add(a.Groups["v"].Value);
                }
                return values.ToArray();
            }

            /// <summary>
            /// True when url lies under rootUrl: an absolute url must start with it (any case); a
            /// url with no scheme is relative to the site and so counts as under it.
            /// </summary>
            public static bool IsRootUrlOf(string rootUrl, string url)
            {
                if (string.IsNullOrEmpty(url))
                    return false;
                if (url.IndexOf("://", StringComparison.Ordinal) < 0)
                    return true;
                return url.StartsWith(rootUrl, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>Replaces every occurrence of oldUrl (any case) in the content with newUrl.</summary>
            public static string CleanAttachmentUrls(string content, string oldUrl, string newUrl)
            {
                if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(oldUrl))
                    return content;
                return Regex.Replace(content, Regex.Escape(oldUrl), newUrl.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
        }
    }
}
