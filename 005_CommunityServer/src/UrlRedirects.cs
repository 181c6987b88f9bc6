/*
 * Caches the current site's URL redirects and passes creates, updates and deletes to the common
 * data provider. It drops the cached list before each write so the next read reloads it.
 */
using System.Collections;
using System.IO;
using System.Web;
using System.Collections.Generic;

using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer
{
	/// <summary>
	/// Manages the URL redirects of the current site.
	/// </summary>
	public class UrlRedirects
	{
		static private string CacheKey
		{
			get
			{
				// One entry per site, keyed by its settings ID.
				return "UrlRedirects:" + CSContext.Current.SiteSettings.SettingsID;
			}
		}
		
		public static ArrayList GetUrlRedirects()
		{
			string cacheKey = CacheKey;

			ArrayList list = CSCache.Get(cacheKey) as ArrayList;
		
			if(list == null)
			{
				CommonDataProvider cdp = CommonDataProvider.Instance();
				list = cdp.GetUrlRedirects();

				// Cached for 15 minutes at low priority, so the cache may drop it earlier under
				// memory pressure.
				CSCache.Insert(cacheKey, list, 15 * CSCache.MinuteFactor, System.Web.Caching.CacheItemPriority.Low );
			}

			return list;
		}
		
		/// <summary>
		/// Saves a new redirect
		/// </summary>
		/// <param name="urlRedirect">The redirect to create</param>
		/// <returns>The ID of the new redirect</returns>
		public static int CreateUrlRedirect(UrlRedirect urlRedirect)
		{
			CSCache.Remove(CacheKey);
			return CreateUpdateDeleteUrlRedirect(urlRedirect, DataProviderAction.Create);
		}
		
		public static int DeleteUrlRedirect(UrlRedirect urlRedirect)
		{
			CSCache.Remove(CacheKey);
			return CreateUpdateDeleteUrlRedirect(urlRedirect, DataProviderAction.Delete);				
		}

		public static int UpdateUrlRedirect(UrlRedirect urlRedirect)
		{
			CSCache.Remove(CacheKey);
			return CreateUpdateDeleteUrlRedirect(urlRedirect, DataProviderAction.Update);				
		}

		/// <summary>
		/// Shared by the three public writes and also clears the cached list itself; it returns
		/// whatever integer the data provider gives for the action.
		/// </summary>
		private static int CreateUpdateDeleteUrlRedirect(UrlRedirect urlRedirect, DataProviderAction action)
		{
			CSCache.Remove(CacheKey);
			// Grab the instance of the CommonDataProvider
			CommonDataProvider cdp = CommonDataProvider.Instance();

			return cdp.CreateUpdateDeleteUrlRedirect(urlRedirect, action);
		}
		
	}
}
