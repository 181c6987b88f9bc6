/*
 * Data control that shows values and links for one user. The user is the accessing user, the
 * impersonator, or the current user from the page context, chosen by two view-state flags, and is
 * cached once resolved. GetPropertyValue special-cases points and post rank and otherwise defers
 * to the base class. GetHyperLink builds a link for the LinkTo target. When a conditional target
 * doesn't apply to this user or viewer, it returns null and, except for PublicEmail, clears
 * AutomatedVisible.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class UserData : ObjectDataBase
    {
        /// <summary>
        /// Cached user. Once set, later reads of DataSource return it without consulting the flags
        /// again.
        /// </summary>
        private User _user;

        protected override object GetPropertyValue(string property)
        {
            // Property names are matched case-insensitively. An empty name or a null DataSource
            // goes straight to the base lookup.
            if (!String.IsNullOrEmpty(property) && DataSource != null)
            {
                User user = DataSource as User;
                switch (property.ToLower())
                {
                	case "points":
                        // Viewers who may not see points get an empty string instead of the
                        // number.
                        if (CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.CanSeeUserPoints)
                              return user.Points;
                        else
                            return string.Empty;
                	case "postrank":
                		// Returns only the first element of PostRank.
                		return user.PostRank[0];
                	default:
                		break;
                }
                    
            }

            return base.GetPropertyValue(property);
        }

        /// <summary>
        /// Returns null when DataSource isn't a User. Each case decides from the viewed user, the
        /// accessing user in the context, and site settings. Where IgnoreLinkPermissions is
        /// checked, it only bypasses the anonymous test, never the identity or setting tests. A
        /// LinkTo value with no case, such as Nothing, returns null.
        /// </summary>
        protected override HyperLink GetHyperLink()
        {
            User user = DataSource as User;

            if (user == null)
                return null;

            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
            HyperLink link = null;
            switch (this.LinkTo)
            {
                case UserLinkTo.FAQ:
                    link = new HyperLink();

                    // Pass along the siteurl parameter if needed
                    if (!string.IsNullOrEmpty(context.RewrittenUrlName))
                        link.NavigateUrl = CSControlUtility.Instance().ApplyUrlModification(SiteUrls.Instance().FAQ, "siteurl=" + Globals.UrlEncode(context.RewrittenUrlName), null);
                    else
                        link.NavigateUrl = SiteUrls.Instance().FAQ;
                    break;

                case UserLinkTo.Login:

                    // The login link shows only to anonymous viewers, and the logout link below
                    // only to signed-in ones.
                    if (context.User.IsAnonymous)
                    {
                        link = new HyperLink();
                        link.NavigateUrl = SiteUrls.Instance().Login;
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.Logout:

                    if (!context.User.IsAnonymous)
                    {
                        link = new HyperLink();
                        link.NavigateUrl = SiteUrls.Instance().Logout;
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

				case UserLinkTo.UserConversations:
					// Only a user viewing their own data gets the conversations link, and only
					// while conversations are enabled.
					if (context.SiteSettings.EnableConversations
						&& (this.IgnoreLinkPermissions || !context.User.IsAnonymous)
						&& user.UserID == context.User.UserID)
					{
                        link = new HyperLink();
                        link.NavigateUrl = SiteUrls.Instance().UserConversations();
					}
					else
						this.AutomatedVisible = false;
					break;

                case UserLinkTo.WebGallery:

                    // The profile's gallery address is used as-is as the link target.
                    if (!String.IsNullOrEmpty(user.Profile.WebGallery))
                    {
                        link = new HyperLink();
                        link.NavigateUrl = user.Profile.WebGallery;
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.PostsSearch:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().SearchByUser(user.UserID);
                    break;

                case UserLinkTo.SendConversationMessage:

					// Requires conversations to be enabled and the viewer to be allowed to start
					// one with this user. The link opens a 550 by 360 modal, because NavigateUrl
					// is only "#".
					if (context.SiteSettings.EnableConversations
						&& (this.IgnoreLinkPermissions || !context.User.IsAnonymous)
                        && context.User.CanStartConversationWith(user))
                    {
                        link = new HyperLink();
                        link.NavigateUrl = "#";
                        link.Attributes["onclick"] = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().CreateEditConversation(user.UserID), 550, 360, "null", true);
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.Profile:

                    // Anonymous users get no profile link.
                    if (!user.IsAnonymous)
                    {
                        link = new HyperLink();
                        link.NavigateUrl = SiteUrls.Instance().UserProfile(user.Username);
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.EditProfile:

                    // The anonymous test here is on the viewed user, not the viewer. The link
                    // shows only when users view their own data.
                    if ((this.IgnoreLinkPermissions || !user.IsAnonymous) && user.UserID == context.User.UserID)
                    {
                        link = new HyperLink();
                        link.NavigateUrl = SiteUrls.Instance().UserEditProfile;
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.SendEmail:

                    // All three email switches must be on: the viewed user's, the site's, and the
                    // site's user-to-user setting.
                    if ((this.IgnoreLinkPermissions || !context.User.IsAnonymous) && user.EnableEmail && context.SiteSettings.EnableEmail && context.SiteSettings.EnableUserToUserEmail)
                    {
                        link = new HyperLink();
                        link.NavigateUrl = "#";
                        link.Attributes["onclick"] = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().EmailToUser(user.UserID), 550, 300, "null", true);
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.FriendRequest:

                    // The friendship is fetched before the visibility test, so the lookup runs
                    // even for anonymous or self views. A request link appears only between two
                    // distinct signed-in users who have no friendship yet or a rejected one.
                    // Pending or approved friendships hide it.
                    Friendship friendship = Friendships.GetFriendship(user.UserID, context.User.UserID);

                    if (!user.IsAnonymous && !context.User.IsAnonymous && user.UserID != context.User.UserID && (friendship == null || friendship.FriendshipState == FriendshipState.Rejected))
                    {
                        link = new HyperLink();
                        link.NavigateUrl = "#";
                        link.Attributes["onclick"] = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().FriendRequest(user.UserID), 580, 320, "null", true);
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.Friends:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().UserFriends(user.Username);
                    break;

                case UserLinkTo.Favorites:

                    // Visible to the signed-in owner, or to anyone when the user shares favorites.
                    if ((user.UserID == context.User.UserID && !context.User.IsAnonymous) || user.EnableFavoriteSharing)
                    {
                        link = new HyperLink();
                        link.NavigateUrl = SiteUrls.Instance().UserFavorites(user.Username);
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.WebLog:

                    if (!string.IsNullOrEmpty(user.Profile.WebLog))
                    {
                        link = new HyperLink();
                        link.NavigateUrl = user.Profile.WebLog;
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.WebAddress:

                    if (!string.IsNullOrEmpty(user.Profile.WebAddress))
                    {
                        link = new HyperLink();
                        link.NavigateUrl = user.Profile.WebAddress;
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.PublicEmail:

                    // With no public email, only null is returned; unlike the other conditional
                    // targets, AutomatedVisible is left unchanged.
                    if (!string.IsNullOrEmpty(user.Profile.PublicEmail))
                    {
                        link = new HyperLink();
                        link.NavigateUrl = "mailto:" + user.Profile.PublicEmail;
                    }

                    break;

                case UserLinkTo.AddAnnouncement:

                    // Announcements are offered on one's own page and comments (below) on other
                    // users' pages. Both open the same UserProfileMessage modal.
                    if ((this.IgnoreLinkPermissions || !context.User.IsAnonymous) && context.User.UserID == user.UserID)
                    {
                         link = new HyperLink();
                        link.NavigateUrl = "#";
                        link.Attributes["onclick"] = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().UserProfileMessage(user.UserID), 550, 300, "null", true);
                    }
                    else
                        this.AutomatedVisible = false;
                    break;

                case UserLinkTo.AddComment:

                    if ((this.IgnoreLinkPermissions || !context.User.IsAnonymous) && context.User.UserID != user.UserID)
                    {
                         link = new HyperLink();
                        link.NavigateUrl = "#";
                        link.Attributes["onclick"] = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().UserProfileMessage(user.UserID), 550, 300, "null", true);
                    }
                    else
                        this.AutomatedVisible = false;
                    break;

                case UserLinkTo.Announcements:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().UserAnnouncements(user.Username);
                    break;

                case UserLinkTo.AnnouncementsRss:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().UserAnnouncementsRss(user.Username);
                    break;

                case UserLinkTo.Comments:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().UserComments(user.Username);
                    break;

                case UserLinkTo.CommentsRss:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().UserCommentsRss(user.Username);
                    break;

                case UserLinkTo.Activities:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().UserActivities(user.Username);
                    break;

                case UserLinkTo.ActivitiesRss:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().UserActivitiesRss(user.Username);
                    break;

                case UserLinkTo.FriendsActivityRss:
                    link = new HyperLink();
                    link.NavigateUrl = SiteUrls.Instance().UserFriendsActivityRss(user.Username);
                    break;

                case UserLinkTo.UserFiles:

                    // Here IgnoreLinkPermissions bypasses the viewed user's anonymity test, and
                    // the site must allow user file storage.
                    if ((this.IgnoreLinkPermissions || !user.IsAnonymous) && context.SiteSettings.EnableUserFileStorage)
                    {
                        link = new HyperLink();
                        link.NavigateUrl = SiteUrls.Instance().ViewUserFolder(user.Username);
                    }
                    else
                        this.AutomatedVisible = false;

                    break;

                case UserLinkTo.ChangeAvatar:

                    // Only the signed-in owner sees this link, and only while avatars are enabled.
                    // It opens a 560 by 300 modal.
                    if ((this.IgnoreLinkPermissions || !context.User.IsAnonymous) && context.SiteSettings.EnableAvatars && user.UserID == context.User.UserID)
                    {
                        link = new HyperLink();
                        link.NavigateUrl = "#";
                        link.Attributes["onclick"] = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().UserChangeAvatar, 560, 300, "null", true);
                    }
                    else
                        this.AutomatedVisible = false;
                    break;
            }

            return link;
        }

        public override object DataSource
        {
            get
            {
                // UseAccessingUser takes priority over UseImpersonator. With neither flag set, the
                // user comes from GetCurrentUser. Only a null cache triggers this, so a null
                // result is looked up again on the next read.
                if (_user == null)
                {
                    if (UseAccessingUser)
                    {	_user = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User; }
                    else if (this.UseImpersonator)
                    {
                        _user = CSControlUtility.Instance().GetCurrentCSContext(this.Page).Impersonator;
                    }
                    else
                    {	_user = CSControlUtility.Instance().GetCurrentUser(this); }
                }
                return _user;
            }

            set
            {
                // Any value that isn't a User, including null, throws.
                if (value is User)
                    _user = value as User;
                else
                    throw new InvalidCastException("DataSource must be a valid User object");
            }
        }

        public bool UseAccessingUser
        {
            get
            {
                object o = ViewState["UseAccessingUser"];
                // An unset flag reads as false.
                return (o != null && (bool)o);
            }
            set { ViewState["UseAccessingUser"] = value; }
        }

        public bool UseImpersonator
        {
            get
            {
                object o = ViewState["UseImpersonator"];
                return (o != null && (bool)o);
            }
            set { ViewState["UseImpersonator"] = value; }
        }

        public UserLinkTo LinkTo
        {
            // Defaults to UserLinkTo.Nothing, which has no case in GetHyperLink, so no link is
            // built.
            get { return(UserLinkTo)(ViewState["LinkTo"] ?? UserLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
        }

    }
}
