/*
 * Hooks user updates and, only when a user is newly created, befriends them with each existing
 * account named in the site's comma-separated default friends setting.
 */
using System;
using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// Auto creates a friendship between every new user and each existing user listed in the site's default new user friends setting.
	/// </summary>
	public class UserCreatedDefaultFriendsModule : ICSModule
	{
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PostUserUpdate += new CSUserEventHandler(this.csa_PostUserUpdate);
		}

		private void csa_PostUserUpdate(User user, CSEventArgs e)
		{
			if(e.State != ObjectState.Create || null == user)
				return;

			CSContext csContext = CSContext.Current;

			if(String.IsNullOrEmpty(csContext.SiteSettings.DefaultNewUserFriends))
				return;

			// Entries are trimmed, so "a, b" works. Blank entries and names with no matching user
			// are skipped, and a name listed twice is saved twice.
			string[] friends = csContext.SiteSettings.DefaultNewUserFriends.Split(',');

            foreach (string sUserName in friends)
            {
                if (!String.IsNullOrEmpty(sUserName.Trim()))
                {
                    User userDefaultFriend = Users.GetUser(sUserName.Trim());

                    // If friend is valid
                    if (userDefaultFriend != null)
                    {
                        Friendship f = new Friendship();
                        // The new user is stored as requestee and the default friend as requestor,
                        // created directly in the Approved state.
                        f.FriendshipState = FriendshipState.Approved;
                        f.Requestee = user;
                        f.RequesteeID = user.UserID;
                        f.Requestor = userDefaultFriend;
                        f.RequestorID = userDefaultFriend.UserID;
                        f.Save();
                    }
                }
            }
		}
	}
}
