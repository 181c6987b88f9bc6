using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// A static utility class that aids in locating the correct CSControlUtility to use. This utility class is a Hub enhanced version
	/// of the original CSControlUtility class in the CommunityServer base assembly.
	/// </summary>
	public class HubControlUtility : CSControlUtility
	{
        /// <summary>
        /// Looks for a per section control-specific configuration setting with the attribute "Forum-EnableModeration"
        /// </summary>
        public const string ForumModerationAttribute = "Forum-EnableModeration";
        /// <summary>
        /// Looks for a per section control-specific configuration setting with the attribute "Forum-MembersCanCreateThreads"
        /// </summary>
        public const string ForumAddThreadAttribute = "Forum-MembersCanCreateThreads";
        /// <summary>
        /// Looks for a per section control-specific configuration setting with the attribute "FileGallery-EnableModeration"
        /// </summary>
        public const string FolderModerationAttribute = "FileGallery-EnableModeration";
        /// <summary>
        /// Looks for a per section control-specific configuration setting with the attribute "FileGallery-MembersCanAddFiles"
        /// </summary>
        public const string FolderAddFileAttribute = "FileGallery-MembersCanAddFiles";
        /// <summary>
        /// Looks for a per section control-specific configuration setting with the attribute "MediaGallery-EnableModeration"
        /// </summary>
        public const string MediaGalleryModerationAttribute = "MediaGallery-EnableModeration";
        /// <summary>
        /// Looks for a per section control-specific configuration setting with the attribute "MediaGallery-MembersCanAddFiles"
        /// </summary>
        public const string MediaGalleryAddFileAttribute = "MediaGallery-MembersCanAddFiles";
        /// <summary>
        /// Looks for a per section control-specific configuration setting with the attribute "Wiki-MembersCanCreatePages"
        /// </summary>
        public const string WikiAddPageAttribute = "Wiki-MembersCanCreatePages";

		/// <summary>
		/// Created once by the static constructor and handed out by Instance(), so every caller
		/// shares this object and it must hold no per-request state.
		/// </summary>
		private static HubControlUtility _hubControlUtility;

		/// <summary>
		/// Initializes the <see cref="HubControlUtility"/> class (Singleton)
		/// </summary>
		static HubControlUtility()
		{
			_hubControlUtility = new HubControlUtility();
		}

		/// <summary>
		/// Protected constructor to comply with Singleton pattern
		/// </summary>
		protected HubControlUtility() : base()
		{
		}

		/// <summary>
		/// Returns the HubControlUtility instance
		/// </summary>
		/// <returns>HubControlUtility</returns>
		public static new HubControlUtility Instance()
		{
			return _hubControlUtility;
		}

		/// <summary>
		/// Returns the HubsContext instance
		/// </summary>
		/// <param name="page">Page</param>
		/// <returns>HubsContext</returns>
		public virtual HubsContext GetHubsContext(System.Web.UI.Page page)
		{
			// Yields null when the hub application context is missing or of another type, because
			// the cast uses "as".
			return GetCurrentCSContext(page).ApplicationContexts[ApplicationType.Hub] as HubsContext;
		}

		/// <summary>
		/// Returns the current hub page object
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns>Hub</returns>
		public virtual HubPage GetCurrentHubPage(System.Web.UI.Control currentControl)
		{
			return GetCurrent<HubPage>(currentControl);
		}

        
        /// <summary>
        /// Returns the current hub.
        /// </summary>
        /// <param name="currentControl">Control</param>
        /// <returns></returns>
        public override Group GetCurrentGroup(System.Web.UI.Control currentControl)
        {
            // Walks outward through enclosing data containers, so the nearest hub group wins over
            // any outer one and over the page context.
            for (DataContainer container = GetParentDataContainer(currentControl); container != null; container = GetParentDataContainer(container.Control))
            {
                if (container.Get<Group>() != null )
                {
                    // A container group of another application type is skipped rather than
                    // returned, and the walk carries on to the next parent.
                    if(container.Get<Group>() is Group && container.Get<Group>().ApplicationType == ApplicationType.Hub)
                        return container.Get<Group>();
                }
            }

            // Falls back to the page context only when no enclosing container holds a hub group; a
            // non-hub page group also gives null.
            if (GetPageContext(currentControl.Page).GetCurrent<Group>() is Group && GetPageContext(currentControl.Page).GetCurrent<Group>().ApplicationType == ApplicationType.Hub)
                return GetPageContext(currentControl.Page).GetCurrent<Group>();

            return null;
        }

        /// <summary>
        /// Returns the current hub contact request
        /// </summary>
        /// <param name="currentControl">Control</param>
        /// <returns>ContactRequest</returns>
        public virtual HubContactRequest GetCurrentHubContactRequest(System.Web.UI.Control currentControl)
        {
            // A hub contact request bound to an enclosing control takes precedence over the one
            // stored on the page context.
            HubContactRequest request;
            request = GetCurrent<HubContactRequest>(currentControl);
            if (request != null)
                return request;

            request = GetPageContext(currentControl.Page).GetCurrent<HubContactRequest>();
            return request;
        }

		public void PopulateWithSectionMembershipTypes(ListControl list)
		{
			// The selection is read before the items are cleared, since clearing would lose it.
			string value = list.SelectedValue;

			list.Items.Clear();
			list.Items.Add(new ListItem(ResourceManager.GetString("Hubs_MembershipType_Owner"), ((int)SectionMembershipType.Owner).ToString()));
			list.Items.Add(new ListItem(ResourceManager.GetString("Hubs_MembershipType_Manager"), ((int)SectionMembershipType.Manager).ToString()));
			list.Items.Add(new ListItem(ResourceManager.GetString("Hubs_MembershipType_Member"), ((int)SectionMembershipType.Member).ToString()));

			// The earlier selection is restored only on first load and only if it still matches a
			// role; otherwise Member is selected. On postback neither branch runs and the posted
			// value stands.
			if (! list.Page.IsPostBack && (list.Items.FindByValue(value) != null))
				list.SelectedValue = value;
			else if (!list.Page.IsPostBack)
				list.SelectedValue = ((int)SectionMembershipType.Member).ToString();
		}

		public void PopulateWithHubTypes(ListControl list)
		{
			// Read before clearing, for the same reason as in the membership list.
			string value = list.SelectedValue;

			list.Items.Clear();
            // These four values are the keys SetHubType and SetSelectedHubType compare against;
            // renaming one here means changing both methods too.
            list.Items.Add(new ListItem(ResourceManager.GetString("HubTypes_Public_Open"), "OpenPublic"));
            list.Items.Add(new ListItem(ResourceManager.GetString("HubTypes_Public_Closed"), "ClosedPublic"));
            list.Items.Add(new ListItem(ResourceManager.GetString("HubTypes_PrivateListed"), "PrivateListed"));
            list.Items.Add(new ListItem(ResourceManager.GetString("HubTypes_PrivateNotListed"), "Private"));
			
            // On first load, an unmatched earlier value falls back to "OpenPublic".
            if (!list.Page.IsPostBack && (list.Items.FindByValue(value) != null))
				list.SelectedValue = value;
            else if (!list.Page.IsPostBack)
                list.SelectedValue = "OpenPublic";
		}

        public void SetHubType(ListControl list, Hub hub)
        {
            // Each choice sets all three flags, so nothing carries over from the hub's earlier
            // type.
            if (list.SelectedValue == "OpenPublic")
            {
                hub.IsPublic = true;
                hub.MembershipIsOpen = true;
                hub.IsCommunityAggregated = true;

            }
            else if (list.SelectedValue == "ClosedPublic")
            {
                hub.IsPublic = true;
                hub.MembershipIsOpen = false;
                hub.IsCommunityAggregated = true;

            }
            else if (list.SelectedValue == "PrivateListed")
            {
                hub.IsPublic = false;
                hub.IsCommunityAggregated = true;
                hub.MembershipIsOpen = false;
            }
            else
            {
                // Any value other than the three named ones, including "Private" or an empty
                // selection, becomes the most restricted type: not public, not aggregated, closed
                // membership.
                hub.IsPublic = false;
                hub.IsCommunityAggregated = false;
                hub.MembershipIsOpen = false;
            }
        }

        public void SetSelectedHubType(ListControl list, Hub hub)
        {
            // Reverses SetHubType: a public hub maps by MembershipIsOpen alone, and a non-public
            // one by IsCommunityAggregated alone. A public hub with aggregation off still reads
            // back as one of the public types.
            if (hub.IsPublic)
            {
                if (hub.MembershipIsOpen)
                    list.SelectedValue = "OpenPublic";
                else
                    list.SelectedValue = "ClosedPublic";
            }
            else if (hub.IsCommunityAggregated)
                list.SelectedValue = "PrivateListed";
            else
                list.SelectedValue = "Private";
        }



        public string ResolveHubThemeUrl(string path)
        {
            // Null or empty gives an empty string, not a theme root.
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            // Only application-relative paths are rebased onto the theme; any other path is
            // returned as given.
            if (path.StartsWith("~/"))
            {
                CSContext context = CSContext.Current;
                string themeRelative = string.Empty;
                // Outside a web request the theme prefix stays empty, so "~/images/a.png" comes
                // back as "images/a.png".
                if (context.IsWebRequest)
                {
                    Hub h = context.GetCurrent<Hub>();

                    // The theme name is URL-encoded with "+" turned into "%20", so a theme "My
                    // Theme" under location "~/themes/" gives "~/themes/My%20Theme/".
                    themeRelative = HubConfiguration.Instance().ThemeLocation + Globals.UrlEncode(h.Theme).Replace("+", "%20") + "/";
                    // The trailing slash added just above is removed again so Path.Combine sees
                    // the folder without it.
                    if(themeRelative.EndsWith("/"))
                        themeRelative = themeRelative.Substring(0, themeRelative.Length - 1);

                    // Every "~" is replaced by the application path, e.g. "~/themes/My%20Theme"
                    // under "/cs" becomes "/cs/themes/My%20Theme".
                    themeRelative = themeRelative.Replace("~",Globals.ApplicationPath);
                }

                // The "~/" prefix is dropped before joining, and backslashes from Path.Combine
                // become forward slashes for use in a URL.
                return System.IO.Path.Combine(themeRelative,path.Substring(2)).Replace("\\","/");

            }
            else
                return path;
        }
    }
}
