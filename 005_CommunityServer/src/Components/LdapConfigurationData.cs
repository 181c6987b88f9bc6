/*
 * Holds one user's LDAP attribute values as editable configuration data. Get reads the attributes
 * by user name into a name-value collection, and reads and writes touch only that collection.
 * InternalCommit sends the collection back through the LDAP manager when any locally held value
 * differs from what the server now returns. PropertyGroups describes the attributes as string
 * properties, grouped as the LDAP manager's attribute groups are.
 */
using CommunityServer.Ldap;
using System;
using System.Text;
using System.Collections.Specialized;
using Valbeto.DynamicConfiguration.Components;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    #region LdapConfigurationData
    /// <summary>
    /// The ConfigurationData for Ldap
    /// </summary>
    public class LdapConfigurationData : ConfigurationDataBase
    {
        #region Members

        /// <summary>
        /// Local attribute values keyed by attribute name. This is the only store that reads and
        /// writes use before a commit.
        /// </summary>
        private NameValueCollection _values;

        /// <summary>
        /// Filled lazily by PropertyGroups, once per instance.
        /// </summary>
        private PropertyGroup[] _propertyGroups = null;
        private User _user;
        #endregion

        #region Factory methods

        public static LdapConfigurationData Get(User user)
        {
            return new LdapConfigurationData(user);
        }

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Loads the attributes while the object is built, so each Get call makes one LDAP read.
        /// </summary>
        private LdapConfigurationData(User user)
        {
            this._user = user;

            // get a list of attributes for this user
            _values = Ldap.GetLdapManager().GetUserAttributes(user.Username);
        }

        /// <summary>
        /// Used by Clone, which fills this empty collection itself.
        /// </summary>
        private LdapConfigurationData()
        {
            _values = new NameValueCollection();
        }

        #endregion

        #region ConfigurationDataBase Members

        public override ConfigurationDataBase Clone()
        {
            LdapConfigurationData clonedData = new LdapConfigurationData();

            // The clone keeps the same user, so its commit targets the same user name.
            clonedData._user = this._user;

            foreach (string key in _values.Keys)
            {
                // Copying through SetValueInternal drops null values, so such keys are absent in
                // the clone.
                clonedData.SetValueInternal(key, _values[key]);
            }
            return clonedData;
        }

        /// <summary>
        /// Get the text from Resource Manager or Resource File or default is text
        /// - Overriden to get text from the Community Server Resource Manager or a Community Server file
        /// </summary>
        public override string GetResourceOrText(string resourceName, string resourceFile, string text)
        {
            if (!String.IsNullOrEmpty(resourceName))
            {
                // Use the community server resource string if present
                return CommunityServer.Components.ResourceManager.GetString(
                    resourceName, resourceFile);
            }
            else
            {
                // Otherwise, use the original default
                return text;
            }
        }

        protected override string GetValueInternal(string propertyName, string defaultValue)
        {
            // Returns the default for a missing attribute.
            return _values[propertyName] ?? defaultValue;
        }

        protected override void InternalCommit()
        {
            bool isChanged = false;

            // CHECK if any value in the name-value collection has changed
            // only then make LDAP call to persist the changes

            NameValueCollection values = Ldap.GetLdapManager().GetUserAttributes(_user.Username);

            foreach (string key in _values.Keys)
            {
                if (_values[key] != values[key])
                {
                    isChanged = true;
                    break;
                }
            }

            if (isChanged)
            {
                // make a call to the LDAP server to update the user's attributes
                Ldap.GetLdapManager().UpdateUserAttributes(_user.Username, values, _values);
            }
        }

        public override PropertyGroup[] PropertyGroups
        {
            get
            {
                if (_propertyGroups == null)
                {
                    _propertyGroups = GetPropertyGroups();
                }

                return _propertyGroups;
            }
        }

        protected override void SetValueInternal(string propertyName, string value)
        {
            if (value == null)
            {
                _values.Remove(propertyName);
            }
            else
            {
                _values[propertyName] = value;
            }
        }

        #endregion

        #region Public Methods

        public PropertyGroup[] GetPropertyGroups()
        {
            // The cache key holds no user. While the entry lives, every caller gets the groups
            // built from whichever user's values filled it, including that user's Editable flags
            // and placeholder defaults.
            PropertyGroup[] wrappers = CSCache.Get("LdapPropertyGroups") as PropertyGroup[];

            if (wrappers == null)
            {
                NameValueCollection uservalues = _values;
                List<LdapAttributeGroup> groups = Ldap.GetLdapManager().GetLdapAttributeGroups();

                List<PropertyGroup> propertyGroups = new List<PropertyGroup>();
                foreach (LdapAttributeGroup group in groups)
                {
                 
                    PropertyGroup pg = new PropertyGroup(group.Name, group.Name, group.Order);
                    foreach (LdapAttribute ldapAttr in group.LdapAttributes)
                    {
                        Property p = null;
                        // Attributes the user has are editable unless their access level is None.
                        // Missing ones are read-only and get a resource string as their default
                        // value.
                        if (uservalues[ldapAttr.Name] != null)
                        {
                            p = new Property(ldapAttr.Name, ldapAttr.DisplayAs, PropertyType.String, 0, null);

                            if (ldapAttr.AccessLevel == LdapAttribute.Access.None)
                                p.Editable = false;
                        }
                        else
                        {
                            p = new Property(ldapAttr.Name, ldapAttr.DisplayAs, PropertyType.String, 0, ResourceManager.GetString("EditProfile_Tab_Ldap_Field_Not_Available"));
                            p.Editable = false;
                        }
                        pg.Properties.Add(p);
                    }
                    propertyGroups.Add(pg);
                }
                wrappers = propertyGroups.ToArray();
                // Cached under a fixed key with a duration argument of 43200.
                CSCache.Insert("LdapPropertyGroups", wrappers, 43200);
            }
            return wrappers;
        }

        #endregion
    }
    #endregion
}
