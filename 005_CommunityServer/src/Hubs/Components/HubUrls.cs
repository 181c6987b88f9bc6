using System;
using System.Text;
using System.Web;
using Valbeto.Common.Components;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// The HubUrls class provides methods for hub URLs within CommunityServer.  
	/// All methods return strings respresenting the requested URLs.
	/// The type of URLs the methods return depend on how the site is configured to 
	/// produce those URLs (SiteUrlFormatRules).
	/// </summary>
	public class HubUrls : ApplicationUrls
	{
		///<summary>
		/// Name of the HubUrls data provider.
		///</summary>
		public static readonly string HubUrlsProviderName = "HubUrlsProvider";

		private static HubUrls _defaultInstance = null;
		/// <summary>
		/// Instaniates a new HubUrls object
		/// </summary>
		public HubUrls()
		{
	    }

		/// <summary>
		/// Builds the default instance once per application domain, before first use.
		/// </summary>
		static HubUrls()
		{
			CreateDefaultCommonProvider();
		}

		/// <summary>
		/// Gets an instance of the HubUrls using the default
		/// data provider
		/// </summary>
		/// <returns>An instance of the HubUrls</returns>
		public static HubUrls Instance()
		{
			return _defaultInstance;
		}

		/// <summary>
		/// Gets an instance of the HubUrls using a 
		/// different data provider
		/// </summary>
		/// <returns>An instance of the HubUrls</returns>
		public static HubUrls Instance( Provider dataProvider )
		{
			// Instances are cached under the provider name. On a miss the provider is invoked and
			// the result is stored, so later calls reuse it.
			HubUrls obj = CSCache.Get(dataProvider.Name) as HubUrls;
			if(obj == null)
			{
				obj = DataProviders.Invoke(dataProvider) as HubUrls;
				CSCache.Max(dataProvider.Name, obj);
			}
			return obj;
		}

		private static void CreateDefaultCommonProvider()
		{
			Provider def = (Provider)CommunityServer.Configuration.CSConfiguration.GetConfig().Providers[HubUrlsProviderName];
			// With no configured provider, a plain HubUrls is used.
			if(null != def)
				_defaultInstance = ApplicationUrls.CreateInstance(def) as HubUrls;
			else
			    _defaultInstance = new HubUrls();
		}

		#region Site Urls

		/// <summary>
		/// Returns the hubs home URL.
		/// </summary>
		public virtual string Home
		{
			get {return FormatUrl("hubshome");}
		}

		/// <summary>
		/// Returns the hub group home URL.
		/// </summary>
		public virtual string GroupHome(int groupId)
		{
			return FormatUrl("hub_groupshome", groupId);
		}


		/// <summary>
		/// Returns the hub home URL.
		/// </summary>
		public virtual string HomePage(string applicationKey)
		{
			return FormatUrl("hub_application", applicationKey);
		}

		/// <summary>
		/// Returns the hub access denied URL.
		/// </summary>
		public virtual string AccessDenied(string applicationKey)
		{
			return FormatUrl("hub_accessdenied", applicationKey);
		}

		/// <summary>
		/// Returns the hub edit URL.
		/// </summary>
		public virtual string EditHub(string applicationKey)
		{
			return FormatUrl("hub_edit", applicationKey);
		}

		/// <summary>
		/// Returns the hub edit avatar URL.
		/// </summary>
		public virtual string EditHubAvatar(string applicationKey)
		{
			return FormatUrl("hub_editAvatar", applicationKey);
		}

		/// <summary>
		/// Returns the hub contact URL.
		/// </summary>
		public virtual string Contact(string applicationKey)
		{
			return FormatUrl("hub_contact", applicationKey);
		}

		/// <summary>
		/// Returns the hub contact requests URL.
		/// </summary>
		public virtual string ContactRequests(string applicationKey)
		{
			return FormatUrl("hub_contactrequests", applicationKey);
		}

		/// <summary>
		/// Returns the hub view contact requests URL.
		/// </summary>
		public virtual string ViewContactRequest(string applicationKey, int contactRequestId)
		{
			return FormatUrl("hub_contactrequest", applicationKey, contactRequestId.ToString());
		}

		/// <summary>
		/// Returns the hub theme configuration URL.
		/// </summary>
		public virtual string EditTheme(string applicationKey)
		{
			return FormatUrl("hub_themeconfiguration", applicationKey);
		}

		/// <summary>
		/// Returns the hub theme configuration import URL.
		/// </summary>
		public virtual string ImportThemeConfiguration(string applicationKey, string theme)
		{
			return FormatUrl("hub_themeconfiguration_import", applicationKey, theme);
		}


		/// <summary>
		/// Returns the hub member list URL.
		/// </summary>
		public virtual string MemberList(string applicationKey)
		{
			return FormatUrl("hub_members", applicationKey);
		}

		/// <summary>
		/// Returns the hub pending member list URL.
		/// </summary>
		public virtual string PendingMemberList(string applicationKey)
		{
			// Reuses the member list route; the query string switches the list to pending members.
			return FormatUrl("hub_members", applicationKey) + "?Show=Pending";
		}

		/// <summary>
		/// Returns the hub member edit URL.
		/// </summary>
		public virtual string EditMember(string applicationKey, int userID)
		{
			return FormatUrl("hub_member_edit", applicationKey, userID);
		}

		/// <summary>
		/// Returns the hub pages list URL.
		/// </summary>
		public virtual string PageList(string applicationKey)
		{
			return FormatUrl("hub_pages", applicationKey);
		}

		/// <summary>
		/// Returns the hub create page URL.
		/// </summary>
		public virtual string CreatePage(string applicationKey)
		{
			// Create and edit share one route; a post id of -1 signals a new page.
			return FormatUrl("hub_pages_post_createedit", applicationKey, -1);
		}

		/// <summary>
		/// Returns the hub edit page URL.
		/// </summary>
		public virtual string EditPage(string applicationKey, int postID)
		{
			return FormatUrl("hub_pages_post_createedit", applicationKey, postID);
		}

        /// <summary>
        /// Returns the URL to the specific hub page
        /// </summary>
        public virtual string Page(HubPage page)
        {
            // Unnamed pages are addressed by post id; named pages are addressed by their encoded
            // name.
            if (string.IsNullOrEmpty(page.Name))
            {
                return FormatUrl("hub_pages_postId", page.Section.ApplicationKey, page.PostID);
            }
            else
            {
                return FormatUrl("hub_pages_postName", page.Section.ApplicationKey, Globals.UrlEncodeFileComponent(page.Name));
            }
        }

        /// <summary>
        /// Returns the URL to the specific tag
        /// </summary>
        /// <param name="tagNames">Tags (or tag delimited by / (not encoded) or either 'and' or 'or')</param>
        public virtual string TagsBrowser(string applicationKey, params string[] tagNames)
        {
            // Each tag is encoded on its own before joining, so only the joining slashes separate
            // tags: {"news", "events"} gives "news/events". An empty array gives an empty tag
            // segment.
            StringBuilder tags = new StringBuilder();

            foreach (string tag in tagNames)
            {
                if (tags.Length > 0)
                    tags.Append("/");
                tags.Append(Globals.UrlEncodePathComponent(tag));
            }

            return FormatUrl("hub_tags", applicationKey, tags.ToString());

        }

        /// <summary>
        /// Returns the URL to the specific hub tags
        /// </summary>
        public virtual string TagsHome(string applicationKey)
        {
            return FormatUrl("hub_alltags", applicationKey);

        }

        /// <summary>
        /// Returns the URL to the RSS for the specific tag
        /// </summary>
        /// <param name="tagNames">Tags (or tag delimited by / (not encoded) or either 'and' or 'or')</param>
        public virtual string Rss(string applicationKey, string[] tagNames, bool andTags)
        {
            // Built the same way as in TagsBrowser: encoded tags joined with "/".
            StringBuilder tags = new StringBuilder();

            foreach (string tag in tagNames)
            {
                if (tags.Length > 0)
                    tags.Append("/");
                tags.Append(Globals.UrlEncodePathComponent(tag));
            }
            // andTags goes into the URL as 1 for true and 0 for false.
            return FormatUrl("hub_tagsRssAnd", applicationKey, tags.ToString(), Convert.ToInt32(andTags));
        }

        /// <summary>
		/// Returns the url to the hub RSS feed.
		/// </summary>
		public virtual string Rss(string applicationKey)
		{
			return FormatUrl("hub_rss", applicationKey);
		}

		/// <summary>
		/// Returns the full search URL.
		/// </summary>
		public virtual string Search(string applicationKey, string searchQueryString)
		{
			return FormatUrl("hub_search_fortext", applicationKey, searchQueryString);
		}

		#endregion
	}
}
