/*
 * Builds a Lucene document from a community post and its section, for subclasses that supply
 * BuildUrl and set applicaitonType. CreateDocument stores the raw body, a word-only copy of the
 * body, identifiers and section data. It also adds attachment text from an IFilter when the file
 * type is accepted, plus tags, post date, outgoing links and the roles allowed to read the
 * section, and then sets a boost based on length. Attachments are copied to a temp file whose path
 * SaveToDisk keeps in an instance field, and CreateDocument deletes that file afterwards.
 * ConvertToIndexPost maps the stored fields back into an ESIndexPost.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using System.Web;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.EnterpriseSearch.Components;
using CommunityServer.Enterprise.Search.IFilter;
using CommunityServer.MediaGalleries.Components;
using Lucene.Net.Documents;
using ICSFilter=CommunityServer.Enterprise.Search.IFilter.ICSFilter;

namespace CommunityServer.Enterprise.Search
{
    public abstract class SearchableDocument
    {
        /// <summary>
        /// Written by SaveToDisk and read in CreateDocument's finally block to delete the temp copy
        /// of the attachment.
        /// </summary>
        private string attachmentTempFileName = null;
        /// <summary>
        /// Used by RemoveHtml. It deletes tags and the listed entities without inserting a space,
        /// so "a&lt;br&gt;b" becomes "ab".
        /// </summary>
        protected static Regex htmlRegex = new Regex("<[^>]+>|\\&nbsp\\;|\\&lt\\;|\\&rt\\;", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Collapses runs of two or more whitespace characters into one space once HTML has been
        /// removed.
        /// </summary>
        protected static Regex spacer = new Regex("\\s{2,}");
        private SearchConfig searchConfig = SearchConfig.Instance();
        protected ApplicationType applicaitonType;
        /// <summary>
        /// Each subclass returns the post's URL. FilterUrl then roots it at the site or the
        /// application path.
        /// </summary>
        protected abstract string BuildUrl(Section s, Post p);

        public virtual Document CreateDocument(Section s, Post p)
        {
            return this.CreateDocument(s, p, null);
        }

        public virtual Document CreateDocument(Section s, Post p, string[] tags)
        {
            Document doc = new Document();
            // The URL is stored whole and untokenized, so it matches only as one exact term.
            doc.Add(new Field(Fields.Url, this.FilterUrl(s, p), Field.Store.YES, Field.Index.UN_TOKENIZED));
            // RawBody keeps the HTML as is. It is stored but not searchable, and
            // ConvertToIndexPost reads it back as Body.
            doc.Add(new Field(Fields.RawBody, p.FormattedBody, Field.Store.YES, Field.Index.NO));

            // Cleaning runs in order: the two entities become spaces, &#39; becomes an apostrophe,
            // and tags become spaces so the words on either side stay apart. For example, "a<br>b"
            // yields "a b".
            string bodyText = Regex.Replace(p.FormattedBody, @"\&nbsp\;|\&quot\;", " ", RegexOptions.Multiline | RegexOptions.Compiled);
            bodyText = Regex.Replace(bodyText, @"\&\#39\;", "'", RegexOptions.Multiline | RegexOptions.Compiled);
            bodyText = Regex.Replace(bodyText, @"<[^>]+>", " ", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Every non-word character becomes a space, then runs of spaces collapse to one, e.g.
            // "a&nbsp;&nbsp;b!" becomes "a b ".
            bodyText = Regex.Replace(bodyText, @"[^\w]", " ", RegexOptions.Multiline | RegexOptions.Compiled);
            bodyText = Regex.Replace(bodyText, @" {1,}", " ", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // The same cleaned text goes into Exact and Body, both tokenized with term vectors.
            // Only Body is stored.
            doc.Add(new Field(Fields.Exact, bodyText, Field.Store.NO, Field.Index.TOKENIZED, Field.TermVector.YES));
            doc.Add(new Field(Fields.Body, bodyText, Field.Store.YES, Field.Index.TOKENIZED, Field.TermVector.YES));
            doc.Add(new Field(Fields.Author, p.Username, Field.Store.YES, Field.Index.TOKENIZED));
            doc.Add(new Field(Fields.Title, p.Subject, Field.Store.YES, Field.Index.TOKENIZED));
            // Numeric IDs are stored as untokenized strings, so each one matches as a single whole
            // term.
            doc.Add(new Field(Fields.PostID, p.PostID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.SectionID, s.SectionID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.HubSectionID, s.HubSectionID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.App, this.GetApp, Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.SettingsID, s.SettingsID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.ApplicationType, s.ApplicationType.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.GroupID, s.GroupID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.AuthorID, p.UserID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.ParentID, p.ParentID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field(Fields.ThreadID, p.ThreadID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
            // Joins the application type's name with the post ID, so equal post IDs from different
            // applications stay distinct. For example, a type printed as Forum and post 42 give
            // "Forum42".
            doc.Add(new Field(Fields.ApplicationContentID, s.ApplicationType.ToString() + p.PostID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));

            // The attachment name is added whenever the post reports an attachment. Text is
            // extracted only for local attachments whose file name SearchConfig accepts.
            if (p.HasAttachment)
            {
                Field fld = new Field(Fields.AttachmentName, Globals.IsNullorEmpty(p.AttachmentFilename) ? string.Empty : p.AttachmentFilename, Field.Store.YES, Field.Index.UN_TOKENIZED);
                doc.Add(fld);
              
                if (p.Attachment != null)
                {
                    try
                    {
                        if (!p.Attachment.IsRemote)
                        {
                            string fileName = p.AttachmentFilename;

                            
                            if (searchConfig.ValidateIFilterFileType(fileName))
                            {
                                // AttachmentFileLocation returns a temp copy on disk, writing it
                                // first if it does not exist, so the filter always reads a local
                                // file.
                                TextFilter filter = new TextFilter(AttachmentFileLocation(s.SettingsID, p.Attachment));

                                string text = filter.DocumentText.ToString();
                                fld = new Field(Fields.AttachmentText, text, Field.Store.YES, Field.Index.TOKENIZED);
                                doc.Add(fld);
                            }
                        }
                    }
                    catch (NotImplementedException)
                    {
                        // A file type with no IFilter is logged at debug level, and other errors
                        // are logged as warnings. Either way the document is still returned, just
                        // without attachment text.
                        EventLogs.Debug("No IFilter could be found for : " + p.AttachmentFilename, "Enterprise Search", 200, s.SettingsID);
                    }
                    catch (Exception e)
                    {
                        EventLogs.Warn("Error Indexing Attachment : " + e.ToString(), "Enterprise Search", 500, s.SettingsID);
                    }
                    finally
                    {
                        // Deletion is retried once after a one-second pause. A second failure is
                        // only logged, so indexing carries on.
                        try
                        {
                            if (attachmentTempFileName != null)
                                File.Delete(attachmentTempFileName);
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(1000);
                            try
                            {
                                if (attachmentTempFileName != null)
                                    File.Delete(attachmentTempFileName);
                            }
                            catch (Exception e)
                            {
                                EventLogs.Debug("Error removing temporary file : " + e.ToString(), "Enterprise Search", 200, s.SettingsID);
                            }
                        }
                    }
                }
            }

            // Each tag is added twice: tokenized as written under Tag, and lower-cased and
            // untokenized under TagKeyword for whole-tag matching. A null or empty tag becomes an
            // empty string.
            if (tags != null)
            {
                foreach (string t in tags)
                {
                    Field f = new Field(Fields.Tag, Globals.IsNullorEmpty(t) ? string.Empty : t , Field.Store.YES, Field.Index.TOKENIZED);
                    doc.Add(f);

                    Field f2 = new Field(Fields.TagKeyword, Globals.IsNullorEmpty(t) ? string.Empty : t.ToLower(), Field.Store.YES, Field.Index.UN_TOKENIZED);
                    doc.Add(f2);
                }
            }

            // Section name and application key fall back to empty strings rather than null.
            Field name = new Field(Fields.Name, Globals.IsNullorEmpty(s.Name) ? string.Empty : s.Name, Field.Store.YES, Field.Index.UN_TOKENIZED);
            doc.Add(name);

            Field appkey = new Field(Fields.ApplicationKey, Globals.IsNullorEmpty(s.ApplicationKey) ? string.Empty : s.ApplicationKey, Field.Store.YES, Field.Index.UN_TOKENIZED);
            doc.Add(appkey);

            this.PopulatePostDate(p, doc);
            this.PopulateLinks(p, doc);

            //get roles that should have permission to read the post.

            string[] roles = CSCache.Get("AllowRoles" + s.SectionID.ToString() + GetPermissions.ToString()) as string[];
            if (roles == null)
            {
                // A section that belongs to a hub gets the single role Everyone instead of its own
                // permission list.
                if (s.Hub == null)
                    roles = s.AllowedRoles(GetPermissions);
                else
                    roles = new string[] {"Everyone"};
                CSCache.Insert("AllowRoles" + s.SectionID + GetPermissions, roles, 5);
            }

            
            foreach (string role in roles)
            {
                // Each role becomes its own untokenized field, so every role name matches as a
                // whole term.
                doc.Add(new Field(Fields.Role, role, Field.Store.YES, Field.Index.UN_TOKENIZED));
            }
            doc.SetBoost(BoostFactor(s, p));
            return doc;
        }

        /// <summary>
        /// Takes BuildUrl's result and roots it. With SearchAcrossApplicationName set, the site's
        /// path is stripped, the URL is lower-cased, and it is prefixed with the full site URL.
        /// Otherwise the application path is prepended unless the URL already starts with it.
        /// </summary>
        private string FilterUrl(Section s, Post p)
        {
            string appUrl = BuildUrl(s, p);
            if (searchConfig.SearchAcrossApplicationName)
            {
                CSContext context = CSContext.Current;
                // Outside a request the current context may have no site URL, so a context is
                // created from the section's settings ID.
                if (context.SiteUrl == null)
                    context = CSContext.Create(s.SettingsID);
                appUrl = StripApplicationPath(context.SiteUrl, appUrl);
                appUrl = Globals.FullPath(context.SiteUrl, appUrl);
            }
            else
            {
                string appPath;
                // During a web request the application path comes from Globals. Otherwise it is
                // derived from the site URL.
                if (HttpContext.Current != null)
                    appPath = Globals.ApplicationPath;
                else
                {
                    CSContext context = CSContext.Current;
                    if (context.SiteUrl == null)
                        context = CSContext.Create(s.SettingsID);
                    appPath = context.SiteUrl.ToLower();

                }
                // For example, a site URL of "host/community" gives "/community", so
                // "/discussions/x" becomes "/community/discussions/x". A URL that already starts
                // with "/community" is left as it is.
                if (!(Globals.IsNullorEmpty(appPath) || appUrl.StartsWith(GetApplicationPath(appPath))))
                {
                    // If we don't have an application url included in our document, then we need to add the applicationPath to the 
                    // Url (this will make the new links point to MyCommunity/discussions/MyForum instead of /discussions/MyForum -- which
                    // can fail to resolve in certain circumstances.
                  
                    appUrl = GetApplicationPath(appPath) + appUrl;
                }
            }
            return appUrl;
        }

        /// <summary>
        /// Removes every occurrence of the site's path, not only a leading one, and lower-cases the
        /// result. For example, site "host/cs" and path "/cs/blogs/a" give "/blogs/a".
        /// </summary>
        private string StripApplicationPath(string siteUrl, string relativePath)
        {
            string path = GetApplicationPath(siteUrl);
            if (path.Length > 0)
                relativePath = relativePath.ToLower().Replace(path.ToLower(), "");

            return relativePath.ToLower();
        }

        private string GetApplicationPath(string siteUrl)
        {
            if (siteUrl.ToLower().StartsWith("http"))
                siteUrl = siteUrl.ToLower().Replace("http://", "").Replace("https://", "");
            // Try to get an app path different from the context we're currently creating search posts for
            string[] split = siteUrl.Split('/');
            // If the array is of length 1, then there is no path other than the header
            if (split.Length > 1)
            {
                StringBuilder temp = new StringBuilder();
                for (int i = 1; i < split.Length; i++)
                {
                    // We don't want, but need the very first '/' so that we never append '/'
                    // to the end of the URL
                    temp.Append("/" + split[i]);
                }
                return temp.ToString().ToLower();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Boost falls with the length of the text after RemoveHtml: 250 or more characters gives
        /// 1.0, 200 to 249 gives 0.5, 150 to 199 gives 0.2, 100 to 149 gives 0.1, and anything
        /// shorter gives 0.01.
        /// </summary>
        protected virtual float BoostFactor(Section s, Post p)
        {
            int bodyLength = RemoveHtml(p.FormattedBody).Length;
            if (bodyLength >= 250)
                return 1.0f;
            else if (bodyLength >= 200)
                return 0.5f;
            else if (bodyLength >= 150)
                return 0.2f;
            else if (bodyLength >= 100)
                return 0.1f;
            else
                return 0.01f;
        }

        protected virtual void PopulatePostDate(Post p, Document doc)
        {
            // Day resolution means every post from the same day shares one date term.
            doc.Add(new Field(Fields.PostDate, DateTools.DateToString(p.PostDate, DateTools.Resolution.DAY), Field.Store.YES, Field.Index.UN_TOKENIZED));
        }


        /// <summary>
        /// The application name for the subclass's applicaitonType, stored in the App field.
        /// </summary>
        protected string GetApp
        {
            get
            {
                return ESearchProvider.GetApp(this.applicaitonType);
            }
        }

        /// <summary>
        /// The permission used to decide which roles may read the section.
        /// </summary>
        protected Permission GetPermissions
        {
            get
            {
                return SearchPermission.GetPermission(this.applicaitonType);
            }
        }

        /// <summary>
        /// Returns an empty string for null or whitespace-only input. Otherwise it strips tags and
        /// the matched entities, trims the text, and collapses runs of whitespace.
        /// </summary>
        protected static string RemoveHtml(string html)
        {
            if (html == null || html.Trim().Length == 0)
                return string.Empty;
            html = htmlRegex.Replace(html, string.Empty);
            return spacer.Replace(html.Trim(), " ");
        }

        protected virtual void PopulateLinks(Post p, Document doc)
        {
            StringCollection links = GetLinks(p.FormattedBody);
            if (links != null && links.Count > 0)
            {
                foreach (string link in links)
                {
                    // Links are indexed but not stored, so they can be searched but are not
                    // returned with results.
                    doc.Add(new Field(Fields.Link, link, Field.Store.NO, Field.Index.TOKENIZED));
                }
            }
        }

        protected static StringCollection GetLinks(string text)
        {
            StringCollection links = new StringCollection();

            string regexString = @"(?:[hH][rR][eE][fF]\s*=)(?:[\s""']*)(?!#|[Mm]ailto|[lL]ocation.|[jJ]avascript|.*css|.*this\.)(.*?)(?:[\s>""'])";
            
            Regex r = new Regex(regexString, RegexOptions.IgnoreCase);
            for (Match m = r.Match(text); m.Success; m = m.NextMatch())
            {
                if (m.Groups.ToString().Length > 0)
                {
                    string link = m.Groups[1].ToString().ToLower();
                    if (link.StartsWith("https://"))
                        link = link.Substring(8);
                    else if (link.StartsWith("http://"))
                        link = link.Substring(7);
                    if (link.StartsWith("www."))
                        link = link.Substring(4);

                    if (!links.Contains(link))
                    {
                        links.Add(link);    
                    }
                }
            }
            return links;
        }

        /// <summary>
        /// Reads CreateDocument's stored fields back: numbers are parsed, the application type is
        /// parsed case-insensitively, and the date is parsed from day resolution. Name fills both
        /// Name and SectionName, and Tag values become PostCategories. Every field read here must
        /// be present in doc.
        /// </summary>
        internal static ESIndexPost ConvertToIndexPost(Document doc, int id)
        {
            ESIndexPost post = new ESIndexPost();
            post.ESId = id;
            post.ApplicationKey = doc.GetField(Fields.ApplicationKey).StringValue();
            post.ApplicationType =
                (ApplicationType)
                Enum.Parse(typeof (ApplicationType), doc.GetField(Fields.ApplicationType).StringValue(), true);
            post.Body = doc.GetField(Fields.RawBody).StringValue();
            post.GroupID = Int32.Parse(doc.GetField(Fields.GroupID).StringValue());
            post.Name = doc.GetField(Fields.Name).StringValue();
            post.PostDate = DateTools.StringToDate(doc.GetField(Fields.PostDate).StringValue());
            post.PostID = Int32.Parse(doc.GetField(Fields.PostID).StringValue());
            post.SectionID = Int32.Parse(doc.GetField(Fields.SectionID).StringValue());
            post.SettingsID = Int32.Parse(doc.GetField(Fields.SettingsID).StringValue());
            post.Title = doc.GetField(Fields.Title).StringValue();
            post.Url = doc.GetField(Fields.Url).StringValue();
            post.UserName = doc.GetField(Fields.Author).StringValue();
            post.ThreadID = Int32.Parse(doc.GetField(Fields.ThreadID).StringValue());
            post.SectionName = doc.GetField(Fields.Name).StringValue();
            post.PostCategories = doc.GetValues(Fields.Tag);
            return post;
        }

        /// <summary>
        /// Copies a local attachment to the given name, creating the folder and overwriting any
        /// existing file, then records the path for later deletion. A null or remote attachment
        /// writes nothing. The stream is read into a single buffer sized by its Length.
        /// </summary>
        protected void SaveToDisk(PostAttachment pa, string name)
        {
            if (pa != null && !pa.IsRemote)
            {
                FileInfo file = new FileInfo(name);

                if (!file.Directory.Exists)
                    file.Directory.Create();

                using (FileStream sw = new FileStream(name, FileMode.Create))
                {
                    Stream stream = pa.OpenReadStream();
                    long llength = stream.Length;
                    byte[] b = new byte[llength];
                    stream.Read(b, 0, ((int) llength));
                    sw.Write(b, 0, ((int) llength));
                    sw.Flush();
                }

                attachmentTempFileName = name;
            }
        }

        protected string GetTempPath(int settingsID, PostAttachment attachment)
        {
            // The temp directory comes from the TMP environment variable, with a trailing
            // separator ensured. The file name joins the settings, section and post IDs with the
            // attachment's file name; for example, settings 1, section 5, post 42 and "a.pdf" give
            // "1.5.42.a.pdf".
            string tmpPath = Environment.GetEnvironmentVariable("TMP");
            if (!tmpPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                tmpPath += Path.DirectorySeparatorChar;
            return string.Format(@"{0}{1}.{2}.{3}.{4}", tmpPath, settingsID, attachment.SectionID, attachment.PostID, Path.GetFileName(attachment.FileName));
        }

        protected string AttachmentFileLocation(int settingsID, PostAttachment attachment)
        {
            string path = GetTempPath(settingsID, attachment);
            
            // An existing temp file is reused. Otherwise the attachment is reloaded by post ID and
            // written out.
            if (!File.Exists(path))
            {
                PostAttachment a = PostAttachments.GetPostAttachtment(attachment.PostID);
                SaveToDisk(a, path);
            }
          
            return path;
        }

        /// <summary>
        /// Produces the same day-resolution format as the PostDate field.
        /// </summary>
        public static string DateToString(DateTime date)
        {
            return DateTools.DateToString(date, DateTools.Resolution.DAY);
        }

        /// <summary>
        /// A post with no parent, or one that is its own parent, counts as the thread starter. For
        /// example, ParentID 0 or a ParentID equal to PostID returns PostID, while ParentID 7
        /// returns 7.
        /// </summary>
        protected int ThreadStarterPostId(Post p)
        {
            if (p.ParentID <= 0 || p.ParentID == p.PostID)
                return p.PostID;
            return p.ParentID;
        }
    }
}
