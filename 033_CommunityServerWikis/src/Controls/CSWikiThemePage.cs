/*
 * Theme page base for the wiki application. It reports the Wiki application type and looks up the
 * current wiki, page and revision on each property read. It builds the content query from the base
 * context plus its own tag filter and OR flag.
 */
using System.Web;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
    public class CSWikiThemePage : CSThemePageBase
    {
        #region Properties
        /// <summary>
        /// These three properties cache nothing; each read asks WikiControlUtility again.
        /// </summary>
        public Wiki CurrentWiki { get { return WikiControlUtility.Instance().GetCurrentWiki(this); } }
        public Page CurrentWikiPage { get { return WikiControlUtility.Instance().GetCurrentPage(this); } }
        public PageRevision CurrentWikiPageRevision { get { return WikiControlUtility.Instance().GetCurrentPageRevision(this); } }

        public override ApplicationType CurrentApplicationType
        {
            get { return ApplicationType.Wiki; }
        }

        /// <summary>
        /// Loaded on first read from WikiConfiguration.Instance() and then kept for the lifetime of
        /// this page object.
        /// </summary>
        private WikiConfiguration _wikiConfiguration;
        public WikiConfiguration WikiConfiguration
        {
            get
            {
                if (_wikiConfiguration == null)
                    _wikiConfiguration = CommunityServer.Wikis.Components.WikiConfiguration.Instance();

                return _wikiConfiguration;
            }
        }

        /// <summary>
        /// Stored in ViewState so it survives postbacks. An unset entry reads as false.
        /// </summary>
        protected virtual bool QueryLogicallyOrTags
        {
            get { return (bool)(ViewState["LogicallyOrTags"] ?? false); }
            set { ViewState["LogicallyOrTags"] = value; }
        }

        /// <summary>
        /// Held only in a field, so a value set here lasts for the current request only. Null falls
        /// back to the tags on the current CSContext.
        /// </summary>
        private string[] _filterTags = null;
        protected virtual string[] QueryFilterTags
        {
            get { return _filterTags ?? base.CurrentCSContext.Tags; }
            set { _filterTags = value; }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The page's content query: the base context (section, group, user...) with the page's
        /// tag filter and its and/or choice.
        /// </summary>
        public override ThreadQuery GetCurrentThreadQuery()
        {
            ThreadQuery query = new ThreadQuery();
            // Tags and the OR flag are assigned after population, so they replace any values
            // PopulateCurrentThreadQuery put there.
            PopulateCurrentThreadQuery(query);
            query.Tags = QueryFilterTags;
            query.LogicallyOrTags = QueryLogicallyOrTags;
            return query;
        }

        /// <summary>
        /// The title control is only updated for a non-empty title and a non-null control, but the
        /// title is passed to CSControlUtility in every case.
        /// </summary>
        public override void SetTitle(string title, IText titleControl, bool includeSiteName)
        {
            //if we have a title controlset it to the title control
            if (!string.IsNullOrEmpty(title) && titleControl != null)
                titleControl.Text = title;

            CSControlUtility.Instance().SetTitle(title, true, includeSiteName, this);
        }
        #endregion
    }
}
