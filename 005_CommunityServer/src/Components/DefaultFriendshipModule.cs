/*
 * Reads a list of user ids from its configuration node at start-up and, after a user update made
 * by a non-administrator, adds an approved friendship between each listed user and the updated
 * user. Init must run first, since it both fills the id list and subscribes to PostUserUpdate.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    internal class DefaultFriendshipModule : ICSModule
    {
        private List<int> _defaultFriendships = new List<int>();

        public void Init(CSApplication csa, XmlNode node)
        {
            GetDefaultFriendshipsFromConfig(node);

            csa.PostUserUpdate += new CSUserEventHandler(PostUserUpdate);
        }

        protected void PostUserUpdate(User user, CSEventArgs e)
        {
            if (e.State == ObjectState.Update && !CSContext.Current.User.IsAdministrator)
            {
                foreach (int userId in _defaultFriendships)
                    Friendships.InsertFriendship(userId, user.UserID, string.Empty, FriendshipState.Approved);
            }
        }

        private void GetDefaultFriendshipsFromConfig(XmlNode node)
        {
            int userId = int.MinValue;
            // Only child nodes named defaultFriend whose userId attribute parses as an integer are
            // kept; a repeated id is added once, so two defaultFriend nodes with userId 5 give one
            // entry.
            foreach (XmlNode defaultFriendNode in node.ChildNodes)
            {
                if (string.Compare(defaultFriendNode.Name, "defaultFriend") == 0)
                {
                    if (defaultFriendNode.Attributes["userId"] != null
                        && int.TryParse(defaultFriendNode.Attributes["userId"].Value, out userId)
                        && !_defaultFriendships.Contains(userId))
                    {
                        _defaultFriendships.Add(userId);
                    }
                }
            }
        }
    }
}
