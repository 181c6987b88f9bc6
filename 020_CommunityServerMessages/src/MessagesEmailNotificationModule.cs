/*
 * Sends email notifications when messages are created, by subscribing to the application's
 * PostMessageUpdate event in Init. For a new conversation message, every participant in its
 * conversation except the author is notified. For a new profile message, the recipient is notified
 * unless the author or recipient is missing or the author posted on their own profile. Updates and
 * other message types send nothing.
 */
using CommunityServer.Components;
using System.Xml;

namespace CommunityServer.Messages
{
	public class MessagesEmailNotificationModule : ICSModule
	{
        #region ICSModule Members

        public void Init(CSApplication csa, XmlNode node)
        {
			csa.PostMessageUpdate += new CSMessageHandler(csa_PostMessageUpdate);
        }

		void csa_PostMessageUpdate(MessageBase message, CSEventArgs e)
		{
			// only send when the message is created
			if (e.State != ObjectState.Create)
				return;

			ConversationMessage conversationMessage = message as ConversationMessage;
			if (conversationMessage != null)
			{
				// Without a conversation there are no participants to notify.
				Conversation conversation = Messaging.GetConversation(conversationMessage);
				if (conversation == null)
					return;

				foreach (User user in conversation.Participants)
				{
					if (user.UserID == message.Author.UserID)
						continue;

					MessageEmailsProvider.Instance().ConversationMessageSent(conversation, user);
				}

				return;
			}

			ProfileMessage profileMessage = message as ProfileMessage;
			if (profileMessage != null)
			{
				if (profileMessage.Author == null || profileMessage.Recipient == null)
					return;

				if (profileMessage.Recipient.UserID == profileMessage.Author.UserID)
					return;

				MessageEmailsProvider.Instance().CommentMessageReceived(profileMessage);

				return;
			}
		}

        #endregion
    }
}
