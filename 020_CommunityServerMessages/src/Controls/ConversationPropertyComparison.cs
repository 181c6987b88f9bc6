/*
 * Makes comparisons against a conversation's properties. It uses the conversation assigned as
 * DataSource or, if none was assigned, the one that MessagingControlUtility finds for this
 * control, cached after the first lookup. Assigning anything other than a Conversation, null
 * included, throws InvalidCastException.
 */
using System;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
    /// <summary>
    /// A control that makes comparison on a Conversation's property
    /// </summary>
    public class ConversationPropertyComparison : PropertyComparisonBase
    {
        private Conversation _conversation = null;

        /// <summary>
        /// The Conversation instance that should be evaluated against.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_conversation == null)
                {
                    // The lookup repeats on each read for as long as it returns null.
                    _conversation = MessagingControlUtility.Instance().GetCurrentConversation(this);
                }
                return _conversation;
            }
            set
            {
                if (value is Conversation)
                {
                    this._conversation = value as Conversation;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Conversation object");
                }
            }
        }
    }
}
