/*
 * Holds a named, ordered list of LdapAttribute items. The internal fields back the properties, and
 * code in the same assembly can also set them directly.
 */
using System.Collections.Generic;

namespace CommunityServer.Ldap
{
    public class LdapAttributeGroup
    {
        internal string groupName;
        internal int order;
        internal List<LdapAttribute> attributeList;

        public string Name
        {
            get { return groupName; }
            set { groupName = value; }
        }

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        public List<LdapAttribute> LdapAttributes
        {
            get
            {
                // The list is created on first read, so callers can add to LdapAttributes without
                // assigning it. After null is assigned, the next read returns a fresh empty list.
                if (attributeList == null)
                {
                    attributeList = new List<LdapAttribute>();
                }
                return attributeList;
            }
            set { attributeList = value; }
        }
    }
}
