/*
 * Lists the users taking part in the current conversation, built lazily on the first read of
 * DataSource. A ConversationParticipantUserQuery child can supply a custom query implementation,
 * sort and paging values, and a pager. Without an implementation, the participants of the
 * conversation found from this control's context are passed through Users.Filter with the
 * overridden UserQuery. Clearing DataSource, or a pager page change while the list is implicit,
 * makes the next read rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
    public class ConversationParticipantUserList : PreTemplatedListBase
    {
        private ConversationParticipantUserQuery _queryOverrides;


        [
        Description("Overrides from the default implicit query"),
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Browsable(false),
        ]
        public virtual ConversationParticipantUserQuery QueryOverrides
        {
            get { return _queryOverrides; }
            // Only one query control from this property stays among the children; the old one is
            // removed before the new one is added.
            set
            {
                if (_queryOverrides != null)
                    Controls.Remove(_queryOverrides);
                _queryOverrides = value;
				if(_queryOverrides != null)
					Controls.Add(_queryOverrides);
			}
        }

		protected override void AddPropertyControls(bool dataBinding)
        {
            if (QueryOverrides != null)
                Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

		private bool _isImplicitDataSource = true;

        private List<User> _users;

        public override object DataSource
        {
			get
			{
                if (_users == null)
                {
                    CSContext cntx = CSControlUtility.Instance().GetCurrentCSContext(Page);
                    CommunityServer.Components.UserQuery query = new CommunityServer.Components.UserQuery();
                    
                    if(QueryOverrides != null)
                        QueryOverrides.ApplyQueryOverrides(query);

 
                    int totalRecords;
                    // A custom implementation replaces the participant lookup entirely.
                    if(QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                        _users = QueryOverrides.QueryImplementation.GetQueryResults<User>(query, out totalRecords);
                        
                    else
					{
                        List<User> allUsers = new List<User>();
                        
                        Conversation conversation = MessagingControlUtility.Instance().GetCurrentConversation(this);

						allUsers = new List<User>();
                        // No current conversation, or one without participants, yields an empty
                        // list rather than an error.
                        if (conversation != null && conversation.Participants != null)
						{
                            foreach (User participant in conversation.Participants)
								allUsers.Add(participant);
						}
						
						_users = Users.Filter(allUsers, query);
						// The total is the participant count before filtering; with 5 participants
						// the pager is told 5 records, whatever Filter returns.
						totalRecords = allUsers.Count;
					}
					

					if(QueryOverrides != null)
					{
						if(QueryOverrides.Pager != null)
						{
							// Paging values come from the query after the overrides were applied,
							// so the pager sees the same index and size that Filter was given.
							QueryOverrides.Pager.PageIndex = query.PageIndex;
							QueryOverrides.Pager.PageSize = query.PageSize;
							QueryOverrides.Pager.TotalRecords = totalRecords;
							QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
							QueryOverrides.Pager.DataBind();
						}
					}
                }

                return _users;
			}
			set
			{
                // Accepts only a List<User> or null, and anything else throws
                // InvalidCastException; null returns the control to the implicit participant
                // query.
                if (value is List<User>)
				{
                    _users = value as List<User>;
					_isImplicitDataSource = false;

                    this.RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
				else if(value == null)
				{
                    _users = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
                    this.RequiresDataBinding = true;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid List<User> object");
			}
		}

		public override void FlagForDataBinding()
		{
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// A list that was assigned explicitly is not queried again on a page change.
			if(_isImplicitDataSource)
                FlagForDataBinding();
		}

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Items that are not users are skipped; each user shows the display name, linked to
            // the profile.
            User data = dataItemContainer.DataItem as User;
            if (data != null)
            {
                UserData conversationData = new UserData();
                conversationData.DataSource = data; //this will throw an exception if the right type is not set..not very helpful
                conversationData.Text = data.DisplayName;
                conversationData.LinkTo = UserLinkTo.Profile;
                listItem.Controls.Add(conversationData);
            }
        }
    }
}
