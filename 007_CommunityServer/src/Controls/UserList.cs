/*
 * Shows users as templated list items, building the list lazily on the first DataSource read. An
 * optional UserQuery child, QueryOverrides, picks the query type and adjusts the query. It may
 * also supply its own query implementation and a pager. Results come from that implementation,
 * from context statistics for active moderators or users, or from a general user search. The pager
 * then receives the index, size and total. An assigned list is used as given, and assigning null
 * returns to the query.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class UserList : PreTemplatedListBase
    {
        #region Private Fields

        private UserQuery _queryOverrides = null;

        #endregion
        #region Property Methods

        [Description("Overrides from the default implicit query"), 
        PersistenceMode(PersistenceMode.InnerProperty), DefaultValue((string)null), Browsable(false)]
        public virtual UserQuery QueryOverrides
        {
            get { return _queryOverrides; }
            // The old override is removed from Controls before replacement, so only one query
            // control stays in the tree.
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

        /// <summary>
        /// Adds QueryOverrides to Controls ahead of the base class's property controls.
        /// </summary>
        protected override void AddPropertyControls(bool dataBinding)
        {
            if(QueryOverrides != null)
                Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        private List<User> _users = null;
        public override object DataSource
        {
            get
            {
                if (_users == null)
                {
                    CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
                    CommunityServer.Components.UserQuery query = new CommunityServer.Components.UserQuery();

                    // Without an override the Default branch runs.
                    UserQueryType queryType = (QueryOverrides == null) ? UserQueryType.Default : QueryOverrides.QueryType;
                    switch (queryType)
                    {
                        case UserQueryType.ActiveModerators:
                            if (QueryOverrides != null)
                                QueryOverrides.ApplyQueryOverrides(query);
                            break;

                        case UserQueryType.ActiveUsers:
                            // The page size starts from MaxTopPostersToDisplay, and the override
                            // may still change it.
                            query.PageSize = context.SiteSettings.MaxTopPostersToDisplay;
                            if (QueryOverrides != null)
                                QueryOverrides.ApplyQueryOverrides(query);
                            break;

                        case UserQueryType.Search:
                            // The fresh query is replaced by one read from the request query
                            // string, and overrides are applied on top.
                            query = CommunityServer.Components.UserQuery.GetUserQueryFromQueryString(this.Page.Request.QueryString);
                            if (QueryOverrides != null)
                                QueryOverrides.ApplyQueryOverrides(query);
                            break;

                        default:
                        {
                            Section section = CSControlUtility.Instance().GetCurrentSection(this);
                            if (section != null)
                            {
                                // Section owners become the username filter. With no owners and an
                                // override lacking both usernames and an implementation, _users is
                                // set to an empty list and the switch is left without applying
                                // overrides.
                                if (section.OwnerArray != null && section.OwnerArray.Length > 0)
                                    query.Usernames = section.OwnerArray;
                                else if (QueryOverrides == null || (String.IsNullOrEmpty(QueryOverrides.Usernames) && QueryOverrides.QueryImplementation == null))
                                {
                                    _users = new List<User>();
                                    break;
                                }
                            }

                            if (QueryOverrides != null)
                                QueryOverrides.ApplyQueryOverrides(query);

                            break;
                        }
                    }

                    int totalRecords = 0;
                    // An override with its own implementation does the fetch and reports the
                    // total, bypassing the type-specific sources.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _users = QueryOverrides.QueryImplementation.GetQueryResults<User>(query, out totalRecords);
                    }
                    else
                    {
                        switch (queryType)
                        {
                            case UserQueryType.ActiveModerators:
                                {
                                    // totalRecords is the unfiltered count, so 40 active
                                    // moderators give a total of 40 whatever Filter keeps.
                                    List<User> moderators = context.Statistics.ActiveModerators;
                                    _users = Users.Filter(moderators, query);
                                    totalRecords = moderators.Count;
                                }
                                break;

                            case UserQueryType.ActiveUsers:
                                {
                                    List<User> activeUsers = context.Statistics.ActiveUsers;
                                    _users = Users.Filter(activeUsers, query);
                                    totalRecords = activeUsers.Count;
                                }
                                break;

                            default:
                                {
                                    UserSet userSet = Users.GetUsers(query, true);
                                    _users = userSet.Users;
                                    totalRecords = userSet.TotalRecords;
                                }
                                break;
                        }
                    }

                    // The pager is synced from the final query values and the fetched total, then
                    // subscribed to page changes and bound.
                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalRecords;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _users;
            }
            set
            {
                // An assigned list switches to explicit mode, so pager changes no longer trigger a
                // new query.
                if (value is List<User>)
                {
                    _users = value as List<User>;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    // Clearing the cache and returning to implicit mode makes the next read run
                    // the query again.
                    _users = null;
                    _isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<User> object");
                }
            }
        }

        /// <summary>
        /// DataSource is cleared first so the following binding fetches afresh.
        /// </summary>
        public override void FlagForDataBinding()
        {
            DataSource = null;
            base.FlagForDataBinding();
        }

        /// <summary>
        /// Only an implicit list is refreshed on a page change; an assigned list stays as given.
        /// </summary>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }

        /// <summary>
        /// Each User item gets a UserData showing the display name linked to the profile. Items
        /// that are not User objects add nothing.
        /// </summary>
        protected override void BindDefaultItemContent(PreTemplatedListBase.ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            User user = dataItemContainer.DataItem as User;
            if (user != null)
            {
                UserData userData = new UserData();
                userData.DataSource = user;
                userData.Text = user.DisplayName;
                userData.LinkTo = UserLinkTo.Profile;
                listItem.Controls.Add(userData);
            }
        }

        /// <summary>
        /// True until a list is assigned through DataSource.
        /// </summary>
        private bool _isImplicitDataSource = true;
    }
}
