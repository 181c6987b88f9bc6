/*
 * Serves as the static entry point for wikis, pages, revisions, comments, ratings, follows, tags
 * and attachment files, sitting between callers and the configured IWikiDataProvider. The add,
 * update and delete methods for wikis, pages and comments follow one order: permission check,
 * before-event, provider write, cache removal, after-event. Page and comment writes also bump the
 * owning wiki's timestamp through UpdateWikiTimestamp. Reads go through nested lockbox classes
 * backed by CSCacheStore, or through CSCache entries whose string keys are shaped so
 * RemoveByPattern can clear related lists by prefix. File methods bypass the provider and use a
 * centralized file store keyed by the wiki's ApplicationKey, with an extension whitelist for
 * non-administrators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using Valbeto.Common;
using Valbeto.Common.Caching;
using Valbeto.Common.Components;
using Valbeto.Glow;

using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Open and save wikis
	/// </summary>
	public static class Wikis
	{
        /// <summary>
        /// Name looked up in the configured providers collection the first time Provider is read.
        /// The instance created from that entry is then kept for the rest of the process unless the
        /// setter replaces it.
        /// </summary>
        public static readonly string WikiDataProviderName = "WikiDataProvider";

        /// <summary>
        /// Key passed to CentralizedFileStorageProvider.Instance by every file method. Inside that
        /// store, each wiki's files live under the wiki's ApplicationKey.
        /// </summary>
        public const string FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Wikis.Components.Files";

        /// <summary>
        /// Used by GeneratePageKey after lowercasing and truncation. Without Singleline, '.'
        /// excludes newlines, so a key passes when it is any run of digits followed by at most 224
        /// other non-newline characters, and the empty string also passes. Example: "home page"
        /// passes, while a 225-character key that does not begin with a digit fails and becomes
        /// empty.
        /// </summary>
        public static readonly string PageKeyPattern = "^[0-9]*.{0,224}$";

        /// <summary>
        /// Format template for the upload whitelist. {0} receives the configured extensions with
        /// commas turned into '|', so "jpg,png" gives ^.+\.(?:jpg|png)$, which needs at least one
        /// character before the final dot.
        /// </summary>
        private static readonly string basePattern = "^.+\\.(?:{0})$";

        /// <summary>
        /// Lifetime fed to CSCache.SecondFactorCalculate for the shorter-lived entries: paged wiki
        /// lists, per-wiki comment sets and tag lists. The page and revision lists use
        /// CSCache.MinuteFactor instead.
        /// </summary>
        private const int WIKI_PAGE_CACHE_SECONDS = 30;

        /// <summary>
        /// Fallback text for the duplicate-key exception. It is used only when the resource lookup
        /// in CheckPageKey returns a null or empty body.
        /// </summary>
        private const string PageAlreadyExistsMessage = "A page by this name exists in this wiki already. Please choose another name for this page.";

        /// <summary>
        /// Guards both the lazy creation of _provider and its replacement through the setter.
        /// </summary>
        private static readonly object _providerLocker = new object();

        /// <summary>
        /// Marked volatile because the Provider getter reads it outside the lock. This lets a
        /// thread see an instance written under the lock by another thread without taking the lock
        /// itself.
        /// </summary>
        private static volatile IWikiDataProvider _provider = null;

        /// <summary>
        /// Gets the provider.
        /// </summary>
        /// <value>The provider.</value>
        public static IWikiDataProvider Provider
        {
            // Double-checked lock. The unlocked test keeps the common path lock-free once an
            // instance exists. The second test inside the lock stops two threads that both saw
            // null from creating two instances.
            get
            {
                // Here I use the DoubleLock block to implement Singleton.
                if (_provider == null)
                {
                    lock (_providerLocker)
                    {
                        if (_provider == null)
                        {
                            CSConfiguration config = (CSConfiguration)CSConfiguration.GetConfig();
                            // Reads the configuration entry named by WikiDataProviderName.
                            CommunityServer.Provider p = (CommunityServer.Provider)config.Providers[WikiDataProviderName];
                            // The `as` cast yields null if the created object does not implement
                            // IWikiDataProvider. In that case _provider stays null, and the next
                            // read runs the creation again.
                            _provider = DataProviders.CreateInstance(p) as IWikiDataProvider;
                        }
                    }
                }

                return _provider;
            }
            // Setting replaces the instance for every later caller. Setting null makes the next
            // get rebuild the provider from configuration.
            set
            {
                lock (_providerLocker)
                {
                    _provider = value;
                }
            }
        }
        #region Caching
        /// <summary>
        /// Cache key kind for Wiki
        /// </summary>
        public enum CacheKeyKind
	    {
            /// <summary>
            /// List of all Wikis
            /// </summary>
            WikiCollection = 0,

            /// <summary>
            /// List of all Wikis by hub
            /// </summary>
            WikiByHubCollection = 1,
            
            /// <summary>
            /// List of all Wiki page hierarchy
            /// </summary>
            WikiPageHierarchyCollection = 2,

            /// <summary>
            /// List of all Wiki pages
            /// </summary>
            WikiPageCollection = 3,

            /// <summary>
            /// List of all Wiki page revisions
            /// </summary>
            WikiPageRevisionCollection = 4,

            /// <summary>
            /// List of all Wiki page revision sets
            /// </summary>
            WikiPageRevisionSetCollection = 5,

            /// <summary>
            /// List of all Wiki page comments
            /// </summary>
            WikiPageCommentCollection = 6,

            /// <summary>
            /// List of all Wiki page comment sets
            /// </summary>
            WikiPageCommentsCollection = 7,

            /// <summary>
            /// List of all Wiki tags
            /// </summary>
            WikiTags = 8,

            /// <summary>
            /// Kind for the per-wiki paged comment sets built by GetPageCommentsByWiki. CacheKey
            /// needs five arguments for it.
            /// </summary>
            WikiComments = 9,

            /// <summary>
            /// Kind for the paged wiki lists from GetWikis. CacheKey needs four arguments for it.
            /// </summary>
            WikiPagedSets = 10

        }
		
		/// <summary>
        /// Calculates the cache key based upon the cache key kind and an optional array of arguments.
		/// </summary>
		/// <param name="cacheKeyKind">The <see cref="CacheKeyKind"/> for the cache key.</param>
		/// <param name="args">Any arugments.</param>
		/// <returns></returns>
		public static string CacheKey(CacheKeyKind cacheKeyKind, params object[] args)
		{
			// The first eight kinds map to a fixed string equal to the kind's name, and these are
			// the keys under which the nested lockbox containers are cached by their Cache
			// properties. Only the last three kinds read args.
			switch(cacheKeyKind)
			{
				case CacheKeyKind.WikiCollection:
					return "WikiCollection";

                case CacheKeyKind.WikiByHubCollection:
                    return "WikiByHubCollection"; 
               
                case CacheKeyKind.WikiPageHierarchyCollection:
                    return "WikiPageHierarchyCollection";
                
                case CacheKeyKind.WikiPageCollection:
					return "WikiPageCollection";

                case CacheKeyKind.WikiPageRevisionCollection:
                    return "WikiPageRevisionCollection";

                case CacheKeyKind.WikiPageRevisionSetCollection:
                    return "WikiPageRevisionSetCollection";

                case CacheKeyKind.WikiPageCommentCollection:
                    return "WikiPageCommentCollection";

                case CacheKeyKind.WikiPageCommentsCollection:
                    return "WikiPageCommentsCollection";
                
                case CacheKeyKind.WikiTags:
                    // Tag keys take one or two arguments: one gives e.g. "WikiTags-Wiki:-1", two
                    // give "WikiTags-Wiki:-1-FT:a|b". Arguments beyond the second are ignored.
                    // Every form starts with "WikiTags-Wiki:", so the wiki caches can clear them
                    // all by that prefix.
                    if(args != null && args.Length > 0)
                    {
                        if(args.Length == 1)
                            return "WikiTags-Wiki:" + Convert.ToString(args[0]);
                        else 
                            return "WikiTags-Wiki:" + Convert.ToString(args[0]) + "-FT:" + Convert.ToString(args[1]);
                    }
                    break;

                case CacheKeyKind.WikiComments:
					// Indexes five arguments, so passing between one and four makes the array
					// access throw IndexOutOfRangeException. Example:
					// ("5","0","20","PublishedDate","Ascending") gives
					// "WikiComments-Wiki:-WID:5-PI:0-PS:20-PCSB:PublishedDate-SO:Ascending".
					if(args != null && args.Length > 0)
						return "WikiComments-Wiki:" + "-WID:" + args[0] + "-PI:" + args[1] + "-PS:" + args[2] + "-PCSB:" + args[3] + "-SO:" + args[4];
					break;

                case CacheKeyKind.WikiPagedSets:
                    // Indexes four arguments. Example: ("False","False","0","25") gives
                    // "WikiPages-UIE:False-IE:False-PI:0-PS:25".
                    if (args != null && args.Length > 0)
                        return "WikiPages-UIE:" + args[0] + "-IE:" + args[1] + "-PI:" + args[2] + "-PS:" + args[3];
                    break;
            }

			// Reached for an undefined kind value. It is also reached for the three
			// argument-taking kinds when args is null or empty, because those cases break out of
			// the switch instead of returning.
			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Expires the cache.
		/// </summary>
		/// <param name="cacheKeyKind">The <see cref="CacheKeyKind"/> for the cache key.</param>
		/// <param name="args">Any arugments.</param>
		private static void ExpireCache(CacheKeyKind cacheKeyKind, params object[] args)
		{
			// Builds the key exactly as lookups do and removes that single entry from
			// CSCacheStore. Kinds that need arguments throw from CacheKey when none are supplied.
			CSCacheStore.Remove(CacheKey(cacheKeyKind, args));
		}

        /// <summary>
        /// Retrieves a wiki given its wiki id. Use this function rather than GetWiki(applicationKey)
        /// if you already have the wiki id so you don't incur one more round trip to the data cacge.
        /// </summary>
        /// <param name="id">The wiki id.</param>
        /// <returns></returns>
        public static Wiki GetWiki(int id)
        {
            // The lookup goes through the wiki lockbox's ID index, which loads disabled wikis too.
            // The Enabled filter here is what hides them, so a missing or disabled wiki both give
            // null.
            Wiki wiki = WikiCollection.Cache[id];
            if (wiki != null && wiki.Enabled)
                return wiki;
            return null;
        }

        /// <summary>
        /// Retrieves a wiki, even if it is disabled, given its wiki id. Use responsibly!!
        /// </summary>
        /// <param name="id">The wiki id.</param>
        /// <returns></returns>
        public static Wiki GetWikiIncludeDisabled(int id)
        {
            // Same lockbox lookup as GetWiki(int), but without the Enabled filter.
            return WikiCollection.Cache[id];
        }

		/// <summary>
		/// Search for a wiki by application key
		/// </summary>
		/// <param name="applicationKey">The application key by which to search for a Wiki</param>
		/// <returns></returns>
		public static Wiki GetWiki(string applicationKey)
		{
			// Primary-key lookup in the wiki lockbox. Unlike GetWiki(int), this does not filter on
			// Enabled.
			return WikiCollection.Cache[applicationKey];
		}

        /// <summary>
        /// Search for a wiki by its hub id. If none exists, returns null.
        /// </summary>
        /// <param name="hubId"></param>
        /// <returns></returns>
        public static Wiki GetWikiByHub(int hubId)
        {
            // Uses a separate lockbox keyed by HubID. It returns whatever Provider.GetWikiByHub
            // loads, with no Enabled filter.
            return WikiByHubCollection.Cache[hubId];
        }

        /// <summary>
        /// Returns a paged list of all wikis.
        /// </summary>
        /// <returns></returns>
        private static PagedSet<Wiki> GetWikis(bool useIsEnabled, bool isEnabled, int pageIndex, int pageSize)
        {

            // Cached for the short wiki lifetime. For GetWikis() the key is
            // "WikiPages-UIE:False-IE:False-PI:0-PS:2147483647". Each wiki in a freshly loaded
            // page is also added to the wiki lockbox, so later GetWiki calls by ID or key hit
            // memory instead of the provider.
            return CSCache.Get<PagedSet<Wiki>>(
                CacheKey(CacheKeyKind.WikiPagedSets, false.ToString(), false.ToString(), pageIndex.ToString(), pageSize.ToString()),
                CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS),
                CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS),
                delegate
                {
                    PagedSet<Wiki> wikis = Provider.GetWikis(pageIndex, pageSize);

                    // A null result skips the lockbox seeding and is returned as is.
                    if (wikis != null)
                    {
                        WikiCollection wikiCollection = WikiCollection.Cache;
                        foreach (Wiki wiki in wikis.Items)
                        {
                            wikiCollection.Add(wiki);
                        }
                    }

                    return wikis;
                });
        }

        /// <summary>
        /// Returns a list of all wikis..
        /// </summary>
        /// <returns></returns>
        public static PagedSet<Wiki> GetWikis()
        {
            // Page index 0 with int.MaxValue as the size asks the provider for every wiki in a
            // single page.
            return GetWikis(false, false, 0, int.MaxValue);
        }

        /// <summary>
        /// Returns a paged list of wikis.
        /// </summary>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public static PagedSet<Wiki> GetWikis(int pageIndex, int pageSize)
        {
            return GetWikis(false, false, pageIndex, pageSize);
        }

        /// <summary>
        /// Returns a paged list of enabled or disabled wikis.
        /// </summary>
        /// <param name="isEnabled">A value indicating whether to return enabled or disabled wikis.</param>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public static PagedSet<Wiki> GetWikis(bool isEnabled, int pageIndex, int pageSize)
        {
            return GetWikis(true, isEnabled, pageIndex, pageSize);
        }

		/// <summary>
		/// Add a wiki.
		/// </summary>
		/// <param name="wiki">The wiki to add</param>
		public static void AddWiki(Wiki wiki)
		{
			// The permission check runs before the before-add event, so event handlers only see
			// requests that passed the Manage check.
			WikiPermissions.AccessCheck(wiki, Permission.Manage, CSContext.Current.User);

			WikiEvents.OnBeforeAdd(wiki);

			// Stamped before the provider write so the stored record carries the same time as the
			// object.
			wiki.LastModifiedUtcDate = DateTime.UtcNow;

			// The provider returns the new ID. It is written back onto the caller's object before
			// the cache removal and the after-add event use it.
			wiki.ID = Provider.AddWiki(wiki);

			// Clears every paged wiki list and tag list, so those lists pick up the new wiki on
			// their next read (see WikiCollection.Remove).
			WikiCollection.Cache.Remove(wiki);

			WikiEvents.OnAfterAdd(wiki);
		}

		/// <summary>
		/// Update a wiki.
		/// </summary>
		/// <param name="wiki"></param>
		public static void UpdateWiki(Wiki wiki)
		{
			// Uses the same Manage check and event order as AddWiki.
			WikiPermissions.AccessCheck(wiki, Permission.Manage, CSContext.Current.User);

			WikiEvents.OnBeforeUpdate(wiki);

			wiki.LastModifiedUtcDate = DateTime.UtcNow;

			// The provider writes the object as passed, including the timestamp just set.
			Provider.UpdateWiki(wiki);

            // Drops the cached wiki so the next lookup reloads the updated record, and also clears
            // the wiki lists and tag lists.
            WikiCollection.Cache.Remove(wiki);

			WikiEvents.OnAfterUpdate(wiki);
		}

		/// <summary>
		/// Update the wiki "last modified" timestamp
		/// </summary>
		/// <param name="wiki"></param>
		public static void UpdateWikiTimestamp(Wiki wiki)
		{
			// Runs no permission check and raises no events. Page, comment and rating changes call
			// it after their own checks and writes to bump the wiki's modified time.
			wiki.LastModifiedUtcDate = DateTime.UtcNow;

			Provider.UpdateWiki(wiki);

            // Cache removal here means every page or comment change also clears all paged wiki
            // lists and tag lists.
            WikiCollection.Cache.Remove(wiki);
		}

		/// <summary>
		/// Delete a wiki.
		/// </summary>
		/// <param name="wiki">The wiki to delete</param>
		public static void DeleteWiki(Wiki wiki)
		{
			// Deleting needs Manage, the same permission as adding or updating a wiki.
			WikiPermissions.AccessCheck(wiki, Permission.Manage, CSContext.Current.User);

			WikiEvents.OnBeforeDelete(wiki);

			// The provider delete runs before the cache removal, so a reload in between could
			// briefly re-cache the old row. The removal afterwards then clears it.
			Provider.DeleteWiki(wiki);

            // Clears the deleted wiki's key entry (or its hub entry) plus the wiki and tag lists.
            WikiCollection.Cache.Remove(wiki);

			WikiEvents.OnAfterDelete(wiki);
		}

        /// <summary>
        /// Get page hierarchy
        /// </summary>
        /// <param name="wiki"></param>
        /// <returns></returns>
        public static PageHierarchy GetPageHierarchy(Wiki wiki)
        {
            // Loaded on demand through Provider.PopulatePageHierarchy and kept without expiry in
            // CSCacheStore until a page change edits or drops it.
            PageHierarchy ph = WikiPageHierarchyCollection.Cache[wiki.ID];
            return ph;
        }
        #endregion

        #region Wiki pages

        /// <summary>
        /// Returns the wiki page selected by ID.
        /// </summary>
        /// <param name="id">The ID of the page to return</param>
        /// <returns>The page or null</returns>
        public static Page GetPage(int id)
        {
            // Secondary-key lookup by page ID. A miss goes through
            // WikiPageCollection.LoadFromCache, which first resolves the ID to the wiki/page-key
            // entry.
            return WikiPageCollection.Cache.GetValueBySecondary(id);
        }

        /// <summary>
        /// Returns the wiki page selected by key and wikiID.
        /// </summary>
        /// <param name="wikiId">The wiki ID of the page to return</param>
        /// <param name="pageKey">The page key of the page to return</param>
        /// <returns>The page or null</returns>
        public static Page GetPage(int wikiId, string pageKey)
        {
            // Builds the primary key, e.g. (5, "home") gives "WikiPage-ID:5-PK:home". The text is
            // used as passed, so "Home" and "home" make separate entries. GeneratePageKey only
            // produces lowercase keys.
            return WikiPageCollection.Cache[WikiPageCollection.CacheKey(wikiId, pageKey)];
        }

        /// <summary>
        /// Returns the wiki page selected by key and wikiID.
        /// </summary>
        /// <param name="wikiId">The wiki ID of the page to return</param>
        /// <param name="pageKey">The page key of the page to return</param>
        /// <param name="searchAllRevisions">Search pages beyond revision #1?</param>
        /// <returns>The page or null</returns>
        public static Page GetPage(int wikiId, string pageKey, bool searchAllRevisions)
        {
            // Bypasses every cache and asks the provider directly. CheckPageKey calls this with
            // searchAllRevisions set to true.
            return Provider.GetPage(wikiId, pageKey, searchAllRevisions);
        }

        /// <summary>
        /// Returns all wiki pages
        /// </summary>
        public static PagedSet<Page> GetPages(Wiki wiki, int pageIndex, int pageSize)
        {
            // A null wiki becomes -1 in both the key and the provider call. Keys look like
            // "WikiPages1-WID:5-PI:0-PS:25". The "WikiPages1-WID:" prefix is what lets
            // WikiPageCollection.Remove clear one wiki's lists.
            int wikiId = (wiki != null) ? wiki.ID : -1;

            return CSCache.Get<PagedSet<Page>>(
                "WikiPages1-" +
                "WID:" + wikiId.ToString() + "-" +
                "PI:" + pageIndex.ToString() + "-" +
                "PS:" + pageSize.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate { return Provider.GetPages(wikiId, pageIndex, pageSize); });
        }

        /// <summary>
        /// Returns all wiki pages “Published” = True only
        /// </summary>
        public static PagedSet<Page> GetPages(Wiki wiki, bool isPublished, int pageIndex, int pageSize)
        {
            // Adds "IP:" after the wiki, e.g. "WikiPages1-WID:5-IP:True-PI:0-PS:25". The shorter
            // overload's key has no IP part, so the two never share an entry.
            int wikiId = (wiki != null) ? wiki.ID : -1;
            return CSCache.Get<PagedSet<Page>>(
                "WikiPages1-" +
                "WID:" + wikiId.ToString() + "-" +
                "IP:" + isPublished.ToString() + "-" +
                "PI:" + pageIndex.ToString() + "-" +
                "PS:" + pageSize.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate { return Provider.GetPages(wikiId, isPublished, pageIndex, pageSize); });
        }

        /// <summary>
        /// Returns all non-indexed wiki pages 
        /// </summary>
        public static PagedSet<Page> GetPages(bool isIndexed)
        {
            // The key is "WikiPages1-II:True" or "WikiPages1-II:False". UpdatePagesIndexedStatus
            // clears these, and so does any page change through the "II" branch of
            // WikiPageCollection.Remove's pattern.
            return CSCache.Get<PagedSet<Page>>(
                "WikiPages1-" +
                "II:" + isIndexed.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate { return Provider.GetPages(isIndexed); });
        }

        /// <summary>
        /// Returns all wiki pages “Published” = True only by a given author userID
        /// </summary>
        public static PagedSet<Page> GetPages(Wiki wiki, bool isPublished, int pageIndex, int pageSize, int authorUserId)
        {
            // Appends "AUID:" last, e.g. "WikiPages1-WID:5-IP:True-PI:0-PS:25-AUID:12", so each
            // author gets separate entries that are still cleared with the wiki.
            int wikiId = (wiki != null) ? wiki.ID : -1;
            return CSCache.Get<PagedSet<Page>>(
                "WikiPages1-" +
                "WID:" + wikiId.ToString() + "-" +
                "IP:" + isPublished.ToString() + "-" +
                "PI:" + pageIndex.ToString() + "-" +
                "PS:" + pageSize.ToString() + "-" +
                "AUID:" + authorUserId.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate { return Provider.GetPages(wikiId, isPublished, pageIndex, pageSize, authorUserId); });
        }

        /// <summary>
        /// Returns all Wiki pages that are now for the given period now.
        /// </summary>
        /// <param name="wiki"></param>
        /// <param name="isPublished"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="isNew">true to restrict results to only new articles</param>
        /// <returns></returns>
        public static PagedSet<Page> GetPages(Wiki wiki, bool isPublished, int pageIndex, int pageSize, bool isNew)
        {
            // Appends "IN:" last, e.g. "...-PS:25-IN:True". This keeps new-only lists apart from
            // the plain published lists.
            int wikiId = (wiki != null) ? wiki.ID : -1;
            return CSCache.Get<PagedSet<Page>>(
                "WikiPages1-" +
                "WID:" + wikiId.ToString() + "-" +
                "IP:" + isPublished.ToString() + "-" +
                "PI:" + pageIndex.ToString() + "-" +
                "PS:" + pageSize.ToString() + "-" +
                "IN:" + isNew.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate { return Provider.GetPages(wikiId, isPublished, pageIndex, pageSize, isNew); });
        }

        /// <summary>
        /// Returns all wiki pages “Published” = True only by a given author userID
        /// </summary>
        public static PagedSet<Page> GetPages(Wiki wiki, bool isPublished, int pageIndex, int pageSize, bool isNew, int authorUserId)
        {
            int wikiId = (wiki != null) ? wiki.ID : -1;
            // The key order is IN then AUID. The provider call receives authorUserId before isNew,
            // the reverse of this method's parameter order.
            return CSCache.Get<PagedSet<Page>>(
                "WikiPages1-" +
                "WID:" + wikiId.ToString() + "-" +
                "IP:" + isPublished.ToString() + "-" +
                "PI:" + pageIndex.ToString() + "-" +
                "PS:" + pageSize.ToString() + "-" +
                "IN:" + isNew.ToString() + "-" +
                "AUID:" + authorUserId.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate { return Provider.GetPages(wikiId, isPublished, pageIndex, pageSize, authorUserId, isNew); });
        }

        /// <summary>
        /// Returns all wiki pages filtered by the supplied tags
        /// </summary>
        public static PagedSet<Page> GetPages(string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize)
        {
            // Tags are joined with '|', so ["a","b"] gives "WikiPages1-FT:a|b-LT:True-PI:0-PS:25",
            // while ["b","a"] is a different entry. These keys hold no wiki ID, so any page change
            // clears them through the "FT" branch of the removal pattern.
            string tagString = BuildTagString(filterTags);
            return CSCache.Get<PagedSet<Page>>(
                "WikiPages1-" +
                "FT:" + tagString + "-" +
                "LT:" + logicallyOrTags.ToString() + "-" +
                "PI:" + pageIndex.ToString() + "-" +
                "PS:" + pageSize.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate { return Provider.GetPages(filterTags, logicallyOrTags, pageIndex, pageSize); });
        }

        /// <summary>
        /// Returns all wiki pages filtered by the supplied tags
        /// </summary>
        public static PagedSet<Page> GetPages(Wiki wiki, string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize)
        {
            // Puts WID before FT, e.g. "WikiPages1-WID:5-FT:a|b-LT:False-PI:0-PS:25". That places
            // these keys under the per-wiki branch of the removal pattern rather than the FT
            // branch.
            int wikiId = (wiki != null) ? wiki.ID : -1;
            string tagString = BuildTagString(filterTags);
            return CSCache.Get<PagedSet<Page>>(
                "WikiPages1-" +
                "WID:" + wikiId.ToString() + "-" +
                "FT:" + tagString + "-" +
                "LT:" + logicallyOrTags.ToString() + "-" +
                "PI:" + pageIndex.ToString() + "-" +
                "PS:" + pageSize.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate { return Provider.GetPages(wikiId, filterTags, logicallyOrTags, pageIndex, pageSize); });
        }

        /// <summary>
        /// Adds a wiki page to the provided wiki
        /// </summary>
        /// <param name="page">The wiki Page object to save</param>
        public static void AddPage(Page page)
        {
            // Adding a page checks Permission.Update on the owning wiki, while UpdatePage checks
            // Edit.
            WikiPermissions.AccessCheck(page.Wiki, Permission.Update, CSContext.Current.User);

            // The key is derived from the title and may be empty when the title yields nothing
            // PageKeyPattern accepts.
            string pageKey = GeneratePageKey(page);

            // Ensure the page key is non-conflicting with any already existing key. Throws an excpetion if already taken.
            CheckPageKey(page, pageKey);
            // Assigned only after CheckPageKey returns. A conflict throws before any event,
            // provider write or cache change.
            page.PageKey = pageKey;

            // Body is copied unchanged into FormattedBody. No formatting happens at this point.
            page.FormattedBody = page.Body;
            if(page.User == null)
                page.User = CSContext.Current.User;

            WikiEvents.OnBeforeAdd(page);

            // The provider returns the new ID. The key fallback and the cache removals below both
            // depend on it.
            page.ID = Provider.AddPage(page);

            // INSURE THERE IS A PAGE KEY AT ALL TIMES
            if (string.IsNullOrEmpty(page.PageKey))
            {
                // An empty key, e.g. from a title made only of invalid characters, becomes the ID
                // text such as "42". This is set on the object after the provider write.
                page.PageKey = page.ID.ToString();
            }

            // Bumps the wiki's modified time, which also clears the wiki-level paged lists and tag
            // lists.
            UpdateWikiTimestamp(page.Wiki);

            // Remove from any and all caches given possible ID changes
            WikiPageCollection.Cache.Remove(page);
            // Drops the whole hierarchy for the wiki after WikiPageCollection.Remove has edited it
            // in place. The next GetPageHierarchy then rebuilds it from the provider, including
            // the new page.
            WikiPageHierarchyCollection.Cache.Remove(page.WikiID);

            WikiEvents.OnAfterAdd(page);
        }

        /// <summary>
        /// Bulk updates an array of pages, setting the IsIndexed flag. Updates the DB and removes pages from cache..
        /// </summary>
        /// <param name="pageIds"></param>
        /// <param name="isIndexed"></param>
        public static void UpdatePagesIndexedStatus(Collection<int> pageIds, bool isIndexed)
        {
            // The provider updates all given IDs in one call.
            Provider.UpdatePagesIndexedStatus(pageIds, isIndexed);
            // Clears only the lists cached by GetPages(bool isIndexed), whose keys all start with
            // "WikiPages1-II:".
            CSCache.RemoveByPattern("^WikiPages1-II:.*?");
        }

        /// <summary>
        /// Updates a wiki page in the provided wiki
        /// </summary>
        /// <param name="page">The wiki Page object to save</param>
        public static void UpdatePage(Page page)
        {
            // Asks for a revision. UpdatePage(page, true) may still skip it when nothing it
            // compares has changed.
            UpdatePage(page, true);
        }

        /// <summary>
        /// Order-sensitive element comparison using object.Equals. The same reference or two nulls
        /// count as equal, and exactly one null counts as unequal. Example: ["a","b"] against
        /// ["a","b"] is true, while ["a","b"] against ["b","a"] is false.
        /// </summary>
        private static bool ArraysEqual(Array a1, Array a2)
        {
            if (a1 == a2)
                return true;
            if (a1 == null || a2 == null)
                return false;
            if (a1.Length != a2.Length)
                return false;
            // Array implements IList, which gives indexed element access for any array type
            // without knowing the element type.
            IList ilist1 = a1;
            IList ilist2 = a2;
            for (int i = 0; i < a1.Length; i++)
            {
                if (!object.Equals(ilist1[i], ilist2[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Updates a wiki page in the provided wiki
        /// </summary>
        /// <param name="page">The wiki Page object to save</param>
        /// <param name="saveRevision">Should we save a revision? Or just update the page?</param>
        public static void UpdatePage(Page page, bool saveRevision)
        {
            // Updating needs Edit, a different permission from the Update check in AddPage.
            WikiPermissions.AccessCheck(page.Wiki, Permission.Edit, CSContext.Current.User);

            string pageKey = GeneratePageKey(page);
            // The comparison ignores case. A title change that only alters case, e.g. stored key
            // "Home" against the generated "home", keeps the stored key and skips the conflict
            // check.
            if (string.Compare(page.PageKey, pageKey, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                // Ensure the page key is non-conflicting with any already existing key. Throws an excpetion if already taken.
                CheckPageKey(page, pageKey);

                // Only reached when the key really changes. The cache removal later uses this new
                // key.
                page.PageKey = pageKey;
            }

            // Same copying as AddPage. User falls back to the current user only when unset.
            page.FormattedBody = page.Body;
            if (page.User == null)
                page.User = CSContext.Current.User;

            if (saveRevision == true)
            {
                // Reads the stored page straight from the provider rather than the cache, so the
                // comparison sees the current database state.
                Page currentPageContent = Provider.GetPage(page.ID);
                if (currentPageContent != null)
                {
                    // A move under a different parent expires the hierarchy container's cache
                    // entry by kind. When nothing differs in body, title, tags or user, no
                    // revision is saved.
                    if (currentPageContent.ParentPageID != page.ParentPageID)
                        ExpireCache(CacheKeyKind.WikiPageHierarchyCollection);
                    // If the data we're updating with is the same as what's in the db, then why save a revision?
                    if (currentPageContent.Body == page.Body
                        && currentPageContent.Title == page.Title
                        && ArraysEqual(currentPageContent.Tags, page.Tags)
                        && currentPageContent.UserID == page.UserID)
                        saveRevision = false;
                }
            }

            WikiEvents.OnBeforeUpdate(page);

            // saveRevision may have been turned off above, but the page itself is written either
            // way.
            Provider.UpdatePage(page, saveRevision);

            // INSURE THERE IS A PAGE KEY AT ALL TIMES
            if (string.IsNullOrEmpty(page.PageKey))
            {
                // Same fallback as in AddPage. It applies when the regenerated key came out empty.
                page.PageKey = page.ID.ToString();
            }

            UpdateWikiTimestamp(page.Wiki);

            // Remove from any and all caches given possible ID changes
            WikiPageCollection.Cache.Remove(page);
            // Drops the whole hierarchy for the wiki so a changed title, key or parent shows up on
            // the next read.
            WikiPageHierarchyCollection.Cache.Remove(page.WikiID);

            WikiEvents.OnAfterUpdate(page);
        }

        /// <summary>
        /// Deletes a wiki page in the provided wiki
        /// </summary>
        /// <param name="page">The wiki Page object to delete</param>
        public static void DeletePage(Page page)
        {
            // Defaults to keeping child pages. What happens to them is decided by the provider.
            DeletePage(page, false);
        }

        /// <summary>
        /// Deletes a wiki page in the provided wiki
        /// </summary>
        /// <param name="page">The wiki Page object to delete</param>
        public static void DeletePage(Page page, bool deleteChildPages)
        {
            // Deleting needs the Delete permission on the owning wiki.
            WikiPermissions.AccessCheck(page.Wiki, Permission.Delete, CSContext.Current.User);

            WikiEvents.OnBeforeDelete(page);

            // deleteChildPages is passed through unchanged.
            Provider.DeletePage(page, deleteChildPages);

            UpdateWikiTimestamp(page.Wiki);

            WikiPageCollection.Cache.Remove(page);
            // Besides the in-place hierarchy edit done by WikiPageCollection.Remove, this expires
            // the hierarchy container's entry by kind.
            ExpireCache(CacheKeyKind.WikiPageHierarchyCollection);

            WikiEvents.OnAfterDelete(page);
        }

        /// <summary>
        /// Turns a title into a lowercase key. Invalid characters become spaces, space runs
        /// collapse, and the result is trimmed, lowercased, cut to 225 characters and checked
        /// against PageKeyPattern. Input that fails the pattern returns an empty string rather than
        /// throwing.
        /// </summary>
        public static string GeneratePageKey(Page page)
        {
            // Replace invalid name characters with spaces.
            string pageKey = CSRegex.NameInvalidCharsRegex().Replace(page.Title, " ");

            // Strip duplicate spaces.
            pageKey = CSRegex.SpacerRegex().Replace(pageKey, " ").Trim().ToLower();

            // A friendly name has to be 225 characters or under. Truncate after regular expression scan
            if (pageKey.Length > 225)
            {
                // The trim after cutting can leave the key shorter than 225 when the cut lands
                // beside spaces.
                pageKey = pageKey.Substring(0, 225).Trim();
            }

            // Check to see if the page contains a valid key (may contain all numbers)
            if (!Regex.IsMatch(pageKey, PageKeyPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled))
            {
                // An empty key is later replaced by the page ID in AddPage and UpdatePage.
                pageKey = string.Empty;
            }

            return pageKey;
        }

        /// <summary>
        /// Uses the uncached provider lookup with all revisions searched. A hit on a different page
        /// ID throws CSException of kind WikiPageOrFileExists. A hit on the same page ID passes, so
        /// re-saving a page under its own key is allowed.
        /// </summary>
        public static void CheckPageKey(Page page, string newPageKey)
        {
            Page testPage = CommunityServer.Wikis.Components.Wikis.GetPage(page.WikiID, newPageKey, true);

            // If the key is NOT taken by the same page
            if (testPage != null && testPage.ID != page.ID)
            {
                // The resource text takes precedence, and the constant is used only when that body
                // is null or empty.
                string message = ResourceManager.GetMessage(CSExceptionType.WikiPageOrFileExists).Body;
                if (string.IsNullOrEmpty(message))
                    message = PageAlreadyExistsMessage;
                CSExceptionType errorType = CSExceptionType.WikiPageOrFileExists;
                throw new CSException(errorType, ApplicationType.WikiPage, message);
            }
        }
        #endregion

        #region Page revisions
        /// <summary>
        /// Retrieve a wiki page revsion.
        /// </summary>
        /// <param name="pageId">The revision's parent page.</param>
        /// <param name="revisionNumber">The revsion number to select</param>
        public static PageRevision GetPageRevision(int pageId, int revisionNumber)
        {
            // Lockbox keyed by (pageId, revisionNumber). A miss reads
            // "WikiPageRevision-PID:{pid}-RN:{rn}" from CSCacheStore, then falls back to
            // Provider.GetPageRevision.
            return WikiPageRevisionCollection.Cache[pageId, revisionNumber];
        }

        /// <summary>
        /// Return all page revisions
        /// </summary>
        public static PagedSet<PageRevision> GetPageRevisions(Page page, int pageIndex, int pageSize)
        {
            // A null page becomes -1. Keys look like "WikiPageRevisions1-PID:131-PI:0-PS:10".
            // WikiPageCollection.Remove clears all of them for a page by prefix, so "PID:13" would
            // also match page 131.
            int pageId = (page != null) ? page.ID : -1;

            return CSCache.Get<PagedSet<PageRevision>>(
                "WikiPageRevisions1-" +
                "PID:" + pageId.ToString() + "-" +
                "PI:" + pageIndex.ToString() + "-" +
                "PS:" + pageSize.ToString() + "",
                CSCache.MinuteFactor, CSCache.MinuteFactor,
                delegate
                {
                    PagedSet<PageRevision> revisions = Provider.GetPageRevisions(pageId, pageIndex, pageSize);

                    // Each loaded revision is seeded into the revision lockbox, so GetPageRevision
                    // hits memory afterwards for any revision shown in the list.
                    WikiPageRevisionCollection wikiPageRevisionCollection = WikiPageRevisionCollection.Cache;
                    foreach (PageRevision revision in revisions.Items)
                    {
                        wikiPageRevisionCollection.Add(revision);
                    }

                    return revisions;
                });
        }
        #endregion

        #region Page comments

        /// <summary>
        /// Retrieve a wiki page comment by id
        /// </summary>
        /// <param name="id"></param>
        public static PageComment GetPageComment(int id)
        {
            // Single comment by ID from the comment lockbox, loading through CSCacheStore and then
            // the provider on a miss.
            return WikiPageCommentCollection.Cache[id];
        }

        /// <summary>
        /// Returns a page of page comments for a page.
        /// </summary>
        /// <param name="pageId">Page ID</param>
        /// <param name="pageIndex">The page index</param>
        /// <param name="pageSize">Number of items per page</param>
        /// <returns>A Paged collection of Page Comments</returns>
        public static PagedSet<PageComment> GetPageComments(int pageId, int pageIndex, int pageSize)
        {
            // Defaults to sorting by PublishedDate ascending. The sets are keyed by page, index,
            // size, sort field and order, so every combination is cached separately.
            return WikiPageCommentsCollection.Cache[pageId, pageIndex, pageSize, PageCommentSortBy.PublishedDate, SortOrder.Ascending];
        }

        /// <summary>
        /// Returns a page of page comments for a page.
        /// </summary>        
        /// <param name="pageId">Page ID</param>
        /// <param name="pageIndex">The page index</param>
        /// <param name="pageSize">Number of items per page</param>
        /// <param name="sortBy">The <see cref="PageCommentSortBy"/> sort by option</param>
        /// <param name="sortOrder">The <see cref="SortOrder"/> sort order option</param>
        /// <returns></returns>
        public static PagedSet<PageComment> GetPageComments(int pageId, int pageIndex, int pageSize, PageCommentSortBy sortBy, SortOrder sortOrder)
        {
            // Same lockbox as the shorter overload, with a caller-chosen sort.
            return WikiPageCommentsCollection.Cache[pageId, pageIndex, pageSize, sortBy, sortOrder];
        }

        public static PagedSet<PageComment> GetPageCommentsByWiki(int wikiId, int pageIndex, int pageSize, PageCommentSortBy sortBy, SortOrder sortOrder)
        {
            // Cached for the short lifetime. Every comment add, update or delete clears all
            // "WikiComments" keys for every wiki through WikiPageCommentCollection.Remove.
            return CSCache.Get<PagedSet<PageComment>>(
                CacheKey(CacheKeyKind.WikiComments, wikiId.ToString(), pageIndex.ToString(), pageSize.ToString(), sortBy.ToString(), sortOrder.ToString()),
                CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS),
                CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS),
                delegate
                {
                    return Provider.GetPageCommentsByWiki(wikiId, pageIndex, pageSize, sortBy, sortOrder);
                });
        }

        /// <summary>
        /// Add a wiki page comment.
        /// </summary>
        /// <param name="pageComment">The page comment to add</param>
        public static void AddPageComment(PageComment pageComment)
        {
            // Adding a comment requires Create on the page's wiki, while editing and deleting
            // require Moderate.
            WikiPermissions.AccessCheck(pageComment.Page.Wiki, Permission.Create, CSContext.Current.User);

            // Body is copied unchanged into FormattedBody.
            pageComment.FormattedBody = pageComment.Body;

            WikiEvents.OnBeforeAdd(pageComment);

            // The provider returns the new ID, which the cache removal below uses.
            pageComment.ID = Provider.AddPageComment(pageComment);

            // update wiki timestamp
            UpdateWikiTimestamp(pageComment.Page.Wiki);

            // Clears this comment's entry, every paged comment set for its page and every per-wiki
            // comment set.
            WikiPageCommentCollection.Cache.Remove(pageComment);

            WikiEvents.OnAfterAdd(pageComment);
        }

        /// <summary>
        /// Update a wiki page comment.
        /// </summary>
        /// <param name="pageComment"></param>
        public static void UpdatePageComment(PageComment pageComment)
        {
            // Editing a comment needs Moderate, not just Create.
            WikiPermissions.AccessCheck(pageComment.Page.Wiki, Permission.Moderate, CSContext.Current.User);

            pageComment.FormattedBody = pageComment.Body;

            WikiEvents.OnBeforeUpdate(pageComment);

            // Written before the timestamp bump and cache removal, so reloads see the edited text.
            Provider.UpdatePageComment(pageComment);

            // update wiki timestamp
            UpdateWikiTimestamp(pageComment.Page.Wiki);

            WikiPageCommentCollection.Cache.Remove(pageComment);

            WikiEvents.OnAfterUpdate(pageComment);
        }

        /// <summary>
        /// Delete a wiki page comment.
        /// </summary>
        /// <param name="pageComment">The page comment to delete</param>
        public static void DeletePageComment(PageComment pageComment)
        {
            // Deleting uses the same Moderate check as editing.
            WikiPermissions.AccessCheck(pageComment.Page.Wiki, Permission.Moderate, CSContext.Current.User);

            WikiEvents.OnBeforeDelete(pageComment);

            // The provider delete runs before cache removal, the same order as page deletion.
            Provider.DeletePageComment(pageComment);

            UpdateWikiTimestamp(pageComment.Page.Wiki);

            WikiPageCommentCollection.Cache.Remove(pageComment);

            WikiEvents.OnAfterDelete(pageComment);
        }
        #endregion

        #region Ratings

        /// <summary>
        /// Has the given user rated the given page yet?  Determined by updates to the last ratindate at the page level.  Only one rating allowed per user.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="user"></param>
        public static bool HasRated(Page page, User user)
        {
            // Passes straight to the provider with no caching, so repeated checks each go to the
            // data store.
            return Provider.HasRated(page, user);
        }

        /// <summary>
        /// Rate a page (1-5, once per user) and update the page properties with the rating.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="user"></param>
        /// <param name="rating"></param>
        public static void Rate(Page page, User user, int rating)
        {
            // Anonymous users are routed to RedirectOrException. If that call returns instead of
            // throwing, the method returns without rating.
            if (user.IsAnonymous)
            {
                WikiPermissions.RedirectOrException(CSExceptionType.ForumAnonymousVoteAttempt);
                return;
            }

            int ratingCount;
            int ratingSum;
            // The provider returns the new totals, which are copied onto the passed page so the
            // caller sees them without reloading.
            Provider.Rate(page, user, rating, out ratingCount, out ratingSum);

            page.RatingCount = ratingCount;
            page.RatingSum = ratingSum;

            // Bumps the wiki timestamp, which clears wiki-level paged lists and tag lists, not the
            // page entry itself.
            UpdateWikiTimestamp(page.Wiki);
        }

        /// <summary>
        /// Has the given user rated the given page comment yet?  Determined by existence of an entry in ratings table.  Only one rating allowed per user.
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="user"></param>
        public static bool HasRated(PageComment comment, User user)
        {
            return Provider.HasRated(comment, user);
        }

        /// <summary>
        /// Rate a page comment (1-5, once per user) and update the page comment properties with the rating.
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="user"></param>
        /// <param name="rating"></param>
        public static void Rate(PageComment comment, User user, int rating)
        {
            // Same anonymous handling as rating a page.
            if (user.IsAnonymous)
            {
                WikiPermissions.RedirectOrException(CSExceptionType.ForumAnonymousVoteAttempt);
                return;
            }

            // Out parameters must be assigned by the provider, so these starting values are always
            // overwritten. The checks below skip an update only when the provider itself reports
            // -1.
            int ratingCount = -1;
            int ratingSum = -1;
            Provider.Rate(comment, user, rating, out ratingCount, out ratingSum);

            if (ratingCount != -1)
            {
                comment.RatingCount = ratingCount;
            }
            if (ratingSum != -1)
            {
                comment.RatingSum = ratingSum;
            }

            // Reaches the wiki through the comment's Page, so that page must be loaded.
            UpdateWikiTimestamp(comment.Page.Wiki);
        }
        #endregion

        #region Following
        /// <summary>
        /// Make the given user follow the supplied page.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="user"></param>
        public static void FollowPage(Page page, User user)
        {
            // Follow and unfollow go straight to the provider, with no permission check, cache or
            // events.
            Provider.FollowPage(page, user);
        }

        /// <summary>
        /// Make the given user unfollow the supplied page.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="user"></param>
        public static void UnfollowPage(Page page, User user)
        {
            Provider.UnfollowPage(page, user);
        }

        /// <summary>
        /// Return a list of followers for a given page.
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static List<User> GetPageFollowers(Page page)
        {
            // Read directly from the provider each time, with no caching.
            return Provider.GetPageFollowers(page);
        }

        /// <summary>
        /// Returns a boolean indicating whether or not the supplied user follows the supplied page.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool DoesUserFollowPage(Page page, User user)
        {
            // Passes straight to the provider, with no caching.
            return Provider.DoesUserFollowPage(page, user);
        }

        #endregion

        #region Page Tags
        /// <summary>
        /// Site-wide tags are cached under "WikiTags-Wiki:-1" for the short lifetime. Any wiki
        /// cache removal clears this key through the "WikiTags-Wiki:" prefix.
        /// </summary>
        public static Collection<Tag> GetTags()
        {
            string cacheKey = CacheKey(CacheKeyKind.WikiTags, -1);
            return CSCache.Get<Collection<Tag>>(cacheKey, CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS), CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS), delegate
            {
                return Provider.GetTags();
            });
        }

        /// <summary>
        /// The key adds the joined filter, e.g. ["a","b"] gives "WikiTags-Wiki:-1-FT:a|b".
        /// </summary>
        public static Collection<Tag> GetTags(string[] filterTags)
        {
            string tagString = BuildTagString(filterTags);
            return CSCache.Get<Collection<Tag>>(CacheKey(CacheKeyKind.WikiTags, -1, tagString), CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS), CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS), delegate
            {
                return Provider.GetTags(filterTags);
            });
        }

        /// <summary>
        /// The key text comes from Convert.ToString on the wiki object itself, while the provider
        /// call uses the ID read beforehand.
        /// </summary>
        public static Collection<Tag> GetTags(Wiki wiki)
        {
            int wikiId = wiki.ID;
            return CSCache.Get<Collection<Tag>>(CacheKey(CacheKeyKind.WikiTags, wiki), CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS), CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS), delegate
            {
                return Provider.GetTags(wikiId);
            });
        }

        public static Collection<Tag> GetTags(Wiki wiki, string[] filterTags)
        {
            int wikiId = wiki.ID;
            string tagString = BuildTagString(filterTags);
            // Example: wiki 5 with ["a","b"] gives "WikiTags-Wiki:5-FT:a|b".
            return CSCache.Get<Collection<Tag>>(CacheKey(CacheKeyKind.WikiTags, wikiId, tagString), CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS), CSCache.SecondFactorCalculate(WIKI_PAGE_CACHE_SECONDS), delegate
            {
                return Provider.GetTags(wikiId, filterTags);
            });
        }

        /// <summary>
        /// The pipe delimiter matches the "FT:" parts of the page-list and tag keys.
        /// </summary>
        private static string BuildTagString(string[] tags)
        {
            return BuildTagString(tags, "|");
        }

        /// <summary>
        /// Joins with the delimiter, and a null or empty array gives "". Example: ["a","b","c"]
        /// gives "a|b|c". Starting the builder with the first tag avoids a leading delimiter.
        /// </summary>
        private static string BuildTagString(string[] tags, string delimiter)
        {
            string tagString = string.Empty;
            if (tags != null && tags.Length > 0)
            {
                StringBuilder builder = new StringBuilder(tags[0]);
                for (int i = 1; i < tags.Length; i++)
                {
                    builder.Append(delimiter);
                    builder.Append(tags[i]);
                }
                tagString = builder.ToString();
            }
            return tagString;
        }
        #endregion

        #region Files

        /// <summary>
        /// Create a new file object containing the information provided
        /// </summary>
        /// <param name="wiki"></param>
        /// <param name="fileName"></param>
        /// <param name="contentStream"></param>
        /// <param name="contentLength"></param>
        /// <returns></returns>
        public static File AddFile(Wiki wiki, string fileName, Stream contentStream, int contentLength)
        {
            // Keeps only the name after the last Path.DirectorySeparatorChar, so on Windows
            // "docs\a.png" becomes "a.png". A null or empty name becomes null.
            fileName = StripPathFromFile(fileName);

            // Runs before any storage call, so a blocked extension throws before the stream is
            // read.
            CheckFileExtension(fileName);

            // AddUpdateFile writes under the wiki's ApplicationKey. This overload does not ask the
            // store for a unique name.
            ICentralizedFile result = CentralizedFileStorageProvider.Instance(
                    FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(wiki.ApplicationKey, fileName, contentStream);

            return new File(wiki, result);
        }

        /// <summary>
        /// Same checks as the other overload. ensureUniqueFileName is handed to the store's
        /// AddFile.
        /// </summary>
        public static File AddFile(Wiki wiki, string fileName, Stream contentStream, int contentLength, bool ensureUniqueFileName)
        {
            fileName = StripPathFromFile(fileName);

            CheckFileExtension(fileName);

            ICentralizedFile result = CentralizedFileStorageProvider.Instance(
                    FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddFile(wiki.ApplicationKey, fileName, contentStream, ensureUniqueFileName);

            return new File(wiki, result);
        }

        /// <summary>
        /// Return a single file by filename.
        /// </summary>
        /// <param name="wiki"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static File GetFile(Wiki wiki, string fileName)
        {
            // Reads need no extension check. A null result from the store gives null.
            ICentralizedFile result = CentralizedFileStorageProvider.Instance(
                    FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFile(wiki.ApplicationKey, fileName);
            if (result != null)
                return new File(wiki, result);
            return null;
        }

        /// <summary>
        /// Gets all files.
        /// </summary>
        /// <returns></returns>
        public static Collection<File> GetFiles(Wiki wiki)
        {
            Collection<File> files = new Collection<Components.File>();

            // Lists files under the wiki's ApplicationKey with PathSearchOption.Top, wrapping each
            // one in a File tied to this wiki.
            foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance(
                    FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(wiki.ApplicationKey, PathSearchOption.Top))
            {
                files.Add(new File(wiki, file));
            }

            return files;
        }

        /// <summary>
        /// Deletes the provided file name from the system
        /// </summary>
        /// <param name="file">The file object to delete</param>
        public static void DeleteFile(File file)
        {
            // Uses the file's own Wiki and Name.
            DeleteFile(file.Wiki, file.Name);
        }

        /// <summary>
        /// Deletes the provided file name from the system
        /// </summary>
        /// <param name="fileName">The filename of the file to delete</param>
        public static void DeleteFile(Wiki wiki, string fileName)
        {
            // Deletes in the store with no permission or extension check.
            CentralizedFileStorageProvider.Instance(FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(wiki.ApplicationKey, fileName);
        }

        /// <summary>
        /// Built once on first use and then reused. Later changes to WikiFileStorageExtensions do
        /// not affect it.
        /// </summary>
        private static Regex _validationRegex = null;

        private static Regex ValidationRegex
        {
            get
            {
                // The lazy build takes no lock, so two threads may each build the regex. The
                // patterns are equal, and the last assignment is kept.
                if (_validationRegex == null)
                {
                    // A comma-separated list such as "jpg,png". An empty string allows every
                    // non-empty name.
                    string extensions = WikiConfiguration.Instance().WikiFileStorageExtensions;
                    // an empty extension set means allow all extensions
                    string pattern = (extensions.Length > 0) ?
                        string.Format(basePattern, extensions.Replace(',', '|')) : ".+";

                    // IgnoreCase lets "Photo.JPG" pass for "jpg", and the end anchor rejects
                    // "photo.jpg.exe" when exe is not listed.
                    _validationRegex = new Regex(pattern,
                        RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Compiled);
                }
                return _validationRegex;
            }
        }

        private static void CheckFileExtension(string fileName)
        {
            // Wiki administrators skip the check. Everyone else needs a name that matches
            // ValidationRegex.
            if (!CSContext.Current.User.IsWikiAdministrator && !ValidationRegex.IsMatch(fileName))
            {
                // The message lists the allowed extensions joined with ", ", e.g. "jpg, png".
                throw new CSException(CSExceptionType.WikiFileStorageExtensionBlocked,
                    string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension"),
                        string.Join(", ", WikiConfiguration.Instance().WikiFileStorageExtensions.Split(',')))
                );
            }
        }

        private static string StripPathFromFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            // Only the platform separator is searched, so on Unix a name with backslashes is kept
            // whole.
            int index = fileName.LastIndexOf(Path.DirectorySeparatorChar);
            if (index != -1)
                fileName = fileName.Substring(index + 1);
            return fileName;
        }
        #endregion

        public static bool Exists(string applicationKey)
        {
            // -1 matches no stored wiki ID, so any wiki holding the key counts.
            return Exists(applicationKey, -1);
        }

        /// <summary>
        /// Used for uniqueness checks when saving. Passing the edited wiki's own ID keeps its own
        /// key from counting. Example: if wiki 7 owns "docs", Exists("docs", 7) is false and
        /// Exists("docs", 3) is true.
        /// </summary>
        public static bool Exists(string applicationKey, int currentWikiID)
        {
            Wiki existingWiki = Wikis.GetWiki(applicationKey);
            if (existingWiki != null && existingWiki.ID != currentWikiID)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the supplied page view counts.
        /// </summary>
        /// <param name="views"></param>
        public static void SavePageViewList(Dictionary<int, int> views)
        {
            // Passes straight to the provider, with no cache changes.
            Provider.SavePageViewList(views);
        }

        /// <summary>
        /// Two-key lockbox with ApplicationKey as primary and wiki ID as secondary. Values also
        /// live in CSCacheStore under "Wiki-AppKey:{key}", plus an ID-to-key record under
        /// "Wiki-Id:{id}", so an ID lookup can reach the key-based entry without the database.
        /// </summary>
        internal class WikiCollection : DualKeyLockbox<string, int, Wiki>
        {
            public Wiki this[int wikiId]
            {
                get
                {
                    return GetValueBySecondary(wikiId);
                }
            }

            protected override bool TryLoadByPrimaryKey(
            string applicationKey, out Wiki value)
            {
                // -1 sends LoadFromCache down the key path only.
                value = LoadFromCache(applicationKey, -1);
                return value != null;
            }

            protected override string GetPrimaryKeyFromValue(Wiki value)
            {
                return value.ApplicationKey;
            }

            protected override bool TryLoadBySecondaryKey(
            int wikiId, out Wiki value)
            {
                // A null key sends LoadFromCache down the ID path.
                value = LoadFromCache(null, wikiId);
                return value != null;
            }

            protected override int GetSecondaryKeyFromValue(Wiki value)
            {
                return value.ID;
            }

            public static string CacheKey(string applicationKey)
            {
                return "Wiki-AppKey:" + applicationKey;
            }

            /// <summary>
            /// Needed for bypassing Azure cache on network shares, etc, assuming that the
            /// file store is not shared between servers.
            /// </summary>
            /// <param name="applicationKey"></param>
            /// <returns></returns>
            public static string CacheKey(string applicationKey, bool isHttpCacheOnly)
            {
                // Appends "-HttpCacheOnly:true" to the key-based form, e.g.
                // "Wiki-AppKey:docs-HttpCacheOnly:true".
                return CacheKey(applicationKey) + "-HttpCacheOnly:true";
            }

            public static string CacheKey(int wikiId)
            {
                return "Wiki-Id:" + wikiId.ToString();
            }

            /// <summary>
            /// Serializable record stored under "Wiki-Id:{id}" that holds only the application key,
            /// so ID lookups can map onto the key-based entry.
            /// </summary>
            [Valbeto.Common.Caching.CacheSettings()]
            [Serializable]
            private class WikiCacheApplicationKey
            {
                private readonly string
                    _ApplicationKey;

                public string ApplicationKey
                {
                    get
                    {
                        return _ApplicationKey;
                    }
                }

                public WikiCacheApplicationKey(string applicationKey)
                {
                    _ApplicationKey = applicationKey;
                }
            }

            /// <summary>
            /// Resolves in up to three steps. With no key, an ID of 0 or less gives null; otherwise
            /// the "Wiki-Id:" record supplies the key, or on a miss the wiki is read by ID
            /// (disabled ones included) and its key taken. With a key and no instance yet,
            /// "Wiki-AppKey:" is read from CSCacheStore, loading by key on a miss. Finally the ID
            /// record is stored for whatever was found.
            /// </summary>
            public Wiki LoadFromCache(string applicationKey, int wikiId)
            {
                Wiki instance;
                instance = null;

                if (String.IsNullOrEmpty(applicationKey))
                {
                    if (wikiId <= 0)
                    {
                        return null;
                    }

                    // Passes a null loader, so this only reads. A missing record is not created
                    // here.
                    WikiCacheApplicationKey wikiTempKey = CSCacheStore<WikiCacheApplicationKey>.Get(
                       CacheKey(wikiId), 0, 0, null);
                    if (wikiTempKey != null)
                    {
                        applicationKey = wikiTempKey.ApplicationKey;
                    }
                    else
                    {
                        // On this path the instance comes straight from the provider, so the
                        // key-based read below is skipped.
                        instance = LoadFromDatabase(wikiId);
                        if (instance != null)
                        {
                            applicationKey = instance.ApplicationKey;
                        }
                    }
                }

                if (!String.IsNullOrEmpty(applicationKey) && instance == null)
                {
                    // Loads by application key only when that entry is missing from CSCacheStore.
                    instance = CSCacheStore<Wiki>.Get(
                        CacheKey(applicationKey),
                        0,
                        0,
                        delegate
                        {
                            return LoadFromDatabase(applicationKey);
                        });
                }

                if (instance != null)
                {
                    // Copies the key into a local so the delegate captures the string rather than
                    // the instance.
                    string internalWikiAppKey = instance.ApplicationKey;
                    wikiId = instance.ID;

                    // Called for its side effect of storing the ID-to-key record when it is
                    // missing, so the next ID lookup skips the database. The return value is not
                    // used.
                    CSCacheStore<WikiCacheApplicationKey>.Get(
                        CacheKey(wikiId),
                        0,
                        0,
                        delegate
                        {
                            return new WikiCacheApplicationKey(internalWikiAppKey);
                        });
                }

                return instance;
            }

            public Wiki LoadFromDatabase(string applicationKey)
            {
                return Wikis.Provider.GetWiki(applicationKey);
            }

            public Wiki LoadFromDatabase(int wikiId)
            {
                return Wikis.Provider.GetWikiIncludeDisabled(wikiId);
            }

            /// <summary>
            /// The lockbox itself is cached under "WikiCollection" for three MinuteFactor units.
            /// When that entry expires, a new empty lockbox is made and entries refill from
            /// CSCacheStore or the provider on demand.
            /// </summary>
            public static WikiCollection Cache
            {
                get
                {
                    return
                        CSCache.Get
                        <WikiCollection>(
                            Wikis.CacheKey(
                                CacheKeyKind.WikiCollection),
                            CSCache.MinuteFactor * 3,
                            CSCache.MinuteFactor * 3,
                            delegate
                            {
                                return new WikiCollection();
                            });
                }
            }

            /// <summary>
            /// Removes the key-based entry from both CSCacheStore and CSCache, then from the
            /// lockbox.
            /// </summary>
            public override bool RemoveByPrimary(string applicationKey)
            {
                string cacheKey = CacheKey(applicationKey);
                CSCacheStore.Remove(cacheKey);
                CSCache.Remove(cacheKey);
                return base.RemoveByPrimary(applicationKey);
            }

            public override bool RemoveBySecondary(int wikiId)
            {
                // Clears the "Wiki-Id:" record from both stores before the lockbox entry.
                string cacheKey = CacheKey(wikiId);
                CSCacheStore.Remove(cacheKey);
                CSCache.Remove(cacheKey);
                return base.RemoveBySecondary(wikiId);
            }

            public bool Remove(Wiki wiki)
            {
                // The dummy arguments only build prefixes. "WikiPages-UIE:-IE:-PI:-PS:" cut at its
                // first '-' gives "WikiPages", and the tag key with an empty string is
                // "WikiTags-Wiki:". The pattern "^WikiPages|^WikiTags-Wiki:" therefore clears
                // every paged wiki list, every "WikiPages1-" page list and every tag list.
                string wapCacheKey = Wikis.CacheKey(Wikis.CacheKeyKind.WikiPagedSets, string.Empty, string.Empty, string.Empty, string.Empty);
                string tagCacheKey = Wikis.CacheKey(Wikis.CacheKeyKind.WikiTags, string.Empty);
                CSCache.RemoveByPattern("^" + wapCacheKey.Substring(0, wapCacheKey.IndexOf('-')) + "|^" + tagCacheKey);

                // Wikis with a hub are removed from the hub lockbox, and all others by application
                // key from this one.
                if (wiki.HubID > 0)
                    return WikiByHubCollection.Cache.Remove(wiki);
                return RemoveByPrimary(wiki.ApplicationKey);
            }
        }

        /// <summary>
        /// Single-key lockbox of wikis by HubID, backed by CSCacheStore entries under
        /// "Wiki-HubId:{id}".
        /// </summary>
        private class WikiByHubCollection : SingleKeyLockbox<int, Wiki>
        {
            public static string CacheKey(int hubId)
            {
                return "Wiki-HubId:" + hubId.ToString();
            }

            protected override bool TryLoadByPrimaryKey(int hubId, out Wiki value)
            {
                value = LoadFromCache(hubId);
                return value != null;
            }

            protected override int GetPrimaryKeyFromValue(Wiki value)
            {
                return value.HubID;
            }

            public Wiki LoadFromCache(int hubId)
            {
                // On a miss in CSCacheStore, loads through the provider and stores the result
                // under that key.
                return CSCacheStore<Wiki>.Get(CacheKey(hubId), 0, 0, delegate { return LoadFromDatabase(hubId); });
            }

            public Wiki LoadFromDatabase(int hubId)
            {
                return Provider.GetWikiByHub(hubId);
            }

            public static WikiByHubCollection Cache
            {
                get
                {
                    // The container is cached for three MinuteFactor units, like the wiki lockbox.
                    return CSCache.Get<WikiByHubCollection>(
                        Wikis.CacheKey(CacheKeyKind.WikiByHubCollection),
                        CSCache.MinuteFactor * 3,
                        CSCache.MinuteFactor * 3,
                        delegate
                        {
                            return new WikiByHubCollection();
                        }
                        );
                }
            }

            public override bool RemoveByPrimary(int hubId)
            {
                // Clears the hub entry from both stores, then from the lockbox.
                string cacheKey = CacheKey(hubId);
                CSCacheStore.Remove(cacheKey);
                CSCache.Remove(cacheKey);
                return base.RemoveByPrimary(hubId);
            }

            public bool Remove(Wiki wiki)
            {
                // Clears every tag list via the "WikiTags-Wiki:" prefix before removing the hub
                // entry.
                string tagCacheKey = Wikis.CacheKey(Wikis.CacheKeyKind.WikiTags, string.Empty);
                CSCache.RemoveByPattern("^" + tagCacheKey);
                return RemoveByPrimary(wiki.HubID);
            }
        }

        /// <summary>
        /// One PageHierarchy per wiki, keyed by wiki ID. The methods below either edit a cached
        /// hierarchy in place under a per-wiki lock or drop it entirely.
        /// </summary>
        private class WikiPageHierarchyCollection : SingleKeyLockbox<int, PageHierarchy>
        {
            public static string CacheKey(int wikiId)
            {
                return "WikiPageHierarchy-WikiId:" + wikiId.ToString();
            }

            protected override bool TryLoadByPrimaryKey(int wikiId, out PageHierarchy value)
            {
                value = LoadFromCache(wikiId);
                return value != null;
            }

            protected override int GetPrimaryKeyFromValue(PageHierarchy value)
            {
                return value.WikiID;
            }


            public PageHierarchy LoadFromCache(int wikiId)
            {
                return CSCacheStore<PageHierarchy>.Get(
                    CacheKey(wikiId),
                    0,
                    0,
                    delegate
                    {
                        return LoadFromDatabase(wikiId);
                    }
                );
            }

            public PageHierarchy LoadFromDatabase(int wikiId)
            {
                // Starts with only the wiki ID, and the provider fills in the items.
                PageHierarchy pageHierarchy = new PageHierarchy(wikiId);
                Wikis.Provider.PopulatePageHierarchy(pageHierarchy);
                return pageHierarchy;
            }

            public static WikiPageHierarchyCollection Cache
            {
                get
                {
                    // The container is cached for one MinuteFactor unit. The hierarchies
                    // themselves sit in CSCacheStore with no expiry.
                    return CSCache.Get<WikiPageHierarchyCollection>(
                        Wikis.CacheKey(
                            CacheKeyKind.WikiPageHierarchyCollection),
                        CSCache.MinuteFactor,
                        CSCache.MinuteFactor,
                        delegate
                        {
                            return new WikiPageHierarchyCollection();
                        });
                }
            }

            public override bool RemoveByPrimary(int wikiId)
            {
                // Clears the hierarchy from both stores and the lockbox, so the next read rebuilds
                // it from the provider.
                string cacheKey = CacheKey(wikiId);
                CSCacheStore.Remove(cacheKey);
                CSCache.Remove(cacheKey);
                return base.RemoveByPrimary(wikiId);
            }

            public bool Remove(PageHierarchy ph)
            {
                return RemoveByPrimary(ph.WikiID);
            }

            public bool Remove(int wikiId)
            {
                return RemoveByPrimary(wikiId);
            }

            /// <summary>
            /// Takes one page's item out of the cached hierarchy and writes the result back through
            /// Add. Returns false when the lookup yields no hierarchy or the page is not in it, and
            /// true after a removal.
            /// </summary>
            public bool Remove(int wikiId, int pageId)
            {
                // The lock comes from the base for the wiki ID's hash, which for an int is the int
                // itself. Edits to one wiki's hierarchy therefore wait on each other.
                lock (GetPrimaryKeyLock(wikiId.GetHashCode()))
                {
                    PageHierarchy ph = Cache[wikiId];
                    if (ph != null)
                    {
                        PageHierarchyItem itemFound = null;
                        foreach (PageHierarchyItem phi in ph.Items)
                        {
                            if (phi.PageID == pageId)
                            {
                                itemFound = phi;
                                // Stops at the first match, so only one item for the page is
                                // removed.
                                break;
                            }
                        }

                        if (itemFound != null)
                        {
                            ph.Items.Remove(itemFound);
                            // Writes the edited object to CSCacheStore with no expiry and to the
                            // lockbox.
                            Add(ph);
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Stores under "WikiPageHierarchy-WikiId:{id}" in CSCacheStore with no absolute or
            /// sliding expiration and normal priority, then adds it to the lockbox.
            /// </summary>
            public override void Add(PageHierarchy ph)
            {
                CSCacheStore.Insert(
                    CacheKey(ph.WikiID),
                    ph,
                    null,
                    CSCacheStore.NoAbsoluteExpiration,
                    CSCacheStore.NoSlidingExpiration,
                    Valbeto.Common.Caching.TCacheItemPriority.Normal,
                    null);

                base.Add(ph);
            }

            /// <summary>
            /// Upserts a page's entry. Any existing item for pageId is removed first so the page
            /// appears only once, then ph.Add records its new parent, key and title. Nothing
            /// happens when no hierarchy is returned.
            /// </summary>
            public void Add(int wikiId, int pageId, int parentPageId, string pageKey, string title)
            {
                lock (GetPrimaryKeyLock(wikiId.GetHashCode()))
                {
                    PageHierarchy ph = Cache[wikiId];
                    if (ph != null)
                    {
                        PageHierarchyItem itemFound = null;
                        foreach (PageHierarchyItem phi in ph.Items)
                        {
                            if (phi.PageID == pageId)
                            {
                                itemFound = phi;
                                break;
                            }
                        }

                        if (itemFound != null)
                        {
                            ph.Items.Remove(itemFound);
                        }

                        ph.Add(pageId, parentPageId, pageKey, title);
                        Add(ph);
                    }
                }

            }
        }

        /// <summary>
        /// Two-key lockbox with primary "WikiPage-ID:{wikiId}-PK:{pageKey}" and page ID as
        /// secondary. A "WikiPage-PID:{id}" record in CSCacheStore maps IDs to the primary key.
        /// </summary>
        private class WikiPageCollection : DualKeyLockbox<string, int, Page>
        {
            /// <summary>
            /// Splits a key made by CacheKey(wikiId, pageKey). For example, "WikiPage-ID:5-PK:home"
            /// splits on '-' into "WikiPage", "ID:5" and "PK:home", and the three-character prefix
            /// is dropped from the second part, giving 5; the page key is all that follows "-PK:",
            /// so a key that itself holds a '-' stays whole.
            /// </summary>
            private static void SplitKey(string key, out int wikiId, out string pageKey)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    string[] parts = key.Split('-');
                    if (parts != null && parts.Length >= 2)
                    {
                        wikiId = Convert.ToInt32(parts[1].Substring(3));
                        pageKey = key.Substring(key.IndexOf("-PK:") + 4);
                        return;
                    }
                }
                // A null, empty or single-part key yields wiki 0 and a null page key.
                wikiId = 0;
                pageKey = null;
            }

            protected override bool TryLoadByPrimaryKey(string pkey, out Page value)
            {
                // -1 sends LoadFromCache down the key path only.
                value = LoadFromCache(pkey, -1);
                return value != null;
            }

            protected override string GetPrimaryKeyFromValue(Page value)
            {
                return CacheKey(value.WikiID, value.PageKey);
            }

            protected override bool TryLoadBySecondaryKey(int pageId, out Page value)
            {
                // A null key sends LoadFromCache down the ID path.
                value = LoadFromCache(null, pageId);
                return value != null;
            }

            protected override int GetSecondaryKeyFromValue(Page value)
            {
                return value.ID;
            }

            public static string CacheKey(int wikiId, string pageKey)
            {
                return "WikiPage-ID:" + wikiId.ToString() + "-PK:" + pageKey;
            }

            /// <summary>
            /// Needed for bypassing Azure cache on network shares, etc, assuming that the
            /// file store is not shared between servers.
            /// </summary>
            /// <param name="applicationKey"></param>
            /// <returns></returns>
            public static string CacheKey(int wikiId, string pageKey, bool isHttpCacheOnly)
            {
                // Appends "-HttpCacheOnly:true" to the primary form, e.g.
                // "WikiPage-ID:5-PK:home-HttpCacheOnly:true".
                return CacheKey(wikiId, pageKey) + "-HttpCacheOnly:true";
            }

            public static string CacheKey(int pageId)
            {
                return "WikiPage-PID:" + pageId.ToString();
            }

            /// <summary>
            /// Record stored under "WikiPage-PID:{id}" that holds the full primary key string, e.g.
            /// "WikiPage-ID:5-PK:home".
            /// </summary>
            [Valbeto.Common.Caching.CacheSettings()]
            [Serializable]
            internal class WikiCacheKey
            {
                private readonly string _CacheKey;

                public string CacheKey
                {
                    get
                    {
                        return _CacheKey;
                    }
                }

                public WikiCacheKey(string cacheKey)
                {
                    _CacheKey = cacheKey;
                }
            }


            /// <summary>
            /// Same flow as the wiki loader. With no key, IDs of 0 or less give null; otherwise the
            /// PID record supplies the key, or the page is read by ID and its key built. The key is
            /// then split and the page read from CSCacheStore, loading with all revisions searched
            /// on a miss. Finally the PID record is stored for the found page.
            /// </summary>
            public Page LoadFromCache(string pkey, int pageId)
            {
                Page instance;
                instance = null;

                if (pkey == null)
                {
                    if (pageId <= 0)
                    {
                        return null;
                    }

                    WikiCacheKey wap = CSCacheStore<WikiCacheKey>.Get(CacheKey(pageId), 0, 0, null);
                    if (wap != null)
                    {
                        pkey = wap.CacheKey;
                    }
                    else
                    {
                        // On this path the page comes from the provider by ID, and the key-based
                        // read below is skipped.
                        instance = LoadFromDatabase(pageId);
                        if (instance != null)
                        {
                            pkey = CacheKey(instance.WikiID, instance.PageKey);
                        }
                    }
                }

                if (pkey != null && instance == null)
                {
                    int wikiId;
                    string pageKey;
                    // The key is split because the loader needs the wiki ID and page key as
                    // separate values. It is then rebuilt by CacheKey for the store lookup.
                    SplitKey(pkey, out wikiId, out pageKey);

                    instance = CSCacheStore<Page>.Get(
                        CacheKey(wikiId, pageKey),
                        0,
                        0,
                        delegate
                    {
                        return LoadFromDatabase(wikiId, pageKey);
                    });
                }

                if (instance != null)
                {
                    int wikiId = instance.WikiID;
                    string pageKey = instance.PageKey;

                    // Called for its side effect of storing the ID-to-key record when it is
                    // missing. The return value is not used.
                    CSCacheStore<WikiCacheKey>.Get(
                        CacheKey(instance.ID),
                        0,
                        0,
                        delegate
                    {
                        return new WikiCacheKey(CacheKey(wikiId, pageKey));
                    });
                }

                return instance;
            }

            public Page LoadFromDatabase(int wikiId, string pageKey)
            {
                // Always searches all revisions, matching the lookup CheckPageKey uses.
                return Wikis.Provider.GetPage(wikiId, pageKey, true);
            }

            public Page LoadFromDatabase(int pageId)
            {
                return Wikis.Provider.GetPage(pageId);
            }

            public static WikiPageCollection Cache
            {
                get
                {
                    // The container is cached for three MinuteFactor units. Expiry leaves an empty
                    // lockbox that refills on demand.
                    return
                        CSCache.Get
                        <WikiPageCollection>(
                            Wikis.CacheKey(
                                CacheKeyKind.WikiPageCollection),
                            CSCache.MinuteFactor * 3,
                            CSCache.MinuteFactor * 3,
                            delegate
                        {
                            return new WikiPageCollection();
                        });
                }
            }

            public override bool RemoveByPrimary(string pkey)
            {
                // The primary key is itself the CSCacheStore key, so it is removed directly from
                // both stores.
                CSCacheStore.Remove(pkey);
                CSCache.Remove(pkey);
                return base.RemoveByPrimary(pkey);
            }

            public override bool RemoveBySecondary(int pageId)
            {
                // Clears the "WikiPage-PID:" record from both stores before the lockbox entry.
                string cacheKey = CacheKey(pageId);
                CSCacheStore.Remove(cacheKey);
                CSCache.Remove(cacheKey);
                return base.RemoveBySecondary(pageId);
            }

            /// <summary>
            /// Order: edit the hierarchy, clear the paged lists, then drop the primary entry. For
            /// wiki 5 and page 131 the pattern is
            /// "^WikiPages1-(WID:5|II|FT)|^WikiPageRevisions1-PID:131". As a prefix match, "WID:5"
            /// also catches keys for wiki 50.
            /// </summary>
            public bool Remove(Page page)
            {
                // Remove from the page hierarchy cache
                WikiPageHierarchyCollection.Cache.Remove(page.WikiID, page.ID);

                // Remove from paging cache:
                // Remove from a page revision cache
                //
                // WikiPages1-WID:5-PI:1-PS:25
                // WikiPages1-WID:5-PI:2-PS:25
                // WikiPageRevisions1-PID:131
                CSCache.RemoveByPattern("^WikiPages1-(WID:" + page.WikiID.ToString() + "|II|FT)" + "|^WikiPageRevisions1-PID:" + page.ID.ToString());

                // Built from the page's current PageKey, so the entry removed is the one under
                // that key.
                return RemoveByPrimary(CacheKey(page.WikiID, page.PageKey));
            }

            public override void Add(Page page)
            {
                // Sets only the primary entry, with the key built from the current WikiID and
                // PageKey.
                SetValueForPrimary(CacheKey(page.WikiID, page.PageKey), page);
            }
        }

        /// <summary>
        /// Lockbox of single revisions keyed by page ID and revision number, backed by
        /// "WikiPageRevision-PID:{pid}-RN:{rn}" entries in CSCacheStore.
        /// </summary>
        private class WikiPageRevisionCollection : SingleKeyLockbox<WikiPageRevisionCollection.PageRevisionKey, PageRevision>
        {
            /// <summary>
            /// Dictionary lookups use EqualityComparer&lt;T&gt;.Default, which calls this
            /// IEquatable implementation and the overridden GetHashCode.
            /// </summary>
            internal class PageRevisionKey : IEquatable<PageRevisionKey>
            {
                private readonly int
                    _hashCode;

                private readonly int
                    _PageId;

                private readonly int
                    _RevisionNumber;

                private readonly long
                    _Key;

                public int PageId
                {
                    get
                    {
                        return _PageId;
                    }
                }

                public int RevisionNumber
                {
                    get
                    {
                        return _RevisionNumber;
                    }
                }

                public long Key
                {
                    get
                    {
                        return _Key;
                    }
                }

                public PageRevisionKey(int pageId,
                    int revisionNumber)
                {
                    _PageId = pageId;
                    _RevisionNumber = revisionNumber;
                    // Packs both numbers into one long. Example: page 5, revision 3 gives (5 <<
                    // 32) | 3 = 21474836483, and the hash is taken from that long.
                    _Key =
                        ((long)_PageId << 32)
                        | (long)_RevisionNumber;
                    _hashCode = _Key.GetHashCode();
                }

                /// <summary>
                /// Serves as a hash function for a particular type.
                /// </summary>
                /// <returns>
                /// A hash code for the current <see cref="T:System.Object"/>.
                /// </returns>
                public override int GetHashCode()
                {
                    return _hashCode;
                }

                /// <summary>
                /// Indicates whether the current object is equal to another object of the same type.
                /// </summary>
                /// <returns>
                /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
                /// </returns>
                /// <param name="other">An object to compare with this object.</param>
                public bool Equals(PageRevisionKey other)
                {
                    // Compares the two ints directly. Equal pairs produce equal packed values, so
                    // they also hash alike.
                    return _PageId == other._PageId && _RevisionNumber == other._RevisionNumber;
                }
            }

            public static string CacheKey(int pageId, int revisionNumber)
            {
                return
                    "WikiPageRevision-PID:" + pageId.ToString()
                    + "-RN:" + revisionNumber.ToString();
            }

            public PageRevision this[int pageId, int revisionNumber]
            {
                get
                {
                    // A new key object is built for each lookup, and equality is by value.
                    return GetValueByPrimary(
                        new PageRevisionKey(pageId, revisionNumber));
                }
            }

            protected override bool TryLoadByPrimaryKey(PageRevisionKey pkey, out PageRevision value)
            {
                value = LoadFromCache(pkey.PageId, pkey.RevisionNumber);
                return value != null;
            }

            protected override PageRevisionKey GetPrimaryKeyFromValue(PageRevision value)
            {
                return new PageRevisionKey(value.PageID, value.RevisionNumber);
            }

            public PageRevision LoadFromCache(int pageId, int revisionNumber)
            {
                // On a miss in CSCacheStore, loads through the provider and stores the result
                // under the revision key.
                return CSCacheStore<PageRevision>.Get(
                    CacheKey(pageId, revisionNumber),
                    0,
                    0,
                    delegate
                    {
                        return LoadFromDatabase(pageId, revisionNumber);
                    });
            }

            public PageRevision LoadFromDatabase(int pageId, int revisionNumber)
            {
                return Wikis.Provider.GetPageRevision(pageId, revisionNumber);
            }

            public static WikiPageRevisionCollection Cache
            {
                get
                {
                    // The container is cached for one MinuteFactor unit.
                    return
                        CSCache.Get
                        <WikiPageRevisionCollection>(
                            Wikis.CacheKey(
                                CacheKeyKind.WikiPageRevisionCollection),
                            CSCache.MinuteFactor,
                            CSCache.MinuteFactor,
                            delegate
                        {
                            return new WikiPageRevisionCollection();
                        });
                }
            }

            public override bool RemoveByPrimary(PageRevisionKey pkey)
            {
                // Clears the revision from both stores, then from the lockbox.
                string cacheKey = CacheKey(pkey.PageId, pkey.RevisionNumber);
                CSCacheStore.Remove(cacheKey);
                CSCache.Remove(cacheKey);
                return base.RemoveByPrimary(pkey);
            }

            public bool RemoveByPrimary(int pageId, int revisionNumber)
            {
                return RemoveByPrimary(new PageRevisionKey(pageId, revisionNumber));
            }

            public bool Remove(PageRevision pr)
            {
                return RemoveByPrimary(pr.PageID, pr.RevisionNumber);
            }
        }

        /// <summary>
        /// Lockbox of single comments by ID, backed by "WikiPageComment-PCID:{id}" entries in
        /// CSCacheStore.
        /// </summary>
        private class WikiPageCommentCollection : SingleKeyLockbox<int, PageComment>
        {
            public static string CacheKey(int pageCommentId)
            {
                return "WikiPageComment-PCID:" + pageCommentId.ToString();
            }

            protected override bool TryLoadByPrimaryKey(int pageCommentId, out PageComment value)
            {
                value = LoadFromCache(pageCommentId);
                return value != null;
            }

            protected override int GetPrimaryKeyFromValue(PageComment value)
            {
                return value.ID;
            }

            public PageComment LoadFromCache(int pageCommentId)
            {
                // On a miss in CSCacheStore, loads through the provider and stores the result
                // under that key.
                return CSCacheStore<PageComment>.Get(
                    CacheKey(pageCommentId),
                    0,
                    0,
                    delegate
                {
                    return LoadFromDatabase(pageCommentId);
                });
            }

            public PageComment LoadFromDatabase(int pageCommentId)
            {
                return Provider.GetPageComment(pageCommentId);
            }

            public static WikiPageCommentCollection Cache
            {
                get
                {
                    return
                        CSCache.Get
                        <WikiPageCommentCollection>(
                            Wikis.CacheKey(
                                CacheKeyKind.WikiPageCommentCollection),
                            CSCache.MinuteFactor,
                            CSCache.MinuteFactor,
                            delegate
                        {
                            return new WikiPageCommentCollection();
                        });
                }
            }

            public override bool RemoveByPrimary(int pkey)
            {
                // Clears the comment from both stores, then from the lockbox.
                string cacheKey = CacheKey(pkey);
                CSCacheStore.Remove(cacheKey);
                CSCache.Remove(cacheKey);
                return base.RemoveByPrimary(pkey);
            }

            public bool Remove(PageComment pc)
            {
                // comments flow into a paged set, an odd lock as always, remove those too.....
                WikiPageCommentsCollection.Cache.RemoveByPrimary(pc.PageID);
                // For wiki 5 this builds "WikiComments-Wiki:-WID:5-PI:-PS:-PCSB:-SO:". The part
                // before its first '-' is "WikiComments", so the pattern "^WikiComments" clears
                // the comment sets of every wiki, not only wiki 5.
                string pcCacheKey = Wikis.CacheKey(CacheKeyKind.WikiComments, pc.Page.WikiID.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
                CSCache.RemoveByPattern("^" + pcCacheKey.Substring(0, pcCacheKey.IndexOf('-')));

                // Remove it as is right now
                return RemoveByPrimary(pc.ID);
            }

            /// <summary>
            /// Writes the comment to CSCacheStore with no expiry. It then replaces the lockbox copy
            /// only when the lockbox already holds that ID, so new lockbox entries are never added
            /// here.
            /// </summary>
            public static void SaveCommentToCache(PageComment pc)
            {
                WikiPageCommentCollection cache = Cache;
                CSCacheStore.Insert(
                    CacheKey(pc.ID),
                    pc,
                    null,
                    CSCacheStore.NoAbsoluteExpiration,
                    CSCacheStore.NoSlidingExpiration,
                    Valbeto.Common.Caching.TCacheItemPriority.Normal,
                    null);

                if (cache.ContainsPrimaryKey(pc.ID))
                {
                    cache.Add(pc);
                }
            }
        }

        /// <summary>
        /// Lockbox of paged comment sets keyed by page, index, size, sort field and order. Values
        /// cannot yield their own key, so every access and removal goes by key.
        /// </summary>
        private class WikiPageCommentsCollection : SingleKeyLockbox<WikiPageCommentsCollection.PageCommentsKey, PagedSet<PageComment>>
        {
            internal class PageCommentsKey : IEquatable<PageCommentsKey>
            {
                private readonly int
                    _hashCode;

                private readonly int
                    _PageId;

                private readonly int
                    _PageIndex;

                private readonly int
                    _PageSize;

                private readonly PageCommentSortBy _PageCommentSortBy;

                private readonly SortOrder _SortOrder;
                private readonly string _Key;

                public int PageId
                {
                    get
                    {
                        return _PageId;
                    }
                }

                public int PageIndex
                {
                    get
                    {
                        return _PageIndex;
                    }
                }

                public int PageSize
                {
                    get
                    {
                        return _PageSize;
                    }
                }

                public PageCommentSortBy PageCommentSortBy
                {
                    get
                    {
                        return _PageCommentSortBy;
                    }
                }

                public SortOrder SortOrder
                {
                    get
                    {
                        return _SortOrder;
                    }
                }
                public string Key { get { return _Key; } }

                public PageCommentsKey(
                    int pageId,
                    int pageIndex,
                    int pageSize,
                    PageCommentSortBy pageCommentSortBy,
                    SortOrder sortOrder
                    )
                {
                    _PageId = pageId;
                    _PageIndex = pageIndex;
                    _PageSize = pageSize;
                    _PageCommentSortBy = pageCommentSortBy;
                    _SortOrder = sortOrder;
                    // Example: page 131, index 0, size 25, PublishedDate, Ascending gives
                    // "WikiPageCommentsCollection-PID:131-PI:0-PS:25-PCSB:PublishedDate-SO:Ascending".
                    // This string is also the CSCacheStore key.
                    _Key = Wikis.CacheKey(Wikis.CacheKeyKind.WikiPageCommentsCollection) + "-PID:" + pageId.ToString() + "-PI:" + pageIndex.ToString() + "-PS:" + pageSize.ToString() + "-PCSB:" + pageCommentSortBy.ToString() + "-SO:" + sortOrder.ToString();

                    // The hash comes from the string while Equals compares the five fields. Equal
                    // fields give equal strings, so equal keys hash alike.
                    _hashCode = Key.GetHashCode();
                }

                /// <summary>
                /// Serves as a hash function for a particular type.
                /// </summary>
                /// <returns>
                /// A hash code for the current <see cref="T:System.Object"/>.
                /// </returns>
                public override int GetHashCode()
                {
                    return _hashCode;
                }

                /// <summary>
                /// Indicates whether the current object is equal to another object of the same type.
                /// </summary>
                /// <returns>
                /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
                /// </returns>
                /// <param name="other">An object to compare with this object.</param>
                public bool Equals(PageCommentsKey other)
                {
                    return _PageId == other._PageId
                        && _PageIndex == other._PageIndex
                        && _PageSize == other._PageSize
                        && _PageCommentSortBy == other._PageCommentSortBy
                        && _SortOrder == other._SortOrder;
                }
            }

            public static string CacheKey(PageCommentsKey pkey)
            {
                return
                    pkey.Key;
            }

            public static string CacheKey(
                int pageId, int pageIndex, int pageSize, PageCommentSortBy pageCommentSortBy, SortOrder sortOrder)
            {
                return
                    CacheKey(new PageCommentsKey(
                        pageId, pageIndex, pageSize, pageCommentSortBy, sortOrder));
            }

            public PagedSet<PageComment> this[int pageId,
                int pageIndex,
                int pageSize,
                PageCommentSortBy pageCommentSortBy,
                SortOrder sortOrder]
            {
                get
                {
                    // A new key object is built for each lookup, and equality is by value.
                    return GetValueByPrimary(
                        new PageCommentsKey(
                            pageId, pageIndex, pageSize, pageCommentSortBy, sortOrder));
                }
            }

            protected override bool TryLoadByPrimaryKey(PageCommentsKey pkey, out PagedSet<PageComment> value)
            {
                value = LoadFromCache(pkey);
                return value != null;
            }

            protected override PageCommentsKey GetPrimaryKeyFromValue(PagedSet<PageComment> value)
            {
                // A paged set cannot be turned back into its key, so any base operation that needs
                // a key from a value throws here.
                throw new NotSupportedException();
            }

            public PagedSet<PageComment> LoadFromCache(PageCommentsKey pkey)
            {
                // On a miss in CSCacheStore, loads through the provider and stores the set under
                // the key string.
                return CSCacheStore<PagedSet<PageComment>>.Get(
                    CacheKey(pkey),
                    0,
                    0,
                    delegate
                    {
                        return LoadFromDatabase(pkey);
                    });
            }

            public PagedSet<PageComment> LoadFromDatabase(PageCommentsKey pkey)
            {
                return Wikis.Provider.GetPageComments(pkey.PageId,
                    pkey.PageIndex,
                    pkey.PageSize,
                    pkey.PageCommentSortBy,
                    pkey.SortOrder);
            }

            public static WikiPageCommentsCollection Cache
            {
                get
                {
                    return
                        CSCache.Get
                        <WikiPageCommentsCollection>(
                            Wikis.CacheKey(
                                CacheKeyKind.WikiPageCommentsCollection),
                            CSCache.MinuteFactor,
                            CSCache.MinuteFactor,
                            delegate
                        {
                            return new WikiPageCommentsCollection();
                        });
                }
            }

            public override bool RemoveByPrimary(PageCommentsKey pkey)
            {
                // Clears the set from both stores, then from the lockbox.
                string cacheKey = CacheKey(pkey);
                CSCacheStore.Remove(cacheKey);
                CSCache.Remove(cacheKey);
                return base.RemoveByPrimary(pkey);
            }

            /// <summary>
            /// Removes every set for one page, whatever its index, size or sort. Matching keys are
            /// collected first and removed afterwards, so the key collection does not change during
            /// enumeration. Works on the shared Cache instance and always returns true.
            /// </summary>
            public bool RemoveByPrimary(int pageId)
            {
                WikiPageCommentsCollection cache = WikiPageCommentsCollection.Cache;
                ICollection<PageCommentsKey> icpk = cache._PrimaryLockbox.Keys;
                List<PageCommentsKey> lpk = new List<PageCommentsKey>();
                foreach (PageCommentsKey pk in icpk)
                {
                    if (pk.PageId == pageId)
                    {
                        lpk.Add(pk);
                    }
                }
                foreach (PageCommentsKey pk in lpk)
                {
                    cache.RemoveByPrimary(pk);
                }
                return true;
            }

            public bool Remove(PagedSet<PageComment> value)
            {
                // Fails for the same reason as GetPrimaryKeyFromValue. Use RemoveByPrimary with a
                // key or page ID instead.
                throw new NotSupportedException();
            }
        }
    }
}
