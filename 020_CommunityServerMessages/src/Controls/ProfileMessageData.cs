/*
 * Renders a property of a profile message and can wrap it in a link chosen by LinkTo. The message
 * comes from DataSource or, if none was assigned, from MessagingControlUtility, cached after the
 * first lookup. "body" and "formattedbody" return the web-rendered body, and other properties go
 * to the base class. GetHyperLink builds either an edit link that opens a modal editor or a view
 * link whose target depends on whether the author posted on their own profile.
 */
using System;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Messages.Controls
{
	/// <summary>
	/// Formatting control for Profile Message properties
	/// </summary>
	public class ProfileMessageData : ObjectDataBase
	{
		private ProfileMessage _message = null;

		/// <summary>
		/// The Message instance that should be used to format properties
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_message == null)
				{
					_message = MessagingControlUtility.Instance().GetCurrentProfileMessage(this);
				}
				return _message;
			}
			set
			{
				if (value is ProfileMessage)
				{
					this._message = value as ProfileMessage;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ProfileMessage object");
				}
			}
		}

		public ProfileMessageLinkTo LinkTo
		{
			// Defaults to Nothing, which produces no link.
			get { return (this.ViewState["LinkTo"] == null) ? ProfileMessageLinkTo.Nothing : (ProfileMessageLinkTo)this.ViewState["LinkTo"]; }
			set { this.ViewState["LinkTo"] = value; }
		}

		#region overrides that handle binding against Message objects

		protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property) && DataSource != null)
			{
				ProfileMessage message = DataSource as ProfileMessage;
				// Case-insensitive, so "Body" also takes this branch.
				switch(property.ToLower())
				{
					case "formattedbody":
					case "body":
						return message.RenderedBody(PostTarget.Web);
				}
			}
			return base.GetPropertyValue(property);
		}

		protected override HyperLink GetHyperLink()
		{
			HyperLink myLink = null;
			if (LinkTo != ProfileMessageLinkTo.Nothing)
			{
				ProfileMessage message = DataSource as ProfileMessage;
                CSContext context = MessagingControlUtility.Instance().GetCurrentCSContext(this.Page);

				if (message != null)
				{
					switch (LinkTo)
					{
						case ProfileMessageLinkTo.Edit:
                            // Editing requires IgnoreLinkPermissions, or a viewer who wrote the
                            // message on their own profile; a comment left on someone else's
                            // profile does not qualify, even for its author.
                            if (IgnoreLinkPermissions || (context.User.UserID == message.Author.UserID && message.Recipient.UserID == message.Author.UserID))
                            {
                                myLink = new HyperLink();
                                // The link target goes nowhere; the onclick handler opens the
                                // editor in a 550 by 300 modal.
                                myLink.NavigateUrl = "#";
                                myLink.Attributes["onclick"] = ModalHelper.BuildHandler(this.Page, SiteUrls.Instance().UserEditProfileMessage(context.User.UserID, message.Id), 550, 300, "null", true);
                            }
                            else
                            {
                                // Hides the whole control when the viewer may not edit, instead of
                                // showing the text without a link.
                                AutomatedVisible = false;
                            }
							break;
						case ProfileMessageLinkTo.View:
							// A message posted on the author's own profile links to that user's
							// announcements page; a message posted on another user's profile links
							// to the recipient's comment page.
							if (message.Recipient.UserID == message.Author.UserID)
							{
								myLink = new HyperLink();
								myLink.NavigateUrl = SiteUrls.Instance().UserAnnouncements(message.Recipient.Username, message.Id);
							}
							else
							{
								myLink = new HyperLink();
								myLink.NavigateUrl = SiteUrls.Instance().UserComment(message.Recipient.Username, message.Id);
							}
							break;
					}
				}
			}
			return myLink;
		}
		#endregion
	}
}
