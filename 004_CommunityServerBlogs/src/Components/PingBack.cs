/*
 * Handles an incoming pingback over XML-RPC: the caller supplies a source page URI and the URI of
 * a blog post it links to, and a trackback reply is saved under that post. Ping is the public
 * entry point, and it logs each failure. CreatePingBack runs the checks in order: it resolves the
 * target post, checks permissions and whether trackbacks are allowed, rejects duplicates and
 * confirms the source page links to the post. Only then does it add the reply. GetPostFromUrl and
 * GetQueryStringCollection turn a public post URL into a post by reading its rewritten query
 * string. Every rejection is an XmlRpcFaultException carrying one of the numeric codes below.
 */
namespace CommunityServer.Blogs.Components
{
    using CommunityServer.Components;
    using CommunityServer.Urls;
    using CookComputing.XmlRpc;
    using System;
    using System.Collections.Specialized;
    using System.Data;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using Valbeto.Common.Components;
    using Valbeto.DynamicConfiguration.Components;

    public class PingBack : CookComputing.XmlRpc.XmlRpcService, IPingBack
    {
        /// <summary>
        /// Fault codes sent back to the XML-RPC caller, one for each kind of rejection; 0 is the
        /// catch-all used when saving fails or an unexpected exception occurs.
        /// </summary>
        protected readonly int errorCode_AccessDenied = 0x31;
        protected readonly int errorCode_DuplicatePingBack = 0x30;
        protected readonly int errorCode_General = 0;
        protected readonly int errorCode_SourceDoesNotContainTarget = 0x11;
        protected readonly int errorCode_SourceURIDoesNotExist = 0x10;
        protected readonly int errorCode_TargetURIDoesNotExist = 0x20;
        protected readonly int errorCode_TargetURIInvalid = 0x21;

        public PingBack()
        {
        }

        /// <summary>
        /// The checks go from cheap to costly, so fetching the remote source page happens last,
        /// after the target, permissions, the trackback setting and duplicates have all passed. Any
        /// failure ends the request with a fault instead of a return value.
        /// </summary>
        protected void CreatePingBack(string sourceURI, string targetURI)
        {
            CSContext current = CSContext.Current;
            User user = current.User;
            if (Globals.IsNullorEmpty(sourceURI))
            {
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_SourceURIDoesNotExist, "No source URI parameter found, please try harder!");
            }
            if (Globals.IsNullorEmpty(targetURI))
            {
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_TargetURIDoesNotExist, "The target URI does not exist!");
            }
            global::CommunityServer.Blogs.Components.WeblogPost postFromUrl = null;
            // A malformed URI or a non-numeric postid makes GetPostFromUrl throw; that is reported
            // here as an invalid target rather than as a general error.
            try
            {
                postFromUrl = this.GetPostFromUrl(targetURI);
            }
            catch
            {
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_TargetURIInvalid, "The target URI is invalid.");
            }
            if (postFromUrl == null)
            {
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_TargetURIInvalid, "The target URI is invalid.");
            }
            Weblog section = postFromUrl.Section as Weblog;
            try
            {
                // The current user, who may be anonymous, must hold Post_Create on the blog that
                // owns the target post.
                Permissions.AccessCheck(section, Permission.Post_Create, user);
            }
            catch
            {
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_AccessDenied, "Access Denied.");
            }
            if (!section.ValidateTrackBacks(postFromUrl))
            {
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_AccessDenied, "Pingbacks are not enabled.");
            }
            if (!this.IsNewTrackBack(postFromUrl, sourceURI))
            {
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_DuplicatePingBack, "A Trackback or PingbBack for this source URI already exists.");
            }
            string pageTitle = null;
            // The source page is searched for the post's own full URL, built from the post and its
            // blog, not for the targetURI text the caller sent.
            if (!this.SourceContainsTarget(sourceURI, Globals.FullPath(BlogUrls.Instance().Post(postFromUrl, section)), out pageTitle))
            {
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_SourceDoesNotContainTarget, "Sorry couldn't find a relevant link in " + sourceURI);
            }
            // The reply is a Trackback child of the target (ParentID), approved at once, with the
            // source page title as subject and trackback name and the source URI as TitleUrl;
            // IsNewTrackBack later matches on that TitleUrl.
            BlogPostResults results = WeblogPosts.Add(new WeblogPost { BlogPostType = BlogPostType.Trackback, SectionID = section.SectionID, ParentID = postFromUrl.PostID, Subject = pageTitle, TitleUrl = sourceURI, TrackBackName = pageTitle, Body = string.Format("{0} {1}", ResourceManager.GetString("Weblog_PingBack_From"), pageTitle), IsApproved = true, PostDate = DateTime.Now, UserTime = DateTime.Now }, user, out int newPostId);
            if (results != BlogPostResults.OK)
            {
                throw new XmlRpcFaultException(this.errorCode_General, "Unknown error occurred while processing Pingback.");
            }
            string errorInformation = string.Format("Pingback request received by Community Server and successfully saved to PostID {0}. SourceURI was [{1}] and TargetURI was [{2}].", postFromUrl.PostID, sourceURI, targetURI);
            EventLogs.Warn(errorInformation, "Weblogs", 302, current.SettingsID);
        }

        /// <summary>
        /// Maps a public post URL to a post through the URL rewriter. A numeric postid takes
        /// priority; otherwise both app and postname are needed. Null comes back when the rewriter
        /// finds no match or neither key set is usable.
        /// </summary>
        protected WeblogPost GetPostFromUrl(string url)
        {
            Uri uri = new Uri(url);
            string rewrittenUrl = ((CommunityServer.Urls.UrlReWriteProvider)CommunityServer.Components.UrlReWriteProvider.Instance()).GetRewrittenUrl(uri.AbsolutePath, uri.Query);
            if (rewrittenUrl != null)
            {
                // The rewritten URL is lowercased before its query is parsed, so the lowercase key
                // lookups below match.
                rewrittenUrl = Globals.FullPath(rewrittenUrl.Trim()).ToLower();
                NameValueCollection queryStringCollection = this.GetQueryStringCollection(new Uri(rewrittenUrl).Query);
                if ((queryStringCollection != null) && (queryStringCollection.Count > 0))
                {
                    int num = -1;
                    if (!Globals.IsNullorEmpty(queryStringCollection["postid"]))
                    {
                        num = int.Parse(queryStringCollection["postid"]);
                    }
                    string postName = null;
                    if (!Globals.IsNullorEmpty(queryStringCollection["postname"]))
                    {
                        postName = Globals.UrlDecodeFileComponent(queryStringCollection["postname"]);
                    }
                    string weblogName = null;
                    if (!Globals.IsNullorEmpty(queryStringCollection["app"]))
                    {
                        weblogName = queryStringCollection["app"];
                    }
                    if (num > 0)
                    {
                        // Only a positive postid is used; 0 or a negative value falls through to
                        // the name lookup.
                        return WeblogPosts.GetPost(num, false, true, false);
                    }
                    if (!Globals.IsNullorEmpty(weblogName) && !Globals.IsNullorEmpty(postName))
                    {
                        Weblog weblog = Weblogs.GetWeblog(weblogName, false, false);
                        if (weblog != null)
                        {
                            BlogThreadQuery query = BlogThreadQuery.CreateNewSingleBlogQuery(weblog.SectionID);
                            query.PostName = postName;
                            query.IncludeCategories = false;
                            query.ReturnFullThread = false;
                            PostSet posts = WeblogPosts.GetPosts(query, false);
                            if ((posts.Posts != null) && (posts.Posts.Count > 0))
                            {
                                return posts.Posts[0] as WeblogPost;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Example: "?postid=12&amp;app=blog&amp;x&amp;y=" loses its leading "?" and is split on
        /// "&amp;". "x" has no "=" and "y=" has an empty value, so both are dropped, leaving
        /// postid=12 and app=blog.
        /// </summary>
        protected NameValueCollection GetQueryStringCollection(string queryString)
        {
            NameValueCollection queryStringCollection = new NameValueCollection();
            if (queryString.StartsWith("?"))
            {
                queryString = queryString.Substring(1);
            }
            string[] strArray = queryString.Split(new char[] { '&' });
            if (strArray != null)
            {
                foreach (string str in strArray)
                {
                    if (str.IndexOf("=") != -1)
                    {
                        string key = str.Split(new char[] { '=' })[0];
                        string str3 = str.Split(new char[] { '=' })[1];
                        if ((!Globals.IsNullorEmpty(key) && !Globals.IsNullorEmpty(str3)))
                        {
                            queryStringCollection.Add(key.Trim(), str3.Trim());
                        }
                    }
                }
            }
            return queryStringCollection;
        }

        /// <summary>
        /// Returns false if the post's thread already has a Trackback reply whose TitleUrl equals
        /// the source URI, ignoring case. A comment carrying the same URL does not count.
        /// </summary>
        protected bool IsNewTrackBack(WeblogPost post, string trackbackUrl)
        {
            BlogThreadQuery query = new BlogThreadQuery();
            query.SectionID = post.SectionID;
            query.IncludeCategories = false;
            query.PostID = post.PostID;
            // The full thread is loaded so that replies are included, and Organize is called
            // before Replies is read.
            query.ReturnFullThread = true;
            PostSet posts = CommunityServer.Blogs.Components.WeblogPosts.GetPosts(query, false);
            posts.Organize();
            foreach (WeblogPost post2 in posts.Replies)
            {
                if ((string.Compare(trackbackUrl, post2.TitleUrl, true) == 0) && (post2.BlogPostType == BlogPostType.Trackback))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// XML-RPC entry point. On success it returns a fixed thank-you string.
        /// </summary>
        public string Ping(string sourceURI, string targetURI)
        {
            try
            {
                this.CreatePingBack(sourceURI, targetURI);
            }
            catch (XmlRpcFaultException exception)
            {
                // Faults raised on purpose are logged and passed on unchanged, so the caller
                // receives the specific code.
                string errorInformation = string.Format("Pingback request received by Community Server but failed due to one or more reasons. SourceURI was [{0}] and TargetURI was [{1}]. Error message returned was: {2}.", sourceURI, targetURI, exception.FaultString);
                EventLogs.Warn(errorInformation, "Weblogs", 302, CSContext.Current.SettingsID);
                throw exception;
            }
            catch (Exception exception2)
            {
                // Any other exception is logged with its message, then replaced by the general
                // fault so the caller only sees a generic message.
                string str2 = string.Format("Pingback request received by Community Server but failed due to one or more reasons. SourceURI was [{0}] and TargetURI was [{1}]. Error message returned was: {2}.", sourceURI, targetURI, exception2.Message);
                EventLogs.Warn(str2, "Weblogs", 302, CSContext.Current.SettingsID);
                throw new CookComputing.XmlRpc.XmlRpcFaultException(this.errorCode_General, "Unknown error occurred while processing Pingback.");
            }
            return "Thanks for the Pingback!";
        }

        /// <summary>
        /// pageTitle stays empty unless the method returns true. It returns true only when the
        /// fetched text contains the target URL and the header pattern matches.
        /// </summary>
        protected bool SourceContainsTarget(string sourceURI, string targetURI, out string pageTitle)
        {
            pageTitle = string.Empty;
            string safePageText = TRequest.GetSafePageText(sourceURI, targetURI);
            if ((safePageText == null) || (safePageText.IndexOf(targetURI) < 0))
            {
                return false;
            }
            Match match = CSRegex.PingbackHeaderRegex().Match(safePageText);
            if (match.Success)
            {
                // The first capture group becomes the title, with carriage returns, line feeds and
                // tabs removed and the ends trimmed.
                pageTitle = match.Result("$1").Replace("\r", "").Replace("\n", "").Replace("\t", "").Trim();
                return true;
            }
            return false;
        }
    }
}
