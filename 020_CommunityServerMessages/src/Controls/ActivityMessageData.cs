/*
 * Renders a property of an activity message, resolving the message lazily from the surrounding
 * controls when none was assigned. Requests for "body" or "formattedbody" are handled here: status
 * messages use the status display format, and other messages use their web-rendered body. Any
 * other property goes to the base class. The control is hidden whenever activity logging is turned
 * off in site settings, and it supplies no hyperlink.
 */
using System;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Messages.Controls
{
	/// <summary>
	/// Formatting control for Activity Message properties
	/// </summary>
	public class ActivityMessageData : ObjectDataBase
    {
		private ActivityMessage _message = null;

		/// <summary>
		/// The ActivityMessage instance that should be used to format properties
		/// </summary>
        public override object DataSource
        {
            get
            {
                if (_message == null)
                {
                    // The message is looked up once and cached, so later reads return the same
                    // message.
                    _message = MessagingControlUtility.Instance().GetCurrentActivityMessage(this);
                }
                return _message;
            }
            set
            {
                // Only ActivityMessage instances are accepted; anything else, including null,
                // throws InvalidCastException.
                if (value is ActivityMessage)
                {
                    this._message = value as ActivityMessage;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid ActivityMessage object");
                }
            }
        }

        #region overrides that handle binding against Message objects

        protected override object GetPropertyValue(string property)
        {
            if (!string.IsNullOrEmpty(property) && DataSource != null)
            {
				ActivityMessage message = DataSource as ActivityMessage;
                // Matching is case-insensitive, so "Body" and "BODY" both take this branch.
                switch(property.ToLower())
                {
					case "formattedbody":
                    case "body":
						// Status messages are shown with the "StatusMessageTimestamp" display
						// format instead of their rendered body.
						if (message.Type != "Status")
							return message.RenderedBody(PostTarget.Web);
						else
							return StatusMessage.GetDisplayFormat(message, "StatusMessageTimestamp");
                }
            }
            return base.GetPropertyValue(property);
        }

        protected override bool AutomatedVisible
        {
            get
            {
                // Turning off activity logging hides the control whatever the base class's own
                // visibility rule says.
                if (MessagingControlUtility.Instance().GetCurrentCSContext(this.Page).SiteSettings.EnableActivityLogging == false)
                    return false;
                else
                    return base.AutomatedVisible;
            }
            set
            {
                base.AutomatedVisible = value;
            }
        }

		protected override HyperLink GetHyperLink()
		{
            return null;
		}
        #endregion
    }
}
