/*
 * Converts messaging conversations into their serialized form for the web service and back. The
 * Guid overload loads the conversation, the Conversation overload creates an empty serialized
 * object, and the three-argument overload fills it with initiator, dates, ID and endpoint links
 * for messages and participants. GetConversations applies the same mapping to each conversation on
 * one page for a user, and IsMember checks a user against the participant list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommunityServer.Components;
using CommunityServer.Messages;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Membership;

namespace CommunityServer.WebServices.Services.Membership
{
  public class Conversations
  {
    private Conversations()
    { }

    public static ConversationSerialized GetConversation(Guid id)
    {
      return GetConversation(Messaging.GetConversation(id));
    }

    public static ConversationSerialized GetConversation(Conversation csConversation)
    {
      return GetConversation(csConversation, new ConversationSerialized());
    }

    public static ConversationSerialized GetConversation(Conversation csConversation, ConversationSerialized conversation)
    {
      ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
      conversation.Initiator = UsersFactory.GetUserInfo(csConversation.Initiator);
      conversation.DateCreated = csConversation.DateCreated;
      conversation.DateUpdated = csConversation.DateUpdated;
      conversation.Id = csConversation.Id;
      // Messages and participants are exposed as endpoint links rather than embedded in the
      // conversation.
      conversation.Messages = new EndpointSerialized(urls.UserConversationMessagesUrl(csConversation.Id));
      conversation.Participants = new EndpointSerialized(urls.ConversationMessageParticipantsUrl(csConversation.Id));

      return conversation;
    }


    /// <summary>
    /// Appends to the list passed in, so entries already in it are kept.
    /// </summary>
    public static ParticipantListSerialized GetConversationParticipants(Conversation csConversation, ParticipantListSerialized participants)
    {
      foreach (User csUser in csConversation.Participants)
      {
        participants.Add(UsersFactory.GetUserInfo(csUser));
      }
      return participants;
    }

    /// <summary>
    /// Only values the serialized object carries are copied; a null date or ID leaves the existing
    /// value on the conversation as it was.
    /// </summary>
    public static Conversation PopulateConversationfromConversationSerialized(Conversation csConversation, ConversationSerialized conversation)
    {
      if (conversation.DateCreated != null)
      {
        csConversation.DateCreated = conversation.DateCreated.Value;
      }

      if (conversation.DateUpdated != null)
      {
        csConversation.DateUpdated = conversation.DateUpdated.Value;
      }

      if (conversation.Id != null)
      {
        csConversation.Id = conversation.Id.Value;
      }

      return csConversation;
    }

    public static ConversationListSerialized GetConversations(User csUser, List<string> queryOptions)
    {
      PagedQuerySerialized query = new PagedQuerySerialized(queryOptions);

      ConversationListSerialized conversations = new ConversationListSerialized();

      // Page index and size go straight from the parsed query to the messaging call and are echoed
      // back in the response alongside the total count.
      ConversationCollection csConversations = Messaging.GetConversationsFor(csUser, query.PageIndex, query.PageSize);
      conversations.TotalCount = csConversations.TotalCount;
      conversations.PageIndex = query.PageIndex;
      conversations.PageSize = query.PageSize;

      List<ConversationSerialized> conversationItems = new List<ConversationSerialized>();
      foreach (Conversation csConversation in csConversations)
      {
        conversationItems.Add(GetConversation(csConversation));
      }
      conversations.Items = conversationItems.ToArray();

      return conversations;
    }

    public static bool IsMember(Conversation csConversation, User csUser)
    {
      // Membership is a linear scan by UserID, so it matches on ID even when the User objects are
      // different instances.
      foreach (User p in csConversation.Participants)
      {
        if (p.UserID == csUser.UserID)
        {
          return true;
        }
      }
      return false;
    }

    public static bool IsMember(Conversation csConversation)
    {
      // Uses the user of the current request context.
      User csUser = CSContext.Current.User;

      return IsMember(csConversation, csUser);
    }
  }
}
