using System;
using System.Collections.Generic;
using CommunityServer.Common;
using CommunityServer.Components;
using CommunityServer.Messages.Common;

namespace CommunityServer.Messages
{
	/// <summary>
	/// Conversation between <see cref="Components.User"/>(s)
	/// </summary>
	/// <remarks>
	/// <para>
	/// A <see cref="Conversation"/> has one initiator, being the user who started the conversation.
	/// <see cref="Conversation"/>(s) have one or more participants, including the initiator. 
	/// Each <see cref="Conversation"/> has at lease one private <see cref="ConversationMessage"/>.
	/// <see cref="ConversationMessage"/>(s) can also introduce new participants to the <see cref="Conversation"/>.
	/// </para>
	/// </remarks>
	[Serializable()]
	public class Conversation
	{
        /// <summary>
        /// Conversation state. FirstMessage, LastMessage and LastMessageReceived are recomputed
        /// from Messages when it holds items. Otherwise they return the cached fields below, which
        /// can be null.
        /// </summary>
        private Guid _id;
        private DateTime _dateCreated; // date of conversation creation
        private DateTime _dateUpdated; // date of last message in this conversation

        // used to avoid extra lookups
        private ConversationMessage _firstMessage;	// first message (and parent) in this conversation
        private ConversationMessage _lastMessage;	// last received message in this conversation
		private ConversationMessage _lastMessageReceived; // last message received that was not from this user
		private User _initiator;				// user who authored the parent conversation message
        private int _messageCount;

		private MessageCollection _messages;
		private ParticipantCollection _participants;
        private ParticipantCollection _participantRead;

        /// <summary>
        /// Creates a new instance of a <see cref="Conversation" />.
        /// </summary>
        /// <param name="message">First (parent) message of this conversation.</param>
        public Conversation(ConversationMessage message) : this()
        {
            // The new conversation takes its initiator, first message and last message from this
            // message.
            ArgumentHelper.AssertNotNull(message, "message", BadValueMessages.UserNotNull);
            _initiator = message.Author;
            _firstMessage = message;
            _lastMessage = message;
        }

        /// <summary>
        /// Creates a new instance of a <see cref="Conversation" />.
        /// </summary>
        public Conversation()
        {
			// Fresh id and timestamps for an unsaved conversation. The provider may overwrite all
			// three.
			_id = Guid.NewGuid();
            _dateCreated = DateTime.Now;
            _dateUpdated = DateTime.Now;
        }

        /// <summary>
        /// Unique identifier of this <see cref="Conversation"/>.
        /// </summary>
        /// <remarks>
        /// <para>Typically this identifier will be supplied by the <see cref="MessagesDataProvider"/>.</para>
        /// </remarks>
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Date this <see cref="Conversation"/> was created.
        /// </summary>
        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set { _dateCreated = value; }
        }

        /// <summary>
        /// Date of last <see cref="ConversationMessage"/> in this <see cref="Conversation"/>.
        /// </summary>
        public DateTime DateUpdated
        {
            get { return _dateUpdated; }
            set { _dateUpdated = value; }
        }
				
		/// <summary>
        /// Number of <see cref="User"/>(s) (including the current user) participating within this <see cref="Conversation"/>.
        /// </summary>
        public int ParticipantCount
        {
            // Reads the field, not Participants, so it does not allocate. It yields 0 when
            // participants were never loaded.
            get { return _participants == null ? 0 : _participants.Count; }
        }

        /// <summary>
        /// Number of <see cref="ConversationMessage"/>(s) within this <see cref="Conversation"/>.
        /// </summary>
        public int MessageCount
        {
            get { return _messageCount; }
            set
            {
                _messageCount = value;
            }
        }

        public ParticipantCollection ParticipantsRead
        {
            get
            {
                if (_participantRead == null)
                    _participantRead = new ParticipantCollection();
                return _participantRead;
            }
        }
        /// <summary>
        /// First (parent) <see cref="ConversationMessage"/> in this <see cref="Conversation"/>.
        /// </summary>
        /// <remarks>
        /// <para><b>IMPORTANT</b>: This property is designed for efficient access and may not contain a valid object. Do not
        /// assume all <see cref="ConversationMessage"/>(s) contain this property.</para>
        /// </remarks>
        public ConversationMessage FirstMessage
        {
            get
            {
                // Re-sorts Messages on every access and overwrites the cache. Among messages with
                // equal DateCreated, which one comes first is not fixed, since List.Sort is not
                // stable.
                if (_messages != null && _messages.Count > 0)
                {
                    var sortedMsgs = CollectionHelper.SortCollection<MessageBase>(_messages, "DateCreated", SortOrder.Ascending);
                    _firstMessage = (ConversationMessage) sortedMsgs[0];
                }
                return _firstMessage;
            }
        }

        /// <summary>
        /// Last <see cref="ConversationMessage"/> received in this <see cref="Conversation"/>.
        /// </summary>
        /// <remarks>
        /// <para><b>IMPORTANT</b>: This property is designed for efficient access and may not contain a valid object. Do not
        /// assume all <see cref="ConversationMessage"/>(s) contain this property.</para>
        /// </remarks>
        public ConversationMessage LastMessage
        {
            get
            {
                // Same as FirstMessage but descending, so the newest message wins.
                if (_messages != null && _messages.Count > 0)
                {
                    var sortedMsgs = CollectionHelper.SortCollection<MessageBase>(_messages, "DateCreated", SortOrder.Descending);
                    _lastMessage = (ConversationMessage) sortedMsgs[0];
                }
                return _lastMessage;
            }
        }

		/// <summary>
		/// Last <see cref="ConversationMessage"/> received in this <see cref="Conversation"/>.
		/// </summary>
		/// <remarks>
		/// <para><b>IMPORTANT</b>: This property is designed for efficient access and may not contain a valid object. Do not
		/// assume all <see cref="ConversationMessage"/>(s) contain this property.</para>
		/// </remarks>
		public ConversationMessage LastMessageReceived
        {
			get
			{
                // Depends on CSContext.Current.User being set, since the loop compares author ids
                // with it.
                if (_messages != null && _messages.Count > 0)
			    {
			        var user = CSContext.Current.User;
                    var sortedMsgs = CollectionHelper.SortCollection<MessageBase>(_messages, "DateCreated",
                                                                           SortOrder.Descending);

			        // ParticipantCount is also 0 when participants were never loaded, and that
			        // case takes this branch too.
			        if (ParticipantCount <= 1)
			        {
                          // converstation with oneself
                        _lastMessageReceived = (ConversationMessage)sortedMsgs[0];
                    }
                    else
                    {
                        // find the first message not from the current user
                        foreach (ConversationMessage m in sortedMsgs)
                        {
                            if (m.Author.UserID != user.UserID)
                            {
                                _lastMessageReceived = m;
                                break;
                            }
                        }
                    }

                    // fallback to last message
			        if (_lastMessageReceived == null)
			        {
			            _lastMessageReceived = (ConversationMessage) sortedMsgs[0];
			        }
			    }
			    return _lastMessageReceived;
			}
        }

		/// <summary>
		/// Originator of <see cref="Conversation"/>, the <see cref="Components.User"/> who created the 
		/// first <see cref="ConversationMessage"/>.
		/// </summary>
		/// <remarks>
		/// <para><b>IMPORTANT</b>: This property is designed for efficient access and may not contain a valid object. Do not
		/// assume all <see cref="Conversation"/>(s) contain this property.</para>
		/// </remarks>
		public User Initiator
		{
			get
			{
				// Derived from FirstMessage on every read. With no messages loaded and no
				// constructor message, FirstMessage is null and this dereference throws.
				_initiator = FirstMessage.Author;
				return _initiator;
			}
		}
		
		/// <summary>
		/// A list of <see cref="ConversationMessage"/> within this <see cref="Conversation"/>.
		/// </summary>
		public MessageCollection Messages
		{
			get
			{
				if (_messages == null)
					_messages = new MessageCollection();

				return _messages;
			}
		}

        public ParticipantCollection Participants
        {
            get 
            {
                if (_participants == null)
                    _participants = new ParticipantCollection();

                return _participants; 
            }
        }

		/// <summary>
		/// <c>True</c> if <see cref="Components.User"/> in <see cref="CSContext"/> has 
		/// read every <see cref="ConversationMessage"/> in the <see cref="Conversation"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// <c>False</c> if no <see cref="Conversation"/> is present, a <see cref="Components.User"/> is not 
		/// defined in <see cref="CSContext"/>, the <see cref="Components.User"/> in <see cref="CSContext"/> 
		/// is not a particpant in the <see cref="Conversation"/> or are no new <see cref="ConversationMessage"/>(s)
		/// for the <see cref="Components.User"/> in <see cref="CSContext"/>.
		/// </para>
		/// </remarks>
		public bool HasRead
		{
			get { return MessagingFormatter.HasRead(this, CSContext.Current.User); }
		}

        /// <summary>
        /// Remove participant from <see cref="Conversation" />.
        /// </summary>
        /// <param name="participant"><see cref="User" /> to remove.</param>
        public void RemoveParticipant(User participant)
        {
            // Persists the removal before changing the local list. If Messaging throws,
            // Participants is left unchanged.
            ArgumentHelper.AssertNotNull(participant, "participant", BadValueMessages.UserNotNull);
            Messaging.RemoveParticipantFromConversation(this, participant);
            Participants.Remove(participant);
        }

		public MessageCollection GetConversationMessages(ConversationMessageQuery query)
		{
			MessageCollection messageCollection = new MessageCollection();

			List<ConversationMessage> msgList = new List<ConversationMessage>();
			foreach (ConversationMessage msg in Messages)
			{
				// Messages by query.UserId are dropped only when ExcludeMessagesFromUser is set.
				if (!query.ExcludeMessagesFromUser || msg.Author.UserID != query.UserId)
					msgList.Add(msg);
			}

			// sort list
		    if (query.SortOrder == SortOrder.Ascending)
			  msgList.Sort( delegate(ConversationMessage m1, ConversationMessage m2) { return m1.DateCreated.CompareTo(m2.DateCreated);});
			else
              msgList.Sort(delegate(ConversationMessage m1, ConversationMessage m2) { return m2.DateCreated.CompareTo(m1.DateCreated); });

			// TotalCount counts the messages remaining after filtering, before paging.
			messageCollection.TotalCount = msgList.Count;

			// apply paging (only if needed)
		    if (query.PageSize > 0 && msgList.Count > query.PageSize)
			{
				// Example: 25 messages, PageSize 10, PageIndex 2 gives startIndex 20 and pageCount
				// 5. That is the messages at positions 20 to 24.
				int startIndex = query.PageSize * query.PageIndex;
				// Only an index beyond the end resets to the first page. With 20 messages,
				// PageSize 10 and PageIndex 2, startIndex is 20, pageCount becomes 0, and the page
				// is empty.
				if (startIndex > msgList.Count)
					startIndex = 0;

				int pageCount = query.PageSize;
				if (startIndex + pageCount > msgList.Count)
					pageCount = msgList.Count - startIndex;
				msgList = msgList.GetRange(startIndex, pageCount);
			}

			foreach (ConversationMessage m in msgList)
			{
				messageCollection.Add(m);
			}

			return messageCollection;
		}
	}
}
