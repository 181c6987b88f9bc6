using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Collections.Generic;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// The <b>%HubPageList</b> displays a list of HubPages of the current Hub.
    /// </summary>
    public class HubPageList : PreTemplatedListBase
    {
        /// <summary>
        /// Kept as a child control so it takes part in the control tree and lifecycle.
        /// </summary>
        private HubPageQuery _queryOverrides;
        private List<HubPage> _pages;
        /// <summary>
        /// True until a list is assigned; paging only rebinds when the pages come from the implicit
        /// query.
        /// </summary>
        private bool _isImplicitDataSource = true;

        /// <summary>
        /// Gets or sets overrides for the data that will be queried while building this list.
        /// </summary>
        /// <value>The query overrides.</value>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue((string) null), System.ComponentModel.Description("Overrides from the default implicit query"), PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual HubPageQuery QueryOverrides
        {
            get {return _queryOverrides;}
            set
            {
                // The previous overrides control is removed so it is never left in Controls twice.
                if(_queryOverrides != null)
                {
                    Controls.Remove(_queryOverrides);
                }
                _queryOverrides = value;
                if(_queryOverrides != null)
                {
                    Controls.Add(_queryOverrides);
                }
            }
        }

        /// <summary>
        /// Adds property controls to thes control's Controls collection.
        /// </summary>
        /// <param name="dataBinding">Whether data binding is occurring.</param>
        protected override void AddPropertyControls(bool dataBinding)
        {
            if(QueryOverrides != null)
            {
                Controls.Add(QueryOverrides);
            }

            base.AddPropertyControls(dataBinding);
        }

        /// <summary>
        /// Gets or sets the DataSource of the control. Rarely is this property set directly. By default (if not set manually), 
        /// the datasource is determined by querary overrides (if provided) or the controls default implicit implementation.
        /// </summary>
        public override object DataSource
        {
            get
            {
                // The query runs once and is cached until DataSource is set to null.
                if (_pages == null)
                {
                    // Need a CSContext
                    CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);

                    // Base currently-viewing hub query
                    HubThreadQuery query = new HubThreadQuery();
                    Hub currentHub = HubControlUtility.Instance().GetCurrentHub(this);
                    if (currentHub != null)
                    {
                        // Without a current hub SectionID is left at its default, so the query is
                        // not limited to one hub.
                        query.SectionID = currentHub.SectionID;
                    }
                    query.PageIndex = 0;
                    // Defaults are page 0 with 20 items; overrides applied next may replace them.
                    query.PageSize = 20;

                    if (QueryOverrides != null)
                    {
                        QueryOverrides.ApplyQueryOverrides(query);
                    }

                    //note there is no current Tag control so check whats in the querystring.
                    string[] tags = HubControlUtility.Instance().GetCurrentTags(this);
                    // Querystring tags are applied after the overrides, so they win over any tags
                    // set there.
                    if (tags != null)
                    {
                        query.Tags = tags;
                    }

                    int totalRecords;
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _pages = QueryOverrides.QueryImplementation.GetQueryResults<HubPage>(query, out totalRecords);
                    }
                    else
                    {
                        // With pages disabled site-wide the list is empty and the total is 0.
                        _pages = new List<HubPage>();
                        totalRecords = 0;

                        if (HubConfiguration.Instance().EnablePages)
                        {
                            ThreadSet pages = HubPages.GetHubPages(query, true);
                            foreach (HubPage page in pages.Threads)
                            {
                                _pages.Add(page);
                            }
                            totalRecords = pages.TotalRecords;
                        }
                    }

                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        // The pager gets the final page index and size, so overrides that change
                        // them show correctly.
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalRecords;
                        // Runs each time the cache is rebuilt, so the handler can be attached more
                        // than once in a request.
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _pages;
            }

            set
            {
                if (value is List<HubPage>)
                {
                    _pages = value as List<HubPage>;
                    // An explicit list turns off automatic rebinding on page change.
                    this._isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    _pages = null;
                    this._isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<HubPage> object");
                }
            }
        }

        /// <summary>
        /// Overrides, then calls the base DataBind.
        /// </summary>
        public override void FlagForDataBinding()
        {
            // Clearing the cache makes the next DataSource read run the query again, for example
            // with a new page index.
            DataSource = null;
            base.FlagForDataBinding();
        }

        /// <summary>
        /// Handles the PageIndexChanged event of the Pager object
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Event arguments.</param>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            if (this._isImplicitDataSource)
            {
                FlagForDataBinding();
            }
        }

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            HubPage page = dataItemContainer.DataItem as HubPage;
            if(page != null)
            {
                HubPageData pageData = new HubPageData();
                pageData.DataSource = page;
                pageData.Text = page.Subject;
                pageData.LinkTo = HubPageLinkTo.ViewPage;
                listItem.Controls.Add(pageData);
            }
        }
    }
}
