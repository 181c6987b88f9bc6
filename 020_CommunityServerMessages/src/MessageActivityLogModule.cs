/*
 * Writes entries to the activity feed for newly created or newly accepted items, once Init has
 * attached its handlers to application events. Each handler filters on event state and application
 * type, then builds an ActivityMessage with an author, the current time and a body. The body is a
 * resource string filled with profile and item links and HTML-encoded names, and the handler calls
 * LogActivity, passing the hub's SectionID for group items. New-user handling shares a static,
 * locked list of user ids between calls. Under Windows authentication with the Ldap package, the
 * new-user entry is written on the update that follows creation rather than on creation itself.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Messages;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Messages
{
	/// <summary>
	/// This module waits for new users, groups, group members, group pages, friendships, user files and folders, avatar changes and profile messages and generates activity messages in the main activity feed.
	/// </summary>
	public class MessageActivityLogModule: ICSModule
	{
		/// <summary>
		/// User ids created under Windows authentication with Ldap whose first later update is
		/// still awaited; static, so shared by every instance and thread, and guarded by the lock
		/// object below.
		/// </summary>
		static List<int> expectedUserUpdates = new List<int>();
		static object expectedUserUpdatesLock = new object();

		/// <summary>
		/// Attaches nine handlers; nothing is logged until Init has run.
		/// </summary>
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PostUserUpdate += new CSUserEventHandler(csa_PostUserUpdate);
			csa.PostMessageUpdate += new CSMessageHandler(csa_PostMessageUpdate);
            csa.PostSectionUpdate += new CSSectionEventHandler(csa_PostSectionUpdate);
            csa.SectionMembership += new CSSectionMembershipEventHandler(csa_SectionMembership);
            csa.PostFriendshipUpdate += new CSFriendshipHandler(csa_PostFriendshipUpdate);
            csa.PostPostUpdate += new CSPostEventHandler(csa_PostPostUpdate);
            csa.PostUserFileUpdate += new CSUserFileHandler(csa_PostUserFileUpdate);
            csa.PostUserFolderUpdate += new CSUserFolderHandler(csa_PostUserFolderUpdate);
            csa.PreUserUpdate += new CSUserEventHandler(csa_PreUserUpdate);
		}

        private void csa_PostUserFolderUpdate(UserFolder folder, CSEventArgs e)
        {
            // Only creations count, and the owner is looked up by id. Nothing is logged if no user
            // is found or if PackagesConfiguration reports that package as installed.
            if (folder == null || e.State != ObjectState.Create)
                return;

            User user = Users.GetUser(folder.UserID, true);
            if (user == null)
                return;

            if (PackagesConfiguration.IsPackageInstalled("Evolution"))
                return;

            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewUserFolder);
            activity.Author = user;
            activity.DateCreated = DateTime.Now;            
            // Arguments in order are profile URL, encoded display name, folder URL and encoded
            // folder name; the resource string decides where each appears.
            activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewUserFolder"),
                                              SiteUrls.Instance().UserProfile(user.Username),
                                              HttpUtility.HtmlEncode(user.DisplayName),
                                              SiteUrls.Instance().ViewUserFolder(user.UserID, folder.Path),
                                              HttpUtility.HtmlEncode(folder.Name));

            activity.LogActivity();
        }

        private void csa_PostUserFileUpdate(UserFile file, CSEventArgs e)
        {
            // Uses the same filters as the folder handler; the file link is built from the owner
            // id, the file path and the file name.
            if (file == null || e.State != ObjectState.Create)
                return;

            User user = Users.GetUser(file.UserID, true);
            if (user == null)
                return;

            if (PackagesConfiguration.IsPackageInstalled("Evolution"))
                return;

            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewUserFile);
            activity.Author = user;
            activity.DateCreated = DateTime.Now;            
            activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewUserFile"),
                                              SiteUrls.Instance().UserProfile(user.Username),
                                              HttpUtility.HtmlEncode(user.DisplayName),
                                              SiteUrls.Instance().ViewUserFile(user.UserID, file.Path, file.Name),
                                              HttpUtility.HtmlEncode(file.Name));

            activity.LogActivity();

        }

        /// <summary>
        /// Fetches the stored user by username and logs only when its AvatarUrl differs from the
        /// incoming one. The stored AvatarUrl must not be null for Equals to run.
        /// </summary>
        void csa_PreUserUpdate(User user, CSEventArgs e)
        {
            if (user == null || e.State != ObjectState.Update)
                return;

            User oldUser = Users.GetUser(user.Username);
            if (oldUser == null || oldUser.AvatarUrl.Equals(user.AvatarUrl))
                return;

            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewUserAvatar);
            activity.Author = user;
            activity.DateCreated = DateTime.Now;            
            activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewUserAvatar"),
                                              SiteUrls.Instance().UserProfile(user.Username),
                                              HttpUtility.HtmlEncode(user.DisplayName));

            activity.LogActivity();
        }

        void csa_PostPostUpdate(IContent content, CSPostEventArgs e)
        {
            // Only hub page creations are logged; other hub content is dropped by the HubPage cast
            // below.
            if (e.State != ObjectState.Create || e.ApplicationType != ApplicationType.Hub)
                return;

            CommunityServer.Hubs.Components.HubPage hubPage = content as CommunityServer.Hubs.Components.HubPage;
            if (hubPage == null)
                return;

            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewGroupPage);
            // The author is fetched by the page's UserID, and the body reads that user's Username
            // and DisplayName, so the user must exist.
            activity.Author = Users.GetUser(hubPage.UserID, true);
            activity.DateCreated = DateTime.Now;            
            activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewGroupPage"),
                                              SiteUrls.Instance().UserProfile(activity.Author.Username),
                                              HttpUtility.HtmlEncode(activity.Author.DisplayName),
                                              Hubs.Components.HubUrls.Instance().Page(hubPage),
                                              HttpUtility.HtmlEncode(hubPage.Subject));

            activity.LogActivity(hubPage.SectionID);
        }

        private void csa_PostFriendshipUpdate(Friendship friendship, CSEventArgs e)
        {
            // Deleted or not yet accepted friendships log nothing. An accepted one logs two
            // entries, one authored by each side, with the names swapped in the body.
            if (e.State == ObjectState.Delete || friendship.FriendshipState != FriendshipState.Accepted)
                return;


            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewFriendship);
            activity.Author = friendship.Requestee;
            activity.DateCreated = DateTime.Now;
            activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewFriendship"),
                                          HttpUtility.HtmlEncode(friendship.Requestee.DisplayName),
                                          SiteUrls.Instance().UserProfile(friendship.Requestee.Username),
                                          HttpUtility.HtmlEncode(friendship.Requestor.DisplayName),
                                          SiteUrls.Instance().UserProfile(friendship.Requestor.Username));

            activity.LogActivity();

			// A friendship with oneself stops after the first entry, so the same user is not
			// logged twice.
			if(friendship.RequestorID == friendship.RequesteeID)
				return;

            activity = new ActivityMessage(ActivityMessageType.NewFriendship);
            activity.Author = friendship.Requestor;
            activity.DateCreated = DateTime.Now;
            activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewFriendship"),
                                          HttpUtility.HtmlEncode(friendship.Requestor.DisplayName),
                                          SiteUrls.Instance().UserProfile(friendship.Requestor.Username),
                                          HttpUtility.HtmlEncode(friendship.Requestee.DisplayName),
                                          SiteUrls.Instance().UserProfile(friendship.Requestee.Username));

            activity.LogActivity();
        }

	    private void csa_SectionMembership(SectionMembership sectionMembership, CSEventArgs e)
	    {
            // Only hub memberships that are created, or updated from pending, and are not pending
            // now are logged. Example: a pending request logs nothing on Create, while its later
            // Update to a member type passes both checks and logs.
            if ((e.State != ObjectState.Create && e.State != ObjectState.Update) || (e.ApplicationType != ApplicationType.Hub))
                return;

            // when the section membership is updated, only log when a pending membership is accepted.
            if (e.State == ObjectState.Update && sectionMembership.PreviousMembershipType != SectionMembershipType.PendingMember)
                return;

            // don't log pending memberships.
            if (sectionMembership.MembershipType == SectionMembershipType.PendingMember)
                return;

            // The owner check below treats a hub whose member list holds exactly one entry,
            // belonging to this user, as the owner's own membership.
            Hub hub = sectionMembership.Section as Hub;
            if(hub == null)
                return;

            // don't log activity if this is the owner assignment.
            if (hub.SectionMembership != null && hub.SectionMembership.Count == 1 && sectionMembership.UserID == hub.SectionMembership[0].UserID)
                return;

            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewGroupMember);
            activity.Author = sectionMembership.User;
            activity.DateCreated = DateTime.Now;
            activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewGroupMember"),
                                          HttpUtility.HtmlEncode(sectionMembership.User.DisplayName),
                                          SiteUrls.Instance().UserProfile(sectionMembership.User.Username),
                                          Hubs.Components.HubUrls.Instance().HomePage(hub.ApplicationKey),
                                          HttpUtility.HtmlEncode(hub.Name)
                );

            activity.LogActivity(hub.SectionID);
	    }


	    private void csa_PostSectionUpdate(CommunityServer.Components.Section section, CSEventArgs e)
	    {
            // Only newly created hubs that are not private are logged.
            if (e.ApplicationType != ApplicationType.Hub || e.State != ObjectState.Create)
                return;


            Hub hub = section as Hub;
            if(hub == null || hub.IsPrivate)
                return;

            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewGroup);
            // The body reads the author's DisplayName and Username, so a created hub needs at
            // least one owner that Users.GetUser can find.
            if (hub.OwnerArray != null && hub.OwnerArray.Length > 0)
            {
                activity.Author = Users.GetUser(hub.OwnerArray[0]);
            }
            activity.DateCreated = DateTime.Now;
            activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewGroup"),
                                          hub.Url,
                                          HttpUtility.HtmlEncode(hub.Name),
                                          HttpUtility.HtmlEncode(activity.Author.DisplayName),
                                          SiteUrls.Instance().UserProfile(activity.Author.Username)
                );

            activity.LogActivity(hub.SectionID);
	    }

        void csa_PostMessageUpdate(MessageBase message, CSEventArgs e)
		{
			// Only creations are logged, and only profile messages; other message types pass
			// through untouched.
			if(e.State != ObjectState.Create)
				return;

			ProfileMessage profileMessage = message as ProfileMessage;
			if (profileMessage != null)
			{
				// A Comment type logs a comment entry; every other type, such as Announcement,
				// logs an announcement entry.
				if (profileMessage.Type == ProfileMessageType.Comment && profileMessage.Type != null)
					LogCommentActivity(profileMessage);
				else
					LogAnnouncementActivity(profileMessage);
				return;
			}
		}

		private void LogCommentActivity(ProfileMessage profileMessage)
		{
			ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewProfileComment);
			activity.DateCreated = DateTime.Now;
			// Arguments are the author's encoded name, the recipient's profile URL, the
			// recipient's encoded name and the author's profile URL; the resource string decides
			// how they pair up.
			activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewProfileComment"),
											  HttpUtility.HtmlEncode(profileMessage.Author.DisplayName),
											  SiteUrls.Instance().UserProfile(profileMessage.Recipient.Username),
											  HttpUtility.HtmlEncode(profileMessage.Recipient.DisplayName),
											  SiteUrls.Instance().UserProfile(profileMessage.Author.Username)
				);

			activity.Author = profileMessage.Author;

			activity.LogActivity();
		}

		private void LogAnnouncementActivity(ProfileMessage profileMessage)
		{
			ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewProfileAnnouncement);
			activity.DateCreated = DateTime.Now;
			// The announcement link is built from the author's username and the message Id.
			activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewProfileAnnouncement"),
										  HttpUtility.HtmlEncode(profileMessage.Subject),
										  HttpUtility.HtmlEncode(profileMessage.Author.DisplayName),
										  SiteUrls.Instance().UserProfile(profileMessage.Author.Username),
										  SiteUrls.Instance().UserAnnouncements(profileMessage.Author.Username, profileMessage.Id)
				);

			activity.Author = profileMessage.Author;

			activity.LogActivity();
		}

		/// <summary>
		/// Under Windows authentication with Ldap, Create only records the user id, and the first
		/// later update for that id removes it and logs the entry; otherwise only Create logs.
		/// Example: creating user 42 adds 42, the next update finds 42, removes it and logs, and a
		/// further update finds nothing and returns.
		/// </summary>
		void csa_PostUserUpdate(User user, CSEventArgs e)
		{
            // doing this so that this code only runs the first time a user is imported from LDAP, not on all subsequent updates
            if (CSContext.Current.AuthenticationType == "windows" && PackagesConfiguration.IsPackageInstalled("Ldap"))
            {
                if (e.State == ObjectState.Create)
                {
                    // Checking Contains before Add keeps each id at most once even if Create fires
                    // twice.
                    lock (expectedUserUpdatesLock)
                    {
                        if (!expectedUserUpdates.Contains(user.UserID))
                            expectedUserUpdates.Add(user.UserID);
                    }
                    return;
                }
                else
                {
                    // The check and the removal share one lock, so two concurrent updates cannot
                    // both log the same user.
                    lock (expectedUserUpdatesLock)
                    {
                        if (!expectedUserUpdates.Contains(user.UserID))
                            return;

                        expectedUserUpdates.Remove(user.UserID);
                    }
                }
            }
            else if (e.State != ObjectState.Create)
                return;

			CSContext csContext = CSContext.Current;


			ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewUser);
			activity.DateCreated = DateTime.Now;			
			// The profile and home links go through Globals.FullPath, and the site name comes from
			// the current SiteSettings.
			activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewUser"),
			                                  HttpUtility.HtmlEncode(user.DisplayName),
			                                  Globals.FullPath(SiteUrls.Instance().UserProfile(user.Username)),
			                                  csContext.SiteSettings.SiteName,
			                                  Globals.FullPath(SiteUrls.Instance().Home)
				);

			activity.Author = user;

			activity.LogActivity();
		}
	}
}
