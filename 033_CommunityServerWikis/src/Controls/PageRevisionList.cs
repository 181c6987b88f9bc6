/*
 * Repeater that lists the revisions of a wiki page. The DataSource getter seeds a
 * PageRevisionQuery with the current page's ID and lets QueryOverrides adjust it. It then fetches
 * results from an external implementation or from Wikis.GetPageRevisions, caches the list, and
 * updates the override's pager. Assigning a list makes the source explicit; assigning null returns
 * it to the implicit query. Pager page changes rebind only in implicit mode, and each revision is
 * rendered through PageRevisionData.
 */
using System.Collections.Generic;
using System.ComponentModel;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using System;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
    /// Specialized PreTemplatedWrappedRepeater for managing page revisions
	/// </summary>
	public class PageRevisionList : PreTemplatedListBase
	{
        #region Properties

        [DefaultValue(null),
        Description("Overrides from the default implicit query"),
        Browsable(false),
        System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty)]
        public virtual PageRevisionQuery QueryOverrides
        {
            get
            {
                return _queryOverrides;
            }
            set
            {
                // Keeps exactly the current override object in Controls, removing the old one
                // first.
                if (_queryOverrides != null)
                    Controls.Remove(_queryOverrides);

                _queryOverrides = value;

                if (_queryOverrides != null)
                    Controls.Add(_queryOverrides);
            }
        }
        #endregion

        #region Methods

        protected override void AddPropertyControls(bool dataBinding)
        {
            // Puts the override back as a child control on each AddPropertyControls pass, ahead of
            // the base's own controls.
            if (QueryOverrides != null)
                Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        #endregion

        /// <summary>
        /// Gets or sets the PageRevisionList's data source as a List&lt;PageRevision&gt;
        /// </summary>
        /// <exception cref="InvalidCastException">Cannot cast the value assigned to this property to List&lt;PageRevision&gt;</exception>
        public override object DataSource
        {
            get
            {
                // Null means "not loaded". The list is cached until DataSource is reset to null.
                if (_revisions == null)
                {
                    // force the current Page
                    WikiControlUtility.Instance().GetCurrentCSContext(this.Page);

                    CommunityServer.Wikis.Components.PageRevisionQuery query = new CommunityServer.Wikis.Components.PageRevisionQuery();

                    Page page = WikiControlUtility.Instance().GetCurrentPage(this);
                    if (page != null)
                    {
                        query.PageID = page.ID;
                    }

                    // Overrides are applied after the context default, so an override's PageID can
                    // point the list at a different page.
                    if (QueryOverrides != null)
                    {
                        QueryOverrides.ApplyQueryOverrides(query);
                    }

                    int totalItems = 0;
                    // use the external query
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _revisions = QueryOverrides.QueryImplementation.GetQueryResults<PageRevision>(query, out totalItems);
                    }
                    // ok, maybe I was told where to get my data
                    else
                    {
                        // The page is looked up again by query.PageID in every case, so this ID,
                        // not the context page object, decides whose revisions are listed.
                        page = CommunityServer.Wikis.Components.Wikis.GetPage(query.PageID);

                        // Paging uses only PageIndex and PageSize. This query has no sort or
                        // reverse settings.
                        PagedSet<PageRevision> items = CommunityServer.Wikis.Components.Wikis.GetPageRevisions(page, query.PageIndex, query.PageSize);

                        _revisions = new List<PageRevision>();
                        foreach (PageRevision r in items.Items)
                            _revisions.Add(r);

                        totalItems = items.TotalItems;
                    }

                    // if the query overrides specify a pager, update it
                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        // Copies the effective index, size and total into the pager so it matches
                        // the data just loaded.
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalItems;
                        QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;

                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _revisions;
            }
            set
            {
                // allows to explicitly a dataSource
                // otherwise uses the queryOverrides
                List<PageRevision> pr = value as List<PageRevision>;
                // An assigned list becomes the data and turns off implicit mode, so pager events
                // stop reloading it.
                if (pr != null)
                {
                    _revisions = pr;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;

                    OnDataPropertyChanged();
                }
                else
                {
                    // Null clears the cache and restores implicit mode. Other types throw
                    // InvalidCastException.
                    if (value == null)
                    {
                        _revisions = null;
                        _isImplicitDataSource = true;

                        OnDataPropertyChanged();

                        RequiresDataBinding = true;
                    }
                    else
                        throw new InvalidCastException(@"DataSource must be a valid List<PageRevision> object");
                }
            }
        }

        /// <summary>
        /// Resetting DataSource forces the next bind to re-run the implicit query.
        /// </summary>
        public override void FlagForDataBinding()
        {
            DataSource = null;
            base.FlagForDataBinding();
        }

        private bool _isImplicitDataSource = true;
        private List<PageRevision> _revisions;
        private PageRevisionQuery _queryOverrides;

        /// <summary>
        /// Reloads only when the data came from the implicit query. Explicit lists are untouched.
        /// </summary>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // only rebind from PageIndexChanged when using implicit Wiki query usage
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, System.Web.UI.IDataItemContainer dataItemContainer)
        {
            if (dataItemContainer.DataItem is PageRevision)
            {
                PageRevision revision = dataItemContainer.DataItem as PageRevision;
                PageRevisionData data = new PageRevisionData();

                data.DataSource = revision;
                // render the User post with the Comment target formatters (as opposed to blog or forum)
                data.Text = revision.RenderedBody(PostTarget.Comment);
                data.LinkTo = PageRevisionLinkTo.Revision;

                listItem.Controls.Add(data);
            }
        }
    }
}
