/*
 * Carries a contact's distinguished name, common name, display name and email address as plain
 * settable strings, with no validation.
 */
namespace CommunityServer.Ldap
{
    public class LdapContact
    {
        internal string distinguishedName;
        internal string commonName;
        internal string displayName;
        internal string emailAddress;

        public string DistinguishedName
        {
            get { return distinguishedName; }
            set { distinguishedName = value; }
        }

        public string CommonName
        {
            get { return commonName; }
            set { commonName = value; }
        }

        /// <summary>
        /// Name reads and writes displayName rather than commonName, so it stays separate from
        /// CommonName.
        /// </summary>
        public string Name
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set { emailAddress = value; }
        }
    }
}
