/*
 * Gives the base value-comparison control its Conversation: the assigned one, or else the
 * conversation found in the enclosing data container through the messaging control utility.
 */
using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls {
	/// <summary>
	/// Comparison between Data Binded Property of a Message with a specified value
	/// </summary>
	public class ConversationPropertyValueComparison : PropertyValueComparisonBase {

        private Conversation _conversation;
		
		public override object DataSource {
			get {
                // The lookup is repeated on each read for as long as it keeps returning null.
                if(_conversation == null) {
                    _conversation = MessagingControlUtility.Instance().GetCurrentConversation(this);
                }

                return _conversation;
			}
			set {
				// Anything that is not a Conversation, null included, is rejected with
				// InvalidCastException.
				if( value is Conversation ) {
					_conversation =  value as Conversation;
				}
				else {
					throw new InvalidCastException("DataSource must be a valid Conversation object");
				}
			}
		}
	} 
}
