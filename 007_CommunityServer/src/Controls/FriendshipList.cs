/*
 * Lists friendships, built by default from a FriendshipQuery whose RequestorUserId is the current
 * user in the context. QueryOverrides may adjust the query and either supply a custom query
 * implementation or choose a FriendshipQueryType. The type sets the friendship state and, for
 * pending requests, the direction; without overrides the list asks for approved friendships. The
 * DataSource getter caches the collection and feeds its total count to an optional pager.
 * FlagForDataBinding or a page change clears the cache so the next read queries again. Each item
 * is shown as FriendshipData labelled with the requestor's display name.
 */
using System;
using System.Web.UI;
using CommunityServer;
using CommunityServer.Components;
using System.ComponentModel;
using System.Collections.Generic;

namespace CommunityServer.Controls
{
	public class FriendshipList : PreTemplatedListBase
	{
        private FriendshipQuery _queryOverrides;
        private FriendshipCollection _friends;
        /// <summary>
        /// True while the collection comes from the built-in query, and false after a collection
        /// has been assigned.
        /// </summary>
        private bool _isImplicitDataSource = true;

        #region Properties

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Overrides from the default implicit query")]
        [DefaultValue(null)]
        public virtual FriendshipQuery QueryOverrides
        {
            get { return _queryOverrides; }
            // Only the current overrides object remains among the child controls.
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

        protected override void AddPropertyControls(Boolean dataBinding)
        {
            if (QueryOverrides != null)
                Controls.Add(QueryOverrides);
            base.AddPropertyControls(dataBinding);
        }

        #region IWrappedRepeater

        public override Object DataSource
        {
            get
            {
                if (_friends == null)
                {
                    CommunityServer.Components.FriendshipQuery query = new CommunityServer.Components.FriendshipQuery();
                    User user = CSControlUtility.Instance().GetCurrentUser(this);
                    // With no current user the requestor stays unset. Unless the overrides then
                    // set a user ID, the result is an empty collection.
                    if (user != null)
                        query.RequestorUserId = user.UserID;

                    // Overrides run after the default requestor is set, so they can replace it or
                    // add a requestee.
                    if (QueryOverrides != null)
                        QueryOverrides.ApplyQueryOverrides(query);

                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _friends = new FriendshipCollection();
                        int totalRecords = 0;
                        // Results are copied into a FriendshipCollection so that both paths hand
                        // back the same type. TotalCount comes from the out value, not from the
                        // length of the list.
                        List<Friendship> results = QueryOverrides.QueryImplementation.GetQueryResults<Friendship>(query, out totalRecords);
                        _friends.TotalCount = totalRecords;
                        // A null result gives an empty collection that still carries the reported
                        // total.
                        if (results != null)
                        {
                            foreach (Friendship friendship in results)
                                _friends.Add(friendship);
                        }
                    }
                    else
                    {
                        // Without overrides this defaults to ApprovedForAccessingUser.
                        var queryType = QueryOverrides == null ? FriendshipQueryType.ApprovedForAccessingUser : QueryOverrides.QueryType;

                        // Example: with no current user and overrides that leave both IDs at 0,
                        // the query is skipped and an empty collection is bound.
                        if (query.RequesteeUserId > 0 || query.RequestorUserId > 0)
                        {

                            // The CurrentUser, AccessingUser and plain variants of each group take
                            // the same path here. Only the state and, for pending requests, the
                            // direction passed to GetFriendships differ.
                            switch (queryType)
                            {
                                case FriendshipQueryType.AllStatusesForCurrentUser:
                                case FriendshipQueryType.AllStatusesForAccessingUser:
                                case FriendshipQueryType.AllStatuses:
                                    query.State = FriendshipState.AllStatuses;
                                    _friends = Friendships.GetFriendships(query);
                                    break;

                                case FriendshipQueryType.ApprovedForCurrentUser:
                                case FriendshipQueryType.ApprovedForAccessingUser:
                                case FriendshipQueryType.Approved:
                                    query.State = FriendshipState.Approved;
                                    _friends = Friendships.GetFriendships(query);
                                    break;

                                case FriendshipQueryType.PendingFromCurrentUser:
                                case FriendshipQueryType.PendingFromAccessingUser:
                                case FriendshipQueryType.Pending:
                                    query.State = FriendshipState.Pending;
                                    // PendingFrom types and Pending ask for Outgoing pending
                                    // requests; the PendingTo types below ask for Incoming ones.
                                    _friends = Friendships.GetFriendships(query, PendingRequestType.Outgoing);
                                    break;

                                case FriendshipQueryType.PendingToCurrentUser:
                                case FriendshipQueryType.PendingToAccessingUser:
                                    query.State = FriendshipState.Pending;
                                    _friends = Friendships.GetFriendships(query, PendingRequestType.Incoming);
                                    break;
                                    
                            }
                        }
                        else
                        {
                            _friends = new FriendshipCollection();
                        }
                    }
                    
                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        // The pager total comes from the collection's TotalCount, which the
                        // custom-implementation path sets from the out value.
                        QueryOverrides.Pager.TotalRecords = _friends.TotalCount;
                        QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
                        QueryOverrides.Pager.DataBind();
                    }

                }
                return _friends;
            }
            set
            {
                if (value is FriendshipCollection)
                {
                    _friends = value as FriendshipCollection;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    // Clearing restores the implicit flag so the next read rebuilds the query.
                    _friends = null;
                    _isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid FriendshipCollection object");
            }
        }

        public override void FlagForDataBinding()
        {
            DataSource = null;
            base.FlagForDataBinding();
        }

        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // An assigned collection is left as is on page changes, because there is no query to
            // run again.
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            Friendship friend = dataItemContainer.DataItem as Friendship;
            if (friend != null)
            {
                FriendshipData data = new FriendshipData();
                data.DataSource = friend;
                // The label is the requestor's display name whichever side the current user is on.
                data.Text = friend.Requestor.DisplayName;
                
                listItem.Controls.Add(data);
            }
        }

        #endregion
    }
}
