/*
 * Templated list of wikis. On first read, DataSource builds a WikiQuery and lets QueryOverrides
 * adjust it. It then loads one page of wikis, either through the overrides' own query
 * implementation or through Wikis.GetWikis, and passes the page index, size and total to the
 * overrides' pager. A list assigned by the caller replaces the query and stops pager changes from
 * rebinding. By default, each item is shown as a WikiData control with the wiki's name, linking to
 * its home page.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using CommunityServer.Controls;

namespace CommunityServer.Wikis.Controls
{
    public class WikiList : PreTemplatedListBase
    {
        #region Properties
        private WikiQuery _queryOverrides;
        private List<Wiki> _wikis;
        /// <summary>
        /// True while the list comes from the query. Assigning a List&lt;Wiki&gt; clears it, and
        /// assigning null sets it again.
        /// </summary>
        private bool _isImplicitDataSource = true;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [
        Description("Overrides from the default implicit query"),
        Browsable(false)
        ]
        [DefaultValue(null)]
        public virtual WikiQuery QueryOverrides
        {
            get { return this._queryOverrides; }
            // The setter keeps the overrides control as the only QueryOverrides child in Controls.
            set
            {
                if (this._queryOverrides != null)
                    this.Controls.Remove(this._queryOverrides);

                this._queryOverrides = value;

                if (this._queryOverrides != null)
                    this.Controls.Add(this._queryOverrides);
            }
        }
        #endregion

        #region Overrides
        protected override void AddPropertyControls(bool dataBinding)
        {
            if (QueryOverrides != null)
                this.Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        /// <summary>
        /// Gets or sets the collection of wikis
        /// </summary>
        public override object DataSource
        {
            get
            {
                // Results are cached in _wikis; the query runs again only after DataSource is set
                // to null.
                if (_wikis == null)
                {
                    //check that we're a valid state
                    WikiControlUtility.Instance().GetCurrentCSContext(Page);

                    //create the explicit query
                    CommunityServer.Wikis.Components.WikiQuery query = new CommunityServer.Wikis.Components.WikiQuery();

                    //apply overrides
                    if (QueryOverrides != null)
                        QueryOverrides.ApplyQueryOverrides(query);

                    //create a dummy for use if we have and IFeatureQuery implementation AND the isImplicitDataSource
                    int totalPageCount = 0;
                    // A query implementation on the overrides takes precedence over the built-in
                    // lookup and fills totalPageCount through its out parameter.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                        _wikis = QueryOverrides.QueryImplementation.GetQueryResults<Wiki>(query, out totalPageCount);
                    else
                    {
                        // Only RequireWikiIsEnabled, PageIndex and PageSize from the query reach
                        // GetWikis. The paged items are then copied into a new List<Wiki>.
                        PagedSet<Wiki> psWikis = CommunityServer.Wikis.Components.Wikis.GetWikis(query.RequireWikiIsEnabled, query.PageIndex, query.PageSize);

                        _wikis = new List<Wiki>();
                        foreach (Wiki w in psWikis.Items)
                            _wikis.Add(w);

                        // Holds the total number of wikis across all pages, which the pager
                        // receives as TotalRecords.
                        totalPageCount = psWikis.TotalItems;
                    }

                    // Example: PageIndex 2, PageSize 10 and 45 wikis in all give the pager index
                    // 2, size 10 and 45 records.
                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalPageCount;
                        QueryOverrides.Pager.OnPageIndexChanged += new CommunityServer.Controls.PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _wikis;
            }
            set
            {
                // Any List<Wiki>, including an empty one, is taken as an explicit source. Null
                // resets to the implicit query, and any other type throws.
                if (value is List<Wiki>)
                {
                    _wikis = value as List<Wiki>;
                    _isImplicitDataSource = false;
                    this.RequiresDataBinding = true;
                    this.OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    _wikis = null;
                    _isImplicitDataSource = true;
                    this.OnDataPropertyChanged();
                    this.RequiresDataBinding = true;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid List<Wiki> object");
            }
        }

        /// <summary>
        /// Flags the control for a deferred binding to its data
        /// </summary>
        public override void FlagForDataBinding()
        {
            // Clearing DataSource drops any cached or caller-supplied list and returns to the
            // implicit query, so the next read runs the query again.
            this.DataSource = null;
            base.FlagForDataBinding();
        }

        /// <summary>
        /// Rebinds on a page change only for the implicit query; a caller-supplied list is left as
        /// it is.
        /// </summary>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }
        #endregion

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Items that are not Wiki objects get no default content.
            Wiki w = dataItemContainer.DataItem as Wiki;

            if (w != null)
            {
                WikiData wikiData = new WikiData();
                wikiData.DataSource = w;

                wikiData.Text = w.Name;
                wikiData.LinkTo =WikiLinkTo.HomePage;

                listItem.Controls.Add(wikiData);
            }
        }
    }
}
