using System;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls {
	/// <summary>
	/// Displays values for a single message
	/// </summary>
	public class StatusMessageData : ObjectDataBase {

		private StatusMessage _message;

		protected override object GetPropertyValue(string property) {
			if(!string.IsNullOrEmpty(property) && DataSource != null) {
				StatusMessage message = DataSource as StatusMessage;

				// Both names return the raw Body unchanged; no further formatting is applied here.
				switch(property.ToLower()) {
                    case "formattedbody":
					case "body":
						return message.Body;
				}
			}

			return base.GetPropertyValue(property);
		}

		/// <summary>
		///  StatusMessage objects do not have a url view, 
		///  but there may be cases where you'd like to render
		///  a USER's url event though you're using the user's status message.
		/// </summary>
		/// <returns></returns>
		protected override System.Web.UI.WebControls.HyperLink GetHyperLink() {
			// Returning null suppresses the link, since a status message has no page of its own.
			return null;
		}

        public bool UseAccessingUser
        {
            get
            {
                object v = this.ViewState["UseAccessingUser"];
                // Reads false until the flag is set, so the container and page lookup is the
                // default.
                return v != null && (bool)v;
            }
            set
            {
                this.ViewState["UseAccessingUser"] = value;
            }
        }
		

		public override object DataSource {
			get {
				if(_message == null) {
					// A null result is not cached, so the lookup runs again on each get.
					_message = MessagingControlUtility.Instance().GetCurrentStatusMessage(this, UseAccessingUser);
				}

				return _message;
			}
			set {
				if(value is StatusMessage) {
					_message = value as StatusMessage;
				} else {
					throw new InvalidCastException("DataSource must be a valid StatusMessage object");
				}
			}
		}
	}
}
