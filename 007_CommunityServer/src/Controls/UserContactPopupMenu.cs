/*
 * Builds a client-side popup menu of contact actions for one user. It offers links to the user's
 * home page, weblog, gallery, profile and search, and, for signed-in viewers, friend, email and
 * private message actions. BindDefaultContent fills a ten-item Parameters array describing the
 * user and the viewer's friendship. Each menu item format decides in the browser whether to show
 * by testing those parameters, and the {n} placeholders in its text and commands refer to the same
 * indexes. Removing a friend posts back through RaisePostBackEvent with a CancelFriend command
 * carrying the user ID.
 */
using System;
using System.Collections.Generic;
using System.Text;





using System.Web.UI.WebControls;
using System.Web.UI;
using CommunityServer.Components;
using System.Security.Cryptography;


using CommunityServer;
using System.Web.UI.HtmlControls;
using CommunityServer.Controls;


namespace CommunityServer.Controls
{
	public class UserContactPopupMenu : ClientPopulatedPopupMenuBase, IPostBackEventHandler
	{
		#region Private Properties

		private User _user = null;

		/// <summary>
		/// Returns false whenever no user can be resolved, regardless of the stored Visible value;
		/// reading DataSource here may trigger the lazy user lookup.
		/// </summary>
		public override bool Visible
		{
			get
			{
				if(this.DataSource == null)
					return false;

				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}
		#endregion

		#region Protected methods

		protected override List<ClientMenuItemFormat> ClientMenuItemFormats
		{
			get
			{
				List<ClientMenuItemFormat> formats = new List<ClientMenuItemFormat>();
				ClientMenuItemFormat format;

				CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

				// Friend, email and private message items are only built for signed-in viewers.
				if (!csContext.User.IsAnonymous)
				{
					format = new ClientMenuItemFormat();
					// Shown when the target is a registered user (parms[3] is 1) and is not
					// already a friend (parms[9] is not 1).
					format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3] == \\'1\\' && parms[9] != \\'1\\';')";
					format.Icon = Globals.GetSkinPath() + "/images/common/favorite-off.gif";
					format.Text = string.Format(ResourceManager.GetString("FavoritePopupMenu_User_Add"), "{1}");
					// The URL is built for a fixed sample ID, and that number is then replaced
					// with {0}, so the user ID from Parameters[0] can be put in its place.
					format.ClientSideCommand = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().FriendRequest(99999), 550, 340, "new Function('result', '{ window.location = window.location; };')", true).Replace("99999", "{0}");
					formats.Add(format);

					format = new ClientMenuItemFormat();
					format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3] == \\'1\\' && parms[9] == \\'1\\';')";
					format.Icon = Globals.GetSkinPath() + "/images/common/favorite-on.gif";
					format.Text = string.Format(ResourceManager.GetString("FavoritePopupMenu_User_Remove"), "{1}");
					// Posts back with CancelFriend:{0}, which RaisePostBackEvent splits to get the
					// user ID.
					format.ClientSideCommand = "if (confirm('Are you sure you want to cancel your friendship with {1}?')) " + this.Page.ClientScript.GetPostBackEventReference(this, "CancelFriend:{0}");
					formats.Add(format);

					if (csContext.SiteSettings.EnableEmail)
					{
						format = new ClientMenuItemFormat();
						// Requires a registered target who has an email address (parms[2] is 0
						// when an address is present) and has email enabled (parms[8]).
						format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3] == \\'1\\' && parms[2] != \\'1\\' && parms[8] == \\'1\\';')";
						format.Icon = Globals.GetSkinPath() + "/images/common/email.gif";
						format.Text = string.Format(ResourceManager.GetString("ContactPopupMenu_Email"), "{1}");
						format.ClientSideCommand = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().EmailToUser(99999), 600, 400, "null", false).Replace("99999", "{0}");
						formats.Add(format);
					}

					format = new ClientMenuItemFormat();
					format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3];')";
					format.Icon = Globals.GetSkinPath() + "/images/common/privatemessage.gif";
					format.Text = string.Format(ResourceManager.GetString("ContactPopupMenu_PrivateMessage"), "{1}");
					format.ClientSideCommand = ModalHelper.BuildHandler(this.Page, Globals.GetSiteUrls().CreateEditConversation(99999).Replace("99999", "{0}"), 550, 300, "null", true);

					formats.Add(format);
				}


				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[4];')";
				format.Icon = Globals.GetSkinPath() + "/images/common/homepage.gif";
				format.Text = string.Format(ResourceManager.GetString("ContactPopupMenu_HomePage"), "{1}");
				// {4} to {6} stand for the user's web address, weblog and gallery URLs; each
				// item's display test returns that parameter, so an empty address hides the item.
				format.NavigateUrl = "{4}";
				format.Target = "_blank";
				formats.Add(format);

				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[5];')";
				format.Icon = Globals.GetSkinPath() + "/images/common/weblog.gif";
				format.Text = string.Format(ResourceManager.GetString("ContactPopupMenu_Weblog"), "{1}");
				format.NavigateUrl = "{5}";
				format.Target = "_blank";
				formats.Add(format);

				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[6];')";
				format.Icon = Globals.GetSkinPath() + "/images/common/webgallery.gif";
				format.Text = string.Format(ResourceManager.GetString("ContactPopupMenu_WebGallery"), "{1}");
				format.NavigateUrl = "{6}";
				format.Target = "_blank";
				formats.Add(format);

				format = new ClientMenuItemFormat();
				// Profile and search items have no condition and are offered to every viewer.
				format.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
				format.Icon = Globals.GetSkinPath() + "/images/common/profile.gif";
				format.Text = string.Format(ResourceManager.GetString("ContactPopupMenu_Profile"), "{1}");
				format.NavigateUrl = Globals.GetSiteUrls().UserProfile(99999).Replace("99999", "{0}");
				formats.Add(format);

				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
				format.Icon = Globals.GetSkinPath() + "/images/common/search.gif";
				format.Text = string.Format(ResourceManager.GetString("ContactPopupMenu_SearchFor"), "{1}");
				format.NavigateUrl = "{7}";
				formats.Add(format);

				return formats;
			}
		}

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			User user = this.DataSource as User;

			if (user != null)
			{
				User viewer = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User;

				// Index layout the client formats rely on: 0 user ID, 1 display name, 2 is 1 when
				// the email is empty, 3 is 1 for a registered user, 4 to 6 profile URLs, 7 search
				// URL, 8 email enabled flag, 9 friendship flag.
				this.Parameters = new string[10];
				this.Parameters[0] = user.UserID.ToString();
				this.Parameters[1] = user.DisplayName;
				this.Parameters[2] = string.IsNullOrEmpty(user.Email) ? "1" : "0";
				this.Parameters[3] = user.IsAnonymous ? "0" : "1";
				this.Parameters[4] = user.Profile.WebAddress;
				this.Parameters[5] = user.Profile.WebLog;
				this.Parameters[6] = user.Profile.WebGallery;
				this.Parameters[7] = SiteUrls.Instance().SearchByUser(user.UserID);
				this.Parameters[8] = user.EnableEmail ? "1" : "0";


				if(viewer.IsAnonymous)
					this.Parameters[9] = "0";
				else
				{
					Friendship friendship = CommunityServer.Components.Friendships.GetFriendship(viewer.UserID, user.UserID);

					// A missing friendship, or one in the enum's default state, counts as not
					// friends.
					this.Parameters[9] = (friendship == null || friendship.FriendshipState == default(FriendshipState)) ? "0" : "1";
				}

				// Nothing is bound when DataSource is not a User.
				base.BindDefaultContent(control, dataItemContainer);
			}
		}
		#endregion

		#region Public Properties
		public override Object DataSource
		{
			get
			{
				// Resolved once and cached: UseAccessingUser selects the signed-in viewer;
				// otherwise the user is found from the control's context.
				if (_user == null)
				{
					if (this.UseAccessingUser)
						_user = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User;
					else
						_user = CSControlUtility.Instance().GetCurrentUser(this);
				}

				return _user;
			}
			set
			{
				// Non-User values, including null, throw.
				if (value is User)
					_user = value as User;
				else
					throw new System.InvalidCastException("DataSource must be a valid User object");
			}
		}

		public bool UseAccessingUser
		{
			get
			{
				object obj = ViewState["UseAccessingUser"];

				return (obj != null) ? (bool)obj : false;
			}
			set
			{
				ViewState["UseAccessingUser"] = value;
			}
		}
		#endregion

		private void CancelFriend_Click(string commandArgument)
		{
			// Throws FormatException when the argument is not an integer.
			int targetUserId = Int32.Parse(commandArgument);

			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

			Friendship friendship = CommunityServer.Components.Friendships.GetFriendship(targetUserId, csContext.User.UserID);

			// Does nothing when no friendship record is found.
			if (friendship != null)
				Friendships.DeleteFriendship(friendship);
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			// Splits on the first colon only, so CancelFriend:42 gives the command CancelFriend
			// and the argument 42; unknown commands are ignored.
			string[] parameters = eventArgument.Split(new char[] { ':' }, 2);

			switch (parameters[0])
			{
				case "CancelFriend": this.CancelFriend_Click(parameters[1]); break;
			}
		}
	}
}
