/*
 * Exposes the wiki event system as one static surface: each On* method raises a wiki, page, page
 * comment or page revision event by forwarding its argument to a single shared
 * IWikiEventsProvider. Each static event's add and remove accessors attach or detach handlers on
 * that same provider. Wikis, pages and comments have Before and After hooks for add, update and
 * delete, pages and comments also have a render hook, and page revisions have only a render hook.
 * Because handlers are stored on the provider instance, replacing the provider changes which
 * handlers later raises reach.
 */
namespace CommunityServer.Wikis.Components
{
    /// <summary>
    /// Entry point to the Wiki Application Event System which allows extension to
    /// Wiki functionality in a non-invasive manner.  The WikiEventProvider uses the Provider pattern
    /// to allow implementations to re-define their own event handler notification mechanism and to
    /// override defaults.
    /// </summary>
    public static class WikiEvents
    {
        /// <summary>
        /// Process-wide state shared by every caller and thread. It starts as a WikiEventsProvider,
        /// and within this class only ClearCSModules reassigns it.
        /// </summary>
        private static IWikiEventsProvider Provider = new WikiEventsProvider();

        /// <summary>
        /// Swaps in a new WikiEventsProvider. Handlers attached before the swap were added to the
        /// old instance, so later On* calls go through the new instance's events. Removing one of
        /// those earlier handlers through these accessors also targets the new instance and leaves
        /// the old one untouched.
        /// </summary>
        public static void ClearCSModules() { Provider = new WikiEventsProvider(); }

        #region Wiki Events

        /// <summary>
        /// Each On* method is a pure pass-through with no null check or extra step of its own, so
        /// what happens on a null argument or a failing handler is decided entirely by the
        /// provider.
        /// </summary>
        public static void OnBeforeAdd(Wiki wiki) { Provider.OnBeforeAdd(wiki); }

        public static void OnAfterAdd(Wiki wiki) { Provider.OnAfterAdd(wiki); }

        public static void OnBeforeUpdate(Wiki wiki) { Provider.OnBeforeUpdate(wiki); }

        public static void OnAfterUpdate(Wiki wiki) { Provider.OnAfterUpdate(wiki); }

        public static void OnBeforeDelete(Wiki wiki) { Provider.OnBeforeDelete(wiki); }

        public static void OnAfterDelete(Wiki wiki) { Provider.OnAfterDelete(wiki); }
        
        /// <summary>
        /// These custom accessors store nothing in this class. Subscribing adds the delegate to the
        /// provider's event of the same name, so the subscription belongs to whichever provider is
        /// current at that moment.
        /// </summary>
        public static event WikiEventHandler BeforeAddWiki
        {
            add { Provider.BeforeAddWiki += value; }
            remove { Provider.BeforeAddWiki -= value; }
        }

        public static event WikiEventHandler AfterAddWiki
        {
            add { Provider.AfterAddWiki += value; }
            remove { Provider.AfterAddWiki -= value; }
        }

        public static event WikiEventHandler BeforeUpdateWiki
        {
            add { Provider.BeforeUpdateWiki += value; }
            remove { Provider.BeforeUpdateWiki -= value; }
        }

        public static event WikiEventHandler AfterUpdateWiki
        {
            add { Provider.AfterUpdateWiki += value; }
            remove { Provider.AfterUpdateWiki -= value; }
        }

        public static event WikiEventHandler BeforeDeleteWiki
        {
            add { Provider.BeforeDeleteWiki += value; }
            remove { Provider.BeforeDeleteWiki -= value; }
        }

        public static event WikiEventHandler AfterDeleteWiki
        {
            add { Provider.AfterDeleteWiki += value; }
            remove { Provider.AfterDeleteWiki -= value; }
        }

        #endregion

        #region Page Events

        /// <summary>
        /// The page overloads share names with the wiki ones. C# picks the overload from the
        /// argument's static type, so a Page argument reaches the page handlers and not the wiki
        /// handlers.
        /// </summary>
        public static void OnBeforeAdd(Page page) { Provider.OnBeforeAdd(page); }

        public static void OnAfterAdd(Page page) { Provider.OnAfterAdd(page); }

        public static void OnBeforeUpdate(Page page) { Provider.OnBeforeUpdate(page); }

        public static void OnAfterUpdate(Page page) { Provider.OnAfterUpdate(page); }

        public static void OnBeforeDelete(Page page) { Provider.OnBeforeDelete(page); }

        public static void OnAfterDelete(Page page) { Provider.OnAfterDelete(page); }

        /// <summary>
        /// The returned string comes straight from the provider; this class adds no formatting or
        /// fallback of its own.
        /// </summary>
        public static string OnRender(Page page, CommunityServer.Components.PostTarget target) { return Provider.OnRender(page, target); }

        public static event PageEventHandler BeforeAddPage
        {
            add { Provider.BeforeAddPage += value; }
            remove { Provider.BeforeAddPage -= value; }
        }

        public static event PageEventHandler AfterAddPage
        {
            add { Provider.AfterAddPage += value; }
            remove { Provider.AfterAddPage -= value; }
        }

        public static event PageEventHandler BeforeUpdatePage
        {
            add { Provider.BeforeUpdatePage += value; }
            remove { Provider.BeforeUpdatePage -= value; }
        }

        public static event PageEventHandler AfterUpdatePage
        {
            add { Provider.AfterUpdatePage += value; }
            remove { Provider.AfterUpdatePage -= value; }
        }

        public static event PageEventHandler BeforeDeletePage
        {
            add { Provider.BeforeDeletePage += value; }
            remove { Provider.BeforeDeletePage -= value; }
        }

        public static event PageEventHandler AfterDeletePage
        {
            add { Provider.AfterDeletePage += value; }
            remove { Provider.AfterDeletePage -= value; }
        }

        public static event PageRenderEventHandler RenderPage
        {
            add { Provider.RenderPage += value; }
            remove { Provider.RenderPage -= value; }
        }

        #endregion

        #region Page Comment Events

        public static void OnBeforeAdd(PageComment comment) { Provider.OnBeforeAdd(comment); }

        public static void OnAfterAdd(PageComment comment) { Provider.OnAfterAdd(comment); }

        public static void OnBeforeUpdate(PageComment comment) { Provider.OnBeforeUpdate(comment); }

        public static void OnAfterUpdate(PageComment comment) { Provider.OnAfterUpdate(comment); }

        public static void OnBeforeDelete(PageComment comment) { Provider.OnBeforeDelete(comment); }

        public static void OnAfterDelete(PageComment comment) { Provider.OnAfterDelete(comment); }

        public static string OnRender(PageComment comment, CommunityServer.Components.PostTarget target) { return Provider.OnRender(comment, target); }

        public static event PageCommentEventHandler BeforeAddPageComment
        {
            add { Provider.BeforeAddPageComment += value; }
            remove { Provider.BeforeAddPageComment -= value; }
        }

        public static event PageCommentEventHandler AfterAddPageComment
        {
            add { Provider.AfterAddPageComment += value; }
            remove { Provider.AfterAddPageComment -= value; }
        }

        public static event PageCommentEventHandler BeforeUpdatePageComment
        {
            add { Provider.BeforeUpdatePageComment += value; }
            remove { Provider.BeforeUpdatePageComment -= value; }
        }

        public static event PageCommentEventHandler AfterUpdatePageComment
        {
            add { Provider.AfterUpdatePageComment += value; }
            remove { Provider.AfterUpdatePageComment -= value; }
        }

        public static event PageCommentEventHandler BeforeDeletePageComment
        {
            add { Provider.BeforeDeletePageComment += value; }
            remove { Provider.BeforeDeletePageComment -= value; }
        }

        public static event PageCommentEventHandler AfterDeletePageComment
        {
            add { Provider.AfterDeletePageComment += value; }
            remove { Provider.AfterDeletePageComment -= value; }
        }

        public static event PageCommentRenderEventHandler RenderPageComment
        {
            add { Provider.RenderPageComment += value; }
            remove { Provider.RenderPageComment -= value; }
        }

        #endregion

        #region Page Revision Events

        /// <summary>
        /// Page revisions only have rendering here; no add, update or delete hooks exist for them.
        /// </summary>
        public static string OnRender(PageRevision revision, CommunityServer.Components.PostTarget target) { return Provider.OnRender(revision, target); }

        public static event PageRevisionRenderEventHandler RenderPageRevision
        {
            add { Provider.RenderPageRevision += value; }
            remove { Provider.RenderPageRevision -= value; }
        }
        #endregion
    }
}
