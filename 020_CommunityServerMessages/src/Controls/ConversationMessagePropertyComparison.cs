/*
 * Supplies the ConversationMessage used by the base comparison control. An assigned message wins;
 * otherwise it is looked up from the surrounding data container and cached once found.
 */
using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls {
	/// <summary>
	/// Comparison between Data Binded Property of a Message with a specified value
	/// </summary>
	public class ConversationMessagePropertyComparison : PropertyComparisonBase {

        private ConversationMessage _message;
		
		public override object DataSource {
			get {
                // A null lookup result is not cached, so later reads repeat the lookup.
                if(_message == null) {
                    _message = MessagingControlUtility.Instance().GetCurrentConversationMessage(this);
                }

                return _message;
			}
			set {
				// Null also fails this test, so assigning null throws InvalidCastException.
				if( value is ConversationMessage ) {
					_message =  value as ConversationMessage;
				}
				else {
					throw new InvalidCastException("DataSource must be a valid ConversationMessage object");
				}
			}
		}
	} 
}
