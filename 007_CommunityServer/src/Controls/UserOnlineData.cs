/*
 * Data control for an entry in the list of online users, with a hyperlink built according to
 * LinkTo. DataSource is the entry set by the page or, on first read, the one from the control's
 * context. GetHyperLink returns null without an entry or without its User. Otherwise it links to a
 * search of the user's posts, a new conversation, the profile, the profile editor, an email
 * dialog, or the page the user was last seen on.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class UserOnlineData : ObjectDataBase
	{
		#region Private Properties

		private UserOnline _userOnline;

		#endregion

		#region Overrides Protected

		protected override HyperLink GetHyperLink()
		{
			UserOnline userOnline = DataSource as UserOnline;
			if (userOnline == null)
				return null;

			User onlineUser = userOnline.User;
			if (onlineUser == null)
				return null;

			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			User currentUser = csContext.User;

			HyperLink result = null;
			switch (LinkTo)
			{
				case UserOnlineLinkTo.PostsSearch:
					// An anonymous online user gets no link for the user-specific targets, and
					// AutomatedVisible is cleared.
					if (!onlineUser.IsAnonymous)
					{						
						result = new HyperLink();
						result.NavigateUrl = SiteUrls.Instance().SearchByUser(onlineUser.UserID);
					}
					else
					{
						AutomatedVisible = false;
					}
					break;
				case UserOnlineLinkTo.SendConversationMessage:
					if (!onlineUser.IsAnonymous)
					{
						result = new HyperLink();
						result.NavigateUrl = SiteUrls.Instance().CreateEditConversation(onlineUser.UserID);
					}
					else
					{
						AutomatedVisible = false;
					}
					break;
				case UserOnlineLinkTo.Profile:
					if (!onlineUser.IsAnonymous)
					{
						result = new HyperLink();
						result.NavigateUrl = SiteUrls.Instance().UserProfile(onlineUser.Username);
					}
					else
					{
						AutomatedVisible = false;
					}
					break;
				case UserOnlineLinkTo.EditProfile:
					// Only the viewer's own entry gets an edit-profile link: the online user must
					// not be anonymous and must have the viewer's UserID.
					if (!onlineUser.IsAnonymous && onlineUser.UserID == currentUser.UserID)
					{
						result = new HyperLink();
						result.NavigateUrl = SiteUrls.Instance().UserEditProfile;
					}
					else
					{
						AutomatedVisible = false;
					}
					break;
				case UserOnlineLinkTo.SendEmail:
					// The email link needs a non-anonymous target and either a non-anonymous
					// viewer or IgnoreLinkPermissions. Its URL is "#", and the email page opens
					// through the modal handler placed in onclick.
					if ((IgnoreLinkPermissions || !currentUser.IsAnonymous) && !onlineUser.IsAnonymous)
					{
						result = new HyperLink();
						result.NavigateUrl = "#";

						result.Attributes["onclick"] = ModalHelper.BuildHandler(Page, SiteUrls.Instance().EmailToUser( onlineUser.UserID ), 400, 300, "null", true);
					}
					else
					{
						AutomatedVisible = false;
					}
					break;
				case UserOnlineLinkTo.CurrentLocation:
					// Unlike the other cases, a missing location link leaves AutomatedVisible
					// untouched and simply returns no link.
					if (!string.IsNullOrEmpty(userOnline.Link))
					{
						result = new HyperLink();
						result.NavigateUrl = userOnline.Link;
					}
					break;

			}

			return result;
		}

		#endregion

		#region Overrides Public

		/// <summary>
		/// Gets or sets the object that serves as the default data source for data. The default is null.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_userOnline == null)
				{
					_userOnline = CSControlUtility.Instance().GetCurrent<UserOnline>(this);
				}
				return _userOnline;
			}
			set
			{
				if (value is UserOnline)
				{
					_userOnline = value as UserOnline;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid UserOnline object");
				}
			}
		}

		#endregion

		#region Automated Specific Properties

		/// <summary>
		/// LinkTo
		/// </summary>
		public UserOnlineLinkTo LinkTo
		{
			get
			{
				return (ViewState["LinkTo"] == null) ? UserOnlineLinkTo.Nothing : (UserOnlineLinkTo)ViewState["LinkTo"];
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}

		#endregion
	}
}
