/*
 * Renders a list of a user's favorite content. The DataSource getter builds a
 * FavorableContentQuery on first read, caches the result in _content and sets up any pager found
 * on QueryOverrides. Assigning a list switches the control to explicit data. Assigning null, which
 * FlagForDataBinding does, clears the cache so the next read queries again. A pager page change
 * re-runs the query only for implicit data. Each item is shown through a FavorableContentData
 * whose title links to the content's view.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;

using ControlContainer = CommunityServer.Controls.PreTemplatedListBase.ControlContainer;
using ListItemTemplateListItem = CommunityServer.Controls.PreTemplatedListBase.ListItemTemplateListItem;
using System.ComponentModel;

namespace CommunityServer.Controls
{
    /// <summary>
    /// This control renders out an implicitly queried list of content
    /// </summary>

    public class FavorableContentList : PreTemplatedListBase
    {
        /// <summary>
        /// True while items come from the internal query; false once a list has been assigned to
        /// DataSource, which stops page changes from discarding that list.
        /// </summary>
        private bool _isImplicitDataSource = true;
        /// <summary>
        /// Cached result of the query or the assigned list; null means the next DataSource read
        /// runs the query.
        /// </summary>
        private List<CommunityServer.Components.IFavorableContent> _content = null;
        /// <summary>
        /// Optional settings that pick the query type and paging and can supply a custom query
        /// implementation; it is also kept as a child control.
        /// </summary>
        private FavorableContentQuery _queryOverrides = null;

        /// <summary>
        /// Gets / sets the query overrides for the internal query
        /// </summary>

        [
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty),
        Description("Overrides from the default implicit query"),
        Browsable(false)
        ]
        public virtual FavorableContentQuery QueryOverrides
        {
            get { return _queryOverrides; }
            set
            {
                // The old override control is removed before the new one is added, so at most one
                // instance set through this property sits in Controls.
                if (_queryOverrides != null)
                    Controls.Remove(_queryOverrides);

                _queryOverrides = value;

                if (_queryOverrides != null)
                    Controls.Add(_queryOverrides);
            }
        }

        /// <summary>
        /// Schedules control containers to be added to the control collection during databinding.
        /// </summary>

        protected override void AddPropertyControls(bool dataBinding)
        {
            // The override control is added again ahead of the base class's property controls each
            // time they are added.
            if (QueryOverrides != null)
                Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        /// <summary>
        /// Return implicitly queried data or explicitly assigned data
        /// </summary>

        public override object DataSource
        {
            get
            {
                if (_content == null)
                {
                    CommunityServer.Components.CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
                    CommunityServer.Components.FavorableContentQuery query = new CommunityServer.Components.FavorableContentQuery();

                    // With no overrides the query defaults to CurrentUserFavorites.
                    // AccessingUserFavorites uses the context's User, while CurrentUserFavorites
                    // asks CSControlUtility for the user tied to this control.
                    FavorableContentQueryType queryType = FavorableContentQueryType.CurrentUserFavorites;
                    if (QueryOverrides != null)
                        queryType = QueryOverrides.QueryType;

                    switch (queryType)
                    {
                        case FavorableContentQueryType.AccessingUserFavorites:
                            query.User = csContext.User;
                            break;
                        case FavorableContentQueryType.CurrentUserFavorites:
                            query.User = CSControlUtility.Instance().GetCurrentUser(this);
                            break;
                    }


                    // Runs after the switch, so the overrides receive a query that already carries
                    // the user chosen above.
                    if (QueryOverrides != null)
                    {
                        QueryOverrides.ApplyQueryOverrides(query);
                    }

                    int totalItems;
                    // A custom query implementation takes precedence and skips the user and
                    // sharing check below.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _content = QueryOverrides.QueryImplementation.GetQueryResults<CommunityServer.Components.IFavorableContent>(query, out totalItems);
                    }
                    else if ((query.User != null) && ((query.User.UserID == csContext.User.UserID) || (query.User.EnableFavoriteSharing)))
                    {
                        // Reached only when the query has a user and that user is either the
                        // context's own user or has EnableFavoriteSharing. For example, viewing
                        // another user with sharing off falls to the else branch and yields an
                        // empty list with a total of 0.
                        CommunityServer.Components.PagedSet<CommunityServer.Components.IFavorableContent> results = CommunityServer.Components.AggregateFavorites.GetFavorites(query);
                        totalItems = results.TotalItems;
                        _content = CommunityServer.Components.Globals.MakeList<CommunityServer.Components.IFavorableContent>(results.Items);
                    }
                    else
                    {
                        totalItems = 0;
                        _content = new List<CommunityServer.Components.IFavorableContent>();
                    }

                    // The pager takes its page index and size from the overrides and the total
                    // from this query. It is bound here, so it reflects whichever branch ran
                    // above.
                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        QueryOverrides.Pager.PageIndex = QueryOverrides.PageIndex;
                        QueryOverrides.Pager.PageSize = QueryOverrides.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalItems;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }
                return _content;
            }
            set
            {
                // Only List<IFavorableContent> is accepted as explicit data; null resets to the
                // implicit query, and any other type throws.
                if (value is List<CommunityServer.Components.IFavorableContent>)
                {
                    // explicit data assignment
                    _content = value as List<CommunityServer.Components.IFavorableContent>;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    // return this to default query behaviour
                    _content = null;
                    _isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<IFavorableContent> object");
                }
            }
        }

        /// <summary>
        /// Force this container that it must databind
        /// </summary>

        public override void FlagForDataBinding()
        {
            // Clearing DataSource empties the cache and restores implicit mode before the base
            // class flags rebinding, so the next read queries again.
            this.DataSource = null;
            base.FlagForDataBinding();
        }

        /// <summary>
        /// Event handler for when the pager detects a page change
        /// </summary>

        protected void
        PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // Explicitly assigned data is kept on a page change, since the pager's paging applies
            // only to the internal query.
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }

    
        /// <summary>
        /// Items that are not IFavorableContent get no default content.
        /// </summary>
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            CommunityServer.Components.IFavorableContent favorableContent = dataItemContainer.DataItem as CommunityServer.Components.IFavorableContent;
            if (favorableContent != null)
            {
                FavorableContentData data = new FavorableContentData();
                data.DataSource = favorableContent;
                // The title HTML is produced for PostTarget.Selected, and LinkTo View makes it
                // link to the content.
                data.Text = favorableContent.TitleHtml(CommunityServer.Components.PostTarget.Selected);
                data.LinkTo = ViewableContentLinkTo.View;
                listItem.Controls.Add(data);
            }
        }
    }

}
