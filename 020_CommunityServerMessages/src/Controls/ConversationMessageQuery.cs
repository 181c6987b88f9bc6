/*
 * Lets page markup override paging and filtering on conversation message queries, and compares
 * property values of a conversation message. Each setting is kept in view state.
 * ApplyQueryOverrides copies a setting onto the query only when it was explicitly set, so unset
 * settings leave the query's own values in place. ConversationMessagePropertyValueComparison
 * resolves its message lazily from the surrounding controls unless one is assigned.
 */
using System;

using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	public class ConversationMessageQuery : QueryOverrideBase
	{
		public bool ExcludeMessagesFromAccessingUser
		{
			get
			{
				// An unset value reads as false.
				if (this.ViewState["ExcludeMessagesFromAccessingUser"] != null)
					return (bool)this.ViewState["ExcludeMessagesFromAccessingUser"];
				else
					return false;
			}
			set { this.ViewState["ExcludeMessagesFromAccessingUser"] = value; }
		}

		public Guid ConversationId
		{
			get
			{
				if (this.ViewState["ConversationId"] != null)
					return (Guid)this.ViewState["ConversationId"];
				else
					return Guid.Empty;
			}
			set { this.ViewState["ConversationId"] = value; }
		}

		public SortOrder SortOrder
		{
			get
			{
				if (this.ViewState["SortOrder"] != null)
					return (SortOrder)this.ViewState["SortOrder"];
				else
					return SortOrder.Ascending;
			}
			set { this.ViewState["SortOrder"] = value; }
		}

		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Messages.ConversationMessageQuery messageQuery = baseQuery as CommunityServer.Messages.ConversationMessageQuery;
			// A query of any other type is left unchanged.
			if (messageQuery == null)
				return;

			if (HasPageIndex) { messageQuery.PageIndex = PageIndex; };
			if (HasPageSize) { messageQuery.PageSize = PageSize; };
			// This checks view state rather than the property, because the getter returns false
			// when unset and would otherwise overwrite the query; with nothing set, the query
			// keeps its own ExcludeMessagesFromUser.
			if (this.ViewState["ExcludeMessagesFromAccessingUser"] != null)
				messageQuery.ExcludeMessagesFromUser = ExcludeMessagesFromAccessingUser;

			// As above, the Guid.Empty default is never copied onto the query.
			if (this.ViewState["ConversationId"] != null)
				messageQuery.ConversationId = ConversationId;

			if (this.ViewState["SortOrder"] != null)
				messageQuery.SortOrder = SortOrder;
		}
	}

	public class ConversationMessagePropertyValueComparison : PropertyValueComparisonBase
	{
		ConversationMessage _message = null;

		public override object DataSource
		{
			get
			{
				if (_message == null)
				{
					// The lookup repeats on each read for as long as it returns null.
					_message = MessagingControlUtility.Instance().GetCurrentConversationMessage(this);
				}
				return _message;
			}
			set
			{
				// Anything other than a ConversationMessage, including null, throws
				// InvalidCastException.
				if (value is ConversationMessage)
				{
					this._message = value as ConversationMessage;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ConversationMessage object");
				}
			}
		}
	}
}
