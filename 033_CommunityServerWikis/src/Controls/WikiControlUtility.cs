using System.Collections.Generic;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using CommunityServer.Controls;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
	/// Singleton control helper that resolves wiki entities from the control context.
	/// </summary>
	public class WikiControlUtility : CSControlUtility
	{
		static WikiControlUtility _wikiControlUtility;

		static WikiControlUtility()
		{
			_wikiControlUtility = new WikiControlUtility();
		}

		/// <summary>
		/// Constructor is protected to ensure a single instance. Most methods are declared as virtual to allow for extensibility.
		/// </summary>
		protected WikiControlUtility()
		{ }

		/// <summary>
		/// Singlton instance allows for overriding with custom utility.
		/// </summary>
		/// <returns></returns>
		public static WikiControlUtility Instance()
		{
			return _wikiControlUtility;
		}

        /// <summary>
        /// Gets the current page entity in context.
        /// </summary>
        /// <param name="currentControl">The current control.  The current control 
        /// will check context based on the control location relative to this control.</param>
        /// <returns></returns>
        public virtual Page GetCurrentPage(Control currentControl)
        {
            return GetCurrent<Page>(currentControl);
        }

		/// <summary>
		/// Gets the parent of the current page in context.
		/// </summary>
		/// <param name="currentControl">The current control.  The current control 
		/// will check context based on the control location relative to this control.</param>
		/// <returns></returns>
		public virtual Page GetCurrentParentPage(Control currentControl)
		{
			Page page = this.GetCurrentPage(currentControl);
			if (page != null)
				return page.ParentPage;
			else
				return ((WikisContext)this.GetCurrentCSContext(currentControl.Page).ApplicationContexts[ApplicationType.Wiki]).CurrentParentPage;
		}

        /// <summary>
        /// gets the page comment in context
        /// </summary>
        /// <param name="currentControl"></param>
        /// <returns></returns>
        public virtual PageComment GetCurrentPageComment(Control currentControl)
        {
            return GetCurrent<PageComment>(currentControl);
        }

        /// <summary>
        /// Gets the wiki in context
        /// </summary>
        /// <param name="currentControl"></param>
        /// <returns></returns>
        public virtual Wiki GetCurrentWiki(Control currentControl)
        {
            return GetCurrent<Wiki>(currentControl);
        }

        public virtual PageRevision GetCurrentPageRevision(Control currentControl)
        {
            return GetCurrent<PageRevision>(currentControl);
        }

        /// <summary>
        /// Increments the views count for the page during the lifetime of the web page.
        /// </summary>
        /// <param name="webPage">The web page.</param>
        /// <param name="wikiPage">The wiki page.</param>
        public void IncrementViewsCount(System.Web.UI.Page webPage, Page wikiPage)
        {
            // Page.Items lasts only for the current request, so the set of seen ids resets on
            // every request.
            Dictionary<int, bool> viewedPages = webPage.Items["WikiControlUtility.IncrementPageViewsCount"] as Dictionary<int, bool>;
            if(viewedPages == null)
                viewedPages = new Dictionary<int,bool>();

            // Only increment once for a page that is requested multiple times on the same page (i.e. home wikis)
            if (!viewedPages.ContainsKey(wikiPage.ID))
            {
                WikiPageViews.Instance.Increment(wikiPage.ID);

                viewedPages[wikiPage.ID] = true;
                // The dictionary is stored only after a first increment, and later calls find it
                // through the same key.
                webPage.Items["WikiControlUtility.IncrementPageViewsCount"] = viewedPages;
            }
        }
	}
}
