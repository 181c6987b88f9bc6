using System.Collections.Generic;
using System.Text;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Components
{
	/// <summary>
	/// Provides thread-safe navigation link retrieval.
	/// </summary>
    public static class Navigation
    {
        /// <summary>
        /// Gets the navigation links.
        /// </summary>
        /// <returns></returns>
        [System.Obsolete("Use GetNavigationLinks(ThemeConfigurationData, string) instead")]
        public static List<CSLink> GetNavigationLinks()
        {
            return GetNavigationLinks(null, null);
        }

        /// <summary>
        /// Gets the navigation links.
        /// </summary>
        /// <returns></returns>
        public static List<CSLink> GetNavigationLinks(ThemeConfigurationData themeData, string navigationPropertyName)
        {
            CSContext context = CSContext.Current;

            string rolesCacheKey = context.RolesCacheKey;

            if (rolesCacheKey == null) rolesCacheKey = "Everyone";

            List<CSLink> links;

            if (themeData != null && themeData.IsPreview)
            {
                // Preview data is never cached, so unsaved theme edits are shown without being
                // stored under the shared key.
                links = GetNavigationLinks(themeData, navigationPropertyName, rolesCacheKey.ToLower().Split(','));
            }
            else
            {
                // The key joins theme, property and the role set, so each combination of roles
                // gets its own list; ExpireCache relies on the "Navigation-" prefix.
                string key = "Navigation-" + (themeData == null ? string.Empty : themeData.ThemeName) + "-" + (navigationPropertyName ?? string.Empty) + "-" + rolesCacheKey;

                links = CSCache.Get(key) as List<CSLink>;

                if (links == null)  //cache miss
                {
                    // Double-checked lookup: only one thread builds the list on a miss, and the
                    // others find it on the retry.
                    lock (typeof(Navigation))
                    {
                        links = CSCache.Get(key) as List<CSLink>;  //retry cache

                        if (links == null)  //still a cache miss
                        {
                            links = GetNavigationLinks(themeData, navigationPropertyName, rolesCacheKey.ToLower().Split(','));
                        }

                        // This runs even when the retry hit, which re-inserts the found list and
                        // renews its one-minute lifetime.
                        CSCache.Insert(key, links, CSCache.MinuteFactor);
                    }
                }
            }

            // Selection depends on the current URL, so it is computed on every request, including
            // for cached lists.
            MarkSelectedLinks(links);

            return links;
        }

        private static List<CSLink> GetNavigationLinks(ThemeConfigurationData themeData, string navigationPropertyName, string[] filterByRoles)
        {
            List<CSLink> links;

            if (themeData != null && !string.IsNullOrEmpty(navigationPropertyName))
            {
                string serializedNavigationItems = themeData.GetStringValue(navigationPropertyName, null);

                if(!string.IsNullOrEmpty(serializedNavigationItems))
                {
                    // The prefix makes link names unique per theme and property, e.g.
                    // "Default-nav-3" for the third parsed item.
                    links = DeserializeNavigationItems(serializedNavigationItems, themeData.ThemeName + "-" + navigationPropertyName + "-", filterByRoles);

                    MarkSelectedLinks(links);

                    return links;
                }
            }

            // With no theme data, no property name, or an empty stored value, the menu falls back
            // to the site's main navigation, filtered by role.
            links = new List<CSLink>();

            foreach (CSLink link in Globals.GetSiteUrls().MainNavigationLinks)
            {
                if(IsValid(link, filterByRoles)) links.Add(link);
            }

            return links;
        }

        /// <summary>
        /// A null filter accepts every link. Otherwise a link passes when any of its
        /// comma-separated roles matches a filter role, compared case-insensitively and trimmed.
        /// </summary>
        private static bool IsValid(CSLink link, string[] filterByRoles)
        {
            if (filterByRoles == null)
                return true;

            // The filter roles were lowered by the caller, so only the link side is lowered here.
            string roles = link.Roles.ToLower();

            foreach (string role in roles.Split(','))
            {
                foreach (string filterRole in filterByRoles)
                {
                    if (role.Trim().Equals(filterRole.Trim()))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends the names of the selected chain to the request item "SelectedNavigation",
        /// comma-separated, keeping names added earlier in the same request.
        /// </summary>
        private static void MarkSelectedLinks(List<CSLink> links)
        {
            Dictionary<int, CSLink> selectedByLevel = new Dictionary<int, CSLink>();

            CSContext c = CSContext.Current;

            MarkSelectedLinks(links, 0, selectedByLevel, Globals.FullPath(c.RawUrl).ToLower());

            StringBuilder sb = new StringBuilder();

            foreach (CSLink link in selectedByLevel.Values)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append(link.Name);
            }

            if (sb.Length > 0)
            {
                string selectedLinks = c.Context.Items["SelectedNavigation"] as string;

                if (!string.IsNullOrEmpty(selectedLinks))
                    c.Context.Items["SelectedNavigation"] = selectedLinks + "," + sb.ToString();
                else
                    c.Context.Items["SelectedNavigation"] = sb.ToString();
            }
        }

        private static void MarkSelectedLinks(List<CSLink> links, int level, Dictionary<int, CSLink> selectedByLevel, string fullRawUrl)
        {
            foreach (CSLink link in links)
            {
                if (!string.IsNullOrEmpty(link.NavigateUrl))
                {
                    string navLink = link.NavigateUrl;

                    // "/forums/default.aspx" becomes "/forums/", so any page below that folder
                    // matches by prefix.
                    if (navLink.EndsWith("default.aspx"))
                        navLink = navLink.Substring(0, navLink.Length - "default.aspx".Length);

                    navLink = Globals.FullPath(navLink);

                    // A prefix match lets a section link stay selected on its sub-pages.
                    if (fullRawUrl.StartsWith(navLink.ToLower()))
                    {
                        if (IsMostSelected(link, selectedByLevel))
                        {
                            SelectPath(link, selectedByLevel);
                        }
                    }
                }

                if (link.ChildLinks.Count > 0)
                {
                    MarkSelectedLinks(link.ChildLinks, level + 1, selectedByLevel, fullRawUrl);
                }
            }
        }

        /// <summary>
        /// A candidate loses only to a longer, more specific selected URL; equal lengths let the
        /// later link replace the earlier one.
        /// </summary>
        private static bool IsMostSelected(CSLink link, Dictionary<int, CSLink> selectedByLevel)
        {
            int length = Globals.FullPath(link.NavigateUrl).Length;

            foreach (CSLink selected in selectedByLevel.Values)
            {
                if (length < Globals.FullPath(selected.NavigateUrl).Length)
                    return false;
            }

            return true;
        }

        private static void SelectPath(CSLink link, Dictionary<int, CSLink> selectedByLevel)
        {
            // Only one chain from a link up to its root is kept, one entry per level.
            selectedByLevel.Clear();

            while (link != null)
            {
                selectedByLevel[link.Level] = link;

                link = link.ParentLink;
            }
        }

        /// <summary>
        /// Format: items joined by "&amp;", each "level=text=url=roles" with URL-encoded fields;
        /// children follow their parent in depth-first order with level+1.
        /// </summary>
        public static string SerializeNavigationItems(List<CSLink> links)
        {
            StringBuilder sb = new StringBuilder();

            foreach(CSLink link in links)
            {
                if(sb.Length > 0)
                    sb.Append("&");

                sb.Append(SerializeNavigationItem(link, 0));
            }

            return sb.ToString();
        }

        private static string SerializeNavigationItem(CSLink link, int level)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Globals.UrlEncode(level.ToString()));
            sb.Append("=");
            sb.Append(Globals.UrlEncode(link.Text));
            sb.Append("=");
            sb.Append(Globals.UrlEncode(link.NavigateUrl));
            sb.Append("=");
            sb.Append(Globals.UrlEncode(link.Roles == null ? string.Empty : link.Roles));

            if(link.ChildLinks.Count > 0)
            {
                foreach(CSLink childLink in link.ChildLinks)
                {
                    sb.Append("&");
                    sb.Append(SerializeNavigationItem(childLink, level + 1));
                }
            }

            return sb.ToString();
        }

        public static List<CSLink> DeserializeNavigationItems(string serializedNavigationItems)
        {
            return DeserializeNavigationItems(serializedNavigationItems, "item", null);
        }

        /// <summary>
        /// Parents are matched by the most recent item one level up, so input must be in the
        /// depth-first order that SerializeNavigationItems writes. Items without exactly four
        /// fields or with a non-numeric level are skipped.
        /// </summary>
        public static List<CSLink> DeserializeNavigationItems(string serializedNavigationItems, string linkPrefix, string[] filterByRoles)
        {
            List<CSLink> navigationLinks = new List<CSLink>();

            if(string.IsNullOrEmpty(serializedNavigationItems))
                return navigationLinks;

            Dictionary<int, CSLink> levelItems = new Dictionary<int, CSLink>();
            
            int maxLevel = 0;
            int id = 0;

            foreach(string serializedNavigationItem in serializedNavigationItems.Split('&'))
            {
                string[] keyValues = serializedNavigationItem.Split('=');

                if(keyValues.Length == 4)
                {
                    int level;

                    if(int.TryParse(keyValues[0], out level))
                    {
                        // Ids count only parsed items, so skipped malformed entries leave no gap.
                        id++;

                        CSLink link = new CSLink(linkPrefix + id.ToString(), null, Globals.UrlDecode(keyValues[1]), Globals.UrlDecode(keyValues[2]), Globals.UrlDecode(keyValues[3]), string.Empty);

                        link.Level = level;

                        if (IsValid(link, filterByRoles))
                        {
                            if (link.Level == 0)
                            {
                                navigationLinks.Add(link);
                            }
                            else
                            {
                                CSLink parent;

                                // A child whose parent was filtered out or missing is dropped,
                                // because it is never attached to any list.
                                if (levelItems.TryGetValue(link.Level - 1, out parent) && parent != null)
                                {
                                    link.ParentLink = parent;
                                    parent.ChildLinks.Add(link);
                                }

                                if (link.Level > maxLevel)
                                    maxLevel = link.Level;
                            }

                            levelItems[link.Level] = link;
                        }
                        else
                        {
                            // A rejected item clears every tracked level, so the items after it
                            // cannot attach to an older parent.
                            for (int lv = 0; lv <= maxLevel; lv++)
                                levelItems[lv] = null;
                        }
                    }
                }
            }

            return navigationLinks;
        }

        public static void ExpireCache()
        {
            CSCache.RemoveByPattern(@"Navigation\-.*");
        }
    }
}
