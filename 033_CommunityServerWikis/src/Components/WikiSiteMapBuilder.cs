using System;
using System.Collections.Generic;

using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Builds the site map entries for a wiki, its pages and its tags.
	/// </summary>
	public class WikiSiteMapBuilder : BaseSiteMapBuilder<Wiki>
	{
		private readonly WikiUrls _siteUrls = WikiUrls.Instance();

		/// <summary>
		/// Gets the items for the site map.
		/// </summary>
		/// <param name="wiki">A wiki.</param>
		protected override IEnumerable<SiteMapItem> GetItemsForSiteMap(Wiki wiki)
		{
			// This holds the latest page modification time per tag and is filled during the page
			// loop, so tag entries must be yielded after all pages.
			Dictionary<string, DateTime> mostRecentPostsByTag = new Dictionary<string, DateTime>();

			yield return new SiteMapItem(_siteUrls.View(wiki), wiki.LastModifiedUtcDate);

			foreach (Page page in GetPagesForSiteMap(wiki))
			{
				foreach (string tagName in page.Tags)
				{
					if (!mostRecentPostsByTag.ContainsKey(tagName))
						mostRecentPostsByTag.Add(tagName, page.LastModifiedDate);
					else if (mostRecentPostsByTag[tagName] < page.LastModifiedDate)
						mostRecentPostsByTag[tagName] = page.LastModifiedDate;
				}

				yield return new SiteMapItem(_siteUrls.View(page), page.LastModifiedDate);
			}

			foreach (Tag tag in GetTagsForSiteMap(wiki))
			{
				// A tag that no listed page carries gets DateTime.MinValue as its last-modified
				// time.
				DateTime lastModified = mostRecentPostsByTag.ContainsKey(tag.Name) ? mostRecentPostsByTag[tag.Name] : DateTime.MinValue;

				yield return new SiteMapItem(_siteUrls.TagBrowser(wiki, new string[] { tag.Name }), lastModified);
			}
		}

		/// <summary>
		/// Gets the pages for the site map.
		/// </summary>
		/// <param name="wiki">A wiki.</param>
		protected virtual IEnumerable<Page> GetPagesForSiteMap(Wiki wiki)
		{
			// Paging with 0 and int.MaxValue loads every page in one set, so memory grows with the
			// size of the wiki.
			PagedSet<Page> pages = Wikis.GetPages(wiki, true, 0, int.MaxValue);
			return pages.Items;
		}

		/// <summary>
		/// Gets the tags for the site map.
		/// </summary>
		/// <param name="wiki">A wiki.</param>
		protected virtual IEnumerable<Tag> GetTagsForSiteMap(Wiki wiki)
		{
			return Wikis.GetTags(wiki);
		}
	}
}
