/*
 * Creates, updates, deletes and reads links grouped by link category, caching one dictionary of
 * links per category under BlogLinksCacheKey:{id}. Writes pass text through Format for censorship
 * and HTML scrubbing, then either patch the cached entry or drop it so the next read reloads from
 * the data provider. Reads can leave out disabled links, return sorted lists or be paged by
 * Filter; link rel display values come from a per-language XML file.
 */
namespace CommunityServer.Components
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.Caching;
	using System.Xml;
	using Valbeto.Common;
	using CommunityServer.Configuration;

	public class Links
	{
		private const string CACHEKEYFORMAT = "BlogLinksCacheKey:{0}";

		private Links()
		{
		}

		/// <summary>
		/// Throws UnknownError when the provider returns an id of zero or less; a cached category
		/// entry is patched in place only when it is a Hashtable.
		/// </summary>
		public static void CreateLink(Link link)
		{
			CommonDataProvider dp = CommonDataProvider.Instance();
			Format(link);
			link.LinkID = dp.CreateLink(link);

			if (link.LinkID > 0)
			{
				Hashtable ht = CSCache.Get(CacheKey(link.LinkCategoryID)) as Hashtable;
				if (ht != null)
					ht.Add(link.LinkID, link);
			}
			else
				throw new CSException(CSExceptionType.UnknownError);
		}

		/// <summary>
		/// Does nothing when the title is null or empty, so description and rel are then stored as
		/// given. Censorship runs before scrubbing when the site enables it.
		/// </summary>
		private static void Format(Link link)
		{
			if (!Globals.IsNullorEmpty(link.Title))
			{
				CSContext context = CSContext.Current;
				if (context.SiteSettings.EnableCensorship)
				{
					link.Title = Transforms.CensorPost(link.Title);
					link.Description = Transforms.CensorPost(link.Description);
					link.Rel = Transforms.CensorPost(link.Rel);
				}

				link.Title = HtmlScrubber.Clean(link.Title, true, true);
				link.Description = HtmlScrubber.Clean(link.Description, true, true);
				link.Rel = HtmlScrubber.Clean(link.Rel, true, true);
			}
		}

		/// <summary>
		/// Writes first, then replaces the cached object only when the category entry is a
		/// Hashtable already holding this id; any error from that replacement is swallowed.
		/// </summary>
		public static void UpdateLink(Link link)
		{
			Format(link);
			// update the database
			CommonDataProvider dp = CommonDataProvider.Instance();
			dp.UpdateLink(link);

			// update the cache
			Hashtable ht = CSCache.Get(CacheKey(link.LinkCategoryID)) as Hashtable;
			if (ht != null)
			{
				if (ht.ContainsKey(link.LinkID))
				{
					try { ht[link.LinkID] = link; }
					catch { }
				}
			}
		}

		/// <summary>
		/// Drops the whole category entry so the next GetLinks call reloads it.
		/// </summary>
		public static void DeleteLink(int linkID, int linkCategoryID)
		{
			CommonDataProvider dp = CommonDataProvider.Instance();

			dp.DeleteLink(linkID);
			// update the cache
			CSCache.Remove(CacheKey(linkCategoryID));
		}

		/// <summary>
		/// A sort change moves neighbouring links too, so the whole category entry is dropped.
		/// </summary>
		public static void ChangeLinkSortOrder(int linkID, int linkCategoryID, bool moveUp)
		{
			CommonDataProvider dp = CommonDataProvider.Instance();

			dp.ChangeLinkSortOrder(linkID, moveUp);

			// update the cache
			CSCache.Remove(CacheKey(linkCategoryID));
		}


		// retrieve a specific link - either deleted or not
		public static Link GetLink(int linkID, int linkCategoryID)
		{
			return GetLink(linkID, linkCategoryID, false);
		}

		// retrieve a specific link - either deleted or not
		public static Link GetLink(int linkID, int linkCategoryID, bool allowDisabled)
		{
			// Throws ResourceNotFound when the id is not in the category, which includes a
			// disabled link when allowDisabled is false.
			Dictionary<int, Link> postLinks = GetLinks(linkCategoryID, CSContext.Current, allowDisabled, true);
			if (!postLinks.ContainsKey(linkID))
				throw new CSException(CSExceptionType.ResourceNotFound, "Link not found: " + linkID);
			return postLinks[linkID];
		}

		// sorted list of links
		public static List<Link> GetLinks(int linkCategoryID)
		{
			return GetLinks(linkCategoryID, false, true);
		}

		// sorted list of links
		public static List<Link> GetLinks(int linkCategoryID, bool allowDisabled)
		{
			return GetLinks(linkCategoryID, allowDisabled, true);
		}

		// sorted list of links
		public static List<Link> GetLinks(int linkCategoryID, bool allowDisabled, bool cacheable)
		{
			CSContext context = CSContext.Current;

			List<Link> list = new List<Link>();

			Dictionary<int, Link> postLinks = GetLinks(linkCategoryID, context, allowDisabled, cacheable);
			foreach (Link l in postLinks.Values)
			{
				list.Add(l);
			}

			// Orders by Link's own comparison.
			list.Sort();

			return list;
		}

		// hashmap of all links keyed by their id
		public static Dictionary<int, Link> GetLinks(int linkCategoryID, CSContext csContext, bool allowDisabled, bool cacheable)
		{
			string cacheKey = CacheKey(linkCategoryID);

			// A non-cacheable call removes any cached entry; on a miss the provider result is
			// cached for three MinuteFactor units when cacheable. Without allowDisabled a new
			// dictionary holding only enabled links is returned, leaving the cached one unchanged.
			Dictionary<int, Link> cachedResponse = CSCache.Get(cacheKey) as Dictionary<int, Link>;
			if (!cacheable && cachedResponse != null)
				CSCache.Remove(cacheKey);

			if (cachedResponse == null)
			{
				CommonDataProvider dp = CommonDataProvider.Instance();
				cachedResponse = dp.GetLinks(linkCategoryID);
				if (cacheable)
					CSCache.Insert(cacheKey, cachedResponse, 3 * CSCache.MinuteFactor);
			}

			if (allowDisabled)
				return cachedResponse;

			Dictionary<int, Link> enabledPosts = new Dictionary<int, Link>();
			foreach (Link l in cachedResponse.Values)
			{
				if (l.IsEnabled)
					enabledPosts.Add(l.LinkID, l);
			}
			return enabledPosts;
		}

		public static Hashtable GetLinkRelValues(string language)
		{
			CSContext context = CSContext.Current;

			// Cached per language, so each language reads its own file once until it changes.
			string resourceKey = "LinkRelationsResources-" + language;

			Hashtable resources = CSCache.Get(resourceKey) as Hashtable;
			if (resources == null)
			{
				// Create a cachedependency for this configuration file
				string resourceFile = context.Context.Server.MapPath(string.Format("~{0}/Languages/{1}/metadata/LinkRelations.xml", CSConfiguration.GetConfig().FilesPath, language));
				// The dependency evicts the cached table when the XML file changes.
				CacheDependency cd = new CacheDependency(resourceFile);

				XmlDocument resourceXML = new XmlDocument();
				// A null resolver keeps the loader from fetching external resources the file
				// refers to.
				resourceXML.XmlResolver = null;
				resources = new Hashtable();
				// A missing or malformed file returns null and caches nothing, so every call
				// retries the load.
				try { resourceXML.Load(resourceFile); }
				catch { return null; }

				foreach (XmlNode child in resourceXML.SelectSingleNode("root").ChildNodes)
				{
					if (child.NodeType != XmlNodeType.Comment)
					{
						// Each non-comment child of root maps its value attribute to its text; a
						// repeated value makes Hashtable.Add throw.
						resources.Add(child.Attributes.GetNamedItem("value").Value, child.InnerText);
					}
				}

				CSCache.Max(resourceKey, resources, cd);
			}
			return resources;
		}


		// Private methods

		private static string CacheKey(int linkCategoryID)
		{
			return string.Format(CACHEKEYFORMAT, linkCategoryID);
		}

		/// <summary>
		/// Copies the input, sorts with LinkSorter, reports the full count through totalCount, then
		/// returns one page. For 25 links with PageSize 10 and PageIndex 2, the start is 20 and the
		/// length is cut to 5. A start past the end, such as PageIndex 5, falls back to the first
		/// page; a start equal to the count returns an empty page.
		/// </summary>
		public static List<Link> Filter(List<Link> linksToFilter, LinkQuery query, ref int totalCount)
		{
			List<Link> list = new List<Link>(); // return a blank list if given null.
			totalCount = 0;
			if (linksToFilter == null)
				return list;

			foreach (Link l in linksToFilter)
			{
				list.Add(l);
			}

			list.Sort(new LinkSorter(query.SortBy, query.SortOrder));

			totalCount = list.Count;

			// determine list subset if pagesize is specified
			if (query.PageSize > 0 && list.Count > query.PageSize)
			{
				int startIndex = query.PageSize * query.PageIndex;
				if (startIndex > list.Count) startIndex = 0;
				int length = query.PageSize;
				if (startIndex + length > list.Count) length = (list.Count - startIndex);
				list = list.GetRange(startIndex, length);
			}
			return list;
		}
	}
}
