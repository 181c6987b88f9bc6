/*
 * Renders the messages of one conversation as a templated list, showing each item through a
 * ConversationMessageData control. Unless a list is assigned, the DataSource getter builds a query
 * from the current conversation and the accessing user. QueryOverrides may then adjust that query
 * or supply its own query implementation; without one, messages load only when the user is a
 * participant. The same getter can mark the conversation read and configures the overrides' pager,
 * whose page-change event clears the cached list so the next bind queries again. Nothing renders
 * when the site disables conversations.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Collections.Generic;

using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Messages.Controls {
	/// <summary>
	/// Displays a list of conversation messages in a conversation.
	/// </summary>
	public class ConversationMessageList : PreTemplatedListBase {

		#region Private Properties

        /// <summary>
        /// Cached result of the DataSource getter; while it is null, the next read rebuilds it from
        /// a query.
        /// </summary>
        private List<ConversationMessage> _messages;

		#endregion

		#region Public Properties

        /// <summary>
        /// Gets and sets whether this control updates the read status of the conversation
        /// when it is bound.
        /// </summary>
        public bool UpdateReadStatus {
            // An unset ViewState entry is null, so the coalesce makes false the default.
            get { return (bool)(this.ViewState["UpdateReadStatus"] ?? false); }
            set { this.ViewState["UpdateReadStatus"] = value; }
        }

		#endregion

        private ConversationMessageQuery _queryOverrides;
        /// <summary>
        /// Overrides from the default implicit query
        /// </summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Description("Overrides from the default implicit query")]
        public virtual ConversationMessageQuery QueryOverrides {
            get { return _queryOverrides; }
            set {
                // The previous overrides control is removed before the new one is added, so only
                // the current QueryOverrides stays among the children.
                if(_queryOverrides != null) {
                    this.Controls.Remove(_queryOverrides);
                }
                _queryOverrides = value;
                if(_queryOverrides != null) {
                    this.Controls.Add(_queryOverrides);
                }
            }
        }

        #region Property Controls Creation
        protected override void AddPropertyControls(bool dataBinding) {
            // Puts the overrides back among the children before the base class adds its own
            // property controls.
            if(QueryOverrides != null) {
                this.Controls.Add(QueryOverrides);
            }
            base.AddPropertyControls(dataBinding);
        }
        #endregion

        #region DataBinding

        /// <summary>
        /// True while the list comes from the getter's own query. It becomes false once a list is
        /// assigned, and that stops pager events from discarding the list.
        /// </summary>
        private bool _isImplicitDataSource = true;

        /// <summary>
        /// Gets and sets the data source used to bind against.
        /// </summary>
		public override object DataSource {
			get {
                // Everything below runs once per cached list; assigning null to DataSource, or
                // calling FlagForDataBinding, resets the cache.
                if(_messages == null) {
                    CSContext context = MessagingControlUtility.Instance().GetCurrentCSContext(Page);

                    CommunityServer.Messages.ConversationMessageQuery query = new CommunityServer.Messages.ConversationMessageQuery();

                    Conversation conversation = MessagingControlUtility.Instance().GetCurrentConversation(this);
                    // With no conversation, ConversationId stays Guid.Empty, so the default lookup
                    // below is skipped and the list ends up empty unless a query implementation
                    // supplies results.
                    if(conversation != null) {
                        query.ConversationId = conversation.Id;
                    }

                    query.UserId = context.User.UserID;

                    // apply query overrides
                    if(QueryOverrides != null) {
                        QueryOverrides.ApplyQueryOverrides(query);
                    }

                    int totalRecords = 0;
                    // A custom query implementation bypasses both the participant check and the
                    // read-status update below.
                    if(QueryOverrides != null && QueryOverrides.HasQueryImplementation) {
                        _messages = QueryOverrides.QueryImplementation.GetQueryResults<ConversationMessage>(query, out totalRecords);
                    } else if(query.ConversationId != Guid.Empty){
                        Conversation currentConversation = Messaging.GetConversation(query.ConversationId);
                        if(currentConversation != null) {
                            bool isAuthorized = false;
                            // Only a user listed in Participants is given messages; anyone else
                            // falls through to the empty-list fallback.
                            foreach(User user in currentConversation.Participants) {
                                if(user.UserID == context.User.UserID) {
                                    isAuthorized = true;
                                    break;
                                }
                            }
                            //Only get messages that the user is allowed to view
                            if(isAuthorized) {
                                // The collection is copied into a List because the cache holds
                                // List<ConversationMessage>. TotalCount, not the number of copied
                                // items, is what feeds the pager.
                                MessageCollection conversations = currentConversation.GetConversationMessages(query);
                                totalRecords = conversations.TotalCount;
                                _messages = new List<ConversationMessage>();
                                foreach(ConversationMessage c in conversations) {
                                    _messages.Add(c);
                                }

                                // check WHO is reading this message before updating
                                if(UpdateReadStatus) {
                                    // The conversation is marked read only when three things hold:
                                    // UpdateReadStatus is on, the user is not yet in
                                    // ParticipantsRead, and at least one message was loaded.
                                    bool hasRead = false;
                                    foreach(User user in currentConversation.ParticipantsRead) {
                                        if(user.UserID == context.User.UserID) {
                                            hasRead = true;
                                            break;
                                        }
                                    }

                                    if(!hasRead && _messages != null && _messages.Count > 0) {
                                        // after we pull the messages for the conversation, mark it as read
                                        // by the accessing user
                                        Messaging.MarkConversationRead(currentConversation.Id, context.User.UserID);
                                    }
                                }
                            }
                        }
                    }

                    // Every path that produced no list (no conversation id, conversation not
                    // found, or user not a participant) falls back to an empty list with zero
                    // records.
                    if(_messages == null) {
                        totalRecords = 0;
                        _messages = new List<ConversationMessage>();
                    }

                    // The pager takes its page index and page size from the overrides and its
                    // total from the query. Its PageIndexChanged handler is attached each time the
                    // list is rebuilt.
                    if(QueryOverrides != null && QueryOverrides.Pager != null) {
                        QueryOverrides.Pager.PageIndex = QueryOverrides.PageIndex;
                        QueryOverrides.Pager.PageSize = QueryOverrides.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalRecords;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }

				return _messages;
			}
			set {
				// Assigning a list marks the source as explicit, so pager events leave it alone.
				// Assigning null returns to the implicit query. Both cases request a rebind, and
				// any other type throws.
				if(value is List<ConversationMessage>) {
					_messages = value as List<ConversationMessage>;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                } else if (value == null) {
                    _messages = null;
                    _isImplicitDataSource = true;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
				} else {
					throw new InvalidCastException("DataSource must be a valid List<ConversationMessage> object");
				}
			}
		}

        /// <summary>
        /// Executed when a pager control raises a page index changed event.
        /// This should only apply if we're using an implicit data source.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e) {
            // An explicitly assigned list survives page changes; only the implicit source is
            // discarded and rebound.
            if(_isImplicitDataSource) {
                FlagForDataBinding();
            }
        }

        public override void FlagForDataBinding() {
            // Assigning null first drops the cached list and restores the implicit source, then
            // the base class flags the rebind.
            this.DataSource = null;
            base.FlagForDataBinding();
        }

        #endregion

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer) {
            // Data items that are not ConversationMessage objects get no default content.
            ConversationMessage conversationMessage = dataItemContainer.DataItem as ConversationMessage;
            if(conversationMessage != null) {
                ConversationMessageData item = new ConversationMessageData();
                item.DataSource = conversationMessage;
                listItem.Controls.Add(item);
            }
        }

        protected override bool AutomatedVisible {
            get {
                // the messaging runtime overrides the value of automated visiblity here
                // no need to even try rendering if conversations are disabled
                if(!MessagingControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.EnableConversations) {
                    return false;
                }
                return base.AutomatedVisible;
            }
            set {
                base.AutomatedVisible = value;
            }
        }
	}
}
