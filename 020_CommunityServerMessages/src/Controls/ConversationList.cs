/*
 * Lists the current user's conversations as a templated list, loading them lazily on the first
 * read of DataSource. An optional ConversationQuery child can supply sort and paging overrides, a
 * different query implementation and a pager. The getter applies those, fetches the list, then
 * sets up and binds the pager with the total count. Assigning null or calling FlagForDataBinding
 * drops the cached list so the next read runs the query again. A pager page change does this only
 * while the list was not supplied explicitly.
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
	public class ConversationList : PreTemplatedListBase
	{
		private ConversationQuery _queryOverrides;


        [
        Browsable(false),
        DefaultValue(null),
        Description("Overrides from the default implicit query"),
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public virtual ConversationQuery QueryOverrides
        {
			get { return _queryOverrides; }
			// The previous override control is removed before the new one is added, so at most one
			// query control from this property is a child; assigning null only removes it.
			set
			{
				if(_queryOverrides != null)
					this.Controls.Remove(_queryOverrides);
				
				_queryOverrides = value;
				if(_queryOverrides != null)
					this.Controls.Add(_queryOverrides);
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			// Re-adds the query control when the child controls are rebuilt, ahead of the base
			// class's own property controls.
			if(this.QueryOverrides != null)
				this.Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}


        /// <summary>
        /// Gets a value indicating whether to render the component.
        /// </summary>
        /// <value><c>true</c> if component should be rendered; otherwise, <c>false</c>.</value>
        protected override bool AutomatedVisible
        {
            get
            {
				CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(this.Page);
				// Hidden when conversations are switched off for the whole site, before any query
				// runs.
				if (!csContext.SiteSettings.EnableConversations) // feature is turned off at the site level
                    return false;

				// Reading DataSource here runs the lazy query if no list is cached yet.
				if (this.DataSource == null)
					return false;

                return base.AutomatedVisible;
            }
            set { base.AutomatedVisible = value; }
        }

        /// <summary>
        /// True while the list comes from the built-in query; false after an explicit list is
        /// assigned, which stops page changes from querying again.
        /// </summary>
        private bool _isImplicitDataSource = true;

        private List<Conversation> _conversations;


        public override object DataSource
        {
			get
			{
                if (_conversations == null)
                {
                    CSContext cntx = MessagingControlUtility.Instance().GetCurrentCSContext(this.Page);
                    CommunityServer.Messages.ConversationQuery query = new CommunityServer.Messages.ConversationQuery();
                    
                    if(this.QueryOverrides != null)
                        this.QueryOverrides.ApplyQueryOverrides(query);

                    // Set after the overrides are applied, so the query is always scoped to the
                    // current user whatever the overrides contain.
                    query.UserId = cntx.User.UserID;

                    int totalRecords;
                    // A custom query implementation takes precedence; otherwise anonymous users
                    // get an empty list and a total of zero instead of a lookup.
                    if(QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                        _conversations = this.QueryOverrides.QueryImplementation.GetQueryResults<Conversation>(query, out totalRecords);
                    else if (!cntx.User.IsAnonymous)
                    {
                        ConversationCollection convoCollection = Messaging.GetConversationsFor(query);
                        totalRecords = convoCollection.TotalCount;
                        _conversations = new List<Conversation>();
                        foreach (Conversation conversation in convoCollection)
                            _conversations.Add(conversation);
                    }
                    else
                    {
                        totalRecords = 0;
                        _conversations = new List<Conversation>();
                    }

                    if (this.QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        // Page index and size come from the override control itself, not from the
                        // built query, while the total comes from whichever branch above ran.
                        QueryOverrides.Pager.PageIndex = QueryOverrides.PageIndex;
                        QueryOverrides.Pager.PageSize = QueryOverrides.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalRecords;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _conversations;
			}
			set
			{
				// Only a List<Conversation> or null is accepted and any other type throws; both
				// accepted cases ask for rebinding.
				if(value is List<Conversation>)
				{
					this._conversations = value as List<Conversation>;
					_isImplicitDataSource = false;

                    this.RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
				else if(value == null)
				{
					this._conversations = null;
					_isImplicitDataSource = true;

                    this.RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
				else
					throw new InvalidCastException("DataSource must be a valid List<Conversation> object");
			}
		}

		public override void FlagForDataBinding()
		{
			// Clearing DataSource discards the cached list so the next read rebuilds it from the
			// query.
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if(_isImplicitDataSource)
                FlagForDataBinding();
		}

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Items that are not conversations get no default content; a conversation shows its
            // first message's subject, linked to the conversation view.
            Conversation data = dataItemContainer.DataItem as Conversation;
            if (data != null)
            {
                ConversationData conversationData = new ConversationData();
                conversationData.DataSource = data; //this will throw an exception if the right type is not set..not very helpful
                conversationData.Text = data.FirstMessage.Subject;
                conversationData.LinkTo = ConversationLinkTo.View;

                listItem.Controls.Add(conversationData);
            }
        }
    }
}
