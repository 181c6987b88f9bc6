using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Security.Cryptography;
using CommunityServer.Components;
#if COMMUNITY_LDAP // 014 CommunityServer.Ldap does not build (hidden strings): the LDAP contact sync stays out
using CommunityServer.Ldap;
#endif
using CommunityServer.Configuration;
using HttpHandler = CommunityServer.Components.HttpHandler;


namespace CommunityServer.MailGateway.MailRoom
{
    public class MailingLists
    {

        /// <summary>
        /// Saves the list, syncs its directory contact for forums when the LDAP package is
        /// installed, then flushes the cached lists.
        /// </summary>
        public static void UpdateMailingList(MailingList list)
        {
            SqlData.CreateUpdateMailingList(list);

#if COMMUNITY_LDAP
            if (PackagesConfiguration.IsPackageInstalled("Community.Ldap") && list.ApplicationType == ApplicationType.Forum)
            {

                // A directory failure is logged and does not undo the saved list or stop the cache
                // flush.
                try
                {
                    if (list.IsMailingList && list.IsActive)
                        LdapManagerFactory().UpdateContact(list.SectionID, list.Name, list.DetermineEmailAddress());
                    else
                        LdapManagerFactory().DeleteContact(list.SectionID);
                }
                catch (Exception ex)
                {
                    new CSException(CSExceptionType.UnknownError, "There was a problem updating an LDAP entry. See LDAP section of the installation guide if your Community Server configuration is not set up for LDAP.  To resolve update the configuration to be made available for LDAP.", ex).Log();
                    EventLogs.Warn("Community.Ldap is installed and there was an " + ex.GetType() + " with the call LdapManagerFactory.UpdateContact(...). Update LDAP entries in Control Panel -> LDAP.", "Community", 550);
                }

            }
#endif

            // Flush so later reads in this request and from the cache see the saved change.
            GetMailingLists(true, true);
        }

        /// <summary>
        /// loads the entire mailing list by section id
        /// </summary>
        /// <param name="sectionID">The group ID.</param>
        /// <returns></returns>
        public static MailingList GetMailingList(int sectionID)
        {
            // get all mailing lists and search, the cacheability
            // could be improved by storing in a hashed cache
            IDictionary<string, MailingList> mailingLists = GetMailingListsTable(true, true, false);
            foreach (MailingList m in mailingLists.Values)
            {
                if (m.SectionID == sectionID)
                    return m;
            }

            return null;
        }

        /// <summary>
        /// loads the entire mailing list by section email address.
        /// </summary>
        /// <param name="groupID">The group email address.</param>
        /// <returns></returns>
        public static MailingList GetMailingList(string emailAddress)
        {
            return GetMailingList(emailAddress, true);
        }

        public static MailingList GetMailingList(string emailAddress, bool cacheable)
        {
            // Keys are compared lower-cased, so stored EmailAddress values are expected to be
            // lower case too.
            emailAddress = emailAddress.ToLower();

            IDictionary<string, MailingList> mailingLists = GetMailingListsTable(true, cacheable, false);
            if (!mailingLists.ContainsKey(emailAddress))
                return null;

            return mailingLists[emailAddress];
        }

        public static IList<MailingList> GetMailingLists()
        {
            return GetMailingLists(false, true, false);
        }

        public static IList<MailingList> GetMailingLists(bool cacheable, bool flush)
        {
            return GetMailingLists(false, cacheable, flush);
        }

        /// <summary>
        /// Gets Arraylist of all mailing lists
        /// </summary>
        /// <returns></returns>
        public static IList<MailingList> GetMailingLists(bool ignorePermissions, bool cacheable, bool flush)
        {
            IList<MailingList> filteredMailingLists = new List<MailingList>();

            IDictionary<string, MailingList> m = GetMailingListsTable(ignorePermissions, cacheable, flush);
            foreach (MailingList list in m.Values)
            {
                filteredMailingLists.Add(list);
            }

            return filteredMailingLists;
        }

        /// <summary>
        /// Gets the mailing lists table.
        /// </summary>
        /// <param name="ignorePermissions">if set to <c>true</c> won't do any additional filtering.</param>
        /// <param name="cacheable">if set to <c>true</c> can use this resource from cache.</param>
        /// <param name="flush">if set to <c>true</c> will flush the does not use the context cache.</param>
        /// <returns></returns>
        public static IDictionary<string, MailingList> GetMailingListsTable(bool ignorePermissions, bool cacheable, bool flush)
        {
            // check context cache first
            IDictionary<string, MailingList> filteredMailingLists;

            string resourceKey = string.Format("MailingListsTable-{0}", CSContext.Current.SiteSettings.SettingsID);

            // manage the cache options
            if (flush)
            {
                CSCache.Remove(resourceKey);
                CSContext.Current.Items[resourceKey] = null;
            }

            // A request-level table wins, so cacheable and ignorePermissions have no effect once
            // any filtered call in the request has stored one, unless flush is set.
            filteredMailingLists = CSContext.Current.Items[resourceKey] as IDictionary<string, MailingList>;
            if (filteredMailingLists != null)
                return filteredMailingLists;

            // Not cacheable forces a fresh database read, which also drops the shared cache entry.
            if (!cacheable)
                CSCache.Remove(resourceKey);

            // ok, run logic
            filteredMailingLists = CSCache.Get(resourceKey) as IDictionary<string, MailingList>;

            if (filteredMailingLists == null)
            {
                filteredMailingLists = SqlData.GetMailingLists(true, CSContext.Current.SiteSettings.SettingsID);
                if (cacheable)
                    CSCache.Insert(resourceKey, filteredMailingLists, CSCache.MinuteFactor*15);
            }

            // check security flag
            if (ignorePermissions)
                return filteredMailingLists;

            IDictionary<string, MailingList> filteredList = new Dictionary<string, MailingList>();
            int mlCount = 0;

            // do the permission filtering
            foreach (MailingList list in filteredMailingLists.Values)
            {
                if (!list.IsActive)
                    continue;

                if (list.IsMailingList)
                    mlCount++;

                // Add throws on a duplicate address among active lists.
                filteredList.Add(list.EmailAddress, list);
            }

            CSContext.Current.Items[resourceKey] = filteredList;

            return filteredList;
        }

        /// <summary>
        /// get or generates and email id for a user on a list
        /// </summary>
        /// <returns></returns>
        public static string GetListUserEmailID(MailingList list, User user)
        {
            return GetListUserEmailID(list.SectionID, user.UserID);
        }

        /// <summary>
        /// get or generates and email id for a user on a list
        /// </summary>
        /// <returns></returns>
        public static string GetListUserEmailID(int sectionID, int userID)
        {
            long emailID;

            emailID = SqlData.GetListUserEmailID(sectionID, userID, CSContext.Current.SiteSettings.SettingsID);
            if (emailID < 0)
            {
                // generate a random salt
                StringBuilder salt = new StringBuilder(8);
                using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
                {
                    byte[] buffer = new byte[1];
                    while (salt.Length < 8)
                    {
                        generator.GetBytes(buffer);
                        // Bytes 252 to 255 are dropped so that 252 = 7 x 36 values map evenly onto
                        // the 36 characters.
                        if (buffer[0] >= 252)
                            continue;

                        int code = buffer[0] % 36;
                        // 0 to 9 become '0' to '9' (48 to 57); 10 to 35 become 'a' to 'z' (97 to
                        // 122).
                        code = code < 10 ? code + 48 : code + 87;
                        salt.Append(Convert.ToChar(code));
                    }
                }

                // store in db
                emailID = HttpHandler.Base36.Base36ToNumber(salt.ToString());
                SqlData.UpdateListUserEmailID(emailID, sectionID, userID, CSContext.Current.SiteSettings.SettingsID);
            }

            // Leading zeros in the salt are lost in the number, so the returned ID may be shorter
            // than eight characters.
            return HttpHandler.Base36.NumberToBase36(emailID).ToLower();
        }

        /// <summary>
        /// find the mailing list which an email gived email id is refernecing
        /// </summary>
        /// <returns></returns>
        public static void FindListUserEmailID(string emailAddress, out MailingList list, out User user)
        {
            try
            {
                string salt = emailAddress.Substring(0, emailAddress.IndexOf("@"));
                long emailID = HttpHandler.Base36.Base36ToNumber(salt);
                EmailHash eh = SqlData.FindListUserEmailID(emailID);
                if (eh != null)
                {
                    list = GetMailingList(eh.SectionID);
                    user = Users.GetUser(eh.UserID, false);
                }
                else
                {
                    list = null;
                    user = null;
                }
            }
            catch
            {
                list = null;
                user = null;
            }
        }

        /// <summary>
        /// determines if an email address has a valid email hash attached to it
        /// useful for bounced messages
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public static bool IsValidEmailID(string emailAddress)
        {
            // Unlike the other lookups this throws when the address has no "@" or the part before
            // it is not base 36.
            string salt = emailAddress.Substring(0, emailAddress.IndexOf("@"));
            long emailID = HttpHandler.Base36.Base36ToNumber(salt);
            EmailHash eh = FindListUserEmailID(emailID);

            return (eh != null);
        }

        /// <summary>
        /// Gets the user email id settings ID.
        /// </summary>
        /// <param name="emailAddress">The email address.</param>
        /// <returns></returns>
        public static int GetUserEmailIDSettingsID(string emailAddress)
        {
            try
            {
                string salt = emailAddress.Substring(0, emailAddress.IndexOf("@"));
                long emailID = HttpHandler.Base36.Base36ToNumber(salt);
                EmailHash eh = FindListUserEmailID(emailID);

                if (eh != null)
                    return eh.SettingsID;
            }
            catch
            {
                return -1;
            }

            return -1;
        }

        /// <summary>
        /// finds and email ID and uses a hash table
        /// </summary>
        /// <param name="emailID"></param>
        /// <returns></returns>
        internal static EmailHash FindListUserEmailID(long emailID)
        {
            System.Collections.Hashtable table = CSCache.Get("MGEmailHashTable") as System.Collections.Hashtable;

            if (table == null)
            {
                table = new System.Collections.Hashtable();
                // Hashtable is mutated in place after being cached, so all callers share the same
                // instance.
                CSCache.Max("MGEmailHashTable", table);
            }

            if (table.Contains(emailID))
                return table[emailID] as EmailHash;

            EmailHash eh = SqlData.FindListUserEmailID(emailID);

            if (eh != null)
                table.Add(emailID, eh);

            return eh;
        }

#if COMMUNITY_LDAP
        /// <summary>
        /// synchronize the LDAP contacts with the mailing lists
        /// </summary>
        public static void UpdateAllLdapContacts()
        {
            if (PackagesConfiguration.IsPackageInstalled("Community.Ldap"))
            {
                // Reads all lists without filtering, so inactive ones are seen and their contacts
                // deleted.
                IList<MailingList> lists = GetMailingLists(true, true, false);
                LdapManager manager = LdapManagerFactory();
                foreach (MailingList list in lists)
                {
                    if (list.ApplicationType == ApplicationType.Forum)
                    {
                        if (list.IsMailingList && list.IsActive)
                            manager.UpdateContact(list.SectionID, list.Name, list.DetermineEmailAddress());
                        else
                            manager.DeleteContact(list.SectionID);
                    }
                }
            }
        }

        internal static LdapManager LdapManagerFactory()
        {
            return new LdapManager();
        }
#endif

    }
}
