/*
 * Supplies the gallery groups visible on the current site, sorted, and finds one of them by ID.
 * The private GetGroups loads every gallery group by checking a per-request context slot, then the
 * shared CSCache for an hour, then the data provider. When the call is cacheable and permissions
 * are not ignored, it keeps only groups that have at least one gallery from
 * Galleries.GetGalleriesByGroupID. The public GetGroups then drops groups through
 * Groups.HideGroups and sorts the rest, and GetGroup scans that list.
 */
using System;
using System.Web;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components 
{
    public class GalleryGroups
    {
        private GalleryGroups(){}


        /// <summary>
        /// Linear search over the sorted list left after HideGroups; returns null when the ID is
        /// absent or was filtered out, e.g. a group with no galleries when cacheable is true.
        /// </summary>
        public static Group GetGroup(int groupID, bool cacheable, bool ignorePermissions, bool flush)
        {

            System.Collections.Generic.List<Group> groups = GetGroups(cacheable, ignorePermissions, flush);
            foreach (Group group in groups)
            {
                if (group.GroupID == groupID)
                    return group;
            }

            return null;
        }
        
        public static System.Collections.Generic.List<Group> GetGroups( bool cacheable, bool ignorePermissions, bool flush )
        {
            CSContext csContext = CSContext.Current;
            System.Collections.Generic.List<Group> groups = new System.Collections.Generic.List<Group>();
            System.Collections.Generic.Dictionary<int, Group> allGroups = GetGroups(csContext, cacheable, ignorePermissions, flush);

            allGroups = Groups.HideGroups(allGroups);
            foreach( Group group in allGroups.Values )
            {
                groups.Add( group );
            }

            groups.Sort();

            return groups;

        }

        private static System.Collections.Generic.Dictionary<int, Group> GetGroups( CSContext csContext, bool cacheable, bool ignorePermissions, bool flush )
        {
            int settingsID = CSContext.Current.SiteSettings.SettingsID;
            // The key includes the site and both flags, so filtered and unfiltered sets, and
            // cached and uncached loads, never share an entry.
            string key = string.Format("AllGalleryGroups{0}-Cacheable:{1}-IgnorePermissions:{2}", settingsID, cacheable, ignorePermissions);
            if (flush)
            {
                //just for this context just in case.
                csContext[key] = null;
                CSCache.Remove(key);
            }
            // Uncached calls drop the shared entry so the provider is read again, though a value
            // already stored in this request's context slot is still returned first.
            if (!cacheable)
                CSCache.Remove(key);

            System.Collections.Generic.Dictionary<int, Group> allGroups = csContext[key] as System.Collections.Generic.Dictionary<int, Group>;
            if (allGroups != null)
                return allGroups;

            allGroups = CSCache.Get(key) as System.Collections.Generic.Dictionary<int, Group>;
            if (allGroups == null)
            {
                allGroups = CommonDataProvider.Instance().GetGroups(ApplicationType.Gallery, false);
                // CSCache only ever receives the unfiltered provider result; the per-request slot
                // under the same key may instead hold the filtered set built below.
                if (cacheable)
                    CSCache.Insert(key, allGroups, CSCache.HourFactor);
            }
            if (ignorePermissions)
            {
                csContext[key] = allGroups;
                return allGroups;
            }

            System.Collections.Generic.Dictionary<int, Group> filteredGroups = new System.Collections.Generic.Dictionary<int, Group>();
            foreach (Group sg in allGroups.Values)
            {
                // if we're not caching at this point already, then we don't care if a category has sections or not, we're grabbing all of them
                // otherwise we actually do care
                if (!cacheable)
                    filteredGroups.Add(sg.GroupID, sg);
                else
                {
                    // check to see if there's an section associated with our category... something we'd like to not care about too 
                    if (Galleries.GetGalleriesByGroupID(sg.GroupID, ignorePermissions, cacheable, false).Count > 0)
                        filteredGroups.Add(sg.GroupID, sg);

                }
            }
            // The filtered set is kept only in this request's context, so the gallery check is
            // redone in each new request.
            csContext[key] = filteredGroups;
            return filteredGroups;
        }

        public static bool HasChildSections(int groupID)
        {
            return Galleries.GetGalleriesByGroupID(groupID, true, true, true).Count > 0;
        }
    }
}
