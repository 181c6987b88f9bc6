/*
 * Implements the XML-RPC pingback endpoint: a remote page reports that it links to one of this
 * site's blog posts, and a PingBack reply is recorded under that post. Ping rewrites a fixed
 * legacy host prefix in the target to this site's blogs URL, then calls CreatePingBack.
 * CreatePingBack resolves the target post through the URL rewriter's query string and runs its
 * checks in order: permission, trackbacks enabled, duplicate, and whether the source page links to
 * the post. If all pass, it adds the reply. Each rejection is an XmlRpcFaultException with its own
 * numeric code; Ping logs every failure and turns other exceptions into a generic code-0 fault.
 */
using System;
using System.Collections.Specialized;
using CookComputing.XmlRpc;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace QuariFen.CommunityServerStuff.Handlers
{
    public class PingBack : XmlRpcService, IPingBack
    {
        /// <summary>
        /// Numeric fault codes sent to the XML-RPC caller, one per rejection reason.
        /// </summary>
        private readonly int errorCode_General = 0;
        private readonly int errorCode_SourceURIDoesNotExist = 16;
        private readonly int errorCode_SourceDoesNotContainTarget = 17;
        private readonly int errorCode_TargetURIDoesNotExist = 32;
        private readonly int errorCode_TargetURIInvalid = 33;
        private readonly int errorCode_DuplicatePingBack = 48;
        private readonly int errorCode_AccessDenied = 49;

        public PingBack()
        { }

        #region IPingBack Members

        /// <summary>
        /// Returns a thanks string on success; every failure reaches the caller as an
        /// XmlRpcFaultException.
        /// </summary>
        public string Ping(string sourceURI, string targetURI)
        {
            try
            {
                // Hack: map the former domain onto this site's blogs
                targetURI = targetURI.Replace("http://www.oldsite.example", CSContext.Current.SiteSettings.SiteUrl + "/blogs");

                CreatePingBack(sourceURI, targetURI);
            }
            catch (XmlRpcFaultException ex)
            {
                // Faults raised on purpose are logged with their fault string and stack trace,
                // then passed on to the caller.
                string trackBackEventLog = string.Format("Pingback request received by Community Server but XmlRpc failed due to one or more reasons. "
                                           + "SourceURI was [{0}] and TargetURI was [{1}]. Error message returned was: {2}. Stack trace is:",
                                           sourceURI, targetURI, ex.FaultString + ex.StackTrace);
                EventLogs.Warn(trackBackEventLog, "Weblogs", 302, CSContext.Current.SettingsID);
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its message, and the caller receives only the
                // generic code-0 fault.
                string trackBackEventLog = string.Format("Pingback request received by Community Server but failed due to one or more reasons. "
                                           + "SourceURI was [{0}] and TargetURI was [{1}]. Error message returned was: {2}.",
                                           sourceURI, targetURI, ex.Message);
                EventLogs.Warn(trackBackEventLog, "Weblogs", 302, CSContext.Current.SettingsID);
                throw new XmlRpcFaultException(errorCode_General, "Unknown error occurred while processing Pingback.");
            }


            return "Thanks for the Pingback!";
        }

        #endregion

        /// <summary>
        /// The context user serves both as the user checked for Update permission and as the author
        /// of the new pingback post. The checks run in a fixed order and the first one that fails
        /// decides the fault code.
        /// </summary>
        private void CreatePingBack(string sourceURI, string targetURI)
        {

            CSContext csContext = CSContext.Current;
            User user = csContext.User;
            // Both URIs are logged as information with event ID 303 before any validation.
            EventLogs.Info("CreatePingBack.SourceURI = " + sourceURI, "Weblogs", 303, CSContext.Current.SettingsID);
            EventLogs.Info("CreatePingBack.TargetURl = " + targetURI, "Weblogs", 303, CSContext.Current.SettingsID);


            if (Globals.IsNullorEmpty(sourceURI))
                throw new XmlRpcFaultException(errorCode_SourceURIDoesNotExist, "No source URI parameter found, please try harder!");

            if (Globals.IsNullorEmpty(targetURI))
                throw new XmlRpcFaultException(errorCode_TargetURIDoesNotExist, "The target URI does not exist!");

            // retrieve the post for the target URI
            WeblogPost post = null;
            try
            {
                // Any exception while resolving the target, such as a malformed URI, a non-numeric
                // postid or a rewriter of another type, becomes fault code 33.
                post = GetPostFromUrl(targetURI);
            }
            catch
            {
                throw new XmlRpcFaultException(errorCode_TargetURIInvalid, "The target URI is invalid.");
            }

            // if not found blow away
            if (post == null)
                throw new XmlRpcFaultException(errorCode_TargetURIInvalid, "The target URI is invalid.");

            // The weblog comes from the post's section.
            Weblog weblog = post.Section as Weblog;

            // does the sender have the right permissions?
            try
            {
                // AccessCheck signals refusal by throwing; that becomes fault code 49.
                Permissions.AccessCheck(weblog, Permission.Update, user);
            }
            catch
            {
                throw new XmlRpcFaultException(errorCode_AccessDenied, "Access Denied.");
            }

            // Trackbacks disabled for this post also returns code 49, with a different message.
            if (!weblog.ValidateTrackBacks(post))
                throw new XmlRpcFaultException(errorCode_AccessDenied, "Pingbacks are not enabled.");

            // Only an earlier PingBack reply with the same source URL counts as a duplicate, which
            // gives code 48.
            if (!IsNewTrackBack(post, sourceURI))
                throw new XmlRpcFaultException(errorCode_DuplicatePingBack, "A Trackback or PingbBack for this source URI already exists.");

            // does the source URI exist and actually have a link to the target URI?
            string pageTitle = null;
            // The source page is searched for the post's full canonical URL built by BlogUrls, not
            // for targetURI as sent, and the page must also have a parsable title.
            if (!SourceContainsTarget(sourceURI, Globals.FullPath(BlogUrls.Instance().Post(post, weblog)), out pageTitle))
                throw new XmlRpcFaultException(errorCode_SourceDoesNotContainTarget, "Sorry couldn't find a relevant link in " + sourceURI);


            // create a Pingback
            WeblogPost pb = new WeblogPost();
            // The reply is a PingBack-type child of the target post in the same section, titled
            // with the source page's title and approved immediately.
            pb.BlogPostType = BlogPostType.PingBack;
            pb.SectionID = weblog.SectionID;
            pb.ParentID = post.PostID;
            pb.Subject = pageTitle;
            pb.TitleUrl = sourceURI;
            pb.TrackBackName = pageTitle;
            pb.Body = "This post is referenced by the following URL: " + sourceURI;
            pb.IsApproved = true;
            pb.PostDate = DateTime.Now;
            pb.UserTime = DateTime.Now;

            int threadDepth = 0;
            // Any result other than OK becomes the generic code-0 fault.
            BlogPostResults pbResults = WeblogPosts.Add(pb, user, out threadDepth);

            if (pbResults != BlogPostResults.OK)
                throw new XmlRpcFaultException(errorCode_General, "Unknown error occurred while processing Pingback.");

            string trackBackLog = string.Format("Pingback request received by Community Server and successfully saved to "
                                       + "PostID {0}. SourceURI was [{1}] and TargetURI was [{2}].", post.PostID, sourceURI, targetURI);
            // Success is logged as a warning with event ID 302.
            EventLogs.Warn(trackBackLog, "Weblogs", 302, csContext.SettingsID);
        }

        /// <summary>
        /// Returns true only when the fetched page text contains targetURI as an exact substring
        /// and the title pattern matches; pageTitle stays empty otherwise. A page that links to the
        /// post but has no head and title elements returns false.
        /// </summary>
        private bool SourceContainsTarget(string sourceURI, string targetURI, out string pageTitle)
        {
            pageTitle = string.Empty;
            string result = Valbeto.Components.TRequest.GetPageText(sourceURI, targetURI);

            if (result != null && result.IndexOf(targetURI) >= 0)
            {
                // get pagetitle
                string titlePat = @"<head.*?>.*<title.*?>(.*)</title.*?>.*</head.*?>";
                // The capture is greedy and runs across lines, so it extends to the last closing
                // title tag that is followed by a closing head tag.
                System.Text.RegularExpressions.Regex TitleReg = new System.Text.RegularExpressions.Regex(titlePat, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

                System.Text.RegularExpressions.Match match = TitleReg.Match(result);
                if (match.Success)
                {
                    pageTitle = match.Result("$1");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the whole thread of the post and returns false if any reply is a PingBack whose
        /// TitleUrl equals the URL, ignoring case.
        /// </summary>
        private bool IsNewTrackBack(WeblogPost post, string trackbackUrl)
        {
            BlogThreadQuery query = new BlogThreadQuery();
            query.SectionID = post.SectionID;
            query.IncludeCategories = false;
            query.PostID = post.PostID;
            query.ReturnFullThread = true;
            PostSet set = WeblogPosts.GetPosts(query, false);

            // Organize is called so that Replies holds the thread's replies before they are
            // scanned.
            set.Organize();

            foreach (WeblogPost reply in set.Replies)
            {
                if ((string.Compare(trackbackUrl, reply.TitleUrl, true) == 0) && (reply.BlogPostType == BlogPostType.PingBack))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Strips a leading '?', splits on '&amp;', and keeps trimmed name/value pairs where both
        /// parts are non-empty. For example, "?postid=12&amp;app=" yields only postid=12, and
        /// "a=b=c" yields a=b because only the text before a second '=' is kept.
        /// </summary>
        private static NameValueCollection GetQueryStringCollection(string queryString)
        {
            NameValueCollection result = new NameValueCollection();
            if (queryString.StartsWith("?"))
                queryString = queryString.Substring(1);

            string[] parameters = queryString.Split('&');
            if (parameters != null)
            {
                foreach (string parameter in parameters)
                {
                    if (parameter.IndexOf('=') != -1)
                    {
                        string name = parameter.Split('=')[0];
                        string value = parameter.Split('=')[1];
                        if (!(Globals.IsNullorEmpty(name) || Globals.IsNullorEmpty(value)))
                        {
                            result.Add(name.Trim(), value.Trim());
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a public post URL to a post: the site's URL rewriter turns the path and query into
        /// the internal URL, whose query names the post. A positive postid wins; otherwise an app
        /// key plus post name are looked up in that weblog; otherwise null is returned.
        /// </summary>
        private WeblogPost GetPostFromUrl(string url)
        {
            WeblogPost post = null;

            Uri uri = new Uri(url);
            // The cast throws if the configured rewriter is of another type; CreatePingBack turns
            // that into fault code 33.
            string newUrl = ((CommunityServer.Urls.UrlReWriteProvider)UrlReWriteProvider.Instance()).GetRewrittenUrl(uri.AbsolutePath, uri.Query);
            if (newUrl != null)
            {
                // The rewritten URL is made absolute so it can be parsed as a Uri, and it is
                // lowercased, so the keys and the post name are read in lowercase.
                newUrl = Globals.FullPath(newUrl.Trim()).ToLower();
                NameValueCollection queryStringItems = GetQueryStringCollection(new Uri(newUrl).Query);
                if ((queryStringItems != null) && (queryStringItems.Count > 0))
                {
                    int postId = -1;
                    if (!Globals.IsNullorEmpty(queryStringItems["postid"]))
                        postId = int.Parse(queryStringItems["postid"]);

                    string postName = null;
                    if (!Globals.IsNullorEmpty(queryStringItems["postname"]))
                        postName = Globals.UrlDecodeFileComponent(queryStringItems["postname"]);

                    string appKey = null;
                    if (!Globals.IsNullorEmpty(queryStringItems["app"]))
                        appKey = queryStringItems["app"];

                    if (postId > 0)
                        return WeblogPosts.GetPost(postId, false, true, false);
                    else if ((!Globals.IsNullorEmpty(appKey)) && (!Globals.IsNullorEmpty(postName)))
                    {
                        Weblog weblog = Weblogs.GetWeblog(appKey, false, false);
                        if (weblog != null)
                        {
                            // The query is limited to the one weblog and the first post with the
                            // matching name is returned.
                            BlogThreadQuery query = BlogThreadQuery.CreateNewSingleBlogQuery(weblog.SectionID);
                            query.PostName = postName;
                            query.IncludeCategories = false;
                            query.ReturnFullThread = false;
                            PostSet set = WeblogPosts.GetPosts(query, false);
                            if ((set.Posts != null) && (set.Posts.Count > 0))
                                return set.Posts[0] as WeblogPost;
                        }
                    }
                }
            }

            return post;
        }
    }
}
