/*
 * Builds notification emails and puts them in the mail queue that EmailJob drains. Most public
 * methods fetch an EmailTemplate through GetTemplate, add a recipient, assemble EmailTextToken
 * lists from the provider's common, user and post fields plus extras, and pass them to
 * QueueMessage. QueueMessage applies the tokens, parses the template, runs enqueue event handlers
 * and stores the message for the current site. Section tracking resolves subscribers on the
 * calling thread but runs the per-subscriber delegate on a managed pool thread with a recreated
 * context. The file also holds helpers that convert between HTML and plain text.
 */
using System;
using System.Net.Mail;
using System.Net.Mime;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using CommunityServer.Components;
using Valbeto.Components;
using CommunityServer.Configuration;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.Queue;
using Valbeto.MailGateway.Common.MailRoom;
using System.Collections;
using System.Web;

namespace CommunityServer.MailRoom.Components
{
    /// <summary>
    /// Delegate definition used for queueing emails
    /// </summary>
    public delegate void EnquePostEmails(CommunityServer.Components.Post p, CommunityServer.Components.User subscriber, List<EmailTextToken> tokens);


    /// <summary>
    /// Delegate definition for retrieving subscribers
    /// </summary>
    public delegate IList<CommunityServer.Components.User> GetSubscribers(CommunityServer.Components.Post post);


    /// <summary>
    /// Class for queueing emails by event/task type.
    /// </summary>
    public class Emails
    {
        /// <summary>
        /// Uses the contact-form template with no user and plain text; tokens are processed and the
        /// template parsed here, and QueueMessage parses it once more because it is an
        /// EmailTemplate.
        /// </summary>
        public static void QueueContactRequest(string to, string from, string subject, string body, string appName, string link, string submittedName)
        {
            EmailTemplate template = GetTemplate(CommunityServer.Components.EmailType.ContactForm, null, false);
            if (template == null)
                return;

            List<EmailTextToken> tokens = new List<EmailTextToken>();
            tokens.AddRange(EmailTemplateProvider.GetCommonFields());
            tokens.Add(new EmailTextToken("AppTitle", appName));
            tokens.Add(new EmailTextToken("Body", body));
            tokens.Add(new EmailTextToken("link", link));
            tokens.Add(new EmailTextToken("useremail", from));
            tokens.Add(new EmailTextToken("Subject", subject));
            tokens.Add(new EmailTextToken("Name", submittedName));

            template.ProcessTokens(tokens);
            template.ParseTemplate();

            template.To.Add(to);
            // The sender is the submitter's address; an address that MailAddress cannot parse
            // throws here, before anything is queued.
            template.From = new MailAddress(from);
            Emails.QueueMessage(template);

        }

        public static void SectionTracking(Post post, EnquePostEmails epm, List<EmailTextToken> tokens)
        {
            // Defaults the subscriber source to merged thread and section subscriptions.
            SectionTracking(post, epm, tokens, new GetSubscribers(Emails.GetSectionSubscriptions));
        }

        public static void SectionTracking(Post post, EnquePostEmails epm, List<EmailTextToken> tokens, GetSubscribers gs)
        {
            if (post == null)
                return;

			// Everything the worker needs is captured now, because CSContext.Current belongs to
			// the calling thread; gs(post) also runs here, synchronously. The indices must match
			// the unpacking in ProcessSectionTracking.
			object[] args = new object[7];
			args[0] = post;
			args[1] = epm;
			args[2] = tokens;
			args[3] = gs(post);
			args[4] = CSContext.Current.SettingsID;
			args[5] = CSContext.Current.CurrentUri;
			args[6] = CSContext.Current.ApplicationPath;

			ManagedThreadPool.QueueUserWorkItem(ProcessSectionTracking, args);
        }

		protected static void ProcessSectionTracking(object state)
		{
			object[] args = state as object[];
			if (args == null) return;

			Post post = args[0] as Post;
			EnquePostEmails epm = args[1] as EnquePostEmails;
			List<EmailTextToken> tokens = args[2] as List<EmailTextToken>;
			// Only a List<User> is accepted; any other IList from the subscriber delegate leaves
			// this null and the method returns without sending.
			List<User> usersArray = args[3] as List<User>;
			int settingsId = (int)args[4];
			Uri currentUri = args[5] as Uri;
			string applicationPath = args[6] as string;

			if (post == null || epm == null || usersArray == null) return;

			// Rebuilds a context on the worker thread with the section id, the post's author as
			// current user, and the captured URI and application path, so the delegate sees the
			// original request's state.
			CSContext.Create(settingsId);
			CSContext.Current.QueryString["SectionID"] = post.SectionID.ToString();
			CSContext.Current.User = post.User;
			CSContext.Current.CurrentUri = currentUri;
			CSContext.Current.ApplicationPath = applicationPath;

			if (tokens == null)
				tokens = new List<EmailTextToken>();

			// One try surrounds the whole loop, so an exception for one subscriber stops the
			// remaining ones and is logged once.
			try
			{
				foreach (User subscriber in usersArray)
					epm(post, subscriber, tokens);
			}
			catch (Exception ex)
			{
				new CSException(CSExceptionType.Unknown, "Error while generating email message", ex).Log(settingsId);
			}
		}

        public static IList<CommunityServer.Components.User> GetSectionSubscriptions(Post post)
        {
            CommonDataProvider cdp = CommonDataProvider.Instance();

            // Both tables are keyed by string; keys present in sections are removed from threads
            // so each key ends up once. Example: sections {a,b} and threads {b,c} leave threads
            // {c}, and sections becomes {a,b,c}.
            Hashtable threads = cdp.GetEmailsTrackingThread(post.PostID);
            Hashtable sections = cdp.GetEmailsTrackingSectionByPostID(post.PostID);

            // Keys are copied to an array because a Hashtable cannot be changed while its key
            // collection is being enumerated.
            string[] keys = new string[sections.Keys.Count];
            sections.Keys.CopyTo(keys, 0);
            User user;
            foreach (string key in keys)
            {
                user = threads[key] as User;
                if (user != null)
                    threads.Remove(key);
            }

            keys = new string[threads.Keys.Count];
            threads.Keys.CopyTo(keys, 0);
            foreach (string key in keys)
                sections.Add(key, threads[key] as User);

            threads.Clear();

            // Built in the order of the merged table's keys, which a Hashtable does not keep
            // stable.
            List<User> playtimeArray = new List<User>();

            keys = new string[sections.Keys.Count];

            sections.Keys.CopyTo(keys, 0);

            // Convert to strongly typed collection (for backwards-compatibility)
            foreach (string key in keys)
            {
                user = sections[key] as User;
                playtimeArray.Add(user);
            }

            return playtimeArray;
        }

        public static IList<CommunityServer.Components.User> GetMembershipSubscriptions(Post post)
        {
            List<int> users = new List<int>();

            // Collects hub members whose membership type is neither User nor None, then loads them
            // as users in one call.
            Section hub = (Section)post.Section.Hub;
            foreach (SectionMembership membership in hub.SectionMembership)
                if (membership.MembershipType != SectionMembershipType.User
                    && membership.MembershipType != SectionMembershipType.None)
                    users.Add(membership.UserID);

            return Users.GetUsers(users.ToArray(), true, true);
        }


        /// <summary>
        /// Returns without sending when the user has no email; a non-null password is written onto
        /// the user before the user tokens are built.
        /// </summary>
        public static void User(string emailType, CommunityServer.Components.User user, string password)
        {
            if (user.Email == null)
                return;

            if (password != null)
                user.Password = password;
            EmailTemplate template = Emails.GetTemplate(emailType, user);
            if (template == null)
                return;
            template.To.Add(user.Email);

            List<EmailTextToken> tokens = new List<EmailTextToken>();
            tokens.AddRange(EmailTemplateProvider.GetCommonFields());
            tokens.AddRange(EmailTemplateProvider.GetUserFields(user));
            Emails.QueueMessage(template, tokens);
        }
        public static void UserInvitation(string emailType, UserInvitation userInvitation)
        {
            CSContext csContext = CSContext.Current;
            CommunityServer.Components.User user = csContext.User;
            if (userInvitation.Email == null)
                return;

            // Picks the template using the current context user, not the invitee, and forces an
            // HTML body.
            EmailTemplate emailTemplate = GetTemplate(emailType, user, true);
            if (emailTemplate == null)
                return;
            emailTemplate.To.Add(userInvitation.Email);

            //build tokens					
            List<EmailTextToken> tokens = new List<EmailTextToken>();
            tokens.AddRange(EmailTemplateProvider.GetCommonFields());
            tokens.AddRange(EmailTemplateProvider.GetUserFields(user));
            tokens.Add(new EmailTextToken("invitationmessage", userInvitation.Message));
            tokens.Add(new EmailTextToken("invitationemail", userInvitation.Email));
            tokens.Add(new EmailTextToken("invitationkey", userInvitation.InvitationKey.ToString()));

            // The accept link's host comes from the live request URL in a web request, otherwise
            // from the context's RawUrl.
            if (csContext.IsWebRequest)
            {
                tokens.Add(new EmailTextToken("invitationaccepturl", Globals.HostPath(csContext.Context.Request.Url) + SiteUrls.Instance().AcceptUserInvitation(userInvitation.InvitationKey)));
            }
            else
            {
                tokens.Add(new EmailTextToken("invitationaccepturl", Globals.HostPath(new Uri(csContext.RawUrl)) + SiteUrls.Instance().AcceptUserInvitation(userInvitation.InvitationKey)));
            }

            Emails.QueueMessage(emailTemplate, tokens);
        }

        public static void UserPasswordForgotten(CommunityServer.Components.User user, string password)
        {
            if (user == null)
                return;
            Emails.User(CommunityServer.Components.EmailType.ForgottenPassword, user, password);

        }
        /// <summary>
        /// Reads the client address from the current HTTP request, so this expects to run inside a
        /// web request; the tokens are built before the template lookup.
        /// </summary>
        public static void UserPasswordForgottenUID(CommunityServer.Components.User user)
        {
            if (user == null)
                return;

            CSContext csContext = CSContext.Current;
            List<EmailTextToken> tokens = new List<EmailTextToken>();

            tokens.AddRange(EmailTemplateProvider.GetCommonFields());
            string passwordChangeUrl = Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(Globals.GetSiteUrls().UserChangePassword, user));
            tokens.Add(new EmailTextToken("passwordchange", passwordChangeUrl));
            tokens.Add(new EmailTextToken("ip", csContext.Context.Request.UserHostAddress));
            tokens.Add(new EmailTextToken("name", user.DisplayName));

            EmailTemplate emailTemplate = GetTemplate(EmailType.ForgottenPasswordWithToken, user, false);
            if (emailTemplate == null)
                return;
            emailTemplate.To.Add(user.Email);
            Emails.QueueMessage(emailTemplate, tokens);
        }
        public static void UserPasswordChanged(CommunityServer.Components.User user, string password)
        {
            if (user == null)
                return;
            Emails.User(CommunityServer.Components.EmailType.ChangedPassword, user, password);
        }


        public static void UserCreate(CommunityServer.Components.User user, string password)
        {
            if (user == null)
                return;
            Emails.User(CommunityServer.Components.EmailType.NewUserAccountCreated, user, password);

        }
        public static void UserAccountPending(CommunityServer.Components.User user)
        {
            if (user == null)
                return;
            Emails.User(CommunityServer.Components.EmailType.NewUserAccountPending, user, null);

        }
        public static void UserAccountRejected(CommunityServer.Components.User user, CommunityServer.Components.User moderatedBy)
        {
            if (user == null)
                return;
            Emails.User(CommunityServer.Components.EmailType.NewUserAccountRejected, user, null);

        }
        public static void UserAccountApproved(CommunityServer.Components.User user)
        {
            if (user == null)
                return;
            Emails.User(CommunityServer.Components.EmailType.NewUserAccountApproved, user, null);
        }


        public static void UserInvitation(UserInvitation invite)
        {
            if (invite == null)
                return;

            Emails.UserInvitation(CommunityServer.Components.EmailType.UserInvitation, invite);
        }

        public static void UsersInRole(Guid roleID, CommunityServer.Components.Post post)
        {
            UserSet us;
            UserQuery uq = new UserQuery();
            string roleName = "Everyone";

            // Guid.Empty means every user, fetched in a single page of int.MaxValue; otherwise the
            // role's members are used, and "Everyone" remains the name if the role is not found.
            if (roleID == Guid.Empty)
            {
                uq.PageSize = int.MaxValue;
                us = CommunityServer.Components.Users.GetUsers(uq, true);
            }
            else
            {

                us = CommunityServer.Components.Roles.UsersInRole(0, int.MaxValue, CommunityServer.Components.SortUsersBy.UserName, SortOrder.Ascending, roleID);
                CommunityServer.Components.Role r = CommunityServer.Components.Roles.GetRole(roleID);
                if (r != null)
                    roleName = r.Name;
            }

            foreach (CommunityServer.Components.User user in us.Users)
            {

                // A template is fetched per user so each recipient's HTML preference applies;
                // users with no template are skipped.
                EmailTemplate template = Emails.GetTemplate(EmailType.RoleEmail, user);
                if (template == null)
                    continue;
                template.To.Add(user.Email);
                List<EmailTextToken> tokens = new List<EmailTextToken>();

                tokens.AddRange(EmailTemplateProvider.GetCommonFields());
                tokens.AddRange(EmailTemplateProvider.GetUserFields(user));
                tokens.AddRange(EmailTemplateProvider.GetPostFields(post, template.IsBodyHtml));

                tokens.Add(new EmailTextToken("rolename", roleName));

                Emails.QueueMessage(template, tokens);
            }

        }
        public static void UserToUser(CommunityServer.Components.User fromUser, CommunityServer.Components.User toUser, CommunityServer.Components.Post post)
        {


            // The template follows the recipient's HTML preference, while the user tokens describe
            // the sender.
            EmailTemplate template = Emails.GetTemplate(EmailType.SendEmail, toUser);
            if (template == null)
                return;
            template.To.Add(toUser.Email);


            List<EmailTextToken> tokens = new List<EmailTextToken>();

            tokens.AddRange(EmailTemplateProvider.GetCommonFields());
            tokens.AddRange(EmailTemplateProvider.GetUserFields(fromUser));
            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, template.IsBodyHtml));
            Emails.QueueMessage(template, tokens);

        }

        protected static string GenericEmailFormatter(string stringToFormat, CommunityServer.Components.User user, CommunityServer.Components.Post post, bool html, bool truncateMessage)
        {
            // Convert anything that is a link to a real link
            if (html && post == null)
            {
                stringToFormat = Regex.Replace(stringToFormat, @"(http|ftp|https):\/\/[\w]+(.[\w]+)([\w\-\.,@?^=%&:\$/~\+#]*[\w\-\@?^=%&/~\+#])?", "<a href=\"$0\">$0</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            }
            return stringToFormat;
        }

        public static string FormatHtmlAsPlainText(string stringToFormat)
        {
            if (stringToFormat == null || stringToFormat == string.Empty)
                return "";

            // Raw newlines become spaces first so that only the block tags below produce line
            // breaks.
            stringToFormat = Regex.Replace(stringToFormat, @"\n", " ", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Opening and closing br, p, li and blockquote tags each become a newline, so
            // "<p>Hi</p>" becomes a newline, "Hi", then a newline.
            stringToFormat = Regex.Replace(stringToFormat, @"</?(br|p|li|blockquote)(\s/)?>", "\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Strips every remaining tag along with its attributes, leaving only the text between
            // tags.
            stringToFormat = Regex.Replace(stringToFormat, @"</?(\w+)(\s*\w*\s*=\s*(""[^""]*""|'[^']'|[^>]*))*|/?>", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Entities are decoded after tags are stripped. Decoding "&lt;" earlier would produce
            // text that the tag pattern would then remove.
            stringToFormat = stringToFormat.Replace("&nbsp;", " ");
            stringToFormat = stringToFormat.Replace("&lt;", "<");
            stringToFormat = stringToFormat.Replace("&gt;", ">");
            // "&amp;" is decoded after the others so that "&amp;lt;" becomes "&lt;" rather than
            // "<".
            stringToFormat = stringToFormat.Replace("&amp;", "&");
            stringToFormat = stringToFormat.Replace("&quot;", "\"");

            return stringToFormat;
        }

        public static string FormatPlainTextAsHtml(string stringToFormat)
        {
            if (stringToFormat == null || stringToFormat == string.Empty)
                return "";

            // Newlines are replaced before linking; the inserted "<br />" holds no URL, so the
            // link pattern is not affected by it.
            stringToFormat = Regex.Replace(stringToFormat, @"\n", "<br />", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            stringToFormat = Regex.Replace(stringToFormat, @"(http|ftp|https):\/\/[\w]+(.[\w]+)([\w\-\.,@?^=%&:/~\+#\$]*[\w\-\@?^=%&/~\+#])?", "<a href=\"$0\">$0</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            return stringToFormat;
        }


        public static void CreatePost(CommunityServer.Components.Post post, string emailType, CommunityServer.Components.User userTo)
        {
            // A forum-post notice becomes a thread-reply notice when the post is not the thread
            // starter, that is when ParentID differs from PostID.
            if (emailType == CommunityServer.Components.EmailType.NewMessagePostedToForum && post.ParentID != post.PostID)
                emailType = CommunityServer.Components.EmailType.NewMessagePostedToThread;

            EmailTemplate template = GetTemplate(emailType, userTo);
            if (template == null)
                return;
            template.To.Add(userTo.Email);

            List<EmailTextToken> tokens = new List<EmailTextToken>();
            tokens.AddRange(EmailTemplateProvider.GetCommonFields());
            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, template.IsBodyHtml));
            Emails.QueueMessage(template, tokens);
        }

        public static void QueueMessage(MailMessage message)
        {
            // Returns quietly when email is disabled in configuration or for the current site; a
            // current context with site settings is needed.
            if (CSConfiguration.GetConfig().IsEmailDisabled || !CSContext.Current.SiteSettings.EnableEmail)
                return;


            if (message is EmailTemplate)
                (message as EmailTemplate).ParseTemplate();


            // Handlers receive the message by reference and may replace it; whatever they leave is
            // what gets queued.
            MailQueueEvents.ExecuteEnqueueMessage(ref message);

            EmailQueueProvider.Instance().QueueEmail(message, CSContext.Current.SiteSettings.SettingsID);

            // Disposed right after queueing, so the provider must have taken what it needs from
            // the message during QueueEmail.
            message.Dispose();

        }


        public static void QueueMessage(EmailTemplate message, List<EmailTextToken> tokens)
        {
            // Tokens are replaced before QueueMessage parses the template; a null or empty list
            // skips replacement.
            if (tokens != null && tokens.Count > 0)
                message.ProcessTokens(tokens);

            QueueMessage(message);
        }

        public static bool CanSend(CommunityServer.Components.User user)
        {
            // False for a null user, a user with email turned off, or an anonymous user; true
            // otherwise.
            if (user == null || user.EnableEmail == false || user.IsAnonymous == true)
                return false;

            return true;
        }

        public static EmailTemplate GetTemplate(string emailType, CommunityServer.Components.User user)
        {
            EmailTemplate template = EmailTemplateProvider.Instance().GetTemplate(emailType, user);

            if (template == null)
                return null;

            // The user's HTML preference overrides the template's own setting; with a null user
            // the template's setting stays.
            if (user != null)
                template.IsBodyHtml = user.EnableHtmlEmail;

            return template;
        }

        public static EmailTemplate GetTemplate(string emailType, CommunityServer.Components.User user, bool isHtml)
        {
            EmailTemplate template = GetTemplate(emailType, user);

            // The explicit flag wins over the user's preference that the inner call applied.
            if (template != null)
                template.IsBodyHtml = isHtml;

            return template;
        }
    }
}
