/*
 * Supplies the ActivityMessage that the base comparison control tests against: either one assigned
 * through DataSource or, if none, the one found in the surrounding data container.
 */
using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls {
	/// <summary>
	/// Comparison between Data Binded Property of a Message with a specified value
	/// </summary>
	public class ActivityMessagePropertyComparison : PropertyComparisonBase {

        private ActivityMessage _message;
		
		public override object DataSource {
			get {
                // A null lookup result is not cached, so the lookup runs again on the next read.
                if(_message == null) {
                    _message = MessagingControlUtility.Instance().GetCurrentActivityMessage(this);
                }

                return _message;
			}
			set {
				// Null fails this type test too, so the setter throws rather than clearing the
				// cached message.
				if( value is ActivityMessage ) {
					_message =  value as ActivityMessage;
				}
				else {
					throw new InvalidCastException("DataSource must be a valid ActivityMessage object");
				}
			}
		}
	} 
}
