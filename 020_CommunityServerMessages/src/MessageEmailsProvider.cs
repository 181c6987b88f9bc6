using CommunityServer.Components;

namespace CommunityServer.Messages
{
	/// <summary>
	/// The e-mails the messaging sends (a new conversation message, a comment left on a profile).
	/// The class configured as provider "MessageEmailsProvider" in communityserver.config does the
	/// sending (the mail room's MessageEmails).
	/// </summary>
	public abstract class MessageEmailsProvider
	{
		public static readonly string MessageEmailsProviderName = "MessageEmailsProvider";
		private static MessageEmailsProvider _instance = null;
		private static readonly object instanceLock = new object();

		public static MessageEmailsProvider Instance()
		{
			if (_instance == null)
			{
				lock (instanceLock)
				{
					if (_instance == null)
					{
						_instance = SingletonProviderHelper.LoadInstance(MessageEmailsProviderName, null) as MessageEmailsProvider;
						if (_instance == null)
							throw new CSException(CSExceptionType.NullProvider, "No " + MessageEmailsProviderName + " is configured.");
					}
				}
			}
			return _instance;
		}

		public abstract void ConversationMessageSent(Conversation conversation, User recipient);
		public abstract void CommentMessageReceived(ProfileMessage comment);
	}
}
