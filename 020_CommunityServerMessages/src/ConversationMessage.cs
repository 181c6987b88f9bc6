/*
 * Represents a message sent within a conversation and provides the calls that start a conversation
 * or reply to one. The SendTo overloads that take users or user IDs each check that the author may
 * start a conversation with every participant. They then funnel into SendTo(params int[]), which
 * repeats the check and hands the message and IDs to Messaging.StartConversation. ReplyTo adds the
 * message to an existing conversation through Messaging.ReplyToConversation.
 */
using System;

using CommunityServer.Common;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
	/// <summary>
	/// Represents a message sent from one user to another in the context of a conversation
	/// </summary>
	[Serializable]
	public class ConversationMessage : MessageBase
	{
		public Conversation SendTo(Components.User participant)
		{
			ArgumentHelper.AssertNotNull<Components.User>(participant, "participant");

			// The privacy check runs here and again in each overload this call passes through.
			if (!Author.CanStartConversationWith(participant))
				throw new ArgumentException("The member you are trying to start a conversation with has increased privacy settings. You cannot start a conversation with them at this time.");

			return SendTo(participant.UserID);
		}

		public Conversation SendTo(int participantId)
		{
			ArgumentHelper.AssertGreaterThanZero(participantId, "participantId");
			
			if (!Author.CanStartConversationWith(Users.GetUser(participantId, false)))
				throw new ArgumentException("The member you are trying to start a conversation with has increased privacy settings. You cannot start a conversation with them at this time.");

			// The one-element array selects the params int[] overload rather than this one.
			return SendTo(new int[] { participantId });
		}

		public Conversation SendTo(params Components.User[] participants)
		{
			ArgumentHelper.AssertNotNull<Components.User[]>(participants, "participants");

			foreach (Components.User participant in participants)
			{
				ArgumentHelper.AssertNotNull<Components.User>(participant, "participant");
				// Every participant is checked before any ID is gathered, so one blocked user
				// stops the whole send.
				if (!Author.CanStartConversationWith(participant))
					throw new ArgumentException("One of the members you are trying to start a conversation with has increased privacy settings. You cannot start a conversation with them at this time.");
			}

			int[] participantIds = new int[0];
			// Resizing the empty array gives one zeroed slot per participant, which the loop then
			// fills; for two users with IDs 4 and 9, the result is {4, 9}.
			Array.Resize<int>(ref participantIds, participants.Length);
			for (int i = 0; i < participants.Length; i++) { participantIds[i] = participants[i].UserID; }
			return SendTo(participantIds);
		}

		public Conversation SendTo(params int[] participantIds)
		{
			ArgumentHelper.AssertNotNull<int[]>(participantIds, "participantIds");

			foreach (int participantId in participantIds)
			{
				ArgumentHelper.AssertGreaterThanZero(participantId, "participantId");
				// Each ID is loaded as a user so that the privacy check can run on it.
				if (!Author.CanStartConversationWith(Users.GetUser(participantId, false)))
					throw new ArgumentException("One of the members you are trying to start a conversation with has increased privacy settings. You cannot start a conversation with them at this time.");
			}

			// An empty array passes the loop without any check and still reaches
			// StartConversation.
			return Messaging.StartConversation(this, participantIds);
		}

		public Conversation ReplyTo(Conversation conversation)
		{
			ArgumentHelper.AssertNotNull<Conversation>(conversation, "conversation");

			return Messaging.ReplyToConversation(this, conversation);
		}

        protected override MessageBase CreateInstance()
        {
            return new ConversationMessage();
        }

        public override string Url()
        {
            return string.Empty; //we never create links to a conversation message, instead, we always create links to a conversation within which the message occurred
        }
	}
}
