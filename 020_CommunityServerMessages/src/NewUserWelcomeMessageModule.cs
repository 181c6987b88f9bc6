/*
 * Sends a private conversation message to each newly created user. Init subscribes the handler to
 * PostUserUpdate; the handler acts only for the Create state and only when welcome messages are
 * enabled and both subject and body are set. It resolves a sender, builds edit-profile and home
 * links, formats the body and sends it with SendTo.
 */
using System;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
	public class NewUserWelcomeMessageModule : ICSModule
	{		
        public void Init(CSApplication csa, XmlNode node)
        {
            csa.PostUserUpdate += new CSUserEventHandler(csa_PostUserUpdate);
        }
        private void csa_PostUserUpdate(User user, CSEventArgs e)
        {
            // Updates to existing users and null users are skipped.
            if (e.State != ObjectState.Create || user == null)
            {
                return;
            }

            CSContext context = CSContext.Current;

            if (!context.SiteSettings.EnableWelcomeMessage)
            {
                return;
            }

            // Just bail if the settings are not defined
            if (string.IsNullOrEmpty(context.SiteSettings.WelcomeMessageBody))
            {
                return;
            }

            if (string.IsNullOrEmpty(context.SiteSettings.WelcomeMessageSubject))
            {
                return;
            }

            User sender = null;

            // resolve the author for the message            
            if (!string.IsNullOrEmpty(context.SiteSettings.WelcomeMessageAuthorUsername))
            {
                // When a username is configured but the lookup finds no one, there is no fallback
                // to administrators; the handler returns when sender is null.
                sender = Users.GetUser(context.SiteSettings.WelcomeMessageAuthorUsername);
            }
            else
            {
                UserQuery q = new UserQuery();
                Role roleAdmin = Roles.GetRole(Roles.SystemAdministrator);
                if (roleAdmin != null)
                {
                    // Otherwise the first system administrator by ascending username, hidden users
                    // included, becomes the sender.
                    q.SortBy = SortUsersBy.Username;
                    q.Order = SortOrder.Ascending;
                    q.RoleID = roleAdmin.RoleID;
                    q.IncludeHiddenUsers = true;                    
                    UserSet rs = Users.GetUsers(q, true);
                    if (rs != null && rs.HasResults && rs.Users.Count > 0)
                        sender = rs.Users[0];
                }
            }

            if (sender == null)
            {
                return;
            }
			
			// and edit profile link
            string editProfileLink = string.Format("<a href='{0}'>{1}</a>",
                                                   Globals.FullPath(SiteUrls.Instance().UserEditProfile),
                                                   ResourceManager.GetString("CreateNewAccount_EditProfileLink"));

            // and homepage link
            string homeLink = string.Format("<a href='{0}'>{1}</a>",
                Globals.FullPath(SiteUrls.Instance().UserProfile(user.Username)),
                ResourceManager.GetString("CreateNewAccount_NewUserMessage_Home"));

            // Start a private converstation with the new user
            ConversationMessage m = new ConversationMessage();
            m.Author = sender;
            m.Subject = context.SiteSettings.WelcomeMessageSubject;

            // welcome text substitutions
            string body = string.Format(
                context.SiteSettings.WelcomeMessageBody,
                user.Username,
                editProfileLink,
                homeLink
            );

            // The body setting is a format string with {0} the new username, {1} the edit-profile
            // link and {2} the home link; for example "Welcome {0}" for user ana becomes "Welcome
            // ana".
            m.Body = body;
            m.DateCreated = System.DateTime.Now;
            
            // Exceptions from SendTo are caught and discarded, so the handler returns normally
            // even when sending fails.
            try
            {
                m.SendTo(user);
            }
            catch (Exception)
            {
            }
            
        }

	}
}
