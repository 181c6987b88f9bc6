/*
 * Builds and queues notification emails for account events, password resets, invitations,
 * contact-form messages, friendship requests, direct messages and role broadcasts. Each method
 * picks a template with Emails.GetTemplate and gives up silently when none comes back. It then
 * adds the recipient and builds a token list that starts with the common fields, followed by user,
 * post or event fields. The result goes to Emails.QueueMessage. Account notices share the private
 * User helper and invitations share the private UserInvitation helper. Role broadcasts are handed
 * to a thread-pool worker that rebuilds its own context from values captured on the calling
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Web;

using CommunityServer.Components;

using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailRoom.Components
{
    public class CommonEmails : CommonEmailsProvider
    {
        public CommonEmails()
        {
        }

        public override void UserAccountPending(User user)
        {
            if (user == null) { return; }
            // No password is passed, so the shared helper leaves user.Password as it is.
            this.User(EmailType.NewUserAccountPending, user, null);
        }

        public override void UserCreate(User user, string password)
        {
            if (user == null) { return; }
            // The password is passed on so the helper assigns it to user.Password before the user
            // tokens are gathered.
            this.User(EmailType.NewUserAccountCreated, user, password);
        }

        public override void UserCreateGeneratedPassword(User user, string password)
        {
            if (user == null) { return; }
            this.User(EmailType.NewUserAccountCreatedGeneratedPassword, user, password);
        }

        public override void UserPasswordForgotten(User user, string password)
        {
            if (user == null) { return; }
            this.User(EmailType.ForgottenPassword, user, password);
        }

        public override void UserPasswordChanged(User user, string password)
        {
            if (user == null) { return; }
            this.User(EmailType.ChangedPassword, user, password);
        }

        public override void UserPasswordForgottenUID(User user)
        {

            if (user == null) { return; }

            CSContext csContext = CSContext.Current;

            List<EmailTextToken> emailTokens = new List<EmailTextToken>();
            emailTokens.AddRange(EmailTemplateProvider.GetCommonFields());

            // The URL carries a user-name token stamped three hours ahead in local time; a reset
            // requested at 14:00 passes 17:00.
            string url = Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(Globals.GetSiteUrls().UserChangePassword, user, true, DateTime.Now.AddHours(3)));

            emailTokens.Add(new EmailTextToken("forgottenpasswordurl", url));
            // The address comes from the live HTTP request, so this path needs a current request
            // context.
            emailTokens.Add(new EmailTextToken("ip", csContext.Context.Request.UserHostAddress));
            emailTokens.Add(new EmailTextToken("name", user.DisplayName));

            EmailTemplate emailTemplate = Emails.GetTemplate(CommunityServer.Components.EmailType.ForgottenPasswordWithToken, user, false);
            if (emailTemplate == null) { return; }

            emailTemplate.To.Add(user.Email);

            Emails.QueueMessage(emailTemplate, emailTokens);
        }

        public override void UserInvitation(UserInvitation invite)
        {
            if (invite == null) { return; }

            // The section decides both the template variant and whether the helper adds
            // SectionName and SectionUrl tokens.
            if (invite.Section != null)
                this.UserInvitation(EmailType.UserInvitationWithSection, invite);
            else
                this.UserInvitation(EmailType.UserInvitation, invite);
        }

        public override void QueueContactRequest(string to, string from, string subject, string body, string appName, string link, string submittedName)
        {

            // The contact template is looked up by name with no user attached.
            EmailTemplate emailTemplate = Emails.GetTemplate("ContactForm", (User)null, false);
            if (emailTemplate == null) { return; }

            List<EmailTextToken> emailTokens = new List<EmailTextToken>();
            emailTokens.AddRange(EmailTemplateProvider.GetCommonFields());
            emailTokens.Add(new EmailTextToken("AppTitle", appName));
            emailTokens.Add(new EmailTextToken("Body", body));
            emailTokens.Add(new EmailTextToken("link", link));
            emailTokens.Add(new EmailTextToken("useremail", from));
            emailTokens.Add(new EmailTextToken("Subject", subject));
            emailTokens.Add(new EmailTextToken("Name", submittedName));

            // Tokens are applied and the template parsed here, and the finished message is queued
            // as a plain MailMessage. The other methods instead pass their token list to
            // QueueMessage.
            emailTemplate.ProcessTokens(emailTokens);
            emailTemplate.ParseTemplate();

            emailTemplate.To.Add(to);
            // MailAddress throws on a null or malformed sender, so in that case nothing is queued.
            emailTemplate.From = new System.Net.Mail.MailAddress(from);

            Emails.QueueMessage((System.Net.Mail.MailMessage)emailTemplate);
        }

        public override void FriendshipRequested(Friendship friendship)
        {

            // Users missing from the friendship are loaded by id; if either still cannot be found,
            // no mail is sent.
            if (friendship.Requestee == null) { friendship.Requestee = Users.GetUser(friendship.RequesteeID, false); }
            if (friendship.Requestor == null) { friendship.Requestor = Users.GetUser(friendship.RequestorID, true); }
            if (friendship.Requestee == null || friendship.Requestor == null) { return; }

            EmailTemplate emailTemplate = null;

            // The message is judged after Formatter.RemoveHtml; if that leaves it null or empty,
            // the no-message template is used.
            if (!string.IsNullOrEmpty(Formatter.RemoveHtml(friendship.RequestMessage)))
                emailTemplate = Emails.GetTemplate("FriendshipRequested", friendship.Requestee, friendship.Requestee.EnableHtmlEmail);
            else
                emailTemplate = Emails.GetTemplate("FriendshipRequestedNoMessage", friendship.Requestee, friendship.Requestee.EnableHtmlEmail);

            if (emailTemplate == null) { return; }

            // Mail goes to the requestee, while the user tokens describe the requestor who sent
            // the request.
            emailTemplate.To.Add(friendship.Requestee.Email);

            List<EmailTextToken> emailTokens = new List<EmailTextToken>();
            emailTokens.AddRange(EmailTemplateProvider.GetCommonFields());
            emailTokens.AddRange(EmailTemplateProvider.GetUserFields(friendship.Requestor));
            // The token carries the original RequestMessage, not the stripped text used for the
            // template choice.
            emailTokens.Add(new EmailTextToken("requestemessage", friendship.RequestMessage));
            emailTokens.Add(new EmailTextToken("approveurl", Globals.FullPath(SiteUrls.Instance().AcceptFriendship(friendship.Requestee.Username, friendship.Requestor.Username))));
            emailTokens.Add(new EmailTextToken("rejecturl", Globals.FullPath(SiteUrls.Instance().RejectFriendship(friendship.Requestee.Username, friendship.Requestor.Username))));

            CSContext csContext = CSContext.Current;
            // The host part of the friends link comes from the live request URL, or from
            // csContext.RawUrl outside a request. RawUrl must then be an absolute URI, or the Uri
            // constructor throws.
            if (csContext.IsWebRequest)
            {
                emailTokens.Add(new EmailTextToken("myfriendsurl", Globals.HostPath((csContext.Context.Request.Url)) + Globals.GetSiteUrls().UserFriends(friendship.Requestee.Username)));
            }
            else
            {
                emailTokens.Add(new EmailTextToken("myfriendsurl", Globals.HostPath(new Uri(csContext.RawUrl)) + Globals.GetSiteUrls().UserFriends(friendship.Requestee.Username)));
            }

            Emails.QueueMessage(emailTemplate, emailTokens);
        }

        public override void FriendshipApproved(Friendship friendship)
        {

            if (friendship.Requestee == null) { friendship.Requestee = Users.GetUser(friendship.RequesteeID, false); }
            if (friendship.Requestor == null) { friendship.Requestor = Users.GetUser(friendship.RequestorID, true); }
            if (friendship.Requestee == null || friendship.Requestor == null) { return; }

            // Roles swap for approval: mail goes to the requestor, the user tokens describe the
            // requestee, and the friends link points at the requestor's list.
            EmailTemplate emailTemplate = Emails.GetTemplate("FriendshipApproved", friendship.Requestor, friendship.Requestor.EnableHtmlEmail);
            if (emailTemplate == null) { return; }

            emailTemplate.To.Add(friendship.Requestor.Email);

            List<EmailTextToken> emailTokens = new List<EmailTextToken>();
            emailTokens.AddRange(EmailTemplateProvider.GetCommonFields());
            emailTokens.AddRange(EmailTemplateProvider.GetUserFields(friendship.Requestee));

            CSContext csContext = CSContext.Current;
            if (csContext.IsWebRequest)
            {
                emailTokens.Add(new EmailTextToken("myfriendsurl", Globals.HostPath((csContext.Context.Request.Url)) + Globals.GetSiteUrls().UserFriends(friendship.Requestor.Username)));
            }
            else
            {
                emailTokens.Add(new EmailTextToken("myfriendsurl", Globals.HostPath(new Uri(csContext.RawUrl)) + Globals.GetSiteUrls().UserFriends(friendship.Requestor.Username)));
            }            

            Emails.QueueMessage(emailTemplate, emailTokens);
        }

        public override void UserToUser(User fromUser, User toUser, Post post)
        {

            EmailTemplate emailTemplate = Emails.GetTemplate(CommunityServer.Components.EmailType.SendEmail, toUser);
            if (emailTemplate == null) { return; }

            emailTemplate.To.Add(toUser.Email);

            List<EmailTextToken> emailTokens = new List<EmailTextToken>();
            emailTokens.AddRange(EmailTemplateProvider.GetCommonFields());
            emailTokens.AddRange(EmailTemplateProvider.GetUserFields(fromUser));
            // Post fields are formatted to match the template's IsBodyHtml, so they can only be
            // gathered after the template is fetched.
            emailTokens.AddRange(EmailTemplateProvider.GetPostFields(post, emailTemplate.IsBodyHtml));

            Emails.QueueMessage(emailTemplate, emailTokens);
        }

        public override void UsersInRole(Guid roleID, Post post)
        {
            // The worker builds its own context from these values, so they are captured on the
            // calling thread. The slot order must match the unpacking in ProcessSectionTracking.
            var data = new object[4];
            data[0] = CSContext.Current.SiteSettings.SettingsID;
            data[1] = roleID;
            data[2] = post;
            data[3] = CSContext.Current.User;

            CommunityServer.Components.ManagedThreadPool.QueueUserWorkItem(new WaitCallback(ProcessSectionTracking), data);
        }

        private static void ProcessSectionTracking(object state)
        {
            // State that is not an object array ends the work without sending anything.
            var data = state as object[];
            if(data == null)
                return;

            // The unboxing casts throw if the slots hold other types; post and actor may come out
            // null through the as casts.
            var settingsId = (int)data[0];
            var roleId = (Guid)data[1];
            var post = data[2] as Post;
            var actor = data[3] as User;

            // context.SiteSettings, read in the loop below, comes from this rebuilt context.
            var context = CSContext.Create(settingsId);
            context.User = actor;

            UserSet usersInRole;
            UserQuery uq = new UserQuery();
            string roleName = "Everyone";
            // An empty role id means every user, fetched as one page of int.MaxValue, and the role
            // name stays "Everyone". Otherwise the role's members are fetched sorted by user name,
            // and the name falls back to "Everyone" if the role lookup fails.
            if (roleId == Guid.Empty)
            {
                uq.PageSize = int.MaxValue;
                usersInRole = Users.GetUsers(uq, true);
            }
            else
            {
                usersInRole = Roles.UsersInRole(0, int.MaxValue, SortUsersBy.Username, SortOrder.Ascending, roleId);
                var role = Roles.GetRole(roleId);
                if (role != null)
                    roleName = role.Name;
            }

            foreach (User user in usersInRole.Users)
            {
                // Each member gets a fresh template so recipient lists and tokens never mix
                // between users.
                EmailTemplate emailTemplate = Emails.GetTemplate(EmailType.RoleEmail, user);
                if (emailTemplate == null) { continue; }
                if (user.EnableEmail == false) { continue; }

                // The contact preference only counts when the site shows contact checkboxes. With
                // checkboxes on and AllowSiteToContact false the user is skipped; with checkboxes
                // off they are mailed regardless.
                if (context.SiteSettings.ShowContactCheckboxes && !user.AllowSiteToContact) { continue; }
                emailTemplate.To.Add(user.Email);

                List<EmailTextToken> emailTokens = new List<EmailTextToken>();
                emailTokens.AddRange(EmailTemplateProvider.GetCommonFields());
                emailTokens.AddRange(EmailTemplateProvider.GetUserFields(user));
                emailTokens.AddRange(EmailTemplateProvider.GetPostFields(post, emailTemplate.IsBodyHtml));
                // The rolename token holds the resolved role name, or "Everyone".
                emailTokens.Add(new EmailTextToken("rolename", roleName));

                Emails.QueueMessage(emailTemplate, emailTokens);
            }
        }

        public override void UserAccountApproved(User user)
        {
            if (user == null) { return; }
            this.User(EmailType.NewUserAccountApproved, user, null);
        }

        public override void UserAccountRejected(User user, User moderatedBy)
        {
            if (user == null) { return; }
            // Only the rejected user is used, and no password is passed.
            this.User(EmailType.NewUserAccountRejected, user, null);
        }

        private void User(string emailType, User user, string password)
        {

            // Only a null address stops the send; an empty string still proceeds.
            if (user.Email == null) { return; }
            // This writes to the caller's user object. It happens before GetUserFields runs, so
            // the token list is built from the user with this password set.
            if (password != null) { user.Password = password; }

            EmailTemplate emailTemplate = Emails.GetTemplate(emailType, user);
            if (emailTemplate == null) { return; }

            emailTemplate.To.Add(user.Email);

            List<EmailTextToken> emailTokens = new List<EmailTextToken>();
            emailTokens.AddRange(EmailTemplateProvider.GetCommonFields());
            emailTokens.AddRange(EmailTemplateProvider.GetUserFields(user));

            Emails.QueueMessage(emailTemplate, emailTokens);
        }

        private void UserInvitation(string emailType, UserInvitation userInvitation)
        {

            CSContext csContext = CSContext.Current;
            // Template lookup and user tokens use the current context user, the one sending the
            // invitation, while the mail itself goes to the invitation address.
            User toUser = csContext.User;

            if (userInvitation.Email == null) { return; }

            EmailTemplate emailTemplate = Emails.GetTemplate(emailType, toUser, true);
            if (emailTemplate == null) { return; }

            emailTemplate.To.Add(userInvitation.Email);

            List<EmailTextToken> emailTokens = new List<EmailTextToken>();
            emailTokens.AddRange(EmailTemplateProvider.GetCommonFields());

            emailTokens.AddRange(EmailTemplateProvider.GetUserFields(toUser));

            if (userInvitation.Section != null)
            {
                emailTokens.Add(new EmailTextToken("SectionName", userInvitation.Section.Name));
                emailTokens.Add(new EmailTextToken("SectionUrl", Globals.FullPath(userInvitation.Section.Url)));
            }

            emailTokens.Add(new EmailTextToken("invitationmessage", userInvitation.Message));
            emailTokens.Add(new EmailTextToken("invitationemail", userInvitation.Email));
            // The key is sent both as a raw token and inside the accept URL built below.
            emailTokens.Add(new EmailTextToken("invitationkey", userInvitation.InvitationKey.ToString()));

            if (csContext.IsWebRequest)
            {
                // The host is chosen as for friendship links: the live request URL inside a web
                // request, otherwise RawUrl, which must then parse as an absolute URI.
                emailTokens.Add(new EmailTextToken("invitationaccepturl", Globals.HostPath((csContext.Context.Request.Url)) + SiteUrls.Instance().AcceptUserInvitation(userInvitation.InvitationKey)));
            }
            else
            {
                emailTokens.Add(new EmailTextToken("invitationaccepturl", Globals.HostPath(new Uri(csContext.RawUrl)) + SiteUrls.Instance().AcceptUserInvitation(userInvitation.InvitationKey)));
            }

            Emails.QueueMessage(emailTemplate, emailTokens);
        }


    }
}
