using System;

using CommunityServer.Components;

namespace CommunityServer.Messages
{
	/// <summary>
	/// What a messaging request names: the conversation (query ConversationID), the message
	/// (query MessageID) and the user whose messages are shown (query UserID or UserName).
	/// Each one is looked up once per request.
	/// </summary>
	public class MessagingContext : IApplicationContext
	{
		private readonly CSContext _csContext;
		private Conversation _conversation;
		private MessageBase _message;
		private User _user;

		public MessagingContext(CSContext csContext)
		{
			_csContext = csContext;
		}

		public Conversation CurrentConversation
		{
			get
			{
				if (_conversation == null)
				{
					Guid id = _csContext.GetGuidFromQueryString("ConversationID");
					if (id != Guid.Empty)
						_conversation = Messaging.GetConversation(id);
				}
				return _conversation;
			}
		}

		public MessageBase CurrentMessage
		{
			get
			{
				if (_message == null)
				{
					Guid id = _csContext.GetGuidFromQueryString("MessageID");
					if (id != Guid.Empty)
						_message = (MessageBase)Messaging.GetProfileMessage(id) ?? Messaging.GetConversationMessage(id);
				}
				return _message;
			}
		}

		public User CurrentUser
		{
			get
			{
				if (_user == null)
					_user = new CoreContext(_csContext).CurrentUser;
				return _user;
			}
		}

		public T GetCurrent<T>() where T : class
		{
			T obj;
			Type tType = typeof(T);

			if (Globals.MayBeType(typeof(Conversation), tType))
			{
				obj = CurrentConversation as T;
				if (obj != null) return obj;
			}

			if (Globals.MayBeType(typeof(MessageBase), tType))
			{
				obj = CurrentMessage as T;
				if (obj != null) return obj;
			}

			if (Globals.MayBeType(typeof(User), tType))
			{
				obj = CurrentUser as T;
				if (obj != null) return obj;
			}

			return null;
		}
	}
}
