using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	/// <summary>
	/// Exposes a conversation message for templates; hidden entirely when the site disables
	/// conversations.
	/// </summary>
	public class ConversationMessageData : ObjectDataBase
	{
		ConversationMessage _message = null;

		protected override bool AutomatedVisible
		{
			get {
				// if conversations are disabled, then don't allow this control to render
				CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);
				if (csContext.SiteSettings.EnableConversations == false)
					return false;

				return base.AutomatedVisible;
			}
			set { base.AutomatedVisible = value; }
		}

		protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property) && DataSource != null)
			{
				ConversationMessage message = DataSource as ConversationMessage;
				// Both "body" and "formattedbody" return the web-rendered body; other names fall
				// back to the base lookup.
				switch (property.ToLower())
				{
					case "formattedbody":
					// DataSource is non-null here but may not be a ConversationMessage, in which
					// case message is null.
					case "body":{ return message.RenderedBody(PostTarget.Web); }
				}
			}
			return base.GetPropertyValue(property);
		}

		/// <summary>
		/// Get/Set the DataSource as a ConversationMessage object
		/// </summary>
		/// <remarks>
		/// If not set, the data source will be retrieved from the post params.
		/// </remarks>
		public override object DataSource
		{
			get
			{
				// Resolved from the request once and cached for the control's lifetime.
				if (_message == null)
				{
					_message = MessagingControlUtility.Instance().GetCurrentConversationMessage(this);
				}
				return _message;
			}

			set
			{
				// Null is not accepted and throws like any other wrong type.
				if (value is ConversationMessage)
				{
					_message = value as ConversationMessage;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ConversationMessage object");
				}
			}
		}

		protected override HyperLink GetHyperLink()
		{
			return null;
		}
	}
}
