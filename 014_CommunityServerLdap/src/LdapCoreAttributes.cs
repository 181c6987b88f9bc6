/*
 * Stores seven settings as fields behind get/set properties: six strings named for user and group
 * object classes and attributes, plus an integer page size. Nothing here validates, defaults or
 * reads these values beyond returning them.
 */
namespace CommunityServer.Ldap
{
    public class LdapCoreAttributes
    {
        /// <summary>
        /// These fields are internal, so code in the same assembly can assign them without going
        /// through the properties.
        /// </summary>
        internal string userObjectClass;
        internal string groupObjectClass;
        internal string groupNameIdentifier;
        internal string userEmail;
        internal string userDomainName;
        internal string userCommonName;
        /// <summary>
        /// pageSize stays 0 until it is set, and no range is enforced here.
        /// </summary>
        internal int pageSize;

        public string UserObjectClass
        {
            get { return userObjectClass; }
            set { userObjectClass = value; }
        }

        public string GroupObjectClass
        {
            get { return groupObjectClass; }
            set { groupObjectClass = value; }
        }

        public string GroupNameIdentifier
        {
            get { return groupNameIdentifier; }
            set { groupNameIdentifier = value; }
        }

        public string UserEmail
        {
            get { return userEmail; }
            set { userEmail = value; }
        }

        public string UserDomainName
        {
            get { return userDomainName; }
            set { userDomainName = value; }
        }

        public string UserCommonName
        {
            get { return userCommonName; }
            set { userCommonName = value; }
        }

        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }
    }
}
