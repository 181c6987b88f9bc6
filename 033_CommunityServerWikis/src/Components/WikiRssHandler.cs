/*
 * Serves a wiki's RSS feed in one of two scopes: the revisions of one page when the query string
 * carries a PageKey, or a combined list built from every page of the wiki. ProcessFeed resolves
 * the page into _page before handing off to the base handler. CacheKey and BuildFeed both branch
 * on that field, so the cache entry and the feed content describe the same scope. The wiki comes
 * from the WikiApp query value and is looked up once per handler instance.
 */
using System;
using System.Collections.Generic;
using System.Web;
using CommunityServer.Components;	

namespace CommunityServer.Wikis.Components
{
  public class WikiRssHandler : BaseWikiRSSHandler
    {
		/// <summary>
		/// Stays null for the whole-wiki feed; ProcessFeed assigns it whatever GetPage returns when
		/// a PageKey is present.
		/// </summary>
		protected Page		_page		= null;
        protected Wiki      _currentWiki  = null;

        public WikiRssHandler() { }
					
		#region Protected methods

        protected virtual Wiki CurrentWiki
        {
            get
            {
                // Looked up lazily; a null result is not kept, so a missing wiki is queried again
                // on the next access.
                if (_currentWiki == null)
                {
                    CSContext context = CSContext.Current;
                    _currentWiki = Wikis.GetWiki(context.QueryString["WikiApp"]);
                }
                return _currentWiki;
            }
        }

		protected override string CacheKey
		{
			get
			{
                String wikiID = CurrentWiki.ID.ToString();
                // The administrator flag is part of the key, so administrators and other users
                // land in separate cache entries, e.g. "Wiki:5:WikiRss:IsAdministrator:False"
                // versus "...:True".
                String administrator = ApplicationSet.Applications[ApplicationType.Wiki].IsApplicationAdministrator().ToString();

				if (_page != null)
					return "Wiki:" + wikiID + ":PageRss:" + _page.PageKey + ":IsAdministrator:" + administrator;

				return "Wiki:" + wikiID + ":WikiRss:" + "IsAdministrator:" + administrator;
			}
		}

		protected override void ProcessFeed()
		{
            // The page must be resolved before the base call, because the cache key and the feed
            // built from it both depend on _page.
            if (!string.IsNullOrEmpty(Context.Request.QueryString["PageKey"]))
                _page = Wikis.GetPage(CurrentWiki.ID, Globals.UrlDecodeFileComponent(Context.Request.QueryString["PageKey"]));

			base.ProcessFeed();
		}
		
		protected override CachedFeed BuildFeed()
		{
			BaseWikiRssWriter writer = null;
			PagedSet<PageRevision> pageRevisions = null;

			//if only revisions for a single page are requested
			if (_page != null)
			{
				//get last 15 revisions
				pageRevisions = Wikis.GetPageRevisions(_page, 0, 15);

				writer = new WikiPageRssWriter(pageRevisions.Items, CurrentWiki, _page, this.BaseUrl);
			
			}
			else //get all revisions for all pages
			{
				// Each page contributes an entry built from its current fields, with tags joined
				// as "a, b", followed by up to 15 of its stored revisions.
				PagedSet<Page> pages = Wikis.GetPages(CurrentWiki, true, 0, 9999);

				List<PageRevision> allPageRevisions = new List<PageRevision>();

				foreach (Page p in pages.Items)
				{
					//add current revision page
					string tags = "";
					if (p.Tags != null && p.Tags.Length > 0)
						tags = string.Join(", ", p.Tags);

					allPageRevisions.Add(
						new PageRevision(p.ID, p.ID, p.UserID, p.Title, p.PageKey, p.Body, p.FormattedBody, tags, p.LastModifiedDate, 0)
					);

					//get last 15 revisions
					PagedSet<PageRevision> ps = Wikis.GetPageRevisions(p, 0, 15);
					if (ps != null && ps.Items != null)
					{
						foreach (PageRevision pr in ps.Items)
						{
							allPageRevisions.Add(pr);
						}
					}
				}

				pageRevisions = new PagedSet<PageRevision>(0, 15, allPageRevisions.Count, allPageRevisions);

				writer = new WikiRssWriter(pageRevisions.Items, CurrentWiki, _page, this.BaseUrl);
			}

			// Uses the date of the first entry in the list, which in the whole-wiki feed is the
			// current-state entry of the first listed page; an empty list falls back to the
			// current time.
			DateTime lastBuildDate = pageRevisions.Items.Count > 0 ? pageRevisions.Items[0].LastModifiedDate : DateTime.Now;
			return new CachedFeed(lastBuildDate, null, writer.GetXml());
		}

		#endregion
	}
}
