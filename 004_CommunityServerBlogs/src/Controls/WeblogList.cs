/*
 * Renders a list of weblogs, built from an implicit query shaped by the current group and weblog
 * unless an explicit List<Section> is assigned. An optional SectionQuery child can adjust the
 * query, replace how it is run and drive a pager. A page change clears the cached list so the next
 * DataSource read rebuilds it. Without a template, each weblog item renders as a WeblogData link
 * to its home page.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using SectionQuery = CommunityServer.Controls.SectionQuery;
using CommunityServer.Blogs.Components;
using System.Web.UI.WebControls;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// Renders a weblog list.
    /// </summary>
    public class WeblogList : PreTemplatedListBase
    {
        /// <summary>
        /// This value is also held in Controls, so it belongs to this control's child tree.
        /// </summary>
        private SectionQuery _queryOverrides;

        [System.ComponentModel.Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Overrides from the default implicit query")]
        public virtual SectionQuery QueryOverrides
        {
            get
            {
                return _queryOverrides;
            }
            set
            {
                // The previous overrides control is removed before the new one is stored, so this
                // setter leaves at most one of them in Controls.
                if (_queryOverrides != null)
                    this.Controls.Remove(_queryOverrides);

                _queryOverrides = value;

                if (_queryOverrides != null)
                    this.Controls.Add(_queryOverrides);
            }
        }

        protected override void AddPropertyControls(bool dataBinding)
        {
            if (QueryOverrides != null)
            {
                // The overrides are added again each time property controls are built, ahead of
                // the base class's own step.
                Controls.Add(QueryOverrides);
            }

            base.AddPropertyControls(dataBinding);
        }

        private List<Section> _sections;
        /// <summary>
        /// True while the list comes from the implicit query; assigning a list turns it false so
        /// that paging does not discard that list.
        /// </summary>
        private bool _isImplicitDataSource = true;

        public override object DataSource
        {
            get
            {
                if (_sections == null)
                {
                    CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

                    // Create an implict query
                    CommunityServer.Components.SectionQuery query = new CommunityServer.Components.SectionQuery();
                    query.ApplicationType = ApplicationType.Weblog;

                    // The group and the current weblog narrow the implicit query; a weblog narrows
                    // it to that one section.
                    Group group = WeblogControlUtility.Instance().GetCurrentGroup(this);
                    if (group != null)
                    {
                        query.GroupID = group.GroupID;
                    }

                    Weblog hub_blog_check = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                    if (hub_blog_check != null)
                    {
                        query.SectionID = hub_blog_check.SectionID;
                    }
                    else if (WeblogControlUtility.Instance().GetCurrentHub(this) != null)
                    {
                        // A hub with no weblog yields an empty list, and this returns before the
                        // overrides and pager setup run.
                        _sections = new List<Section>();
                        return _sections;
                    }

                    // Let the overrides do their thing
                    if (QueryOverrides != null)
                    {
                        // Overrides act on the query after the context filters are set, so any
                        // value they assign replaces the filter.
                        QueryOverrides.ApplyQueryOverrides(query);
                    }

                    int totalRecords;
                    // A query implementation supplied by the overrides replaces
                    // Weblogs.GetWeblogs; both paths set totalRecords for the pager.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _sections = QueryOverrides.QueryImplementation.GetQueryResults<Section>(query, out totalRecords);
                    }
                    else
                    {
                        PagedSet<Weblog> weblogList = Weblogs.GetWeblogs(query, csContext, true, false);
                        _sections = new List<Section>();
                        foreach (Weblog weblog in weblogList.Items)
                        {
                            _sections.Add(weblog);
                        }
                        totalRecords = weblogList.TotalItems;
                    }

                    // Setup the pagination
                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        // The pager gets the query's final page index and size, after overrides,
                        // plus the total from whichever query ran.
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalRecords;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _sections;
            }
            set
            {
                // Assigning a list makes it explicit and marks the control for rebinding;
                // assigning null restores the implicit query for the next read; any other value
                // throws.
                if (value is List<Section>)
                {
                    _sections = value as List<Section>;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;

                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    // Restore the implict default
                    _sections = null;
                    _isImplicitDataSource = true;

                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<Section> object");
                }
            }
        }

        public override void FlagForDataBinding()
        {
            // The data source is cleared first so that the next read reruns the implicit query.
            this.DataSource = null;
            base.FlagForDataBinding();
        }

        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // An explicitly assigned list is kept on a page change; only an implicit list is
            // discarded and rebuilt.
            if (_isImplicitDataSource)
            {
                FlagForDataBinding();
            }
        }

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Items that are not Weblog instances get no default content.
            Weblog weblog = dataItemContainer.DataItem as Weblog;

            if (weblog != null)
            {
                WeblogData data = new WeblogData();
                data.DataSource = weblog;
                data.Text = weblog.Name;
                // Each item shows the weblog's name as a link to its home page.
                data.LinkTo = WeblogLinkTo.HomePage;
                listItem.Controls.Add(data);
            }
        }

    }
}
