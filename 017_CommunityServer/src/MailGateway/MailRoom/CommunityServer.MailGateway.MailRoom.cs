/*
 * Marks quoted text in posts and sends blog notification emails. QuoteProcessorModule hooks two
 * CSApplication events: before a post is saved it wraps everything from the earliest detected
 * quote to the end of the body in [collapse] markers, and at render time it turns those markers
 * into a toggle link and a hidden area on thread pages or strips them elsewhere. WeblogEmails
 * builds lists of EmailTextToken values for a blog or post and queues templated messages to
 * subscribers, owners, parent authors and new subscribers. Subscriber tracking runs on
 * ManagedThreadPool, so the request's site ID and URI are captured first and restored into a fresh
 * CSContext on the worker thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Net.Mail;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using Valbeto.MailGateway.Common.Components;

using System.Xml;
namespace CommunityServer.MailGateway.MailRoom
{
    /// <summary>
    /// Adds the collapse markers when a post is saved and expands or removes them when it is
    /// rendered, so stored bodies carry only the plain markers.
    /// </summary>
    public class QuoteProcessorModule : ICSModule
    {
        #region ICSModule Members

        /// <summary>
        /// Subscribes the two handlers; the module keeps no state between events.
        /// </summary>
        public void Init(CSApplication csa, XmlNode node)
        {
            csa.PrePostUpdate += csa_PrePostUpdate;
            csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);
        }

        /// <summary>
        /// Only Post instances are changed; other IContent passes through untouched.
        /// </summary>
        protected void csa_PrePostUpdate(IContent content, CSPostEventArgs e)
        {
            Post post = content as Post;
            if (post != null)
            {
                // Each loaded handler reports whether the body contains a quote and where it
                // begins; the smallest reported location wins, with -1 meaning none found.
                QuoteHandlerLoader qhl = new QuoteHandlerLoader();
                List<IQuoteHandler> qh = qhl.LoadQuoteHandlers();
                int start = -1;
                foreach (IQuoteHandler q in qh)
                {
                    if (q.Process(content.FormattedBody))
                    {
                        // For example, handlers reporting locations 120 and 45 leave start at 45,
                        // whatever order they run in.
                        if (q.QuoteLocation < start || start == -1)
                            start = q.QuoteLocation;
                    }
                }
                if (start != -1)
                {
                    // The opening marker goes in at the earliest quote and the closing marker is
                    // appended at the very end, so all text after the first quote falls inside one
                    // collapsible block.
                    post.FormattedBody = content.FormattedBody.Insert(start, "[collapse]");
                    post.FormattedBody += "[/collapse]";
                }
            }
        }

        #region static members

        /// <summary>
        /// Format template for the toggle link: {0} is the post ID, {1} and {2} are the collapsed
        /// and expanded labels kept as attributes, and {3} is the initial link text.
        /// </summary>
        private static readonly string threadQuoteButton = "<div class='ThreadQuoteButton'><a id='ThreadQuote{0}' onclick='CollapseQuote(this);' href='javascript:void(0)' collapsedText='{1}' expandedText='{2}'>{3}</a></div>";
        /// <summary>
        /// The quote area starts hidden and its id is built from the same post ID as the button,
        /// which keeps the ids of several posts on one page distinct.
        /// </summary>
        private static readonly string threadQuoteStart = "<div id='ThreadQuote{0}_quote' class='ThreadQuoteArea' style='display:none'>";
        private static readonly string threadQuoteEnd = "</div>";

        #endregion

        /// <summary>
        /// Rewrites the stored markers just before display, replacing them with markup on thread
        /// views and removing them for every other target.
        /// </summary>
        protected void csa_PreRenderPost(IContent content, CSPostEventArgs e)
        {
            Post post = content as Post;
            if (post != null)
            {
                RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Compiled;
                if (e.Target == PostTarget.Thread)
                {
                    // The script resource is registered only when a current request is served by a
                    // Page; outside that case the markup is still produced.
                    if (HttpContext.Current != null)
                    {
                        System.Web.UI.Page p = HttpContext.Current.Handler as System.Web.UI.Page;
                        if (p != null)
                        {
                            p.ClientScript.RegisterClientScriptResource(this.GetType(), "CommunityServer.MailGateway.MailRoom.Components.QuoteProcessorModule.js");
                        }
                    }

                    // The initial link text is the collapsed label, which matches the area
                    // starting with display:none.
                    post.FormattedBody = Regex.Replace(content.FormattedBody, @"\[collapse\]", string.Format(threadQuoteButton + threadQuoteStart, post.PostID, ResourceManager.GetString("ThreadQuote_CollapsedText").Replace("'", "'"), ResourceManager.GetString("ThreadQuote_ExpandedText").Replace("'", "'"), ResourceManager.GetString("ThreadQuote_CollapsedText")), options);
                    post.FormattedBody = Regex.Replace(content.FormattedBody, @"\[/collapse\]", threadQuoteEnd, options);
                }
                else
                {
                    // Non-thread targets get the quoted text inline with both markers removed.
                    post.FormattedBody = Regex.Replace(content.FormattedBody, @"\[collapse\]", "", options);
                    post.FormattedBody = Regex.Replace(content.FormattedBody, @"\[/collapse\]", "", options);
                }

            }
        }

        #endregion
    }
}
namespace CommunityServer.MailRoom.Components
{
    /// <summary>
    /// Blog email provider: each public override gathers recipients, builds a token list and hands
    /// a template plus tokens to Emails.QueueMessage.
    /// </summary>
    public class WeblogEmails : WeblogEmailsProvider
    {
        #region Constructor

        public WeblogEmails()
        { }

        #endregion

        #region Tracking

        /// <summary>
        /// Tracks an weblog post
        /// </summary>
        /// <param name="post"></param>
        /// <param name="parent"></param>
        public override void WeblogTracking(WeblogPost post, WeblogPost parent)
        {
            // Feedback that has no parent post produces no tracking mail.
            if (post.IsFeedback && parent == null)
            {
                return;
            }

            // Check tracking emails for this blog and if this blog in one of them
            CommonDataProvider cdp = CommonDataProvider.Instance();
            Hashtable emails = null; 
            // A post with a parent is matched against thread trackers, and a top-level post
            // against section subscriptions; both lookups are keyed by the post's own ID.
            if (post.ParentID > 0)
            {
                emails = cdp.GetEmailsTrackingThread(post.PostID);
            }
            else
            {
                emails = cdp.GetEmailsSectionSubscriptions(post.PostID);
            }

            // Tokens are built once on the request thread and copied per subscriber later.
            List<EmailTextToken> tokens = CreatePostTokens(post.Weblog, post, parent);

            // The order of the state array must match the indexes read back in
            // ProcessSectionTracking; the settings ID and current URI are captured here because
            // the worker thread has no request context.
            ManagedThreadPool.QueueUserWorkItem(
                new WaitCallback(ProcessSectionTracking),
                new object[] { post, tokens, emails, CSContext.Current.SettingsID, CSContext.Current.CurrentUri });
        }

        /// <summary>
        /// Runs on a pool thread; it returns without sending if the state is not an object array or
        /// if the post or email table is missing.
        /// </summary>
        private static void ProcessSectionTracking(Object state)
        {
            object[] vars = state as object[];
            if (vars == null)
                return;

            Post post = vars[0] as Post;
            List<EmailTextToken> tokens = vars[1] as List<EmailTextToken>;
            Hashtable emails = vars[2] as Hashtable;
            int siteID = (int)vars[3];
            Uri uri = vars[4] as Uri;

            if (post == null || emails == null) return;

            // The context must be created before its query string, user and URI are set, since
            // those assignments go to CSContext.Current.
            CSContext.Create(siteID);
            CSContext.Current.QueryString["SectionID"] = post.SectionID.ToString();
            CSContext.Current.User = post.User;
            CSContext.Current.CurrentUri = uri;

            // A missing token list is replaced with an empty one so each recipient still gets the
            // post fields added later.
            if (tokens == null)
                tokens = new List<EmailTextToken>();

            // Process each subscriber
            foreach (string key in emails.Keys)
            {
                User user = emails[key] as User;
                // Each subscriber gets a fresh copy because CreateWeblogPost appends that user's
                // post fields to the list it receives; sharing one list would pile up earlier
                // recipients' fields.
                CreateWeblogPost(post, user, new List<EmailTextToken>(tokens));
            }
        }

        #endregion

        #region Comment Tracking

        /// <summary>
        /// Notifies blog owners or the parent post's author about new feedback, leaving out whoever
        /// wrote it.
        /// </summary>
        public override void WeblogFeedbackNotification(WeblogPost post, WeblogPost parent)
        {
            if (post.IsFeedback && parent == null)
            {
                return;
            }

            // -------------------------------------
            //  Email the original author user
            // -------------------------------------

            string postingUser = "";

            // The poster's name comes from the post's own Username first, then from its User, and
            // stays empty if neither is set; it is compared with each recipient so people are not
            // told about their own feedback.
            if (!Globals.IsNullorEmpty(post.Username))
                postingUser = post.Username;
            else if (post.User != null && !Globals.IsNullorEmpty(post.User.Username))
                postingUser = post.User.Username;

            // When the parent allows all-owner notification and the blog lists owners, every owner
            // is a candidate; otherwise only the parent's author is.
            if (parent.EnableAllOwnerNotification && !Globals.IsNullorEmpty(post.Weblog.Owners))
            {
                foreach (string ownerUsername in post.Weblog.OwnerArray)
                {
                    User user = Users.FindUserByUsername(ownerUsername);
                    
                    if (user != null && !Globals.IsNullorEmpty(user.Email) && user.Username != postingUser)
                    {
                        // A new token list is built for each owner because the notification method
                        // appends user-specific fields to it.
                        CreateWeblogFeedbackNotification(post, user, CreatePostTokens(post.Weblog, post, parent));
                    }
                }
            }
            else
            {
                User user = Users.FindUserByUsername(parent.Username);
                
                if (user != null && !Globals.IsNullorEmpty(user.Email) && user.Username != postingUser)
                {
                    CreateWeblogFeedbackNotification(post, user, CreatePostTokens(post.Weblog, post, parent));
                }
            }
        }

        /// <summary>
        /// Sends the moderation threshold mail to every listed owner who resolves to a user with an
        /// email address.
        /// </summary>
        public override void WeblogFeedbackModerationThresholdNotification(Weblog blog)
        {
            foreach (string ownerUsername in blog.OwnerArray)
            {
                User user = Users.FindUserByUsername(ownerUsername);

                if (user != null && !Globals.IsNullorEmpty(user.Email))
                {
                    CreatFeedbackModerationThresholdNotification(blog, user, CreateBlogTokens(blog));
                }
            }
        }

        #endregion

        #region Subscription Confirmation

        /// <summary>
        /// Emails a new subscriber; a null user sends nothing.
        /// </summary>
        public override void WeblogSubscriptionConfirmation(User user, Weblog blog)
        {
            if (user == null)
                return;

            List<EmailTextToken> tokens = CreateBlogTokens(blog);

            EmailTemplate email = Emails.GetTemplate("WeblogSubscriptionConfirmation", user, true);

            string subscriptionID = user.GetExtendedAttribute("SubscriptionID");
            // The confirmation URL and ID tokens are added only when the user carries a
            // SubscriptionID extended attribute.
            if (!Globals.IsNullorEmpty(subscriptionID))
            {
                string subscriptionUrl = CommunityServer.Blogs.Components.BlogUrls.Instance().SubscriptionConfirmation(blog.ApplicationKey, subscriptionID);
                subscriptionUrl = Globals.FullPath(subscriptionUrl);
                tokens.Add(new EmailTextToken("subscriptionurl", subscriptionUrl));
                tokens.Add(new EmailTextToken("subscriptionid", subscriptionID));
            }


            string blogName = blog.Name;
            // The display name is the first owner's common name or user name; if that owner can't
            // be loaded, the raw owner string is used, and with no owners it stays the blog name.
            if (blog.OwnerArray != null && blog.OwnerArray.Length > 0)
            {
                User blogOwnerUser = Users.GetUser(blog.OwnerArray[0]);
                if (blogOwnerUser != null)
                    blogName = blogOwnerUser.CommonNameOrUserName;
                else
                    blogName = blog.OwnerArray[0];
            }
            tokens.Add(new EmailTextToken("blogownerdisplayname", blogName));

            email.To.Add(user.Email);

            Emails.QueueMessage(email, tokens);
        }

        #endregion

        #region Tokens

        /// <summary>
        /// Common fields come first, followed by blog, post, status and admin-link tokens.
        /// </summary>
        private static List<EmailTextToken> CreatePostTokens(Weblog weblog, WeblogPost post, WeblogPost parent)
        {
            List<EmailTextToken> tokens = new List<EmailTextToken>();

            BlogUrls urls = BlogUrls.Instance();

            tokens.AddRange(EmailTemplateProvider.GetCommonFields());

            tokens.Add(new EmailTextToken("blogName", weblog.Name));
            tokens.Add(new EmailTextToken("blogUrl", weblog.Uri.ToString()));

            tokens.Add(new EmailTextToken("postedBy", post.DisplayName));
            tokens.Add(new EmailTextToken("postedDate", post.UserTime.ToString("f")));

            tokens.Add(new EmailTextToken("Title", post.Subject));
            tokens.Add(new EmailTextToken("subscriptionLink", Globals.FullPath(urls.EmailSubscriptions(weblog.ApplicationKey))));

            // Default origial post

            if (parent != null)
            {
                // Feedback links to its parent plus an anchor; for example, a parent at
                // /blog/entry.aspx and post ID 57 give /blog/entry.aspx#57.
                tokens.Add(new EmailTextToken("postLink", parent.Uri.ToString() + "#"+ post.PostID));
                tokens.Add(new EmailTextToken("titleUrl", post.TitleUrl));
                tokens.Add(new EmailTextToken("originalPostName", parent.Subject));
            }
            else
            {
                tokens.Add(new EmailTextToken("postLink", post.Uri.ToString()));
            }

            tokens.Add(new EmailTextToken("feedbackType", post.BlogPostTypeName));

            if (post.IsApproved)
            {
                tokens.Add(new EmailTextToken("publishedStatus", ResourceManager.GetString("Post_IsApproved")));
            }
            else
            {
                tokens.Add(new EmailTextToken("publishedStatus", ResourceManager.GetString("Post_NotApproved")));
            }

            // Status bit 2 is tested before bit 4, so a post with both set is labelled "[Spam] ";
            // with neither set the token is empty.
            if (((int)post.PostStatus & 2) == 2)
            {
                tokens.Add(new EmailTextToken("spamStatus", "[Spam] "));
            }
            else if (((int)post.PostStatus & 4) == 4)
            {
                tokens.Add(new EmailTextToken("spamStatus", "[Possible Spam] "));
            }
            else
            {
                tokens.Add(new EmailTextToken("spamStatus", String.Empty));
            }

            tokens.Add(new EmailTextToken("spamScore", post.SpamScore.ToString()));

            // Each admin action gets its own full URL, built from the blog's section ID, the
            // action name and the post ID.
            tokens.Add(new EmailTextToken("approve", Globals.FullPath(urls.AdminFeedbackAction(weblog.SectionID, "approve", post.PostID))));
            tokens.Add(new EmailTextToken("moderate", Globals.FullPath(urls.AdminFeedbackAction(weblog.SectionID, "moderate", post.PostID))));
            tokens.Add(new EmailTextToken("delete", Globals.FullPath(urls.AdminFeedbackAction(weblog.SectionID, "delete", post.PostID))));

            return tokens;
        }

        /// <summary>
        /// Blog-level tokens for moderation mail: pending count, threshold and the admin feedback
        /// page.
        /// </summary>
        private List<EmailTextToken> CreateBlogTokens(Weblog weblog)
        {
            List<EmailTextToken> tokens = new List<EmailTextToken>();

            BlogUrls urls = BlogUrls.Instance();

            tokens.AddRange(EmailTemplateProvider.GetCommonFields());

            tokens.Add(new EmailTextToken("blogName", weblog.Name));
            tokens.Add(new EmailTextToken("blogUrl", weblog.Uri.ToString()));
            tokens.Add(new EmailTextToken("postsToModerate", weblog.PostsToModerate.ToString()));
            tokens.Add(new EmailTextToken("moderatedFeedbackNotificationThreshold", weblog.ModeratedFeedbackNotificationThreshold.ToString()));

            tokens.Add(new EmailTextToken("adminFeedbackLink", Globals.FullPath(urls.AdminFeedback(weblog.SectionID))));

            return tokens;
        }
 
        #endregion

        #region Email Methods

        /// <summary>
        /// Sends one tracking email; feedback posts use the WeblogComment template and any other
        /// post uses WeblogNewPost.
        /// </summary>
        private static void CreateWeblogPost(Post post, User user, List<EmailTextToken> tokens)
        {
            string templateName;

            WeblogPost weblog = post as WeblogPost;
            BlogUrls urls = BlogUrls.Instance();

            if (weblog != null && weblog.IsFeedback)
                templateName = "WeblogComment";
            else
                templateName = "WeblogNewPost";

            // The send check can stop the mail only for users who are not anonymous; anonymous
            // users go on to the template lookup.
            if (!Emails.CanSend(user) && !user.IsAnonymous)
                return;

            EmailTemplate email = Emails.GetTemplate(templateName, user);
            // A missing template means nothing is queued for this user.
            if (email == null)
            {
                return;
            }

            email.To.Add(user.Email);

            // Post fields are appended in HTML or plain form according to the user's email
            // preference.
            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

            string subscriptionID = user.GetExtendedAttribute("SubscriptionID");
            if (!Globals.IsNullorEmpty(subscriptionID))
            {
                tokens.Add(new EmailTextToken("unsubscribeUrl", Globals.FullPath(urls.Unsubscribe(weblog.Weblog.ApplicationKey, subscriptionID))));
                tokens.Add(new EmailTextToken("subscriptionid", subscriptionID));
            }
            // The thread unsubscribe link needs both a user name and a non-empty PublicToken.
            if (!Globals.IsNullorEmpty(user.Username) && user.PublicToken != Guid.Empty)
            {
                tokens.Add(new EmailTextToken("commentUnsubscribeUrl", Globals.FullPath(urls.UnsubscribeThread(weblog.Weblog.ApplicationKey, user.PublicToken, user.Username, post.PostID))));
            }


            Emails.QueueMessage(email, tokens);
        }

        /// <summary>
        /// Queues one feedback notification after the send check and template lookup, adding the
        /// post fields to the caller's token list.
        /// </summary>
        private void CreateWeblogFeedbackNotification(Post post, User user, List<EmailTextToken> tokens)
        {
            if (!Emails.CanSend(user))
                return;

            EmailTemplate email = Emails.GetTemplate("WeblogFeedbackNotification", user);
            if (email == null)
                return;

            email.To.Add(user.Email);

            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

            Emails.QueueMessage(email, tokens);
        }

        /// <summary>
        /// Like the feedback notification but uses only blog tokens, with no post fields.
        /// </summary>
        private void CreatFeedbackModerationThresholdNotification(Weblog blog, User user, List<EmailTextToken> tokens)
        {
            if (!Emails.CanSend(user))
                return;

            EmailTemplate email = Emails.GetTemplate("WeblogFeedbackModerationThresholdNotification", user);
            if (email == null)
                return;

            email.To.Add(user.Email);

            Emails.QueueMessage(email, tokens);
        }

        #endregion
    }
}
