/*
 * Holds a user's name, friendly name and mail address as plain strings.
 */
namespace CommunityServer.Ldap
{
    public class LdapUser
    {
        internal string userName;
        internal string friendlyName;
        internal string mailAddress;

        public string Name
        {
            get { return userName; }
            set { userName = value; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            set { friendlyName = value; }
        }

        /// <summary>
        /// Email is backed by mailAddress, and every field stays null until set.
        /// </summary>
        public string Email
        {
            get { return mailAddress; }
            set { mailAddress = value; }
        }
    }
}
