using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;

using Valbeto.Components;
using CommunityServer.Components;


namespace CommunityServer.Messages.Controls
{
	public class ConversationData : ObjectDataBase
	{
		private Conversation _conversation;

		/// <summary>
		/// Builds a reply or view link for the conversation, depending on <see cref="LinkTo"/>.
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			// Stays null, so no link is rendered, when LinkTo is Nothing, conversations are
			// disabled, or no Conversation is available.
			HyperLink link = null;
			if (LinkTo != ConversationLinkTo.Nothing)
			{
				var conversation = DataSource as Conversation;
				CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);
				if (csContext.SiteSettings.EnableConversations && conversation != null)
				{
					switch (LinkTo)
					{
						case ConversationLinkTo.Reply:
							link = new HyperLink();
							// "#" keeps the browser on the page; the onclick handler opens the
							// reply form in a 550 by 300 modal.
							link.NavigateUrl = "#";
							link.Attributes["onclick"] = ModalHelper.BuildHandler(
								Page, 
								SiteUrls.Instance().CreateEditConversation(csContext.User.UserID, conversation.Id), 
								550, 
								300, 
								"null",
								true);
							break;
						case ConversationLinkTo.View:
							link = new HyperLink();
							link.NavigateUrl = SiteUrls.Instance().ViewConversation(conversation.Id);
							break;
					}
				}
			}

			return link;
		}

		protected override bool AutomatedVisible
		{
			get
			{
				// Disabling conversations hides the control outright, whatever the base visibility
				// says.
				if (!MessagingControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.EnableConversations)
					return false;

				return base.AutomatedVisible;
			}
			set
			{
				base.AutomatedVisible = value;
			}
		}

		/// <summary>
		/// Data for a <see cref="Conversation"/>.
		/// </summary>
		/// <remarks>
		/// DataSource defaults to <see cref="Conversation"/> for current page but can be overruled to an
		/// expando control on the pagebase or any other <see cref="Conversation"/> object being passed.
		/// </remarks>
		public override object DataSource
		{
			get
			{
				// Falls back to the current conversation and caches it. The result can still be
				// null when none applies.
				if (_conversation == null)
					_conversation = MessagingControlUtility.Instance().GetCurrentConversation(this);
				
                return _conversation;
			}
			set
			{
                // Anything other than a Conversation, null included, is rejected with
                // InvalidCastException.
                if(value is Conversation)
                    _conversation = value as Conversation;
                else
                    throw new InvalidCastException("DataSource must be a valid Conversation object");
			}
		}
		
		/// <summary>
		/// Specifies where the conversation link will lead to. <see cref="ConversationLinkTo"/>.
		/// </summary>
		public ConversationLinkTo LinkTo
		{
			get
			{
				// Defaults to Nothing, so no link is built unless LinkTo is set.
				return (ConversationLinkTo)(ViewState["LinkTo"] ?? ConversationLinkTo.Nothing);
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}
	}
}
