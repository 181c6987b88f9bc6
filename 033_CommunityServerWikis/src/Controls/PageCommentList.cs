/*
 * Repeater that lists the comments on a wiki page. Unless a list is assigned explicitly, the
 * DataSource getter builds a PageCommentQuery from the current wiki and page and lets
 * QueryOverrides adjust it. It then fetches results from an external implementation or from
 * Wikis.GetPageComments, caches them, and pushes the paging figures to the override's pager. A
 * pager page change clears the cache and rebinds only while the data source is implicit. Each
 * comment is rendered through a PageCommentData control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
	/// Specialized PreTemplatedWrappedRepeater for managing page comments
	/// </summary>
	public class PageCommentList : PreTemplatedListBase
	{
        #region Properties

        [DefaultValue(null),
        Description("Overrides from the default implicit query"),
        Browsable(false),
        System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty)]
        public virtual PageCommentQuery QueryOverrides
        {
            get { return _queryOverrides; }
            // Swaps the child control so that only the current override object sits in Controls. A
            // null value simply removes the old one.
            set
            {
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
            // Re-adds the override as a child on every AddPropertyControls pass, before the base
            // adds its own controls.
            if (QueryOverrides != null)
                Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        #endregion

        /// <summary>
        /// Gets or sets the PageCommentList's data source as a List&lt;PageComment&gt;
        /// </summary>
        /// <exception cref="InvalidCastException">Cannot cast the value assigned to this property to List&lt;PageComment&gt;</exception>
        public override object DataSource
        {
            get
            {
                // A null _comments means "not loaded yet". The result stays cached until
                // DataSource is set to null, either directly or through FlagForDataBinding.
                if (_comments == null)
                {
                    // force the current Page
                    WikiControlUtility.Instance().GetCurrentCSContext(this.Page);

                    CommunityServer.Wikis.Components.PageCommentQuery query = new CommunityServer.Wikis.Components.PageCommentQuery();

                    // determine WikiID
                    Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
                    if (wiki != null)
                    {
                        query.WikiID = wiki.ID;
                    }

                    Page page = WikiControlUtility.Instance().GetCurrentPage(this);
                    if (page != null)
                    {
                        query.PageID = page.ID;
                    }

                    // Overrides are applied after the wiki and page defaults, so any value set on
                    // QueryOverrides wins over the current context.
                    if (QueryOverrides != null)
                    {
                        QueryOverrides.ApplyQueryOverrides(query);
                    }

                    int totalItems = 0;
                    // use the external query
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        // Results from an external implementation are used as returned.
                        // ReverseOrder and the page lookup below do not apply to them.
                        _comments = QueryOverrides.QueryImplementation.GetQueryResults<PageComment>(query, out totalItems);
                    }
                    // ok, maybe I was told where to get my data
                    else
                    {
                        if (query.WikiID > 0)
                        {
                            wiki = CommunityServer.Wikis.Components.Wikis.GetWiki(query.WikiID);
                        }

                        // When PageID is set, whether from context or an override, the page is
                        // loaded by that ID. If no page resolves, pageId stays 0 and that value is
                        // what GetPageComments receives.
                        if (query.PageID > 0)
                        {
                            page = CommunityServer.Wikis.Components.Wikis.GetPage(query.PageID);
                        }

                        int pageId = page != null ? page.ID : 0;

                        PagedSet<PageComment> comments = CommunityServer.Wikis.Components.Wikis.GetPageComments(pageId, query.PageIndex, query.PageSize, query.SortBy, query.SortOrder);

                        _comments = new List<PageComment>();
                        foreach (PageComment pageComment in comments.Items)
                            _comments.Add(pageComment);

                        // Only the fetched page of results is reversed. With PageSize 10, items
                        // ranked 1–10 become 10–1; nothing is fetched from the other end of the
                        // set.
                        if (query.ReverseOrder)
                            _comments.Reverse();

                        totalItems = comments.TotalItems;
                    }

                    // if the query overrides specify a pager, update it
                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        // The pager receives the index and size actually used by the query plus
                        // the total count, so it reflects this result set.
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalItems;
                        QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;

                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _comments;
            }
            set
            {
                // allows to explicitly a dataSource
                // otherwise uses the queryOverrides
                List<PageComment> fc = value as List<PageComment>;
                // An explicit list replaces the cached data and switches off implicit mode, so
                // later pager events no longer trigger a reload.
                if (fc != null)
                {
                    _comments = fc;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;

                    OnDataPropertyChanged();
                }
                else
                {
                    // Null returns to implicit mode. The next get rebuilds the query. Any other
                    // type is rejected with InvalidCastException.
                    if (value == null)
                    {
                        _comments = null;
                        _isImplicitDataSource = true;

                        OnDataPropertyChanged();

                        RequiresDataBinding = true;
                    }
                    else
                        throw new InvalidCastException(@"DataSource must be a valid List<PageComment> object");

                }
            }
        }

        /// <summary>
        /// Clears the cache first, so binding re-runs the implicit query instead of reusing the old
        /// list.
        /// </summary>
        public override void FlagForDataBinding()
        {
            DataSource = null;
            base.FlagForDataBinding();
        }

        private bool _isImplicitDataSource = true;
        private List<PageComment> _comments;
        private PageCommentQuery _queryOverrides;

        /// <summary>
        /// Explicit lists are left alone here. Only implicitly queried data is reloaded for the new
        /// page index.
        /// </summary>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // only rebind from PageIndexChanged when using implicit Wiki query usage
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, System.Web.UI.IDataItemContainer dataItemContainer)
        {
            if (dataItemContainer.DataItem is PageComment)
            {
                PageComment comment = dataItemContainer.DataItem as PageComment;
                PageCommentData data = new PageCommentData();

                data.DataSource = comment;
                // render the User post with the Comment target formatters (as opposed to blog or forum)
                data.Text = comment.RenderedBody(PostTarget.Comment);
                data.LinkTo = PageCommentLinkTo.Comment;

                listItem.Controls.Add(data);
            }
        }
    }
}
